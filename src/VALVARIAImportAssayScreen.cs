using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Unity;
using Microsoft.Win32;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The screen that imports assays from an Excel workbook: the user picks a workbook, chooses
    /// among its assays, imports them into the current case and reads the import's log.
    /// </summary>
    public class VALVARIAImportAssayScreen : VALVARIABasicScreen
    {
        #region Member Variables

        private VALVARIAImportAssayViewModel _viewModel = null;
        private TextBlock _fileText = null;
        private ListBox _assayList = null;
        private TextBox _logText = null;

        #endregion

        #region Properties

        /// <summary>
        /// The key the screen is registered under in the screen factory catalog.
        /// </summary>
        public static string FactoryKey
        {
            get
            {
                return VALVARIAScreenFactoryKeys.ImportAssayScreenFactory;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the screen: a button to open a workbook, the list of its assays to choose from,
        /// a button to import the chosen ones, and the log of the import.
        /// </summary>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            this.Header = "Import Assays";
            _viewModel = new VALVARIAImportAssayViewModel(container, this.EventAggregator);

            Button openButton = new Button { Content = "Open Workbook...", Margin = new Thickness(5) };
            openButton.Click += OnOpenWorkbook;
            _fileText = new TextBlock { Margin = new Thickness(5), VerticalAlignment = VerticalAlignment.Center };
            StackPanel filePanel = new StackPanel { Orientation = Orientation.Horizontal };
            filePanel.Children.Add(openButton);
            filePanel.Children.Add(_fileText);

            _assayList = new ListBox { SelectionMode = SelectionMode.Multiple, Margin = new Thickness(5) };

            Button importButton = new Button { Content = "Import", Margin = new Thickness(5), HorizontalAlignment = HorizontalAlignment.Left };
            importButton.Click += OnImport;
            _logText = new TextBox { IsReadOnly = true, Height = 150, Margin = new Thickness(5), TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            StackPanel importPanel = new StackPanel();
            importPanel.Children.Add(importButton);
            importPanel.Children.Add(_logText);

            DockPanel page = new DockPanel();
            DockPanel.SetDock(filePanel, Dock.Top);
            DockPanel.SetDock(importPanel, Dock.Bottom);
            page.Children.Add(filePanel);
            page.Children.Add(importPanel);
            page.Children.Add(_assayList);
            this.Content = page;
        }

        /// <summary>
        /// Lets the user pick a workbook and lists its assays.
        /// </summary>
        private void OnOpenWorkbook(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Excel workbooks (*.xlsx)|*.xlsx" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }

            try
            {
                _viewModel.OpenWorkbook(dialog.FileName);
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
                return;
            }

            _fileText.Text = _viewModel.FileName;
            _assayList.ItemsSource = _viewModel.AssayNames;
            _logText.Text = string.Empty;
        }

        /// <summary>
        /// Imports the chosen assays and shows the log.
        /// </summary>
        private void OnImport(object sender, RoutedEventArgs e)
        {
            if (_viewModel.FileName == null)
            {
                return;
            }

            List<string> chosen = _assayList.SelectedItems.Cast<string>().ToList();
            try
            {
                _viewModel.ImportAssays(chosen);
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
                return;
            }

            _logText.Text = _viewModel.LogText;
            if (_viewModel.HasImportError)
            {
                VALVARIAMessageService.HandleMessage("Some sheets could not be imported; see the log.");
            }

            this.EventAggregator.GetEvent<UpdateStatusTextEvent>().Publish(new UpdateStatusTextEventArgs()
            {
                Text = VALVARIAShellResource.Status_ImportFromExcelCompleted,
                TextForeground = Brushes.Blue
            });
        }

        #endregion
    }
}
