/*
 * Opens a screen for the blend view model carried by the screen subject. InitializeScreen sets the
 * header to the subject's name plus the summary text, marks the view model as open, and loads its
 * data object. It then installs a VALVARIABlendAssayControl as content, binds zoom, subscribes to
 * assay change events and sets the context ribbon. OnClosed clears the open flag. Assay changes of
 * type AssayTableY refresh the header.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Screen to show blend assay results, like blend properties, composition and total blend.
    /// </summary>
    public class VALVARIABlendAssayScreen : VALVARIABasicScreen
    {

        public static string FactoryKey
        {
            get
            {
                return VALVARIAScreenFactoryKeys.BlendAssayScreenFactory;
            }
        }

        public VALVARIABlendAssayScreen()
        {
            InitializeCommands();
        }

        public VALVARIABlendAssayViewModel ViewModel { get; set; }

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            // The base initialization runs first, before this screen reads the subject and sets
            // its own header and content.
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            VALVARIAScreenSubject subject = screenSubjectOpaque as VALVARIAScreenSubject;
            // The header uses the subject's view model before the cast, so any view model type
            // yields a header. For example, a name "Blend A" gives "Blend A - " followed by the
            // summary text.
            Header = subject.ViewModel.Name + " - " + VALVARIABasicScreensResource.TextSummary;

            // If the subject's view model is not a blend view model, ViewModel is null and no
            // content is set. Zoom binding, the event subscription and the ribbon setup still run.
            ViewModel = subject.ViewModel as VALVARIABlendAssayViewModel;

            if (ViewModel != null)
            {
                // ScreenOpened stays true until OnClosed sets it back to false.
                ViewModel.ScreenOpened = true;
                ViewModel.GetDataObject();

                VALVARIABlendAssayControl blendControl = new VALVARIABlendAssayControl(ViewModel, container);
                // The control receives the view model both through its constructor and through its
                // ViewModel property.
                blendControl.ViewModel = ViewModel;


                this.Content = blendControl;
            }
            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);

            // Subscribe to assay change event.  Blend retrieves all assay changes...
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Subscribe(OnHandleAssayChangedEvent);
            SetContextRibbon();

            Focusable = false;
        }


        protected override void OnClosed(EventArgs args)
        {
            if (ViewModel != null)
                ViewModel.ScreenOpened = false;
            base.OnClosed(args);
        }


        private void InitializeCommands()
        {
            FlipGridCommand = new DelegateCommand<object>(ExecuteFlipGridCommand, CanExecuteFlipGridCommand);
        }

        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {

            if (this.ViewModel == null) return;
            if (this.ViewModel.BlendAsAssay.uuid.Equals(Guid.Empty)) return;

            // Only AssayTableY changes rebuild the header, from the view model's current Name;
            // other change types leave it unchanged.
            if (args.ChangedType == VALVARIAAssayChangedType.AssayTableY)
            {
                Header = this.ViewModel.Name + " - " + VALVARIABasicScreensResource.TextSummary;
            }

        }

        #region Commands

        #region FlipGridCommand
        /// <summary>
        /// The command is set once by InitializeCommands in the constructor and reports that it can
        /// always execute.
        /// </summary>
        public ICommand FlipGridCommand { get; private set; }

        private bool CanExecuteFlipGridCommand(object args)
        {
            return true;
        }

        private void ExecuteFlipGridCommand(object args)
        {
        }

        #endregion

        #endregion

    }
}
