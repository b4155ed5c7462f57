/*
 * Hosts the blends editor as a shell screen. InitializeScreen takes the view model from the screen
 * subject, loads blend data for the subject's source assays, and sets a VALVARIABlendControl built
 * from that view model as the screen content. The view model's ScreenOpened flag is set to true on
 * initialization and to false on closing, so the view model can tell whether the screen is
 * showing. FlipGridCommand is created in the constructor; it can always execute, and its action
 * does nothing.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIABlendsScreen : VALVARIABasicScreen
    {
        #region Public Properties

        public static string FactoryKey
        {
            get { return VALVARIAScreenFactoryKeys.BlendScreenFactory; }
        }

        /// <summary>
        /// Set in InitializeScreen; OnClosing reads it, so it needs InitializeScreen to have run
        /// first.
        /// </summary>
        private VALVARIABlendsViewModel ViewModel
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        public VALVARIABlendsScreen()
        {
            InitializeCommands();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The screen subject must be a VALVARIABlendManagerScreenSubject, because its cast result
        /// is used without a null check.
        /// </summary>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);

            // Cast your screen subject down to the type that you expect it to be
            VALVARIABlendManagerScreenSubject screenSubject = screenSubjectOpaque as VALVARIABlendManagerScreenSubject;

            this.Header = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_BlendTab;

            // Get the view model from the screen subject.
            this.ViewModel = screenSubject.ViewModel as VALVARIABlendsViewModel;
            // Data is loaded before the control is created, so the control receives a view model
            // that already holds it.
            this.ViewModel.InitializeBlendData(screenSubject.SourceAssaysID, false);
            this.ViewModel.ScreenOpened = true;

            VALVARIABlendControl co = new VALVARIABlendControl(this.ViewModel, container);
            co.ViewModel = ViewModel;
            this.Content = co;

            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
            this.SetContextRibbon();
            this.Focusable = false;
        }

        protected override void OnClosing(CancelEventArgs args)
        {
            // The flag is cleared after the base closing logic and without checking args.Cancel.
            base.OnClosing(args);
            ViewModel.ScreenOpened = false;
        }
        #endregion

        #region Private Methods

        private void InitializeCommands()
        {
            // CanExecuteFlipGridCommand always returns true, so the command is enabled wherever it
            // is bound.
            this.FlipGridCommand = new DelegateCommand<object>(this.ExecuteFlipGridCommand, this.CanExecuteFlipGridCommand);
        }

        #endregion
        #region Commands

        public ICommand FlipGridCommand { get; private set; }

        private bool CanExecuteFlipGridCommand(object args)
        {
            return true;
        }

        private void ExecuteFlipGridCommand(object args)
        {
        }

        #endregion
    }
}
