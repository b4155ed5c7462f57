using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Hands the workbook-to-library converter to the host: the host lists it by Name and shows
    /// the control it creates, a VALVARIAOpenFileControl bound to a new VALVARIAOpenFileViewModel.
    /// </summary>
    public class ChevronDataConverterPlugIn : IValvariaPlugIn
    {
        private IUnityContainer _container;

        /// <summary>
        /// The host resolves plug-ins through Unity, which passes its container.
        /// </summary>
        public ChevronDataConverterPlugIn(IUnityContainer container)
        {
            _container = container;
        }

        #region IValvariaPlugIn Members

        /// <summary>
        /// The name the host lists the converter under.
        /// </summary>
        public string Name
        {
            get { return "Chevron Data Converter"; }
        }

        /// <summary>
        /// Resolves the control and its view model through the container, so that both get their
        /// container and event aggregator, and sets the view model on the control.
        /// </summary>
        public IValvariaGenericWindowContent CreateControl()
        {
            VALVARIAOpenFileControl control = _container.Resolve<VALVARIAOpenFileControl>();
            control.ViewModel = _container.Resolve<VALVARIAOpenFileViewModel>();
            return control;
        }

        #endregion
    }
}
