// Stand-in for the host grid's column header control: a plain WPF control knowing its shown
// column, whose header is the grid's DataColumn.
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A column's header in the grid.
    /// </summary>
    public class GridControlColumnHeader : Control
    {
        /// <summary>
        /// The column's position as shown.
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <summary>
        /// The shown column; its Header is the grid's DataColumn.
        /// </summary>
        public DataGridColumn Column { get; set; }
    }
}
