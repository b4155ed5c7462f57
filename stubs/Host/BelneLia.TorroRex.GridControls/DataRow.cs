// Stand-in for the host grid's row: the members the module calls. A row keeps one cell per
// column, made when first read.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A grid row.
    /// </summary>
    public class DataRow
    {
        /// <summary>
        /// The data type of a text column.
        /// </summary>
        public static readonly Type StringType = typeof(string);

        /// <summary>
        /// The type of a check box cell.
        /// </summary>
        public static readonly Type BooleanType = typeof(bool);

        /// <summary>
        /// The data type of a number column.
        /// </summary>
        public static readonly Type DoubleType = typeof(double);

        /// <summary>
        /// The data type of a number column, under its other name.
        /// </summary>
        public static readonly Type Double = typeof(double);

        private readonly Dictionary<DataColumn, IDataCell> _cells = new Dictionary<DataColumn, IDataCell>();

        /// <summary>
        /// The table holding the row.
        /// </summary>
        public DataTable DataTable { get; internal set; }

        /// <summary>
        /// What the row stands for (for bound rows, the record's tag).
        /// </summary>
        public virtual object Tag { get; set; }

        /// <summary>
        /// The row's cell in that column.
        /// </summary>
        public IDataCell this[DataColumn column]
        {
            get
            {
                IDataCell cell;
                if (!_cells.TryGetValue(column, out cell))
                {
                    cell = CreateCell(column);
                    _cells[column] = cell;
                }
                return cell;
            }
        }

        /// <summary>
        /// The number of columns of the row's table.
        /// </summary>
        public int ColumnCount
        {
            get { return DataTable == null ? 0 : DataTable.Columns.Count; }
        }

        /// <summary>
        /// The row's cell in the column at that index of its table.
        /// </summary>
        public IDataCell this[int columnIndex]
        {
            get { return this[DataTable.Columns[columnIndex]]; }
        }

        /// <summary>
        /// Makes the cell of a column; an unbound row's cell holds its own value.
        /// </summary>
        protected virtual IDataCell CreateCell(DataColumn column)
        {
            return new DataCell(this, column, null, null);
        }

        /// <summary>
        /// The row's background.
        /// </summary>
        public System.Windows.Media.Brush Background { get; set; }

        /// <summary>
        /// The row's position in its table, or -1 when it is in none.
        /// </summary>
        public int RowIndex
        {
            get { return DataTable == null ? -1 : DataTable.Rows.IndexOf(this); }
        }
    }
}
