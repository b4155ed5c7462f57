// Stand-in for the host's event that moves the case tree's selection to a node.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published to select a node of the case tree.
    /// </summary>
    public class VALVARIANavigatorToEvent : CompositePresentationEvent<VALVARIANavigatorToEventArgs>
    {
    }
}
