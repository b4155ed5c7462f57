namespace BelneLia.TorroRex.BasicScreens
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.Visualisation.CommonShell;

    /// <summary>
    /// Screen of the assay library node: a read-only grid of the configured libraries, and the
    /// button that opens the search of the libraries for assays like a case assay.
    /// </summary>
    public class VALVARIAAssayLibrarySummaryScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// Gets the key the screen's factory is registered under.
        /// </summary>
        public static string FactoryKey
        {
            get { return "VALVARIA.AssayLibrarySummaryScreenFactory"; }
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        public VALVARIAAssayLibrarySummaryViewModel ViewModel { get; set; }

        /// <summary>
        /// Shows the grid of the subject's view model.
        /// </summary>
        /// <param name="container">The container.</param>
        /// <param name="screenSubjectOpaque">The subject (a VALVARIAScreenSubject).</param>
        /// <param name="screenState">The state.</param>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            VALVARIAScreenSubject subject = screenSubjectOpaque as VALVARIAScreenSubject;
            if (!string.IsNullOrEmpty(screenSubjectOpaque.NavigationGroupKey))
            {
                this.NavigationGroupKey = screenSubjectOpaque.NavigationGroupKey;
            }

            this.ViewModel = subject.ViewModel as VALVARIAAssayLibrarySummaryViewModel;
            this.Header = this.ViewModel.Name;
            this.ViewModel.ScreenOpened = true;
            VALVARIALibraryDescriptionGridControl view = new VALVARIALibraryDescriptionGridControl() { ViewModel = this.ViewModel };
            view.SetGridBinding("ViewModel.Table");
            Button search = new Button() { Content = VALVARIABasicScreensResource.TextSearchAssayLibrary, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(4) };
            search.Click += this.Search_Click;
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(search, Dock.Top);
            panel.Children.Add(search);
            panel.Children.Add(view);
            this.Content = panel;
            this.Background = new SolidColorBrush(Color.FromRgb(239, 243, 255));
            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
            this.Focusable = false;
        }

        /// <summary>
        /// Opens the search of the libraries for assays like an assay of the current case.
        /// </summary>
        private void Search_Click(object sender, RoutedEventArgs e)
        {
            IValvariaDocument document = this.UnityContainer.Resolve<IValvariaDocument>();
            if (document.GetCurrentCase() == null)
            {
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIABasicScreensResource.MessageSearchNeedsCase, VALVARIAMessageBoxWindowButton.OKButton, VALVARIAMessageBoxWindowImage.Information);
                return;
            }

            SearchAssayLibraryWindow window = this.UnityContainer.Resolve<SearchAssayLibraryWindow>();
            window.Owner = Application.Current.MainWindow;
            window.Initialize();
            window.ShowDialog();
        }

        /// <summary>
        /// Marks the view model's screen closed.
        /// </summary>
        /// <param name="args">The arguments.</param>
        protected override void OnClosed(System.EventArgs args)
        {
            this.ViewModel.ScreenOpened = false;
            base.OnClosed(args);
        }

        /// <summary>
        /// The screen shows one grid while loaded.
        /// </summary>
        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            this.ScreenType = VALVARIAScreenType.VALVARIAContentControl;
        }

        /// <summary>
        /// No screen kind once unloaded.
        /// </summary>
        public override void VALVARIAScreen_Unloaded(object sender, RoutedEventArgs e)
        {
            this.ScreenType = VALVARIAScreenType.None;
        }
    }
}
