// Stand-in for the host's event asking the shell to close screens by pane name.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published to close the screens of the named panes.
    /// </summary>
    public class VALVARIACloseScreensEvent : CompositePresentationEvent<VALVARIACloseScreensEventArgs>
    {
    }
}
