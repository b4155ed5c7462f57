// Stand-in for the host's editor of a property's group, offered as an adorning editor in the
// property grids; the module only makes one.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The editor of a property's group.
    /// </summary>
    public class PropertyGroupControl : System.Windows.Controls.UserControl
    {
    }
}
