using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The report wizard's last step: the page settings, and the Export Template and Generate
    /// buttons it adds to the wizard.
    /// </summary>
    public partial class VALVARIAGenerateReportControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The step's view model; a change rebuilds its buttons.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
            "ViewModel", typeof(VALVARIAGenerateReportViewModel), typeof(VALVARIAGenerateReportControl),
            new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        /// <summary>
        /// The buttons the step adds to the wizard.
        /// </summary>
        public static readonly DependencyProperty CustomerizedButtonsProperty = DependencyProperty.Register(
            "CustomerizedButtons", typeof(List<Button>), typeof(VALVARIAGenerateReportControl), new UIPropertyMetadata(null));

        private List<Button> _customizedButtons = new List<Button>();

        /// <summary>
        /// The step's control.
        /// </summary>
        public VALVARIAGenerateReportControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The step's view model.
        /// </summary>
        public VALVARIAGenerateReportViewModel ViewModel
        {
            get { return (VALVARIAGenerateReportViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Export Template and Generate, bound to the view model's commands.
        /// </summary>
        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAGenerateReportControl control = d as VALVARIAGenerateReportControl;
            if (control != null)
            {
                control.DataContext = e.NewValue;
                control.InitializeCustomizedButtons();
            }
        }

        private void InitializeCustomizedButtons()
        {
            _customizedButtons.Clear();
            Button exportTemplate = new Button { Content = VALVARIABasicScreensResource.ButtonTextExportTemplate };
            BindingOperations.SetBinding(exportTemplate, Button.CommandProperty, new Binding("ExportTemplateCommand") { Source = ViewModel });
            Button generate = new Button { Content = VALVARIABasicScreensResource.TextGenerateAssayReport };
            BindingOperations.SetBinding(generate, Button.CommandProperty, new Binding("GenerateReportCommand") { Source = ViewModel });
            _customizedButtons.Add(exportTemplate);
            _customizedButtons.Add(generate);
            CustomerizedButtons = _customizedButtons;
        }
    }
}
