namespace BelneLia.TorroRex.BasicScreens
{
    using System.Windows;
    using System.Windows.Media;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.Visualisation.CommonShell;

    /// <summary>
    /// Screen of the component manager node: a read-only grid of the pure components.
    /// </summary>
    public class VALVARIAComponentManagerScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// Gets the key the screen's factory is registered under.
        /// </summary>
        public static string FactoryKey
        {
            get { return "VALVARIA.ComponentManagerScreenFactory"; }
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        public VALVARIAComponentManagerViewModel ViewModel { get; set; }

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

            this.ViewModel = subject.ViewModel as VALVARIAComponentManagerViewModel;
            this.Header = this.ViewModel.Name;
            this.ViewModel.ScreenOpened = true;
            VALVARIALibraryDescriptionGridControl view = new VALVARIALibraryDescriptionGridControl() { ViewModel = this.ViewModel };
            view.SetGridBinding("ViewModel.Table");
            this.Content = view;
            this.Background = new SolidColorBrush(Color.FromRgb(239, 243, 255));
            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
            this.Focusable = false;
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
