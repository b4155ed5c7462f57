// Stand-in for the host's event: when an assay's characterization method changed.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when an assay's characterization method changed.
    /// </summary>
    public class VALVARIAAssayCharacterizationMethodChangedEvent : CompositePresentationEvent<VALVARIAAssayCharacterizationMethodChangedEventArgs>
    {
    }
}
