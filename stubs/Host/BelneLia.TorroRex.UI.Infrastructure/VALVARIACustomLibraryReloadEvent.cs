// Stand-in for the host's event published when the user assay libraries are loaded again.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when the user libraries are reloaded.
    /// </summary>
    public class VALVARIACustomLibraryReloadEvent : CompositePresentationEvent<VALVARIACustomLibraryReloadEventArgs>
    {
    }
}
