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
        /// The value being validated, the one the cell is to take; the cell's value unless set.
        /// </summary>
        public object Value
        {
            get { return _valueSet ? _value : (Cell == null ? null : Cell.Value); }
            set
            {
                _value = value;
                _valueSet = true;
            }
        }

        private object _value;
        private bool _valueSet;

        /// <summary>
        /// Whether the value is accepted.
        /// </summary>
        public bool Result { get; set; }
    }
}
