// Stand-in for the host grid's internal helpers: the members the module calls.
namespace BelneLia.TorroRex.GridControls.Internal
{
    /// <summary>
    /// Helpers of the grid.
    /// </summary>
    public static class GridControlHelper
    {
        /// <summary>
        /// The value the row holds in the column, as stored (not formatted); null without a cell.
        /// </summary>
        public static object GetDirectValueAt(DataRow row, DataColumn column)
        {
            if (row == null || column == null)
            {
                return null;
            }
            IDataCell cell = row[column];
            return cell == null ? null : cell.Value;
        }
    }
}
