// Stand-in for the host's event: when assays were deleted.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when assays were deleted.
    /// </summary>
    public class VALVARIAAssayDeletedEvent : CompositePresentationEvent<VALVARIAAssayDeletedEventArgs>
    {
    }
}
