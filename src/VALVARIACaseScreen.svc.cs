/*
 * Shell screen that shows one case. During initialization it takes its header from the case
 * subject and, when the subject carries a case view model, wraps that view model in a new editor
 * as the screen content. FactoryKey returns the same case screen factory key that the view model's
 * NodeConfig uses, which links tree nodes to this screen type.
 */
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.Visualisation.CommonShell;
using BelneLia.Visualisation.CommonShell.Infrastructure;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// VALVARIA Basic Case Screen
    /// </summary>
    public class VALVARIACaseScreen : VALVARIABasicScreen
    {
        #region Static Fields
        public static string FactoryKey
        {
            get
            {
                return VALVARIAScreenFactoryKeys.CaseScreenFactory;
            }
        }
        #endregion

        #region Properties
        public VALVARIACaseViewModel ViewModel { get; set; }
        #endregion

        #region Public Methods and Constructors

        public override void InitializeScreen(IUnityContainer container, ScreenSubject screenSubjectOpaque, ScreenState screenState)
        {
            base.InitializeScreen(container, screenSubjectOpaque, screenState);

            // The subject is expected to be a CaseScreenSubject; the as cast gives null for any
            // other type.
            CaseScreenSubject screenSubject = screenSubjectOpaque as CaseScreenSubject;
            this.Header = screenSubject.CaseName;

            VALVARIACaseViewModel viewModel = screenSubject.ViewModel as VALVARIACaseViewModel;
            // The editor is built only when the subject carries a VALVARIACaseViewModel. Otherwise
            // the content is left as the base screen set it.
            if (viewModel != null)
            {
                VALVARIACaseEditor ce = new VALVARIACaseEditor();
                ce.ViewModel = viewModel;
                this.Content = ce;
            }

            VALVARIAShellHelpers.BindScreenZoomToScaleTransform(this);
            // Keeps the screen itself out of keyboard focus, so focus lands on the editor's
            // controls.
            Focusable = false;
        }
        #endregion
    }
}
