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
    }
}
