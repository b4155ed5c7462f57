// Stand-in for the host's split button: a button with a list of further commands, shown here as a
// plain WPF items control whose items are CommandableSplitItem buttons.
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A button that offers further commands as its items.
    /// </summary>
    public class VALVARIASplitButton : ItemsControl
    {
    }
}
