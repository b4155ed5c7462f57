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

        /// <summary>
        /// The row index of the cell the paste starts at.
        /// </summary>
        public int StartRowIndex { get; set; }

        /// <summary>
        /// The column index of the cell the paste starts at.
        /// </summary>
        public int StartColumnIndex { get; set; }

        /// <summary>
        /// The pasted rows, each a list of the cells' texts.
        /// </summary>
        public System.Collections.Generic.IList<System.Collections.Generic.IList<string>> PastingData { get; set; } = new System.Collections.Generic.List<System.Collections.Generic.IList<string>>();
    }
}
