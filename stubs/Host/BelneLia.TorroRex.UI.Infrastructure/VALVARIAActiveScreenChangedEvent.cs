// Stand-in for the host's event published when another screen (tab) becomes active.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when a screen becomes active.
    /// </summary>
    public class VALVARIAActiveScreenChangedEvent : CompositePresentationEvent<VALVARIAActiveScreenChangedEventArgs>
    {
    }
}
