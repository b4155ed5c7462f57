// Stand-in for the arguments of the grid's end of a column drag.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// A column drag ended.
    /// </summary>
    public class ColumnDragCompletedEventArgs : System.Windows.RoutedEventArgs
    {
        /// <summary>
        /// The dragged column.
        /// </summary>
        public DataColumn Column { get; set; }
    }
}
