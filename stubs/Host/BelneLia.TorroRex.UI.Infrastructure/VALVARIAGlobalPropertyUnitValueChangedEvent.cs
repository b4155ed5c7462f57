// Stand-in for the host's event: when a property's unit changed for the whole program.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when a property's unit changed for the whole program.
    /// </summary>
    public class VALVARIAGlobalPropertyUnitValueChangedEvent : CompositePresentationEvent<VALVARIAGlobalPropertyUnitValueChangedEventArgs>
    {
    }
}
