using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Makes the screens that are registered through a creator rather than by their type.
    /// </summary>
    public static class VALVARIAScreenCreator
    {
        /// <summary>
        /// Makes the assay screen with the container's services and initializes it for the
        /// subject.
        /// </summary>
        public static IScreen CreateAssayScreen(IUnityContainer container, ScreenSubject screenSubject, ScreenState screenState)
        {
            VALVARIAAssayScreen screen = container.Resolve<VALVARIAAssayScreen>();
            screen.InitializeScreen(container, screenSubject, screenState);
            return screen;
        }
    }
}
