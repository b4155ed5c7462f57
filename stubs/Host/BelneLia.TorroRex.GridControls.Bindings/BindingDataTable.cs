// Stand-in for the host grid's bound table: columns bound by key to the items of a source.
using System.Collections;
using System.Collections.Generic;

namespace BelneLia.TorroRex.GridControls.Bindings
{
    /// <summary>
    /// A table whose rows show the items of its items source through its bound columns.
    /// </summary>
    public class BindingDataTable : DataTable
    {
        /// <summary>
        /// Creates a table with these columns, in order.
        /// </summary>
        public BindingDataTable(IEnumerable<BindingDataColumn> columns)
        {
            foreach (BindingDataColumn column in columns)
            {
                Columns.Add(column);
            }
        }

        /// <summary>
        /// The items shown, one row each.
        /// </summary>
        public IEnumerable ItemsSource { get; set; }

        /// <summary>
        /// One row per item of the items source, in its order; a row keeps its cells while its
        /// item stays in the source.
        /// </summary>
        public override IList<DataRow> Rows
        {
            get
            {
                SyncRows();
                return base.Rows;
            }
        }

        /// <summary>
        /// Drops the rows, so that they are made again from the items source.
        /// </summary>
        public void Reset()
        {
            base.Rows.Clear();
        }

        private void SyncRows()
        {
            IList<DataRow> rows = base.Rows;
            List<object> items = new List<object>();
            if (ItemsSource != null)
            {
                foreach (object item in ItemsSource) items.Add(item);
            }
            bool same = rows.Count == items.Count;
            for (int i = 0; same && i < items.Count; i++)
            {
                same = ReferenceEquals(((BindingDataRow)rows[i]).DataItem, items[i]);
            }
            if (same) return;
            Dictionary<object, BindingDataRow> old = new Dictionary<object, BindingDataRow>();
            foreach (BindingDataRow row in rows)
            {
                if (row.DataItem != null && !old.ContainsKey(row.DataItem)) old.Add(row.DataItem, row);
            }
            rows.Clear();
            foreach (object item in items)
            {
                BindingDataRow row;
                if (item == null || !old.TryGetValue(item, out row))
                {
                    row = new BindingDataRow() { DataItem = item };
                }
                else
                {
                    old.Remove(item);
                }
                rows.Add(row);
            }
        }
    }
}
