// Stand-in for the host grid's arguments of a completed paste: a plain holder of the range the
// paste filled.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// The range of cells a paste filled.
    /// </summary>
    public class GridControlPasteCompletedEventArgs : System.EventArgs
    {
        /// <summary>
        /// The first row filled.
        /// </summary>
        public int StartRowIndex { get; set; }

        /// <summary>
        /// The first column filled.
        /// </summary>
        public int StartColumnIndex { get; set; }

        /// <summary>
        /// How many rows were filled.
        /// </summary>
        public int SelectedRowsCount { get; set; }

        /// <summary>
        /// How many columns were filled.
        /// </summary>
        public int SelectedColumnsCount { get; set; }
    }
}
