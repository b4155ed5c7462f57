/*
 * Hosts a user assay library as a screen: it takes its view model from the screen subject, puts a
 * VALVARIAUserAssayLibraryControl bound to that view model into Content, and sets the tab header
 * from the view model's LibraryConfig. InitializeScreen subscribes to the custom library reload
 * and global unit set changed events, and OnClosed unsubscribes from both, so handlers act only
 * while the screen is open. A reload refreshes the header and rebuilds the view model data. A unit
 * set change runs a view model command by name. Loading and unloading switch the screen type and
 * hide the export option.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;

using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAUserAssayLibraryScreen : VALVARIABasicScreen
    {
        #region Fields and Constructor

        /// <summary>
        /// Registered with a default of true, but VALVARIAScreen_Loaded sets it to false, so a
        /// loaded screen reports false unless something sets it again afterwards.
        /// </summary>
        public static readonly DependencyProperty ExportVisibleProperty
            = DependencyProperty.Register("ExportVisible", typeof(bool), typeof(VALVARIAUserAssayLibraryScreen), new UIPropertyMetadata(true));

        /// <summary>
        /// Declared new, so this static key hides the base class's FactoryKey for code that names
        /// this type.
        /// </summary>
        public new static string FactoryKey { get { return "VALVARIA.UserAssayLibraryScreenFactory"; } } // !Localize

        #endregion

        #region Methods
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            InitializeCommands();
            // The subject must be a VALVARIAScreenSubject holding a
            // VALVARIAUserAssayLibraryViewModel; otherwise ViewModel is null and the next lines
            // throw.
            VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
            // The inherited NavigationGroupKey is kept unless the subject supplies a non-empty
            // one.
            if (!string.IsNullOrEmpty(screenSubjectOpaque.NavigationGroupKey)) NavigationGroupKey = screenSubjectOpaque.NavigationGroupKey;
            ViewModel = screenSubject.ViewModel as VALVARIAUserAssayLibraryViewModel;
            LibraryConfig libraryConfig = ViewModel.GetDataObject() as LibraryConfig;

            if (libraryConfig != null)
            {
                // Header shows the custom library title followed by the library name.
                Header = VALVARIABasicScreensResource.TabHeaderCustomLibrary + " - " + libraryConfig.Name;
            }

            // A view model without a parent gets no usable screen, so a close is queued at
            // ApplicationIdle priority; it runs only after this method and the pending dispatcher
            // work finish, not during initialization.
            if (ViewModel.Parent == null)
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    CloseCurrentScreen();
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }

            // Stays true until OnClosed clears it.
            ViewModel.ScreenOpened = true;
            VALVARIAUserAssayLibraryControl control = new VALVARIAUserAssayLibraryControl();

            control.ViewModel = ViewModel;
            Content = control;

            // UI zoom
            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);

            // Paired with the Unsubscribe in OnClosed; without that, reloads would keep rebuilding
            // data for a closed screen.
            EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(this.OnCustomDataReload);

            Focusable = false;

            EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(this.OnGlobalUnitSetChanged);
        }

        private void CloseCurrentScreen()
        {
            // The close request holds exactly one pane name, derived from this view model's DataId
            // through MakeLegalPaneName.
            List<string> pane_names = new List<string>();
            pane_names.Add(VALVARIABasicViewModel.MakeLegalPaneName(ViewModel.DataId.ToString()));
            EventAggregator.GetEvent<VALVARIACloseScreensEvent>().Publish(new VALVARIACloseScreensEventArgs() { PaneNames = pane_names });
        }

        private void OnGlobalUnitSetChanged(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            // The event arguments are not used; the view model command named here does the
            // rebuild, with a null parameter.
            ViewModel.RunCommand("BuildDataForGlobalUnitSetChanged", null);
        }

        protected override void OnClosed(System.EventArgs args)
        {
            // Both event subscriptions are removed, one before and one after base.OnClosed, and
            // ScreenOpened is cleared.
            EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Unsubscribe(this.OnCustomDataReload);

            ViewModel.ScreenOpened = false;

            base.OnClosed(args);

            EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(this.OnGlobalUnitSetChanged);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs args)
        {
            // Only forwards the closing notice to the grid; the args are never set to cancel.
            VALVARIAUserAssayLibraryControl control = Content as VALVARIAUserAssayLibraryControl;
            control.MainGrid.Closing();
        }

        private void OnCustomDataReload(VALVARIACustomLibraryReloadEventArgs args)
        {
            LibraryConfig libraryConfig = ViewModel.GetDataObject() as LibraryConfig;

            if (libraryConfig != null)
            {
                // On reload, the header is the bare library name, without the custom library
                // prefix used in InitializeScreen, and it is empty when the data object is not a
                // LibraryConfig.
                Header = libraryConfig.Name;
            }
            else
            {
                Header = string.Empty;
            }
            
            if (ViewModel != null)
                ViewModel.BuildData();
        }
        #endregion

        #region Properties

        public VALVARIAUserAssayLibraryViewModel ViewModel { get; set; }

        #endregion

        #region Commands
        private void InitializeCommands()
        {
            // CanExecuteFlipGridCommand always returns true, so the command is always enabled.
            FlipGridCommand = new DelegateCommand<object>(this.ExecuteFlipGridCommand,
                                                                   this.CanExecuteFlipGridCommand);
        }
        public System.Windows.Input.ICommand FlipGridCommand { get; private set; }
        private bool CanExecuteFlipGridCommand(object args)
        {
            return true;
        }

        private void ExecuteFlipGridCommand(object args)
        {
            VALVARIAUserAssayLibraryControl control = Content as VALVARIAUserAssayLibraryControl;

            if (control == null)
            {
                return;
            }
        }
        #endregion

        public bool ExportVisible
        {
            get { return (bool)GetValue(ExportVisibleProperty); }
            set { SetValue(ExportVisibleProperty, value); }
        }

        /// <summary>
        /// Marks the screen as a content control while loaded; VALVARIAScreen_Unloaded resets the
        /// type to None.
        /// </summary>
        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            ScreenType = VALVARIAScreenType.VALVARIAContentControl;
            ExportVisible = false;
        }

        public override void VALVARIAScreen_Unloaded(object sender, RoutedEventArgs e)
        {
            ScreenType = VALVARIAScreenType.None;
        }
    }
}
