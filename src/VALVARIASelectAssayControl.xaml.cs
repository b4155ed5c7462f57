namespace BelneLia.TorroRex.BasicScreens
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;

    /// <summary>
    /// Interaction logic for VALVARIASelectAssayControl.xaml
    /// </summary>
    public partial class VALVARIASelectAssayControl : IValvariaWizardWorkspaceControl
    {
        #region Fields

        /// <summary>
        /// Holds this step's extra buttons; InitializeCustomizedButtons fills it each time
        /// ViewModel changes.
        /// </summary>
        public static readonly DependencyProperty CustomerizedButtonsProperty =
            DependencyProperty.Register("CustomerizedButtons",
                typeof(List<Button>),
                typeof(VALVARIASelectAssayControl),
                new UIPropertyMetadata(null));

        /// <summary>
        /// A new view model becomes the DataContext, is handed to the grid, and the buttons are
        /// rebuilt for it.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof (VALVARIASelectAssayViewModel), typeof (VALVARIASelectAssayControl),
                new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        #endregion

        #region Contructors
        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIASelectAssayControl"/> class.
        /// </summary>
        public VALVARIASelectAssayControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The same list instance is cleared and refilled on every view model change, so after the
        /// first assignment holders of the list see its contents change in place.
        /// </summary>
        private List<Button> _customizedButtons = new List<Button>();
        /// <summary>
        /// Gets or sets the customerized buttons.
        /// </summary>
        /// <value>
        /// The customerized buttons.
        /// </value>
        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }
        }
    
        private void InitializeCustomizedButtons()
        {
            _customizedButtons.Clear();
            var templatebtn = new Button
            {
                Content = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.ButtonTextImportTemplate,
            };
            // The binding source is the view model current at this call, so the button must be
            // rebuilt whenever ViewModel changes.
            templatebtn.SetBinding(Button.CommandProperty, new Binding("ImportTemplateCommand") { Source = ViewModel });

            _customizedButtons.Add(templatebtn);

            // Register it
            CustomerizedButtons = _customizedButtons;
        }

        /// <summary>
        /// Gets or sets the ViewModel.
        /// </summary>
        /// <value>
        /// The ViewModel.
        /// </value>
        public IValvariaViewModel ViewModel
        {
            // The dependency property is typed VALVARIASelectAssayViewModel, so only that type or
            // null can be assigned, even though the property is declared as the interface.
            get { return (VALVARIASelectAssayViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var control = d as VALVARIASelectAssayControl;
            
            if (control != null)
            {
                control.DataContext = e.NewValue;
                var oldVm = e.OldValue as IValvariaViewModel;
                var newVm = e.NewValue as IValvariaViewModel;
                control.OnViewModelChanged(oldVm, newVm);

                // Runs after the new value is stored, so the button binds to the view model just
                // assigned.
                control.InitializeCustomizedButtons();
            }
        } // End of OnViewModelPropertyChanged

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            this.DataContext = newValue;
            // Handing the view model to the grid makes the grid build its data.
            this.VALVARIASelectAssayGridControl.ViewModel = newValue;
        } // End of OnViewModelChanged
        #endregion
    }
}
