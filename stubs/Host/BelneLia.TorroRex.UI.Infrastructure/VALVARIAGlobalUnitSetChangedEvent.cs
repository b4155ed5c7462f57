// Stand-in for the host's event published when a case's unit set changes.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when the units of a case change.
    /// </summary>
    public class VALVARIAGlobalUnitSetChangedEvent : CompositePresentationEvent<VALVARIAGlobalUnitSetChangedEventArgs>
    {
    }
}
