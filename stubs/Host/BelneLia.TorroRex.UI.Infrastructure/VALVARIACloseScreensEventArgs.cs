// Stand-in for the host's arguments of the close-screens event: a plain holder.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The panes whose screens are to close.
    /// </summary>
    public class VALVARIACloseScreensEventArgs
    {
        /// <summary>
        /// The pane names (see VALVARIABasicViewModel.MakeLegalPaneName).
        /// </summary>
        public List<string> PaneNames { get; set; }
    }
}
