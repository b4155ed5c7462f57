// Stand-in for the host grid's arguments of opening its default context menu: a plain holder of
// what callers set and read.
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// Where the grid's context menu opens, and the menu, which handlers may add items to.
    /// </summary>
    public class DefaultContextMenuEventArgs : System.EventArgs
    {
        /// <summary>
        /// The grid whose menu opens.
        /// </summary>
        public GridControl GridControl { get; set; }

        /// <summary>
        /// The menu about to open.
        /// </summary>
        public ContextMenu DefaultContextMenu { get; set; }

        /// <summary>
        /// Whether it opens from a row header.
        /// </summary>
        public bool IsOpenFromRowHeader { get; set; }

        /// <summary>
        /// Whether it opens from the area left of the column headers.
        /// </summary>
        public bool IsOpenFromHeaderPrefixArea { get; set; }

        /// <summary>
        /// Whether it opens from a cell.
        /// </summary>
        public bool IsOpenFromGridCell { get; set; }

        /// <summary>
        /// Whether the menu was opened on the grid's blank area.
        /// </summary>
        public bool IsOpenFromBlankArea { get; set; }

        /// <summary>
        /// The cell it opens from; null when not from a cell.
        /// </summary>
        public GridControlCell SourceCell { get; set; }

        /// <summary>
        /// True when the menu opens on a column header.
        /// </summary>
        public bool IsOpenFromColumnHeader { get; set; }

        /// <summary>
        /// The column header the menu opens on, or null.
        /// </summary>
        public GridControlColumnHeader SourceColumnHeader { get; set; }
    }
}
