// Stand-in for the host's event announcing that the property definitions were customized.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when properties were added, imported or removed.
    /// </summary>
    public class VALVARIAPropertyCustomizationEvent : CompositePresentationEvent<VALVARIAPropertyCustomizationEventArgs>
    {
    }
}
