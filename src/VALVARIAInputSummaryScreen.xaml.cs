/*
 * Hosts the input data of one assay (input summary, pure component and distillation data sections)
 * and keeps it in step with events from the rest of the shell. InitializeScreen chooses the
 * content from the assay: a read-only library control, the editable control, or no control yet for
 * a library assay already marked for editing, where the EnableEdit command is queued instead.
 * OnEnableEdit later swaps the read-only control for the editable one and repoints ViewModel and
 * the screen subject. Most event handlers first check that the event concerns this screen's assay
 * or case, then forward the work to whichever control is shown. Closing unsubscribes the handlers,
 * lets each section close, clears the view model data and nulls ViewModel, and Closed queues a
 * garbage collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex;
namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Screen showing the input data of an assay.
    /// </summary>
    internal class VALVARIAInputSummaryScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// Commands are created before any binding can read them. Closing and Closed are hooked for
        /// the whole lifetime of the screen, though the Closing handler removes itself when it
        /// clears a VALVARIAInputModel.
        /// </summary>
        public VALVARIAInputSummaryScreen()
        {
            InitializeCommands();

            Closing += VALVARIAInputSummaryScreen_Closing;
            Closed += VALVARIAInputSummaryScreen_Closed;
        }

        public override void VALVARIAScreen_Loaded(object sender, RoutedEventArgs e)
        {
            // The base load runs first. The characterize button refresh is then published with the
            // current view model attached.
            base.VALVARIAScreen_Loaded(sender, e);

            EventAggregator.GetEvent<VALVARIARefreshCharacterizeButtonEvent>().Publish(
                new VALVARIARefreshCharacterizeButtonEventArgs()
                {
                    AttachObject = ViewModel
                });

            // Command status is refreshed only while the editable control is shown; the read-only
            // library control and an empty deferred screen skip it.
            var control = this.Content as VALVARIAAssayInputControl;
            if (control != null)
            {
                ViewModel.RunCommand("UpdateCommandStatus");
            }
        }

        private void VALVARIAInputSummaryScreen_Closed(object sender, EventArgs e)
        {
            // Queued at Normal priority, so the collection runs after the Closed event has
            // finished rather than inside it.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                GC.Collect();
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Moves the unit-set subscription when the aggregator is replaced: the handler is removed
        /// from the old one and added to the new one. Closing also removes it from the current
        /// aggregator.
        /// </summary>
        protected override void OnEventAggregatorChanged(IEventAggregator oldValue, IEventAggregator newValue)
        {
            if (oldValue != null)
            {
                oldValue.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
            }

            if (newValue != null)
            {
                newValue.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnHandleGlobalUnitSetChangedEvent);
            }
        }

        /// <summary>
        /// The event arguments are not inspected; any characterization method change refreshes
        /// command status, and only while the editable control is shown.
        /// </summary>
        private void OnCharacterizationMethodChange(VALVARIAAssayCharacterizationMethodChangedEventArgs args)
        {
            var control = this.Content as VALVARIAAssayInputControl;
            if (control == null)
            {
                return;
            }

            if (this.ViewModel != null)
                this.ViewModel.RunCommand("UpdateCommandStatus");
        }

        private void VALVARIAInputSummaryScreen_Closing(object sender, CancelEventArgs e)
        {
            // Removes every handler subscribed in InitializeScreen and the unit-set handler from
            // OnEventAggregatorChanged, so no event reaches the screen after its view model is
            // nulled below.
            EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Unsubscribe(OnHandlePropertyCustomerizationEvent);
            EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnAssayChanged);
            EventAggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Unsubscribe(OnPropertyDetailChanged);
            EventAggregator.GetEvent<VALVARIALibraryAssayEnableEditEvent>().Unsubscribe(OnEnableEdit);

            EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Unsubscribe(OnFocusTab);
            EventAggregator.GetEvent<VALVARIAAssayCharacterizationMethodChangedEvent>().Unsubscribe(OnCharacterizationMethodChange);

            // Let each section control run its own closing step before the view models are cleared
            // below. A library screen whose deferred edit built no control has none to close.
            if (this.ViewModel is VALVARIAFromLibraryInputModel && this.ViewModel != null)
            {
                (this.Content as VALVARIAFromLibraryAssayInputControl)?.InputSummary.Closing();
                (this.Content as VALVARIAFromLibraryAssayInputControl)?.PureComponent.Closing();
                (this.Content as VALVARIAFromLibraryAssayInputControl)?.DistillationData.Closing();
            }
            else if (this.ViewModel != null)
            {
                (this.Content as VALVARIAAssayInputControl).InputSummary.Closing();
                (this.Content as VALVARIAAssayInputControl).PureComponent.Closing();
                (this.Content as VALVARIAAssayInputControl).DistillationData.Closing();
            }

            //close screen
            VALVARIAInputModel model = this.ViewModel as VALVARIAInputModel;
            // Only a VALVARIAInputModel is reset here. The open flags set in InitializeScreen are
            // cleared, then the pure component and distillation view models drop their data before
            // the model itself does.
            if (model != null)
            {
                model.ScreenOpened = false;
                (model.PureComponent as VALVARIAPureComponentViewModel).ScreenOpened = false;
                model.PureComponent.ClearData();
                (model.DistillationData as VALVARIADistillationViewModel).ScreenOpened = false;
                model.DistillationData.ClearData();

                // Detaching here means a repeated Closing does not run this clearing again.
                this.Closing -= VALVARIAInputSummaryScreen_Closing;
                this.ViewModel.ClearData();
            }

            // Undoes the BindingViewModelToChild call made when the control was built, before the
            // screen's own reference is dropped.
            if (this.ViewModel is VALVARIAFromLibraryInputModel && this.ViewModel != null)
            {
                (this.Content as VALVARIAFromLibraryAssayInputControl)?.RemoveBindingViewModelFromChild();
            }
            else if (this.ViewModel != null)
                (this.Content as VALVARIAAssayInputControl).RemoveBindingViewModelFromChild();

            // Cleared only after the controls let go of it.
            this.ViewModel = null;
        }

        /// <summary>
        /// Reacts only when the changed assay ids include this screen's assay. Only Edit and Rename
        /// changes are handled; a Rename refreshes the editable control's options, and the
        /// read-only library control has none.
        /// </summary>
        public void OnAssayChanged(VALVARIAAssayChangeEventArgs arg)
        {
            // Relies on ViewModel being set; Closing unsubscribes this handler before ViewModel
            // becomes null. A parent whose data object is not an assay is ignored.
            if (this.ViewModel.Parent == null)
                return;
            IValvariaAssay assay = this.ViewModel.Parent.GetDataObject() as IValvariaAssay;
            if(assay!=null)
            {
                if(!arg.AssaysID.Contains(assay.uuid))
                {
                    return;
                }
            }
            else
            {
                return;
            }

            // An Edit rebuilds the header exactly as InitializeScreen does, so a parent named
            // "Crude A" gives "Crude A - " followed by the localized input text. Other change
            // types are ignored.
            if (arg.ChangedType.Equals(VALVARIAAssayChangedType.Edit))
            {
                Header = ViewModel.Parent.Name + " - " + VALVARIABasicScreensResource.TextInput;
            }
            else if (arg.ChangedType.Equals(VALVARIAAssayChangedType.Rename))
            {
                (this.Content as VALVARIAAssayInputControl)?.OptionControl.InitializeLightGC();
            }
        }

        public static string FactoryKey
        {
            get
            {
                return VALVARIAScreenFactoryKeys.InputSummaryScreenFactory;
            }
        }

        /// <summary>
        /// Defaults to null. It stays null after Closing and is replaced by OnEnableEdit when a
        /// library assay switches to editing.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register("ViewModel",
            typeof(IValvariaViewModel), typeof(VALVARIAInputSummaryScreen), new PropertyMetadata(null));


        public IValvariaViewModel ViewModel
        {
            get
            {
                return (IValvariaViewModel)GetValue(ViewModelProperty);
            }

            set
            {
                SetValue(ViewModelProperty, value);
            }
        }

        /// <summary>
        /// Expects an InputSummaryScreenSubject whose view model has a parent; the header line
        /// below dereferences both without checking.
        /// </summary>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);

            var screenSubject = screenSubjectOpaque as InputSummaryScreenSubject;

            //Header by parent name + Input
            Header = screenSubject.ViewModel.Parent.Name + " - " +
                                VALVARIABasicScreensResource.TextInput;
            
            // An empty key on the subject leaves the key the base initialization set.
            if (!string.IsNullOrEmpty(screenSubjectOpaque.NavigationGroupKey))
                NavigationGroupKey = screenSubjectOpaque.NavigationGroupKey;
            ViewModel = screenSubject.ViewModel;
            // When the parent's data is not an assay, assay is null and the else branch runs.
            IValvariaAssay assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;
            
            // Library assays open read-only unless input editing was already requested. A library
            // model with editing requested takes the deferred branch below. Any other model is
            // treated as a VALVARIAInputModel.
            if(assay != null && assay.IsFromLibrary && !assay.IsEditInput)
            {
                // This branch expects a VALVARIAFromLibraryInputModel whose sections are the
                // library view model types; the open flags are cleared again only through the
                // Closing path.
                VALVARIAFromLibraryInputModel model = ViewModel as VALVARIAFromLibraryInputModel;
                model.ScreenOpened = true;
                (model.PureComponent as VALVARIAFromLibraryPureComponentViewModel).ScreenOpened = true;
                (model.DistillationData as VALVARIAFromLibraryDistillationViewModel).ScreenOpened = true;

                VALVARIAFromLibraryAssayInputControl control = new VALVARIAFromLibraryAssayInputControl();
                // Each section grid is bound to the same path before the control receives its view
                // model. BindingViewModelToChild then passes it down to the sections, and only the
                // finished control becomes Content.
                control.InputSummary.SetGridBinding("ViewModel.Table");
                control.PureComponent.SetGridBinding("ViewModel.Table");
                control.DistillationData.SetGridBinding("ViewModel.Table");
                control.ViewModel = screenSubject.ViewModel;
                control.BindingViewModelToChild();
                Content = control;
                
                // Run after Content is set, so the status bar reflects the assay shown.
                model.UpdateAssayStatusBar();
            }
            else
            {
                // Library model with editing already requested: no control is built and Content is
                // left as is. The EnableEdit command is queued, so it runs after this method
                // returns and the subscriptions below, including OnEnableEdit, are in place.
                if(this.ViewModel is VALVARIAFromLibraryInputModel && this.ViewModel != null)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ViewModel.RunCommand("EnableEdit");
                    }), DispatcherPriority.Normal);
                }
                else
                {
                    // Any other model is cast as a VALVARIAInputModel and given the editable
                    // control, set up like the library one above.
                    VALVARIAInputModel model = ViewModel as VALVARIAInputModel;
                    model.ScreenOpened = true;
                    (model.PureComponent as VALVARIAPureComponentViewModel).ScreenOpened = true;
                    (model.DistillationData as VALVARIADistillationViewModel).ScreenOpened = true;

                    VALVARIAAssayInputControl control = new VALVARIAAssayInputControl();
                    control.InputSummary.SetGridBinding("ViewModel.Table");
                    control.PureComponent.SetGridBinding("ViewModel.Table");
                    control.DistillationData.SetGridBinding("ViewModel.Table");
                    control.ViewModel = screenSubject.ViewModel;
                    control.BindingViewModelToChild();
                    Content = control;
                    
                    model.UpdateAssayStatusBar();
                }
            }

            // Ties the screen's zoom to a scale transform; OnZoomChanged forwards zoom changes to
            // the sections.
            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);

            // Each subscription here has a matching Unsubscribe in Closing.
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnAssayChanged);
            EventAggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Subscribe(OnPropertyDetailChanged);
            EventAggregator.GetEvent<VALVARIALibraryAssayEnableEditEvent>().Subscribe(OnEnableEdit);
            EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Subscribe(OnHandlePropertyCustomerizationEvent);
            EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Subscribe(OnFocusTab);
            EventAggregator.GetEvent<VALVARIAAssayCharacterizationMethodChangedEvent>().Subscribe(OnCharacterizationMethodChange);
            SetContextRibbon();

            // The screen itself stays out of keyboard focus.
            this.Focusable = false;
        }

        private void OnFocusTab(VALVARIAFocusTabEventArgs obj)
        {
            // A focus request applies only when both view models exist and share the same Type
            // string.
            if(this.ViewModel == null || obj.ViewModel == null)
            {
                return;
            }
            if(!string.Equals(obj.ViewModel.Type, this.ViewModel.Type))
            {
                return;
            }
            if (this.ViewModel.Parent != null && this.ViewModel.Parent.GetDataObject() != null && this.ViewModel.Parent.GetDataObject() as IValvariaAssay != null)
            {
                if(obj.AllAssayNameList == null)
                {
                    return;
                }
                // The assay's uuid must appear in AllAssayNameList, and a null list ignores the
                // request. Only the editable control changes tab; the library control ignores it.
                if(!obj.AllAssayNameList.Contains((this.ViewModel.Parent.GetDataObject() as IValvariaAssay).uuid))
                {
                    return;
                }else
                {
                    if(this.Content is VALVARIAAssayInputControl)
                    {
                        (this.Content as VALVARIAAssayInputControl).SelectTab(obj.TabName);
                    }
                }
            }
        }

        /// <summary>
        /// EnableEdit Assay
        /// </summary>
        /// <param name="args"></param>
        private void OnEnableEdit(VALVARIALibraryAssayEnableEditEventArgs args)
        {
            // Only the assay whose uuid equals args.AssayID switches to editing; a parent that is
            // not an assay ignores the event.
            IValvariaAssay assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;

            if(assay!=null)
            {
                if (!Equals(assay.uuid, args.AssayID))
                    return;
            }
            else
            {
                return;
            }

            // Detach the read-only library control from the view model before it is replaced by
            // the editable control; the deferred edit path of InitializeScreen built none.
            if(this.Content is VALVARIAFromLibraryAssayInputControl)
            {
                (this.Content as VALVARIAFromLibraryAssayInputControl).ViewModel = null;
                (this.Content as VALVARIAFromLibraryAssayInputControl).RemoveBindingViewModelFromChild();
                (this.Content as VALVARIAFromLibraryAssayInputControl).btnEnableEdit = null;
            }

            // The editable view model is the first child of the same parent whose Type is
            // "VALVARIAInputViewModel". If there is no such child, the method stops here.
            var selectedViewModel =
                ViewModel.Parent.Children.FirstOrDefault(
                    v => string.Equals(@"VALVARIAInputViewModel", v.Type));

            if (selectedViewModel == null)
                return;

            // The screen and the new control both take the editable view model; the control is
            // built like the one in InitializeScreen.
            ViewModel = selectedViewModel;
            VALVARIAAssayInputControl control = new VALVARIAAssayInputControl();
            control.InputSummary.SetGridBinding("ViewModel.Table");
            control.PureComponent.SetGridBinding("ViewModel.Table");
            control.DistillationData.SetGridBinding("ViewModel.Table");
            control.ViewModel = selectedViewModel;
            control.BindingViewModelToChild();
            Content = control;

            // The found child is expected to be a VALVARIAInputModel.
            var inputModel = selectedViewModel as VALVARIAInputModel;
            inputModel.UpdateAssayStatusBar(); 

            // The subject is repointed too, so anything reading ScreenSubject later gets the
            // editable model instead of the library one.
            InputSummaryScreenSubject screenSubject = ScreenSubject as InputSummaryScreenSubject;
            
            if(screenSubject!=null)
                screenSubject.ViewModel = selectedViewModel;
        }
        
        #region event_handle

        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            // A screen with no parent case compares against Guid.Empty. So an event whose CaseId
            // is Guid.Empty reaches such screens, while a case id of any real case reaches only
            // screens under that case.
            IValvariaCase parentCase = VALVARIAUtility.GetParentCase(ViewModel);
            Guid caseId = (parentCase == null) ? Guid.Empty : parentCase.uuid;
            if (!Equals(args.CaseId, caseId))
            {
                return;
            }

            // The unit set is reapplied to all three sections of whichever control is shown; a
            // screen with no control does nothing.
            var control = this.Content as VALVARIAAssayInputControl;
            if (control != null)
            {
                control.InputSummary.UpdateGlobalUnitSet();
                control.PureComponent.UpdateGlobalUnitSet();
                control.DistillationData.UpdateGlobalUnitSet();
            }
            else {
                var libControl = this.Content as VALVARIAFromLibraryAssayInputControl;
                if(libControl!=null)
                {
                    libControl.InputSummary.UpdateGlobalUnitSet();
                    libControl.PureComponent.UpdateGlobalUnitSet();
                    libControl.DistillationData.UpdateGlobalUnitSet();
                }
            }
        }
        #endregion

        /// <summary>
        /// Initialize commands
        /// </summary>
        private void InitializeCommands()
        {
            // Both commands can always execute, because their CanExecute methods return true.
            FlipGridCommand = new DelegateCommand<object>(ExecuteFlipGridCommand, CanExecuteFlipGridCommand);
            CommandWriteTemplate = new DelegateCommand<object>(this.ExecuteCommandWriteTemplate, this.CanExecuteCommandWriteTemplate);
        }

        /// <summary>
        /// Command action to execute for FlipGridCommand
        /// </summary>
        public ICommand FlipGridCommand { get; private set; }

        /// <summary>
        /// Command action to determine if FlipGridCommand can execute
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private bool CanExecuteFlipGridCommand(object args)
        {
            return true;
        }

        /// <summary>
        /// Command action to perform for FlipGridCommand
        /// </summary>
        /// <param name="args"></param>
        private void ExecuteFlipGridCommand(object args)
        {
            // Flips the input summary grid of whichever input control is shown.
            VALVARIAInputSummaryControl userControl = (this.Content is VALVARIAAssayInputControl) ?
                (this.Content as VALVARIAAssayInputControl).InputSummary : (this.Content as VALVARIAFromLibraryAssayInputControl)?.InputSummary;
            if (userControl == null)
            {
                return;
            }
            userControl.FilpGrid();
        }

        public ICommand CommandWriteTemplate { get; private set; }

        private bool CanExecuteCommandWriteTemplate(object args)
        {
            return true;
        }

        private void ExecuteCommandWriteTemplate(object args)
        {
            // All three sections write into one table, which is saved as a single template file.
            // Either input control's sections write it: the library ones derive from the editable.
            VALVARIASerializableTable table = new VALVARIASerializableTable();
            var control = this.Content as VALVARIAAssayInputControl;
            var libControl = this.Content as VALVARIAFromLibraryAssayInputControl;
            if (control == null && libControl == null)
            {
                return;
            }
            (control != null ? control.InputSummary : libControl.InputSummary).WriteTemplate(table);
            (control != null ? control.PureComponent : libControl.PureComponent).WriteTemplate(table);
            (control != null ? control.DistillationData : libControl.DistillationData).WriteTemplate(table);
            
            // The table is written as XML by DataContractSerializer. FileMode.Create replaces any
            // existing template file at SystemEnvironment.AssayTemplateFilePath.
            DataContractSerializer formatter = new DataContractSerializer(typeof(VALVARIASerializableTable));
            FileStream outStream = new FileStream(SystemEnvironment.AssayTemplateFilePath, FileMode.Create, FileAccess.Write);
            formatter.WriteObject(outStream, table);
            outStream.Close();
        }


        /// <summary>
        /// Returns the current value, which is null after Closing and the editable model after
        /// OnEnableEdit.
        /// </summary>
        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }

        /// <summary>
        /// This happens when one of the children has been 
        /// modified..
        /// </summary>
        /// <param name="args"></param>
        private void OnPropertyDetailChanged(VALVARIAPropertyDetailChangedEventArgs args)
        {
            // Not filtered by assay: any property detail change rebuilds this screen's data.
            if(this.ViewModel != null)
                this.ViewModel.BuildData();
        }

        /// <summary>
        /// When zoom is changed, update InputSummary, DistillationData and PureComponent.
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        protected override void OnZoomChanged(double oldValue, double newValue)
        {
            // The base handles the screen's own zoom first. The old and new values are then passed
            // to each non-null section of the editable control.
            base.OnZoomChanged(oldValue, newValue);

            VALVARIAAssayInputControl control = Content as VALVARIAAssayInputControl;
            if (control != null)
            {
                if (control.InputSummary != null)
                    control.InputSummary.OnZoomChanged(oldValue, newValue);
                if (control.DistillationData != null)
                    control.DistillationData.OnZoomChanged(oldValue, newValue);
                if (control.PureComponent != null)
                    control.PureComponent.OnZoomChanged(oldValue, newValue);
            }
            else {
                // Otherwise the read-only library control, if shown; the deferred edit path of
                // InitializeScreen has no control until the edit switch supplies one.
                VALVARIAFromLibraryAssayInputControl libControl = Content as VALVARIAFromLibraryAssayInputControl;
                if (libControl == null)
                    return;
                if (libControl.InputSummary != null)
                    libControl.InputSummary.OnZoomChanged(oldValue, newValue);
                if (libControl.DistillationData != null)
                    libControl.DistillationData.OnZoomChanged(oldValue, newValue);
                if (libControl.PureComponent != null)
                    libControl.PureComponent.OnZoomChanged(oldValue, newValue);
            }
        }

        /// <summary>
        /// Only Add, Import and Remove refresh the property source; other change types are ignored.
        /// </summary>
        private void OnHandlePropertyCustomerizationEvent(VALVARIAPropertyCustomizationEventArgs args)
        {
            if (args.ChangeType == VALVARIAPropertyCustomerizationType.Add ||
                args.ChangeType == VALVARIAPropertyCustomerizationType.Import ||
                args.ChangeType == VALVARIAPropertyCustomerizationType.Remove)
            {
                // The control type is checked when the queued action runs, not when the event
                // arrives. A control swapped in by OnEnableEdit in the meantime is therefore the
                // one refreshed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if(this.Content is VALVARIAAssayInputControl)
                    {
                        (this.Content as VALVARIAAssayInputControl).UpdatePropertySource();
                    }
                    else if(this.Content is VALVARIAFromLibraryAssayInputControl)
                    {
                        (this.Content as VALVARIAFromLibraryAssayInputControl).UpdatePropertySource();
                    }
                }), DispatcherPriority.Normal);
            }
        }
    }
}
