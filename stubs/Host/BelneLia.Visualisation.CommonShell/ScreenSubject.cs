// Stand-in for the host shell's screen subject: what a screen is opened on. The shell's subjects
// carry more; the module's subjects derive from this one.
namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// What a screen is opened on.
    /// </summary>
    public class ScreenSubject
    {
        /// <summary>
        /// The key of the navigation group the screen is shown in, or null.
        /// </summary>
        public string NavigationGroupKey { get; set; }
    }
}
