// Stand-in for the host grid's event data of a cell value check.
namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A cell whose new value is checked; a handler sets Result to accept or refuse it.
    /// </summary>
    public class CellValueValidateEventArgs : System.EventArgs
    {
        /// <summary>
        /// Creates the event data for that cell.
        /// </summary>
        public CellValueValidateEventArgs(IDataCell cell)
        {
            Cell = cell;
        }

        /// <summary>
        /// The cell checked, holding the value entered.
        /// </summary>
        public IDataCell Cell { get; private set; }

        /// <summary>
        /// Whether the value is accepted.
        /// </summary>
        public bool Result { get; set; }
    }
}
