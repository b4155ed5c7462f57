// Stand-in for the host grid's event data of a change of the table it shows.
namespace BelneLia.TorroRex.GridControls.EventArgs
{
    /// <summary>
    /// Tells that a grid was given another table.
    /// </summary>
    public class DataSourceChangedEventArgs : System.EventArgs
    {
    }
}
