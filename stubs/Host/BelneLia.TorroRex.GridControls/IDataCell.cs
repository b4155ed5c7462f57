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

        /// <summary>
        /// The value as text; empty when there is none.
        /// </summary>
        string ValueAsString { get; }

        /// <summary>
        /// The type of the value: DataRow.DoubleType for a number, DataRow.StringType for text.
        /// </summary>
        System.Type ValueType { get; set; }

        /// <summary>
        /// How the cell edits its value: text box, combo box or label.
        /// </summary>
        CellUIType UIType { get; set; }

        /// <summary>
        /// The choices of a combo box cell.
        /// </summary>
        System.Collections.IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// Whether the cell refuses edits.
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// The input mask of a number cell, such as "0.00".
        /// </summary>
        string Mask { get; set; }

        /// <summary>
        /// A caller's own marker, such as a VALVARIADataTag.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// The cell's background.
        /// </summary>
        Brush Background { get; set; }

        /// <summary>
        /// The cell's data: the cell itself.
        /// </summary>
        IDataCell Data { get; }

        /// <summary>
        /// The control showing the cell; null while the cell is not shown.
        /// </summary>
        GridControlCell HostControl { get; set; }

        /// <summary>
        /// The image shown before the cell's content, such as a status icon.
        /// </summary>
        ImageSource PrefixImage { get; set; }

        /// <summary>
        /// The cell's tooltip.
        /// </summary>
        object Tooltip { get; set; }

        /// <summary>
        /// How the cell's content is aligned.
        /// </summary>
        HorizontalAlignment ContentHorizontalAlignment { get; set; }

        /// <summary>
        /// Whether the cell enters edit mode when it gets the focus.
        /// </summary>
        bool ShouldEnterEditModeWhenFocused { get; set; }

        /// <summary>
        /// The margin around the cell's content.
        /// </summary>
        Thickness Margin { get; set; }
    }
}
