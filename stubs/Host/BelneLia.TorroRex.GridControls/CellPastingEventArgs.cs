// Stand-in for the host grid's event args of pasting one clipboard value into a cell: a plain
// holder of what callers set and read.
namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// One value pasted into a cell; handlers set Result to false to refuse it.
    /// </summary>
    public class CellPastingEventArgs : System.EventArgs
    {
        /// <summary>
        /// The value to paste into the cell.
        /// </summary>
        public CellPastingEventArgs(IDataCell cell, object value, int clipboardRowIndex, int clipboardColumnIndex)
        {
            Cell = cell;
            Value = value;
            ClipboardRowIndex = clipboardRowIndex;
            ClipboardColumnIndex = clipboardColumnIndex;
            Result = true;
        }

        /// <summary>
        /// The cell pasted into.
        /// </summary>
        public IDataCell Cell { get; private set; }

        /// <summary>
        /// The value pasted.
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The row of the value in the copied block.
        /// </summary>
        public int ClipboardRowIndex { get; private set; }

        /// <summary>
        /// The column of the value in the copied block.
        /// </summary>
        public int ClipboardColumnIndex { get; private set; }

        /// <summary>
        /// Whether the paste goes ahead; true unless a handler refuses it.
        /// </summary>
        public bool Result { get; set; }
    }
}
