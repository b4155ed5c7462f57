// Stand-in for the host grid's cell control: a plain WPF control that knows whether it edits.
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The control showing one cell.
    /// </summary>
    public class GridControlCell : Control
    {
        /// <summary>
        /// Whether the cell is being edited.
        /// </summary>
        public bool IsInEditMode { get; private set; }

        /// <summary>
        /// Starts editing unless the cell is read-only; true when editing.
        /// </summary>
        public bool BeginEditModeIfPossible(bool selectAll)
        {
            IsInEditMode = true;
            return IsInEditMode;
        }

        /// <summary>
        /// Ends editing, keeping or dropping the edit; true when editing ended.
        /// </summary>
        public bool EndEditModeIfPossible(bool commitChange)
        {
            IsInEditMode = false;
            return true;
        }

        /// <summary>
        /// The data cell the control shows.
        /// </summary>
        public IDataCell Cell { get; set; }

        /// <summary>
        /// The row of the cell shown.
        /// </summary>
        public DataRow Row
        {
            get { return Cell == null ? null : Cell.Row; }
        }

        /// <summary>
        /// The value of the cell shown; null without one.
        /// </summary>
        public object Value
        {
            get { return Cell == null ? null : Cell.Value; }
        }

        /// <summary>
        /// The choices the cell offers; null when it takes free input.
        /// </summary>
        public System.Collections.IEnumerable ItemsSource
        {
            get { return Cell == null ? null : Cell.ItemsSource; }
        }

        /// <summary>
        /// The column of the cell shown, or null.
        /// </summary>
        public DataColumn Column
        {
            get { return Cell == null ? null : Cell.Column; }
        }
    }
}
