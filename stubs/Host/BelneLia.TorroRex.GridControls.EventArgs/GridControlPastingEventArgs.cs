// Stand-in for the host grid's arguments of a paste: a plain holder.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// A paste about to happen.
    /// </summary>
    public class GridControlPastingEventArgs : System.EventArgs
    {
        /// <summary>
        /// Set true to cancel the paste.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Whether the handler dealt with the paste.
        /// </summary>
        public bool Handled { get; set; }
    }
}
