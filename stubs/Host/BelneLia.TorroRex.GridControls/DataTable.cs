// Stand-in for the host grid's table: a plain holder of its columns and rows.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A table of columns and rows shown by a grid.
    /// </summary>
    public class DataTable
    {
        private readonly List<DataColumn> _columns = new List<DataColumn>();
        private readonly DataRowCollection _rows;

        /// <summary>
        /// Makes an empty table.
        /// </summary>
        public DataTable()
        {
            _rows = new DataRowCollection(this);
        }

        /// <summary>
        /// The table's rows, in order; a row added here belongs to the table.
        /// </summary>
        public virtual IList<DataRow> Rows
        {
            get { return _rows; }
        }

        /// <summary>
        /// The rows of a table: adding a row hands it its table.
        /// </summary>
        private class DataRowCollection : Collection<DataRow>
        {
            private readonly DataTable _table;

            public DataRowCollection(DataTable table)
            {
                _table = table;
            }

            protected override void InsertItem(int index, DataRow item)
            {
                item.DataTable = _table;
                base.InsertItem(index, item);
            }

            protected override void SetItem(int index, DataRow item)
            {
                item.DataTable = _table;
                base.SetItem(index, item);
            }
        }

        /// <summary>
        /// The table's columns, in order.
        /// </summary>
        public IList<DataColumn> Columns
        {
            get { return _columns; }
        }

        /// <summary>
        /// The items of the rows the grid shows after its filters: the stand-in does not filter,
        /// so every row's item (a bound row's data item, otherwise the row's tag), in order.
        /// </summary>
        public IList<object> GetFilterDataItem()
        {
            List<object> items = new List<object>();
            foreach (DataRow row in Rows)
            {
                Bindings.BindingDataRow boundRow = row as Bindings.BindingDataRow;
                items.Add(boundRow != null ? boundRow.DataItem : row.Tag);
            }
            return items;
        }
    }
}
