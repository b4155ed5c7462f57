/*
 * Hosts an assay's characterization data in a screen whose content is a
 * VALVARIACharacterizationDataControl bound to the view model taken from the screen subject.
 * InitializeScreen builds the header, enables or disables the Flash button, binds the child
 * control, and subscribes to the assay-change, property-customization, property-detail and
 * focus-tab events, while the global unit-set subscription follows the event aggregator through
 * OnEventAggregatorChanged. Each handler first checks that the event concerns this screen, by
 * assay uuid, view model type or parent case id, and then rebuilds data or refreshes the child's
 * sub-controls. Closing removes those subscriptions, closes the three sub-controls, detaches the
 * view model and marks it closed. Zoom changes are passed on to the same three sub-controls.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Infragistics.Windows.DataPresenter;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Composite.Events;
using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// A basic type of screen showing the characterization data of an assay.
    /// </summary>
    public class VALVARIACharacterizationDataScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// Constructs a new instance of a data screen displaying characterization data
        /// </summary>
        public VALVARIACharacterizationDataScreen()
        {
            // The gallery plot command is created at construction, so it exists before
            // InitializeScreen runs; its can-execute check always returns true.
            InitializeCommands();

            // The Closing handler reverses what InitializeScreen sets up: the subscriptions, the
            // child control's binding and the view model's open flag.
            Closing += VALVARIACharacterizationDataScreen_Closing;
        }

        /// <summary>
        /// Override the OnEventAggregatorChanged() method to subscribe to VALVARIAGlobalUnitSetChangedEvent
        /// </summary>
        protected override void OnEventAggregatorChanged(IEventAggregator oldValue, IEventAggregator newValue)
        {
            // When the aggregator is replaced, the handler is removed from the old one and added
            // to the new one, so only the current aggregator delivers unit-set changes; either
            // side may be null.
            if (oldValue != null)
            {
                oldValue.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
            }

            if (newValue != null)
            {
                // subscribe the GlobalUnitSetChangedEvent event
                newValue.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnHandleGlobalUnitSetChangedEvent);
            }
        }

        /// <summary>
        /// Key under which the screen factory registers this screen type.
        /// </summary>
        public static string FactoryKey => VALVARIAScreenFactoryKeys.CharacterizationDataScreenFactory;
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            // The base initialization runs before the subject's view model is read and used.
            base.InitializeScreen(container, screenSubjectOpaque, screenState);

            // screenSubjectOpaque must be a VALVARIAScreenSubject; any other subject leaves
            // screenSubject null and the next line throws.
            VALVARIAScreenSubject screenSubject = screenSubjectOpaque as VALVARIAScreenSubject;
            ViewModel = screenSubject.ViewModel;
            (ViewModel as VALVARIACharacterizationViewModel).SetScreenOpen(true);

            // The header is the parent's name, a dash, then a suffix chosen by IsMolecularMethod;
            // a parent named "A1" on a molecular method gives "A1 - " followed by the molecular
            // characterization text.
            string headerSuffix = (ViewModel as VALVARIACharacterizationViewModel).IsMolecularMethod.Value ? VALVARIABasicScreensResource.TextMolecularCharacterization : VALVARIABasicScreensResource.TextCharacterization;
            Header = screenSubject.ViewModel.Parent.Name + " - " + headerSuffix;

            var childControl = new VALVARIACharacterizationDataControl();

            // The view model is assigned before BindingViewModelToChild runs, because that call
            // binds this view model into the child.
            childControl.ViewModel = ViewModel;

            var assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;
            // The Flash button is enabled only for Flash assays not read from a raw CSV (the
            // control's own rule), and the data object must be an IValvariaAssay here or this
            // line throws.
            if (assay.AssayType == ValvariaAssayType.Flash && !assay.IsFromRawCSV())
                childControl.btnFlashAssay.IsEnabled = true;
            else
                childControl.btnFlashAssay.IsEnabled = false;

            childControl.BindingViewModelToChild();

            // The handlers below read the child back by casting Content, so this assignment must
            // stay a VALVARIACharacterizationDataControl.
            Content = childControl;

            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);

            (ViewModel as VALVARIACharacterizationViewModel).UpdateAssayStatusBar();
            // These four subscriptions are made on each InitializeScreen call, and the Closing
            // handler unsubscribes each of them.
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
            EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Subscribe(OnHandlePropertyCustomerizationEvent);
            EventAggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Subscribe(OnPropertyDetailChanged);
            EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Subscribe(OnFocusTab);

            // add context ribbon
            SetContextRibbon();

            // The screen itself cannot take keyboard focus, which leaves focus to the controls
            // inside the content.
            Focusable = false;
        }

        /// <summary>
        /// Selects a tab in the child only after several checks pass: both view models are present,
        /// they have the same Type, the parent's data object is an IValvariaAssay, and that assay's
        /// uuid is in AllAssayNameList. An event of the same type listing the assay's uuid with
        /// TabName "GC" therefore calls SelectTab("GC"), and any failed check returns without a
        /// change.
        /// </summary>
        private void OnFocusTab(VALVARIAFocusTabEventArgs obj)
        {
            if(ViewModel ==null || obj.ViewModel == null)
            {
                return;
            }
            if (!string.Equals(obj.ViewModel.Type, ViewModel.Type))
            {
                return;
            }

            if(ViewModel.Parent==null || ViewModel.Parent.GetDataObject() == null || !(ViewModel.Parent.GetDataObject() is IValvariaAssay))
            {
                return;
            }

            if (obj.AllAssayNameList == null) return;

            if (!obj.AllAssayNameList.Contains((ViewModel.Parent.GetDataObject() as IValvariaAssay).uuid))
            {
                return;
            }
            if(Content is VALVARIACharacterizationDataControl)
            {
                (Content as VALVARIACharacterizationDataControl).SelectTab(obj.TabName);
            }
        }

        /// <summary>
        /// Every property detail change rebuilds the data, whichever assay it came from; the only
        /// check is that a view model has been assigned.
        /// </summary>
        private void OnPropertyDetailChanged(VALVARIAPropertyDetailChangedEventArgs args)
        {
            if (ViewModel != null)
                ViewModel.BuildData();
        }

        /// <summary>
        /// Reacts to the event of assay being changed
        /// </summary>
        /// <param name="args">Arguments contain ID of changed assays</param>
        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            // Only Parent is checked for null here, so ViewModel must already be set by
            // InitializeScreen.
            if (ViewModel.Parent == null) return;

            var assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;
            // Events that do not list this assay's uuid in AssaysID are ignored.
            if (assay == null || !args.AssaysID.Contains(assay.uuid)) return;

            // A name change sets Header to ViewModel.Name on its own, not the "parent - suffix"
            // form built in InitializeScreen; a data change rebuilds the view model's data, and
            // other change types do nothing.
            if (args.ChangedType == VALVARIAAssayChangedType.Name)
            {
                Header = ViewModel.Name;
            }
            else if (args.ChangedType == VALVARIAAssayChangedType.Data)
            {
                ViewModel.BuildData();
            }
        }

        /// <summary>
        /// Unsubscribe the event aggregator events and release the child control
        /// </summary>
        private void VALVARIACharacterizationDataScreen_Closing(object sender, CancelEventArgs e)
        {
            // This removes the handler from the aggregator current at closing, the one that
            // OnEventAggregatorChanged subscribed.
            EventAggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Unsubscribe(OnHandleAssayChangedEvent);
            EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Unsubscribe(OnHandlePropertyCustomerizationEvent);
            EventAggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Unsubscribe(OnPropertyDetailChanged);
            EventAggregator.GetEvent<VALVARIAFocusTabEvent>().Unsubscribe(OnFocusTab);

            IInputElement lastFocusControl = FocusManager.GetFocusedElement(this);

            // in order to clear PropertyGrid'source

            (this.Content as VALVARIACharacterizationDataControl).CharacterizationProperty.Closing();
            (this.Content as VALVARIACharacterizationDataControl).CharacterizationGCData.Closing();
            (this.Content as VALVARIACharacterizationDataControl).CharacterizationDistillationData.Closing();


            (this.Content as VALVARIACharacterizationDataControl).RemoveBindingViewModelFromChild();
            (this.Content as VALVARIACharacterizationDataControl).ViewModel = null;

            // InitializeScreen set the screen open; closing sets it closed again.
            (ViewModel as VALVARIACharacterizationViewModel).SetScreenOpen(false);
        }

        /// <summary>
        /// Reacts to the event of GlobalUnitSetChangedEvent
        /// </summary>
        /// <param name="args">Arguments contain information for GlobalUnitSetChangedEvent</param>
        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            // dosen't belong to the current case dont modify
            IValvariaCase parentcase = VALVARIAUtility.GetParentCase(ViewModel);
            // A view model without a parent case maps to Guid.Empty, so it reacts only to unit-set
            // events whose CaseId is also Guid.Empty.
            Guid caseId = (parentcase == null) ? Guid.Empty : parentcase.uuid;
            // object.Equals compares the two Guid values, so any case other than this screen's
            // returns early.
            if (!object.Equals(args.CaseId, caseId))
            {
                return;
            }

            // The as-cast with a null check skips the refresh if Content is not the
            // characterization control.
            var characterizeControl = this.Content as VALVARIACharacterizationDataControl;
            if (characterizeControl != null)
            {
                characterizeControl.CharacterizationProperty.UpdateGlobalUnitSet();
                characterizeControl.CharacterizationGCData.UpdateGlobalUnitSet();
                characterizeControl.CharacterizationDistillationData.UpdateGlobalUnitSet();
            }

        }

        /// <summary>
        /// Reacts to the event of property customerization event
        /// </summary>
        /// <param name="args">Arguments contain information for property customerization</param>
        private void OnHandlePropertyCustomerizationEvent(VALVARIAPropertyCustomizationEventArgs args)
        {
            // Characterization list property delete, add or move up event
            if (args.ChangeType == VALVARIAPropertyCustomerizationType.PropertyDelete
                || args.ChangeType == VALVARIAPropertyCustomerizationType.PropertyUp
                || args.ChangeType == VALVARIAPropertyCustomerizationType.PropertyAdd)
            {
                // BeginInvoke queues the property source update on the dispatcher at Normal
                // priority, so it runs after this handler returns rather than inside the event
                // publication; other customization types do nothing.
                Dispatcher.BeginInvoke(
                    new Action(() =>
                    {
                        (this.Content as VALVARIACharacterizationDataControl).UpdatePropertySource();
                    }), DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Wraps the execute and can-execute methods in a DelegateCommand exposed through
        /// GalleryPlotCommand.
        /// </summary>
        private void InitializeCommands()
        {
            GalleryPlotCommand = new DelegateCommand<object>(ExecuteGalleryPlotCommand, CanExecuteGalleryPlotCommand);
        }

        /// <summary>
        /// Set in InitializeScreen, returned by GetViewModel, and read by every event handler.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }

        public ICommand GalleryPlotCommand { get; private set; }

        private bool CanExecuteGalleryPlotCommand(object args)
        {
            return true;
        }
        private void ExecuteGalleryPlotCommand(object args)
        {
        }

        /// <summary>
        /// Returns the view model assigned in InitializeScreen, or null before that call.
        /// </summary>
        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }

        /// <summary>
        /// Called when [VALVARIAScreen_Loaded] [the specified sender].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        public override void VALVARIAScreen_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The base loaded logic runs first, then a refresh is published with this view model
            // as AttachObject so the characterize, GC and distillation buttons update once binding
            // is done.
            base.VALVARIAScreen_Loaded(sender, e);

            // after binding, refresh characterize,gc, distillation button
            EventAggregator.GetEvent<VALVARIARefreshCharacterizeButtonEvent>().Publish(new VALVARIARefreshCharacterizeButtonEventArgs() { AttachObject = ViewModel });
        }

        /// <summary>
        /// After the base zoom handling, the zoom is forwarded to each of the child's three
        /// sub-controls that is not null.
        /// </summary>
        protected override void OnZoomChanged(double oldValue, double newValue)
        {
            base.OnZoomChanged(oldValue, newValue);

            // Before InitializeScreen sets Content, this cast yields null and nothing is
            // forwarded.
            var characData = this.Content as VALVARIACharacterizationDataControl;
            if (characData != null)
            {
                if (characData.CharacterizationProperty != null)
                    characData.CharacterizationProperty.OnZoomChanged(oldValue, newValue);
                if (characData.CharacterizationGCData != null)
                    characData.CharacterizationGCData.OnZoomChanged(oldValue, newValue);
                if (characData.CharacterizationDistillationData != null)
                    characData.CharacterizationDistillationData.OnZoomChanged(oldValue, newValue);
            }
        }
    }
}
