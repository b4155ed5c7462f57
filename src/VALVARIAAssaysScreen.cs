/*
 * A composite-shell screen that shows the assays table. InitializeScreen is called with a complete
 * subject. It takes the subject's view model, builds an AssaysControl through the Unity container,
 * binds the control's grid, sets the ribbon and subscribes to five event-aggregator events.
 * OnClosing closes the control, unsubscribes the same five handlers, and has the view model back
 * up its column settings and clear its data. Handlers that touch the grid or the fluid-package
 * settings queue their work on the Dispatcher. The unit-set and fluid-package handlers first drop
 * events whose case id differs from that of this view model's parent case.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Practices.Composite.Presentation.Commands;

using Microsoft.Practices.Unity;
using Microsoft.Practices.Composite.Presentation;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;

using BelneLia.TorroRex.GridControls.Bindings;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAAssaysScreen : VALVARIABasicScreen
    {
        #region Properties

        public static string FactoryKey
        {
            get
            {
               return VALVARIAScreenFactoryKeys.AssaysScreenFactory;
            }

        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize composite screen based on the supplied subject and screenState information.
        /// </summary>
        /// <notes>
        /// We cannot guarantee when the ScreenFactory's BuildScreen method is called that the screen subject
        /// will contain all the information we need to build the screen. Consequently we must do the bulk
        /// of the screen setup in InitializeScreen which is guaranteed to be called with a complete screen
        /// subject.
        /// </notes>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            // The commands are created before the try and before the empty-subject return, so both
            // command properties are set even when setup stops early or fails.
            InitializeCommands();

            // The subject must be a VALVARIAScreenSubject. The null check below is outside the
            // try, so a missing view model reaches the caller instead of the message box.
            VALVARIAScreenSubject valvariaScreenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
            // We can't show this screen properly without a valid view model. 
            if (valvariaScreenSubject.ViewModel == null) { throw new Exception(); }

            try
            {
                // An empty subject returns with no content, no subscriptions and ViewModel left as
                // it was, so the handlers and OnClosing find no control to work on.
                if (valvariaScreenSubject.IsEmpty())
                {
                    return;
                }

                this.Header = valvariaScreenSubject.ViewModel.Name;

                // If the view model is not a VALVARIAAssaysViewModel, this gives null and the next
                // line throws inside the try, which ends in the message box.
                ViewModel = valvariaScreenSubject.ViewModel as VALVARIAAssaysViewModel;
                // This is set back to false in OnClosing.
                ViewModel.ScreenOpened = true;

                AssaysControl ctrl = new AssaysControl();
                // The control is made with new rather than resolved, so BuildUp is what gives it
                // its container dependencies.
                container.BuildUp(ctrl);


                IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
                // In Addin or Standalone run mode, HideFPPanel is called with false and an export
                // item is added; other run modes leave the control as built.
                if (options.RunMode == VALVARIARunMode.Addin || options.RunMode == VALVARIARunMode.Standalone)
                {
                    ctrl.HideFPPanel(false);
                    ctrl.AddExportInpItem();
                }

                ctrl.MainGrid.SetGridBinding("ViewModel.Table");
                // The source is this screen, so the path goes through its ViewModel property;
                // TwoWay writes grid changes to filter-header visibility back to the view model.
                BindingOperations.SetBinding(ctrl.MainGrid.MainGrid, GridControl.FilterHeaderVisibilityProperty,
                    new Binding()
                    {
                        Source = this,
                        Path = new PropertyPath("ViewModel.FilterHeaderVisibility"),
                        Mode = BindingMode.TwoWay,
                    }
                );
                ctrl.ViewModel = ViewModel;
                // OnClosing and the handlers find the control by casting Content, so a failure
                // before this line leaves them with nothing to act on.
                this.Content = ctrl;

                VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);

                // Each Subscribe here is paired with an Unsubscribe of the same method in
                // OnClosing; adding an event means adding to both lists.
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
                EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnHandleGlobalUnitSetChangedEvent);
                EventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Subscribe(OnHandleAssaySummaryChangedEvent);
                EventAggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Subscribe(OnPropertyDetailChanged);
                EventAggregator.GetEvent<AFAMHYSYSFluidPackageEvent>().Subscribe(OnHandleHYSYSFluidPackageChangedEvent);

                SetContextRibbon();

                Focusable = false;
            }
            catch (Exception ex)
            {
                // The text holds the message, a newline and the stack trace, then, if present, a
                // newline and the inner message followed directly by the inner stack trace. The
                // exception is not rethrown, so the screen stays open with whatever setup finished
                // before the failure.
                StringBuilder sb = new StringBuilder();
                sb.Append(ex.Message);
                sb.Append(Environment.NewLine);
                sb.Append(ex.StackTrace);
                if (ex.InnerException != null)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(ex.InnerException.Message);
                    sb.Append(ex.InnerException.StackTrace);
                }

                MessageBox.Show(sb.ToString(), VALVARIAShellResource.Shell_ProductName);
            }
        }

        /// <summary>
        /// The args are not read; any property-detail change rebuilds all of the view model's data.
        /// </summary>
        private void OnPropertyDetailChanged(VALVARIAPropertyDetailChangedEventArgs args)
        {
            if (ViewModel != null)
            {
                ViewModel.BuildData();
            }
        }

        private void OnHandleAssaySummaryChangedEvent(VALVARIAAssaySummaryChangeEventArgs args)
        {
            if (ViewModel != null)
            {
                // The user's filters are saved so they can be put back after the region map is
                // refreshed, as long as they are still valid there.
                string oldRegionFilterItem = ViewModel.RegionFilterItem;
                string oldCountryFilterItem = ViewModel.CountryFilterItem;
                // The map is refreshed first, so the checks below test the old filters against the
                // new regions and countries.
                ViewModel.SetRegionAndCountryInfo();
                // If the old region has gone, both filters reset to their "all" texts. If the
                // region remains but its country has gone, the region is kept and only the country
                // resets.
                if (!ViewModel._RegionsAndCountries.ContainsKey(oldRegionFilterItem))
                {
                    ViewModel.RegionFilterItem = VALVARIAShellResource.TextAllRegions;
                    ViewModel.CountryFilterItem = VALVARIAShellResource.TextAllCountries;
                }
                else
                {
                    ViewModel.RegionFilterItem = oldRegionFilterItem;
                    if (ViewModel._RegionsAndCountries[oldRegionFilterItem].Contains(oldCountryFilterItem))
                    {
                        ViewModel.CountryFilterItem = oldCountryFilterItem;
                    }
                    else
                    {
                        ViewModel.CountryFilterItem = VALVARIAShellResource.TextAllCountries;
                    }
                }

                // The rebuild runs last, after both filter values are settled.
                ViewModel.BuildData();
            }
        }

        /// <summary>
        /// When window is being closed, make unsubscription from the event.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnClosing(CancelEventArgs args)
        {
            // The order here is: close the control, drop the subscriptions, call base.OnClosing,
            // then clean up the view model.
            AssaysControl ctrl = this.Content as AssaysControl;
            if (ctrl != null)
            {
                ctrl.Closing();
            }
            
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
            EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
            EventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Unsubscribe(OnHandleAssaySummaryChangedEvent);
            EventAggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Unsubscribe(OnPropertyDetailChanged);
            EventAggregator.GetEvent<AFAMHYSYSFluidPackageEvent>().Unsubscribe(OnHandleHYSYSFluidPackageChangedEvent);

            base.OnClosing(args);
            // This block runs after base.OnClosing and does not look at args.Cancel.
            if (ViewModel != null)
            {
                // Column settings are backed up before ClearData, which runs after it.
                ViewModel.BackupUserSettingOnOldColumns();
                ViewModel.ScreenOpened = false;
                ViewModel.ClearData();
            }
        }

        /// <summary>
        /// Null until InitializeScreen reaches the cast from the subject's view model.
        /// </summary>
        public VALVARIAAssaysViewModel ViewModel { get; set; }

        private void InitializeCommands()
        {
            // Both commands report that they can always execute.
            FlipGridCommand = new DelegateCommand<object>(
              ExecuteFlipGridCommand, CanExecuteFlipGridCommand);

            GalleryPlotCommand = new DelegateCommand<object>(
                  ExecuteGalleryPlotCommand, CanExecuteGalleryPlotCommand);
        }

        public ICommand FlipGridCommand { get; private set; }

        private bool CanExecuteFlipGridCommand(object args)
        {
            return true;
        }

        private void ExecuteFlipGridCommand(object args)
        {
            AssaysControl ctrl = this.Content as AssaysControl;
            if (ctrl == null)
            {
            }
        }

        public ICommand GalleryPlotCommand { get; private set; }

        private bool CanExecuteGalleryPlotCommand(object args)
        {
            return true;
        }

        private void ExecuteGalleryPlotCommand(object args)
        {
        }

        #endregion

        /// <summary>
        /// Returns the same ViewModel, which is null before setup.
        /// </summary>
        public override IValvariaViewModel GetViewModel() { return ViewModel;}

        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            // The work is queued at Normal priority on this screen's dispatcher, so the view model
            // and grid change on its thread even if the event is published from another one; the
            // handler itself returns before the work runs.
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    List<Guid> ids = args.AssaysID;
                    // An empty id list returns before any view model update or grid re-sort.
                    if (ids.Count == 0)
                    {
                        return;
                    }
                    else if (args.ChangedType == VALVARIAAssayChangedType.CharactorizedAssay)
                    {
                        ViewModel.OnUpdateCharactorizedAssay(ids);
                    }
                    else if (args.ChangedType == VALVARIAAssayChangedType.InputChangedAssay)
                    {
                        ViewModel.OnUpdateInputChangedAssay(ids);
                    }
                    else if (args.ChangedType == VALVARIAAssayChangedType.DeleteAssays)
                    {
                        ViewModel.OnUpdateDeleteAssays(ids);
                    }
                    else if (args.ChangedType == VALVARIAAssayChangedType.AssaysNameChanged)
                    {
                        ViewModel.OnUpdateAssaysName(ids);
                    }
                    else if (args.ChangedType == VALVARIAAssayChangedType.AddNewAssays)
                    {
                        ViewModel.OnUpdateAddNewAssays(ids);
                    }
                    else if (args.ChangedType == VALVARIAAssayChangedType.ReorderAssays)
                    {
                    }

                    // Every non-empty event, whatever its change type, ends here: the grid is
                    // sorted ascending on its first column and the filter visibility of its
                    // columns is synced again.
                    AssaysControl ctrl = this.Content as AssaysControl;
                    if (ctrl != null)
                    {
                        // The column count check keeps Columns[0] from being read on a table with
                        // no columns.
                        if (ctrl.MainGrid.MainGrid.DataSource != null && ctrl.MainGrid.MainGrid.DataSource.Columns.Count > 0)
                            ctrl.MainGrid.MainGrid.SortingInfo.SetSort(ctrl.MainGrid.MainGrid.DataSource.Columns[0], ListSortDirection.Ascending);

                        ctrl.MainGrid.MainGrid.SyncColumnsFilterVisibility();
                    }
                })
                , System.Windows.Threading.DispatcherPriority.Normal
            );
        }

        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            // A view model with no parent case maps to Guid.Empty, so it matches only events whose
            // CaseId is also Guid.Empty.
            IValvariaCase parentCase = VALVARIAUtility.GetParentCase(ViewModel);
            Guid currentCaseId = parentCase == null ? Guid.Empty : parentCase.uuid;
            if (!Equals(args.CaseId, currentCaseId))
            {
                return;
            }
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    AssaysControl ctrl = this.Content as AssaysControl;
                    if (ctrl != null)
                        ctrl.MainGrid.MainGrid.SyncColumnsFilterVisibility();
                })
                ,System.Windows.Threading.DispatcherPriority.Normal
            );
        }

        private void OnHandleHYSYSFluidPackageChangedEvent(AFAMHYSYSFluidPackageEventArgs args)
        {
            IValvariaCase parentCase = VALVARIAUtility.GetParentCase(ViewModel);
            Guid currentCaseId = parentCase == null ? Guid.Empty : parentCase.uuid;
            if (!Equals(args.CaseId, currentCaseId))
            {
                return;
            }
            
            Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Added only rebuilds the fluid-package column setting. Updated and Renamed
                    // share one branch, which passes true for the rename flag only on Renamed,
                    // along with the old name. Deleted removes the package by its old name and
                    // then rebuilds. Table is cast with as, so a table that is not a
                    // BindingDataTable is passed as null.
                    switch (args.ChangeType)
                    {
                        case HYSYSFluidPackageChangeType.CaseFPAdded:
                            if (ViewModel != null)
                            {
                                ViewModel.MakeFluidPackageClmSetting(ViewModel.Table as BindingDataTable);
                            }
                            break;
                        case HYSYSFluidPackageChangeType.CaseFPUpdated:
                        case HYSYSFluidPackageChangeType.CaseFPRenamed:
                            if (ViewModel != null)
                            {
                                ViewModel.UpdateAssayFPWhenCaseFPUpdated(args.FluidPackageID, args.ChangeType == HYSYSFluidPackageChangeType.CaseFPRenamed, args.OldFluidPackageName);
                                ViewModel.MakeFluidPackageClmSetting(ViewModel.Table as BindingDataTable);
                            }
                            break;
                        case HYSYSFluidPackageChangeType.CaseFPDeleted:
                            if (ViewModel != null)
                            {
                                ViewModel.RemoveFPFromAssayWhenFPRemoved(args.OldFluidPackageName);
                                ViewModel.MakeFluidPackageClmSetting(ViewModel.Table as BindingDataTable);
                            }
                            break;
                        default:
                            break;
                    }
                })
                ,System.Windows.Threading.DispatcherPriority.Normal
            );
        }
    }
}
