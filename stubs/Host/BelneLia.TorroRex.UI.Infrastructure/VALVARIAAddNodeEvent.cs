// Stand-in for the host's event: when nodes were added under a tree node, or the node itself changed.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when nodes were added under a tree node, or the node itself changed.
    /// </summary>
    public class VALVARIAAddNodeEvent : CompositePresentationEvent<VALVARIAAddNodeEventArgs>
    {
    }
}
