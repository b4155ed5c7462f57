// Stand-in for the host's event: when editing of a library assay's input was enabled.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when editing of a library assay's input was enabled.
    /// </summary>
    public class VALVARIALibraryAssayEnableEditEvent : CompositePresentationEvent<VALVARIALibraryAssayEnableEditEventArgs>
    {
    }
}
