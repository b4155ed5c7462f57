// Stand-in for the host's row of a table model: a plain holder of what callers set and read.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// One row of a table model: its values as text, in column order.
    /// </summary>
    public class Row
    {
        private readonly List<string> _rowData = new List<string>();

        /// <summary>
        /// The row's values as text.
        /// </summary>
        public List<string> RowData
        {
            get { return _rowData; }
        }

        /// <summary>
        /// What the row carries, such as its property parameter.
        /// </summary>
        public Tag RowTag { get; set; }
    }
}
