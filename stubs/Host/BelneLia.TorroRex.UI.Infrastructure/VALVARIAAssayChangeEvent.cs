// Stand-in for the host's event announcing a change of assays.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when assays are added, changed or removed.
    /// </summary>
    public class VALVARIAAssayChangeEvent : CompositePresentationEvent<VALVARIAAssayChangeEventArgs>
    {
    }
}
