// Stand-in for the host's event: when a property's details changed.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when a property's details changed.
    /// </summary>
    public class VALVARIAPropertyDetailChangedEvent : CompositePresentationEvent<VALVARIAPropertyDetailChangedEventArgs>
    {
    }
}
