/*
 * Hosts the molecular characterization view for one assay as a shell screen. InitializeScreen
 * takes the view model from the screen subject, links it to the assay, and shows either the shared
 * characterization control or a text notice when the assay does not use the MC method. It then
 * subscribes to aggregator events for assay changes, unit set changes, tab focus requests and
 * fluid package changes, and drops those subscriptions when the screen is closed. Assay change
 * events mark the view model dirty. UpdateViewModelData, which also runs on Loaded, rebuilds
 * grids, puts back the control or the notice and moves focus between tabs.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Core;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.BasicScreens
{
    internal class VALVARIAMolecularCharacterizationScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// Created once per screen and reused: UpdateViewModelData swaps this same instance back in
        /// place of the notice grid instead of building a new control.
        /// </summary>
        private VALVARIAMolecularCharacterizationControl _screenContentControl = new VALVARIAMolecularCharacterizationControl();
        
        public VALVARIAMolecularCharacterizationScreen()
        {
        }

        /// <summary>
        /// Constant key equal to the class name; it is static, so it can be read without an
        /// instance.
        /// </summary>
        public static string FactoryKey
        {
            get
            {
                return "VALVARIAMolecularCharacterizationScreen";
            }
        }

        /// <summary>
        /// Set from the screen subject in InitializeScreen; every event handler below reads it, and
        /// GetViewModel returns it.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);

            //Get ScreenSubject
            VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
            //Get ViewModel
            ViewModel = screenSubject.ViewModel;
            this.Header = screenSubject.ViewModel.Parent.Name + " - " + "Molecular Methods";
                        
            ((VALVARIAMolecularCharacterizationViewModel)ViewModel).ScreenOpened = true;
            // The steps that follow need the concrete molecular characterization view model, and
            // the assay is taken from the data object of its parent.
            VALVARIAMolecularCharacterizationViewModel characterizeViewModel = (VALVARIAMolecularCharacterizationViewModel)ViewModel;
            IValvariaAssay assay = characterizeViewModel.Parent.GetDataObject() as IValvariaAssay;
            characterizeViewModel.Assay = assay;
            // An assay already past the Raw status opens with changed input: for example, an
            // Evaluated or Regressed assay gets IsInputChanged true here.
            if (characterizeViewModel.Assay != null && characterizeViewModel.Assay.Description.Status != ValvariaAssayStatus.Raw)
            {
                characterizeViewModel.IsInputChanged = true;
            }
            // SetAssayToChildren and BuildData (the tab parts' data, the regression grid's among
            // them) run before the control is shown and bound. Otherwise the notice replaces it,
            // and a later dirty update can swap the control back in.
            if (assay != null && assay.MolecularCharacterization)
            {
                characterizeViewModel.SetAssayToChildren();
                characterizeViewModel.BuildData();
                this.Content = this._screenContentControl;
                this._screenContentControl.DataContext = ViewModel;
            }
            else
            {
                // Fallback content when there is no assay or MolecularCharacterization is off: a
                // stretched grid holding a centered notice. UpdateViewModelData builds the same
                // notice again.
                Grid container1 = new Grid();
                container1.HorizontalAlignment = HorizontalAlignment.Stretch;
                container1.VerticalAlignment = VerticalAlignment.Stretch;
                TextBlock text = new TextBlock { Text = "This assay is not using MC method!", FontSize = 20 };
                text.HorizontalAlignment = HorizontalAlignment.Center;
                text.VerticalAlignment = VerticalAlignment.Center;
                container1.Children.Add(text);
                this.Content = container1;
            }
            
            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
            SetContextRibbon();

            this.Focusable = false;
            // Each subscription here has a matching Unsubscribe in the Closed handler; both
            // OnFocusTab overloads are subscribed, one for each focus event type.
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(this.OnHandleAssayChangedEvent);
            EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(this.OnHandleGlobalUnitSetChangedEvent);
            EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Subscribe(this.OnFocusTab);
            EventAggregator.GetEvent<VALVARIAFocusTabEventParameterTab>().Subscribe(this.OnFocusTab);
            EventAggregator.GetEvent<AFAMHYSYSFluidPackageEvent>().Subscribe(this.OnHandleHYSYSFluidPackageChangedEvent);
            // WPF can raise Loaded more than once, and each time it runs UpdateViewModelData to
            // refresh grids and content.
            this.Loaded += VALVARIAMolecularCharacterizationScreen_Loaded;
            this.Closed += new System.EventHandler(VALVARIAMolecularCharacterizationScreen_Unloaded);
        }

        /// <summary>
        /// When the fluid package event arrives, the regress-or-evaluate command re-queries its
        /// CanExecute so that bound buttons update their enabled state.
        /// </summary>
        private void OnHandleHYSYSFluidPackageChangedEvent(AFAMHYSYSFluidPackageEventArgs args)
        {
            ((ViewModel as VALVARIAMolecularCharacterizationViewModel).RegressOrEvaluationCommand as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Clearing ScreenOpened stops OnHandleAssayChangedEvent from calling UpdateViewModelData
        /// for this view model after the screen closes.
        /// </summary>
        protected override void OnClosed(EventArgs args)
        {
            if(ViewModel != null)
            {
                (ViewModel as VALVARIAMolecularCharacterizationViewModel).ScreenOpened = false;
            }
            base.OnClosed(args);
        }

        public override IValvariaViewModel GetViewModel()
        {
            return this.ViewModel;
        }
        /// <summary>
        /// Rebuilds only for the case that owns this view model. For example, a screen with no
        /// parent case compares against Guid.Empty, so it reacts only to events whose CaseId is
        /// Guid.Empty.
        /// </summary>
        public void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            IValvariaCase parentCase = VALVARIAUtility.GetParentCase(ViewModel);
            Guid caseId = parentCase == null ? Guid.Empty : parentCase.uuid;
            if (!object.Equals(args.CaseId, caseId)) return;
            ViewModel.BuildData();
        }
        /// <summary>
        /// Hooked to Closed rather than Unloaded, so the subscriptions stay active while the screen
        /// is open, even when it is out of the visual tree.
        /// </summary>
        private void VALVARIAMolecularCharacterizationScreen_Unloaded(object sender, EventArgs e)
        {
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(this.OnHandleAssayChangedEvent);
            EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(this.OnHandleGlobalUnitSetChangedEvent);
            EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Unsubscribe(this.OnFocusTab);
            EventAggregator.GetEvent<VALVARIAFocusTabEventParameterTab>().Unsubscribe(this.OnFocusTab);
            EventAggregator.GetEvent<AFAMHYSYSFluidPackageEvent>().Unsubscribe(this.OnHandleHYSYSFluidPackageChangedEvent);
        }

        void VALVARIAMolecularCharacterizationScreen_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateViewModelData();
        }
        // Brings the residual and summary tab forward for the assays named in the event.
        void OnFocusTab(VALVARIAFocusTabEventArgs arg)
        {
             // Focus moves only when this screen belongs to an assay, the event comes from a
             // molecular characterization view model, and the assay's uuid is in AllAssayNameList.
             if (ViewModel == null || arg.ViewModel == null)
            {
                return;
            }
            if (!(ViewModel.Parent != null && ViewModel.Parent.GetDataObject() != null) || !(ViewModel.Parent.GetDataObject() as IValvariaAssay != null)) return;
            bool isMCVM = arg.ViewModel is VALVARIAMolecularCharacterizationViewModel;
            if (!isMCVM) return;
            if (arg.AllAssayNameList == null) return;
            if (!arg.AllAssayNameList.Contains((ViewModel.Parent.GetDataObject() as IValvariaAssay).uuid)) return;
            (this.Content as VALVARIAMolecularCharacterizationControl).FocusOnResidualAndSummaryTab();
        }
        /// <summary>
        /// Same checks as the overload above, but it moves to the parameters tab and is raised by
        /// the parameter-tab event type.
        /// </summary>
        void OnFocusTab(VALVARIAFocusTabEventParameterTabArgs arg)
        {
            if (ViewModel == null || arg.ViewModel == null)
            {
                return;
            }
            if (!(ViewModel.Parent != null && ViewModel.Parent.GetDataObject() != null) || !(ViewModel.Parent.GetDataObject() as IValvariaAssay != null)) return;
            bool isMCVM = arg.ViewModel is VALVARIAMolecularCharacterizationViewModel;
            if (!isMCVM) return;
            if (arg.AllAssayNameList == null) return;
            if (!arg.AllAssayNameList.Contains((ViewModel.Parent.GetDataObject() as IValvariaAssay).uuid)) return;
            (this.Content as VALVARIAMolecularCharacterizationControl).FocusOnParametersTab();
        }
        /// <summary>
        /// Reacts only when this screen's assay uuid is in AssaysID. Editor and AssayEditor changes
        /// mark the view model dirty with IsInputChanged false, and PropertyEditor changes set it
        /// true. The calculation end and success types change neither flag. For every matching
        /// type, the regression status flag is copied from the assay.
        /// </summary>
        void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs arg)
        {
            // return if no assay changed
            if (arg.AssaysID == null || arg.AssaysID.Count == 0) return;
            // return if the current screen's view model is not attached by assay
            if (!(ViewModel != null && ViewModel.Parent != null) || !(ViewModel.Parent as VALVARIAAssayViewModel != null)) return;
            IValvariaAssay assay = (ViewModel.Parent as VALVARIAAssayViewModel).GetDataObject() as IValvariaAssay;
            if (assay == null) return;
            // return if the current method is not in the argument, that means it hasn't been affected, so no need to update any data
            if (!arg.AssaysID.Contains(assay.uuid)) return;
            VALVARIAMolecularCharacterizationViewModel mcViewModel = ViewModel as VALVARIAMolecularCharacterizationViewModel;
            switch (arg.ChangedType)
            {
                case VALVARIAAssayChangedType.Editor:
                case VALVARIAAssayChangedType.AssayEditor:
                    ViewModel.IsDirty = true;
                    mcViewModel.IsInputChanged = false;
                    break;
                case VALVARIAAssayChangedType.PropertyEditor:
                    ViewModel.IsDirty = true;
                    mcViewModel.IsInputChanged = true;
                    break;
                case VALVARIAAssayChangedType.EvaluateCalculationEnd:
                    break;
                case VALVARIAAssayChangedType.RegressCalculationEnd:
                    break;
                case VALVARIAAssayChangedType.EvaluateSuccessfully:
                    break;
                case VALVARIAAssayChangedType.RegressSuccessfully:
                    break;
            }
            mcViewModel.RegressStatusFlag = assay.MolChar.RegStatusFlag;
            // A closed screen skips the refresh, and its dirty flag stays set until the next
            // UpdateViewModelData.
            if (mcViewModel.ScreenOpened)
            UpdateViewModelData();
        }
        /// <summary>
        /// First refills the grids. Then, if the view model is dirty and the assay uses MC, it
        /// rebuilds data and puts the control back; an assay without MC gets the notice instead.
        /// </summary>
        void UpdateViewModelData()
        {
            // return if the current screen's view model is not correct one
            VALVARIAMolecularCharacterizationViewModel viewModel = ViewModel as VALVARIAMolecularCharacterizationViewModel;
            IValvariaAssay assay = (ViewModel.Parent as VALVARIAAssayViewModel).GetDataObject() as IValvariaAssay;
            if (viewModel != null)
            {

                if (viewModel.MCResidualAndSummaryGridControlViewModel != null)
                {
                    //for Fpc the 'Character' event is not response
                    //but we need data of Residual, so recalculate it here
                    DataTable Table = viewModel.MCResidualAndSummaryGridControlViewModel.Table;
                    // An empty residual table is rebuilt here, and the status flag follows the
                    // assay status: Raw gives 1, Evaluated or Regressed gives 2, and any other
                    // status keeps the current flag.
                    if (Table == null || Table.Rows == null || Table.Rows.Count == 0)
                    {
                        viewModel.MCResidualAndSummaryGridControlViewModel.BuildData();
                        //refresh MC status flag
                        if (assay.Description.Status == ValvariaAssayStatus.Raw)
                        {
                            viewModel.RegressStatusFlag = 1;
                        }
                        else if (assay.Description.Status == ValvariaAssayStatus.Evaluated || assay.Description.Status == ValvariaAssayStatus.Regressed)
                        {
                            viewModel.RegressStatusFlag = 2;
                        }
                    }

                }
                if (viewModel.MCTabPartSummaryViewModel != null)
                {
                    // The summary tab is rebuilt on every call, unlike the residual grid, which is
                    // rebuilt only when empty.
                    viewModel.MCTabPartSummaryViewModel.BuildData();
                }
            }

            if (viewModel.IsDirty && viewModel.Assay.MolecularCharacterization)
            {
                this.Header = viewModel.Name;
                // Dirty is cleared before the early return below, so a change the view model sent
                // itself is consumed once without a rebuild.
                viewModel.IsDirty = false;

                // When the view model raised the input change itself, the flag is reset and the
                // method returns. This skips the property and parameter checks, the rebuild and
                // the tab focus.
                if (viewModel.IsSendAssayInputChangeEventBySelf)
                {
                    viewModel.IsSendAssayInputChangeEventBySelf = false;
                    return;
                }
                else
                {
                    // For changes from elsewhere, the regression grid's selected properties and
                    // the assay's regressed parameters are checked again against the new input,
                    // using the unit table resolved from the container.
                    viewModel.MCRegressionGridViewModel.CheckSelectedPropertyListAfterAssayInputChanged();
                    IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                    AFAMMCDataPointsAndRegresseParameterCheck.CheckRegressedParametersAfterAssayInputChanged(viewModel.Assay, unitTable);
                }
                
                // Data changed: show the control again and focus its input tab.
                if (!(this.Content as VALVARIAMolecularCharacterizationControl == _screenContentControl))
                {
                    // When the notice was showing, the control view models are recreated for the
                    // assay and the control is rebound before it replaces the notice.
                    viewModel.InitializeControlViewModels(viewModel.Assay);
                    this._screenContentControl.DataContext = viewModel;
                    this.Content = this._screenContentControl;
                    viewModel.BuildData();
                }
                else
                {
                    viewModel.BuildData();
                }
 
                // The input tab gets focus unless the assay's MC status is NotAnalyzed.
                if (assay.Description.MCStatus != VALVARIAAssayMCStatus.NotAnalyzed)
                {
                    (this.Content as VALVARIAMolecularCharacterizationControl).FocusOnInputTab();
                }
                
            }
            else if (!viewModel.Assay.MolecularCharacterization)
            {
                // Bindings on the hidden control are cleared while the notice is shown; a later
                // dirty update with MC on sets DataContext on it again.
                BindingOperations.ClearAllBindings(_screenContentControl);
                Grid container1 = new Grid();
                container1.HorizontalAlignment = HorizontalAlignment.Stretch;
                container1.VerticalAlignment = VerticalAlignment.Stretch;
                TextBlock text = new TextBlock { Text = "This assay is not using MC method!", FontSize = 20 };
                text.HorizontalAlignment = HorizontalAlignment.Center;
                text.VerticalAlignment = VerticalAlignment.Center;
                container1.Children.Add(text);
                this.Content = container1;
            }
        }

        /// <summary>
        /// Runs the base load handling first, then publishes with this screen's view model as
        /// AttachObject so that listeners know which view model the refresh is for.
        /// </summary>
        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            base.VALVARIAScreen_Loaded(sender, e);
            //Publish VALVARIARefreshCharacterizeButtonEvent for refresh characterize button state
            EventAggregator.GetEvent<VALVARIARefreshCharacterizeButtonEvent>()
                .Publish(new VALVARIARefreshCharacterizeButtonEventArgs() { AttachObject = ViewModel });
        }
    }
}
