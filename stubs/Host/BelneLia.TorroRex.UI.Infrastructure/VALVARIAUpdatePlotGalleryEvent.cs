// Stand-in for the host's event: to make the ribbon renew its plot gallery.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published to make the ribbon renew its plot gallery.
    /// </summary>
    public class VALVARIAUpdatePlotGalleryEvent : CompositePresentationEvent<VALVARIAUpdatePlotGalleryEventArgs>
    {
    }
}
