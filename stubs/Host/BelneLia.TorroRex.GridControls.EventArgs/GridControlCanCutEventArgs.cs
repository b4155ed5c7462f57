// Stand-in for the host grid's arguments of its cut check: a plain holder.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// Whether the grid may cut its selection.
    /// </summary>
    public class GridControlCanCutEventArgs : System.EventArgs
    {
        /// <summary>
        /// Set false to refuse the cut.
        /// </summary>
        public bool CanCut { get; set; } = true;
    }
}
