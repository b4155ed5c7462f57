// Stand-in for the host grid's event data of the check whether a paste may run.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// Asks whether the grid may paste now.
    /// </summary>
    public class GridControlCanPasteEventArgs : System.EventArgs
    {
        /// <summary>
        /// Whether the paste may run.
        /// </summary>
        public bool CanPaste { get; set; } = true;
    }
}
