// Stand-in for the Infragistics tab control: a plain WPF TabControl.
using System.Windows.Controls;

namespace Infragistics.Windows.Controls
{
    /// <summary>
    /// A tab control.
    /// </summary>
    public class XamTabControl : TabControl
    {
    }

    /// <summary>
    /// A tab of XamTabControl.
    /// </summary>
    public class TabItemEx : TabItem
    {
    }
}
