// Stand-in for the host's navigation node configuration: what the navigation tree shows for a
// view model and which screen it opens.
using BelneLia.Visualisation.CommonShell;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A navigation node's configuration.
    /// </summary>
    public class VALVARIANodeConfig
    {
        /// <summary>
        /// The key of the screen factory that opens the node's screen.
        /// </summary>
        public string MainFactoryKey { get; set; }

        /// <summary>
        /// The subject the screen is opened on.
        /// </summary>
        public ScreenSubject MainSubject { get; set; }

        /// <summary>
        /// The node's text.
        /// </summary>
        public string NodeDisplayText { get; set; }

        /// <summary>
        /// The node's tooltip.
        /// </summary>
        public string ToolTip { get; set; }
    }
}
