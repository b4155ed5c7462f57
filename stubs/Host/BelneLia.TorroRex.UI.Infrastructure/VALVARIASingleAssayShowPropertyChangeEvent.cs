// Stand-in for the host's event: when the properties shown for single assays changed.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when the properties shown for single assays changed.
    /// </summary>
    public class VALVARIASingleAssayShowPropertyChangeEvent : CompositePresentationEvent<VALVARIASingleAssayShowPropertyChangeEventArgs>
    {
    }
}
