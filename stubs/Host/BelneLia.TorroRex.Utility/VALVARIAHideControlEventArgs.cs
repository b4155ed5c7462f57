// Stand-in for the host's arguments of an editor's closing: a plain holder of what callers set
// and read.
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The cell an editor closes over, and whether its change is kept.
    /// </summary>
    public class VALVARIAHideControlEventArgs : System.EventArgs
    {
        /// <summary>
        /// The cell the editor was shown over; null when none.
        /// </summary>
        public GridControlCell AdorningCell { get; set; }

        /// <summary>
        /// Whether the editor's change is kept.
        /// </summary>
        public bool isCommitChange { get; set; }

        /// <summary>
        /// The editor control being hidden when it adorns no cell.
        /// </summary>
        public object AdorningControl { get; set; }
    }
}
