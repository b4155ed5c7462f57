using System;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The screen of a back-blend assay's node: the back-blend input of the node's input child.
    /// </summary>
    public class HysysBackBlendingAssayScreen : VALVARIABasicScreen
    {
        /// <summary>
        /// The key the screen is registered under.
        /// </summary>
        public static string FactoryKey
        {
            get { return "HysysBackBlendingAssayScreenFactory"; }
        }

        /// <summary>
        /// The node's view model.
        /// </summary>
        public IValvariaViewModel ViewModel { get; set; }

        /// <summary>
        /// Shows the input child of the node given by the subject in the back-blend control; a
        /// subject without a view model is refused.
        /// </summary>
        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);
            VALVARIAScreenSubject subject = screenSubjectOpaque as VALVARIAScreenSubject;
            if (subject == null || subject.ViewModel == null)
                throw new ArgumentException("The screen needs a subject with a view model.", "screenSubjectOpaque");

            ViewModel = subject.ViewModel;
            Header = ViewModel.Name;
            BackBlendingViewModel input = null;
            foreach (IValvariaViewModel child in ViewModel.Children)
            {
                if (child is BackBlendingViewModel)
                    input = (BackBlendingViewModel)child;
            }
            if (input == null)
                return;

            BackBlendingControl control = new BackBlendingControl();
            UnityContainer.BuildUp(control);
            control.ViewModel = input;
            Content = control;
            input.UpdateAssayStatusBar();
            control.HeavyStreamGrid.SetGridBinding("ViewModel.Table");
            AllowDocking = true;
            AllowFloating = true;
        }

        public override IValvariaViewModel GetViewModel()
        {
            return ViewModel;
        }
    }
}
