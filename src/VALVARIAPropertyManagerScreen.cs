namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.Visualisation.CommonShell;
    using Infragistics.Windows.Ribbon;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using Microsoft.Practices.Unity;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// The property manager screen.
    /// </summary>
    internal class VALVARIAPropertyManagerScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// The export visible property.
        /// </summary>
        public static readonly DependencyProperty ExportVisibleProperty =
            DependencyProperty.Register(
                "ExportVisible", typeof(bool), typeof(VALVARIAPropertyManagerScreen), new UIPropertyMetadata(true));

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIAPropertyManagerScreen" /> class.
        /// </summary>
        public VALVARIAPropertyManagerScreen()
        {
            // Commands are created in the constructor so they exist before InitializeScreen and
            // any binding to FlipGridCommand.
            this.InitializeCommands();
        }

        /// <summary>
        /// Gets the factory key.
        /// </summary>
        public static string FactoryKey
        {
            get
            {
                return VALVARIAScreenFactoryKeys.VALVARIAPropertyManagerScreenFactory;
            }
        }

        /// <summary>
        /// Gets the view model.
        /// </summary>
        public VALVARIAPropertyManagerViewModel ViewModel { get; set; }

        /// <summary>
        /// The Method is called to Initialize the Screen
        /// </summary>
        /// <param name="container">An instance of IUnity Container which will be used for injecting the dependencies.</param>
        /// <param name="screenSubjectOpaque">An Instance of Screen Subject associated with the screen.</param>
        /// <param name="screenState">An instance of Screen State associated with the screen.</param>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            var subject = screenSubjectOpaque as VALVARIAPropertyManagerScreenSubject;

            this.Header = VALVARIABasicScreensResource.Text_PropertyManager;

            // The navigation group key is only overridden when the subject supplies a non-empty
            // one; otherwise the base value is kept.
            if (!string.IsNullOrEmpty(screenSubjectOpaque.NavigationGroupKey))
            {
                this.NavigationGroupKey = screenSubjectOpaque.NavigationGroupKey;
            }

            this.ViewModel = subject.ViewModel as VALVARIAPropertyManagerViewModel;
            // Marks the view model as shown until OnClosed resets it.
            this.ViewModel.ScreenOpened = true;
            this.Content = new VALVARIAPropertyManagerControl()
            {
                ViewModel = this.ViewModel
            };

            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);

            // Subscribed only after ViewModel is assigned, because both handlers use it.
            this.EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(this.OnHandleGlobalUnitSetChangedEvent);
            this.EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(this.OnCustomDataReload);

            this.SetContextRibbon();

            this.Focusable = false;
        }

        /// <summary>
        /// Handle Custom Data Reload Event.
        /// </summary>
        /// <param name="args">Custom Data Reload Event Args.</param>
        private void OnCustomDataReload(VALVARIACustomLibraryReloadEventArgs args)
        {
            if (this.ViewModel != null)
            {
                // The reload is requested by command name and is skipped while no view model is
                // set.
                this.ViewModel.RunCommand("ReloadPropertyData", null);
            }
        }

        /// <summary>
        /// Handles the global unit set changed event.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            var document = this.UnityContainer.Resolve<IValvariaDocument>();
            var currentCase = document.GetCurrentCase();
            var currentCaseId = currentCase == null ? Guid.Empty : currentCase.uuid;
            // Only events for the case that is current when the event arrives rebuild data; events
            // for other cases are ignored. With no open case the id compared is Guid.Empty, so
            // only an event whose CaseId is also Guid.Empty passes.
            if (!Equals(args.CaseId, currentCaseId))
            {
                return;
            }

            // Rebuild first so that the filter visibility sync below works on the rebuilt grid
            // data.
            this.ViewModel.BuildData();

            // The control is looked up through Content rather than kept in a field, and the sync
            // is skipped if Content is not a property manager control.
            var control = this.Content as VALVARIAPropertyManagerControl;
            if (control != null)
            {
                control.MainGrid.MainGrid.SyncColumnsFilterVisibility();
            }
        }

        /// <summary>
        /// This method sets the contextual ribbon with property manager specific properties.
        /// </summary>
        public override void SetContextRibbon()
        {
            var document = this.UnityContainer.Resolve<IValvariaDocument>();
            if (document.PropertyManageRibbon != null)
            {
                // Clear first so that repeated calls leave a single property manager ribbon in the
                // contextual list.
                this.ContextualRibbons.Clear();
                ResourceDictionary rd = new ResourceDictionary();
                // A new dictionary is loaded on every call, so the library group is taken from
                // this fresh dictionary each time.
                rd.Source = new Uri("pack://application:,,,/VALVARIA.BasicScreens;Component/PropertyManager/RibbonGroups.xaml");

                if (rd.Contains("LibraryGroup"))
                {
                    var libGroup = rd["LibraryGroup"] as RibbonGroup;

                    if (libGroup != null)
                    {
                        // Bindings inside the ribbon resolve against the main window, not against
                        // this screen.
                        document.PropertyManageRibbon.DataContext = Application.Current.MainWindow;
                        var tab = document.PropertyManageRibbon.Tabs.FirstOrDefault(t => t.Name.Equals("VALVARIATabHome"));
                        if (tab != null)
                        {
                            // Every existing group on the home tab is removed, leaving only the
                            // library group.
                            tab.RibbonGroups.Clear();
                            tab.RibbonGroups.Add(libGroup);
                        }

                        // The ribbon is added even when no home tab is found; it then lacks the
                        // library group.
                        this.ContextualRibbons.Add(document.PropertyManageRibbon);
                    }
                }
            }
        }

        /// <summary>
        /// Called when the tab is "closed".
        /// </summary>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnClosed(EventArgs args)
        {
            // Unsubscribe with the same handlers that InitializeScreen subscribed, so a closed tab
            // no longer rebuilds or reloads on unit set or library events.
            this.EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(this.OnHandleGlobalUnitSetChangedEvent);
            this.EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Unsubscribe(this.OnCustomDataReload);
            // Pairs with ScreenOpened = true in InitializeScreen.
            this.ViewModel.ScreenOpened = false;
            base.OnClosed(args);
        }

        #region Initialize Commands

        /// <summary>
        /// Gets the FlipGridCommand
        /// </summary>
        public ICommand FlipGridCommand { get; private set; }

        /// <summary>
        /// Initializes the commands
        /// </summary>
        private void InitializeCommands()
        {
            this.FlipGridCommand = new DelegateCommand<object>(this.ExecuteFlipGridCommand, this.CanExecuteFlipGridCommand);
        }

        /// <summary>
        /// This method checks if the "FlipGrid" command can be executed.
        /// </summary>
        /// <param name="args">Arguments that get passed to the command.</param>
        /// <returns>Always true.</returns>
        private bool CanExecuteFlipGridCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// This method executes the FlipGrid command. It does nothing.
        /// </summary>
        /// <param name="args">Arguments that get passed to the command.</param>
        private void ExecuteFlipGridCommand(object args)
        {
        }

        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether [are we exporting grid visible].
        /// </summary>
        public bool ExportVisible
        {
            get { return (bool)GetValue(ExportVisibleProperty); }
            set { this.SetValue(ExportVisibleProperty, value); }
        }

        /// <summary>
        /// Called when [load method].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            this.ScreenType = VALVARIAScreenType.PropertyManagerScreen;
            // Reset on every load, even though the property already defaults to true.
            this.ExportVisible = true;
        }

        /// <summary>
        /// Called when [unloaded].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        public override void VALVARIAScreen_Unloaded(object sender, RoutedEventArgs e)
        {
            // Cleared on unload and set again in the Loaded handler.
            this.ScreenType = VALVARIAScreenType.None;
        }
    }

    /// <summary>
    /// Provides conversion between library group and sting
    /// This converter is used in the Library Group Visibility ribbon item for toggling its state
    /// between enabled and disabled
    /// </summary>
    public class LibraryGroupEnableConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not an int yields false.
            var val = value as int?;
            // Only the LibraryReview state enables the group; every other state disables it.
            if (val.HasValue && val.Value == (int)EnumValvariaPropertyBasisScreenState.LibraryReview)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: returning UnsetValue means the binding writes nothing back to its
            // source.
            return DependencyProperty.UnsetValue;
        }
    }
}
