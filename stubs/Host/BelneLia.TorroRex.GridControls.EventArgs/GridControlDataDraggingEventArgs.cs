// Stand-in for the host grid's event data of a drag out of the grid: the data object dragged.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// A drag of the grid's selection.
    /// </summary>
    public class GridControlDataDraggingEventArgs : System.EventArgs
    {
        /// <summary>
        /// The data object dragged.
        /// </summary>
        public System.Windows.DataObject DataObject { get; set; } = new System.Windows.DataObject();
    }
}
