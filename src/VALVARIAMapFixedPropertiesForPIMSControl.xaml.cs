using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The planning CSV wizard's Map Fixed Properties step: a grid of fixed properties and their PIMS
    /// tags.
    /// </summary>
    public partial class VALVARIAMapFixedPropertiesForPIMSControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The step's view model; a change builds its grid.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel", typeof(VALVARIAMapFixedPropertiesForPIMSViewModel), typeof(VALVARIAMapFixedPropertiesForPIMSControl),
            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// The step's control, its grid bound to the view model's table.
        /// </summary>
        public VALVARIAMapFixedPropertiesForPIMSControl()
        {
            InitializeComponent();
            BindingOperations.SetBinding(MappingGridControl.MainGrid, GridControl.DataSourceProperty,
                new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MappingGridControl.MainGrid.AllowRecordFiltering = false;
        }

        /// <summary>
        /// The step adds no buttons to the wizard (Import is a wizard button).
        /// </summary>
        public List<Button> CustomerizedButtons
        {
            get { return new List<Button>(); }
            set { }
        }

        /// <summary>
        /// The step's view model.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return (VALVARIAMapFixedPropertiesForPIMSViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAMapFixedPropertiesForPIMSControl control = d as VALVARIAMapFixedPropertiesForPIMSControl;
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
