// Stand-in for the host grid's table: a plain holder of its columns.
using System.Collections.Generic;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A table of columns and rows shown by a grid.
    /// </summary>
    public class DataTable
    {
        private readonly List<DataColumn> _columns = new List<DataColumn>();

        /// <summary>
        /// The table's columns, in order.
        /// </summary>
        public IList<DataColumn> Columns
        {
            get { return _columns; }
        }
    }
}
