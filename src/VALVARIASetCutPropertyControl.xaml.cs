using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The report wizard's cut step: the cut grid beside the cut property grid, with buttons that
    /// move, separate and remove the selected properties.
    /// </summary>
    public partial class VALVARIASetCutPropertyControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The step's view model; a change hands its children to the two grids.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel", typeof(VALVARIASetCutPropertyViewModel), typeof(VALVARIASetCutPropertyControl),
            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// The step's control.
        /// </summary>
        public VALVARIASetCutPropertyControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The step adds no buttons to the wizard.
        /// </summary>
        public List<Button> CustomerizedButtons
        {
            get { return new List<Button>(); }
            set { }
        }

        /// <summary>
        /// The step's view model.
        /// </summary>
        public VALVARIASetCutPropertyViewModel ViewModel
        {
            get { return (VALVARIASetCutPropertyViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIASetCutPropertyControl control = d as VALVARIASetCutPropertyControl;
            if (control != null)
            {
                control.OnViewModelChanged(e.NewValue as IValvariaViewModel);
            }
        }

        /// <summary>
        /// Hands the cut grid and the property grid their view models, found by Type.
        /// </summary>
        private void OnViewModelChanged(IValvariaViewModel newValue)
        {
            DataContext = newValue;
            if (newValue == null)
            {
                VALVARIACutDefineGridControl.ViewModel = null;
                VALVARIAPropertyDefineGridControl.ViewModel = null;
                return;
            }
            foreach (IValvariaViewModel child in newValue.Children)
            {
                switch (child.Type)
                {
                    case "VALVARIACutDefineViewModel":
                        VALVARIACutDefineGridControl.ViewModel = child;
                        break;
                    case "VALVARIAPropertyDefineViewModel":
                        VALVARIAPropertyDefineGridControl.ViewModel = child;
                        break;
                    default:
                        break;
                }
            }
        }

        private void propUp_Click(object sender, RoutedEventArgs e)
        {
            RunPropertyCommand("PropertyUp");
        }

        private void propDown_Click(object sender, RoutedEventArgs e)
        {
            RunPropertyCommand("PropertyDown");
        }

        private void separator_Click(object sender, RoutedEventArgs e)
        {
            RunPropertyCommand("AddSeparator");
        }

        private void remove_Click(object sender, RoutedEventArgs e)
        {
            RunPropertyCommand("RemoveProperty");
        }

        /// <summary>
        /// Runs a property grid command on the selected rows (each once, ascending).
        /// </summary>
        private void RunPropertyCommand(string command)
        {
            if (VALVARIAPropertyDefineGridControl.ViewModel == null)
            {
                return;
            }
            List<int> rows = new List<int>();
            BindingDataTable table = VALVARIAPropertyDefineGridControl.MainGrid.DataSource as BindingDataTable;
            if (table == null)
            {
                return;
            }
            foreach (DataCellInfo info in VALVARIAPropertyDefineGridControl.MainGrid.SelectedCells.ToList())
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    if (info.Row == table.Rows[i])
                    {
                        rows.Add(i);
                        break;
                    }
                }
            }
            rows = rows.Distinct().OrderBy(i => i).ToList();
            if (rows.Count == 0)
            {
                return;
            }
            VALVARIAPropertyDefineGridControl.ViewModel.RunCommand(command, rows);
        }
    }
}
