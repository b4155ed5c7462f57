// Stand-in for the host's event: when the case's file name changed, so its node is renamed.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when the case's file name changed, so its node is renamed.
    /// </summary>
    public class VALVARIARenameCaseNodeEvent : CompositePresentationEvent<System.EventArgs>
    {
    }
}
