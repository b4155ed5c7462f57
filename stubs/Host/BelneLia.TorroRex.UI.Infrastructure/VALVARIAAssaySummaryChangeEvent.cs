// Stand-in for the host's event: when an assay's summary information changed.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when an assay's summary information changed.
    /// </summary>
    public class VALVARIAAssaySummaryChangeEvent : CompositePresentationEvent<VALVARIAAssaySummaryChangeEventArgs>
    {
    }
}
