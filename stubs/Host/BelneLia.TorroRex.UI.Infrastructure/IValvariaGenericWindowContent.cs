// Stand-in for the host's generic window content interface: what the host's window asks of
// the content it shows.
using System.Windows.Controls;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Content shown in the host's generic window.
    /// </summary>
    public interface IValvariaGenericWindowContent
    {
        /// <summary>
        /// Whether the window may close now.
        /// </summary>
        bool CanClose();

        /// <summary>
        /// The control to show.
        /// </summary>
        Control GetUI();
    }
}
