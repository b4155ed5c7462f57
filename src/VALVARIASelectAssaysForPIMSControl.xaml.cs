/*
 * Hosts a selection grid for assays and the extra buttons shown for this wizard step. Assigning
 * ViewModel drives everything: the change callback sets the DataContext, hands the view model to
 * the embedded grid control, and then rebuilds the button list. The rebuilt list contains one
 * import-template button whose command is bound to that view model.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIASelectAssaysForPIMSControl.xaml
    /// </summary>
    public partial class VALVARIASelectAssaysForPIMSControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// Reused on every rebuild: it is cleared and refilled rather than replaced, so
        /// CustomerizedButtons always refers to this same list object.
        /// </summary>
        private List<Button> _customizedButtons = new List<Button>();

        public VALVARIASelectAssaysForPIMSControl()
            : base()
        {
            InitializeComponent();
        }


        public IValvariaViewModel ViewModel
        {
            // Only a VALVARIASelectAssaysForPIMSViewModel can be stored, because the property is
            // registered with that type, so any other IValvariaViewModel is rejected on set.
            get { return (VALVARIASelectAssaysForPIMSViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }
        /// <summary>
        /// Registered with the concrete view model type and a change callback, so every assignment
        /// goes through OnViewModelPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIASelectAssaysForPIMSViewModel), typeof(VALVARIASelectAssaysForPIMSControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));
        static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the control is recovered from the sender; any other
            // sender is ignored.
            var control = d as VALVARIASelectAssaysForPIMSControl;
            if (control != null)
            {
                control.DataContext = e.NewValue;
                var oldValue = e.OldValue as IValvariaViewModel;
                var newValue = e.NewValue as IValvariaViewModel;
                // The grid receives the view model before the buttons are built, and the buttons
                // then bind to the value already stored in ViewModel.
                control.OnViewModelChanged(oldValue, newValue);
                control.InitializeCustomizedButtons();
            }
        }

        private void InitializeCustomizedButtons()
        {
            _customizedButtons.Clear();

            var importTemplateButton = new Button
            {
                Content = Localization.VALVARIABasicScreensResource.ButtonTextImportTemplate
            };
            // Source is the ViewModel at the moment of the rebuild, so each new view model needs a
            // rebuild for the button to follow it.
            BindingOperations.SetBinding(importTemplateButton, Button.CommandProperty, new Binding("ImportTemplateCommand") { Source = ViewModel });
       
            _customizedButtons.Add(importTemplateButton);

            // Storing the list in the dependency property is what exposes the buttons to whatever
            // binds CustomerizedButtons.
            CustomerizedButtons = _customizedButtons;
        }

        void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            this.DataContext = newValue;
            // Forwarding the value triggers the grid control's own OnViewModelChanged, which asks
            // the view model to build its data.
            this.VALVARIASelectAssaysForPIMSGridControl.ViewModel = newValue;
        }

        public List<Button> CustomerizedButtons
        {
            get
            {
                return (List<Button>)this.GetValue(CustomerizedButtonsProperty);
            }
            set
            {
                this.SetValue(CustomerizedButtonsProperty, value);
            }
        }
        public static readonly DependencyProperty CustomerizedButtonsProperty =
                                 DependencyProperty.Register("CustomerizedButtons",
                                 typeof(List<Button>),
                                 typeof(VALVARIASelectAssaysForPIMSControl),
                                 new PropertyMetadata(null));
    }
}
