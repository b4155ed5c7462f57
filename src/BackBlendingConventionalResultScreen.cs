/*
 * Hosts the characterization result screen in the shell and ties it to the assay's lifetime.
 * InitializeScreen sets the header from the parent's name, marks each child view model as on
 * screen, builds a BackBlendingConventionalResultControl through Unity, binds its grids and
 * subscribes to assay changes. Loading rebuilds dirty data and refreshes the characterize button,
 * zoom changes reach the heavy stream grid, and closing unsubscribes and clears the on-screen
 * flags. InitializeScreen must run first, since the other handlers read ViewModel and OnClosed
 * casts it without a check.
 */
using System;
using System.Text;
using System.Windows;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens {
    /// <summary>
    /// Represents a content control that host VALVARIA Basic Screen.
    /// </summary>
    public class BackBlendingConventionalResultScreen : VALVARIABasicScreen {

        public static string FactoryKey { get { return "BackBlendingConventionalResultScreenFactory"; } }

        public IValvariaViewModel ViewModel { get; set; }

        /// <summary>
        /// The subject must be a VALVARIAScreenSubject with a view model. The exception for a
        /// missing view model is thrown before the try, so it reaches the caller rather than the
        /// message box.
        /// </summary>
        public override void InitializeScreen(IUnityContainer container, global::BelneLia.Visualisation.CommonShell.ScreenSubject screenSubjectOpaque, global::BelneLia.Visualisation.CommonShell.ScreenState screenState) {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            // A subject of another type becomes null, and the next line then throws outside the
            // try.
            VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;

            if (screenSubject.ViewModel == null)
                throw new Exception();

            try {
                // Example: a parent named "Blend 1" gives "Blend 1 - " followed by the localized
                // characterization text.
                this.Header = screenSubject.ViewModel.Parent.Name + " - " + VALVARIABasicScreensResource.TextCharacterization;
                this.SetContextRibbon();

                BackBlendingConventionalResultViewModel vm = screenSubject.ViewModel as BackBlendingConventionalResultViewModel;

                // This is kept even when the view model is of another type, so Loaded still uses
                // it though no control is built.
                this.ViewModel = screenSubject.ViewModel;

                if (vm != null) {
                    if (vm.Children != null && vm.Children.Count > 0) {
                        // Each child must be a VALVARIABasicViewModel; any other type makes the
                        // assignment throw, which the catch reports.
                        foreach (var child in vm.Children) {
                            (child as VALVARIABasicViewModel).ScreenOpened = true;
                        }
                    }

                    BackBlendingConventionalResultControl backconvCtrl = new BackBlendingConventionalResultControl();
                    // BuildUp fills the control's [Dependency] properties, UnityContainer and
                    // EventAggregator, from the container.
                    this.UnityContainer.BuildUp(backconvCtrl);
                    // Setting ViewModel runs the control's callback, which sets the DataContext,
                    // the grids' child view models and the extra tabs.
                    backconvCtrl.ViewModel = vm;
                    this.ViewModel = vm;
                    this.Content = backconvCtrl;
                    backconvCtrl.HeavyStreamResultGrid.SetGridBinding("ViewModel.Table");
                    backconvCtrl.MessageGrid.SetGridBinding("ViewModel.Table");
                    vm.UpdateAssayStatusBar();

                    // Only this branch subscribes, while OnClosed always unsubscribes.
                    this.EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(this.OnAssayChanged);
                }

                VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
                this.Focusable = false;
                this.AllowDocking = true;
                this.AllowFloating = true;
            }
            catch (Exception ex) {
                // The error is shown, not rethrown, so the screen opens with whatever was set
                // before the failure.
                var sb = new StringBuilder();
                sb.Append(ex.Message);
                sb.Append(Environment.NewLine);
                sb.Append(ex.StackTrace);
                if (ex.InnerException != null) {
                    sb.Append(Environment.NewLine);
                    sb.Append(ex.InnerException.Message);
                    sb.Append(ex.InnerException.StackTrace);
                }
                MessageBox.Show(sb.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }

        void OnAssayChanged(VALVARIAAssayChangeEventArgs args) {
            var vm = ViewModel as BackBlendingConventionalResultViewModel;
            if (vm != null) {
                var ass = vm.Parent.GetDataObject() as IValvariaAssay;
                // Events for other assays are ignored; a match rebuilds the header from the
                // current parent name and refreshes the status bar.
                if (ass != null && args.AssaysID.Contains(ass.uuid)) {
                    this.Header = ViewModel.Parent.Name + " - " + VALVARIABasicScreensResource.TextCharacterization;
                    vm.UpdateAssayStatusBar();
                }
            }
        }

        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e) {
            base.VALVARIAScreen_Loaded(sender, e);

            try {
                if (this.ViewModel != null) {
                    // Data is rebuilt only when marked dirty, but the button refresh is published
                    // on every load.
                    if (this.ViewModel.IsDirty) {
                        this.ViewModel.BuildData();
                    }
                    this.EventAggregator.GetEvent<VALVARIARefreshCharacterizeButtonEvent>().Publish(new VALVARIARefreshCharacterizeButtonEventArgs() { AttachObject = ViewModel });
                }
            }
            catch (Exception ex) {
                var sb = new StringBuilder();
                sb.Append(ex.Message);
                sb.Append(Environment.NewLine);
                sb.Append(ex.StackTrace);
                if (ex.InnerException != null) {
                    sb.Append(Environment.NewLine);
                    sb.Append(ex.InnerException.Message);
                    sb.Append(ex.InnerException.StackTrace);
                }
                MessageBox.Show(sb.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }
      
        protected override void OnZoomChanged(double oldValue, double newValue) {
            base.OnZoomChanged(oldValue, newValue);
            var conv = this.Content as BackBlendingConventionalResultControl;
            if (conv != null) {
                // Only the heavy stream grid follows the zoom; the message grid is not told.
                if (conv.HeavyStreamResultGrid != null) conv.HeavyStreamResultGrid.OnZoomChanged(oldValue, newValue);
            }
        }

        protected override void OnClosed(EventArgs args) {
            this.EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(this.OnAssayChanged);
            // ViewModel must be a BackBlendingConventionalResultViewModel here, as the cast is not
            // checked.
            if((this.ViewModel as BackBlendingConventionalResultViewModel).Children != null && (this.ViewModel as BackBlendingConventionalResultViewModel).Children.Count > 0) {
                foreach(var child in (this.ViewModel as BackBlendingConventionalResultViewModel).Children) {
                    (child as VALVARIABasicViewModel).ScreenOpened = false;
                }
            }
        }
    }
}
