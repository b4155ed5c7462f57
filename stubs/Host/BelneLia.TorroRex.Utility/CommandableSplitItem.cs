// Stand-in for the host's item of a split button: a plain WPF button, so it carries Content,
// ToolTip and a bindable Command.
using System.Windows.Controls;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// One command of a split button.
    /// </summary>
    public class CommandableSplitItem : Button
    {
    }
}
