// Stand-in for the host grid's event data of a copy: the data object being filled, and the
// helpers that order the rows and columns a selection takes in.
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// A copy from the grid.
    /// </summary>
    public class GridControlCopyEventArgs : System.EventArgs
    {
        /// <summary>
        /// The data object the copy fills.
        /// </summary>
        public System.Windows.IDataObject DataObject { get; set; }

        /// <summary>
        /// Whether the handler did the copy itself.
        /// </summary>
        public bool Handled { get; set; }

        /// <summary>
        /// The columns a selection takes in, in table order: the selected columns, every column
        /// of a selected row, and the columns of the selected cells.
        /// </summary>
        public static List<DataColumn> GetOrderedIncludedColumns(DataTable table, List<DataRow> selectedRows, List<DataColumn> selectedColumns, List<DataCellInfo> selectedCells)
        {
            if (table == null) return new List<DataColumn>();
            return table.Columns.Where(c => selectedRows.Count > 0 || selectedColumns.Contains(c) || selectedCells.Any(s => ReferenceEquals(s.Column, c))).ToList();
        }

        /// <summary>
        /// The rows a selection takes in, in table order: the selected rows, every row of a
        /// selected column, and the rows of the selected cells.
        /// </summary>
        public static List<DataRow> GetOrderedIncludedRows(DataTable table, List<DataRow> selectedRows, List<DataColumn> selectedColumns, List<DataCellInfo> selectedCells)
        {
            if (table == null) return new List<DataRow>();
            return table.Rows.Where(r => selectedColumns.Count > 0 || selectedRows.Contains(r) || selectedCells.Any(s => ReferenceEquals(s.Row, r))).ToList();
        }

        /// <summary>
        /// The text the grid made of the selection, as it would copy it.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The text the grid made of the selection; empty when it made none.
        /// </summary>
        public string GenerateTextToCopy()
        {
            return Text ?? string.Empty;
        }

        /// <summary>
        /// Whether the copied text starts with the column headers.
        /// </summary>
        public bool ResolvedIncludeHeader { get; set; }

        /// <summary>
        /// Gives a column's header text; null uses the column's header.
        /// </summary>
        public System.Func<DataColumn, string> ColumnHeaderTextFunc { get; set; }

        /// <summary>
        /// Text put before the values of some columns.
        /// </summary>
        public Dictionary<DataColumn, string> ColumnPrefixes { get; set; }
    }
}
