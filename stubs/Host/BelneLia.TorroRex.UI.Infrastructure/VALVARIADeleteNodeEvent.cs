// Stand-in for the host's event: when nodes were removed from under a tree node.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when nodes were removed from under a tree node.
    /// </summary>
    public class VALVARIADeleteNodeEvent : CompositePresentationEvent<VALVARIADeleteNodeEventArgs>
    {
    }
}
