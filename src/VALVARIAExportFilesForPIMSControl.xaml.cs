/*
 * A wizard page control for exporting CSV files for PIMS. Assigning a view model makes it the
 * DataContext and rebuilds two toolbar buttons whose commands bind to that view model's export
 * commands. The buttons are published through the CustomerizedButtons property. A click handler
 * lets the user pick a CSV file and passes its path to the view model, so a view model must be set
 * before that handler runs.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using Microsoft.Win32;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for VALVARIAExportFilesForPIMSControl.xaml
    /// </summary>
    public partial class VALVARIAExportFilesForPIMSControl : UserControl, IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The change callback runs on every assignment. The default is null, so no buttons exist
        /// until a view model arrives.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel", typeof(VALVARIAExportFilesForPIMSViewModel), typeof(VALVARIAExportFilesForPIMSControl), new UIPropertyMetadata(null, OnViewModelPropertyChanged));
        public static readonly DependencyProperty CustomerizedButtonsProperty = DependencyProperty.Register("CustomerizedButtons", typeof(List<Button>), typeof(VALVARIAExportFilesForPIMSControl), new UIPropertyMetadata(null));
        /// <summary>
        /// The same list instance is cleared, refilled and reassigned on each view-model change.
        /// </summary>
        private List<Button> _customizedButtons = new List<Button>();

        public VALVARIAExportFilesForPIMSControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The dependency property is registered for VALVARIAExportFilesForPIMSViewModel, so
        /// SetValue rejects any other IValvariaViewModel.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return (VALVARIAExportFilesForPIMSViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// The callback also runs when the view model is set back to null. In that case the buttons
        /// are still rebuilt, with a null binding source.
        /// </summary>
        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIAExportFilesForPIMSControl control = d as VALVARIAExportFilesForPIMSControl;

            if (control != null)
            {
                control.DataContext = e.NewValue;
                IValvariaViewModel oldValue = e.OldValue as IValvariaViewModel;
                IValvariaViewModel newValue = e.NewValue as IValvariaViewModel;
                control.OnViewModelChanged(oldValue, newValue);

                //Initialize Customized Toobar buttons
                control.InitializeCustomizedButtons();
            }
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            DataContext = newValue;
        }

        private void InitializeCustomizedButtons()
        {
            _customizedButtons.Clear();

            // Export Button
            Button buttonExport = new Button
            {
                Content = VALVARIABasicScreensResource.ButtonContentExport
            };

            // Source is read once, here, so each button follows the view model current at
            // creation. A new view model reruns this method.
            BindingOperations.SetBinding(buttonExport, Button.CommandProperty,
                    new Binding("ExportAssayCommand") { Source = ViewModel });

            // Export Template Button
            Button buttonExportTemplate = new Button
            {
                Content = VALVARIABasicScreensResource.ButtonTextExportTemplate
            };

            BindingOperations.SetBinding(buttonExportTemplate, Button.CommandProperty,
                    new Binding("ExportTemplateCommand") { Source = ViewModel });

            // The template button is added first, so it precedes the export button in the list.
            _customizedButtons.Add(buttonExportTemplate);
            _customizedButtons.Add(buttonExport);
            CustomerizedButtons = _customizedButtons;
        }

        public List<Button> CustomerizedButtons
        {
            get { return (List<Button>)GetValue(CustomerizedButtonsProperty); }
            set { SetValue(CustomerizedButtonsProperty, value); }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = VALVARIABasicScreensResource.TextCreateCSVFileForPIMS;
            dlg.Filter = "(*.csv)|*.csv";
            // The dialog starts in the shared public documents folder rather than the user's own.
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
            // ShowDialog returns a nullable bool, and only true means the user confirmed.
            // Cancelling leaves the view model and the text box unchanged.
            if (dlg.ShowDialog() == true)
            {
                // The full file path, not just its folder, is passed as the argument of the
                // SetOutputFolder command.
                ViewModel.RunCommand("SetOutputFolder", dlg.FileName);
                // The box shows the chosen file; nothing else fills it.
                FolderName.Text = dlg.FileName;
            }
        }
    }
}
