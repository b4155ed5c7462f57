using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The report wizard's cut property map step: a grid of cut properties against cuts.
    /// </summary>
    public partial class VALVARIADefineCutPropertyMapControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The step's view model; a change builds the map.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel", typeof(VALVARIADefineCutPropertyMapViewModel), typeof(VALVARIADefineCutPropertyMapControl),
            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// The step's control, its grid bound to the view model's table.
        /// </summary>
        public VALVARIADefineCutPropertyMapControl()
        {
            InitializeComponent();
            BindingOperations.SetBinding(MapGridControl.MainGrid, GridControl.DataSourceProperty,
                new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MapGridControl.MainGrid.AllowRecordFiltering = false;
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
        public VALVARIADefineCutPropertyMapViewModel ViewModel
        {
            get { return (VALVARIADefineCutPropertyMapViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIADefineCutPropertyMapControl control = d as VALVARIADefineCutPropertyMapControl;
            if (control != null)
            {
                control.DataContext = e.NewValue;
                IValvariaViewModel newValue = e.NewValue as IValvariaViewModel;
                if (newValue != null)
                {
                    newValue.BuildData();
                }
            }
        }
    }
}
