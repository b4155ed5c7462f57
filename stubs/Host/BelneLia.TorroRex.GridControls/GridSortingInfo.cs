// Stand-in for the host grid's sorting information: the column sorted by and the direction; the
// plain grid shows rows in their order, so the sort is kept for callers to read.
using System.ComponentModel;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The sort of a grid.
    /// </summary>
    public class GridSortingInfo
    {
        /// <summary>
        /// The column sorted by, or null.
        /// </summary>
        public DataColumn SortedColumn { get; private set; }

        /// <summary>
        /// The direction of the sort.
        /// </summary>
        public ListSortDirection Direction { get; private set; }

        /// <summary>
        /// Sorts by the column in the direction.
        /// </summary>
        public void SetSort(DataColumn column, ListSortDirection direction)
        {
            SortedColumn = column;
            Direction = direction;
        }
    }
}
