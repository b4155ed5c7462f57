// Stand-in for the host grid's cell interface: the members the module calls.
using System.Windows;
using System.Windows.Media;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A grid cell: its place, value and appearance.
    /// </summary>
    public interface IDataCell
    {
        /// <summary>
        /// The cell's font style.
        /// </summary>
        FontStyle FontStyle { get; set; }

        /// <summary>
        /// The cell's text colour.
        /// </summary>
        Brush Foreground { get; set; }

        /// <summary>
        /// The cell's font weight.
        /// </summary>
        FontWeight FontWeight { get; set; }

        /// <summary>
        /// The row holding the cell.
        /// </summary>
        DataRow Row { get; }

        /// <summary>
        /// The column holding the cell.
        /// </summary>
        DataColumn Column { get; }

        /// <summary>
        /// The cell's value.
        /// </summary>
        object Value { get; set; }
    }
}
