// Stand-in for the host grid's arguments of an event of a cell: a plain holder of what callers
// set and read.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// The cell an event is about.
    /// </summary>
    public class GridControlCellEventArgs : System.EventArgs
    {
        /// <summary>
        /// The cell.
        /// </summary>
        public IDataCell Cell { get; set; }

        /// <summary>
        /// The control showing the cell.
        /// </summary>
        public GridControlCell GridControlCell { get; set; }
    }
}
