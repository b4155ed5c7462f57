// Stand-in for the host's event: to make the ribbon re-query its characterize button.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published to make the ribbon re-query its characterize button.
    /// </summary>
    public class VALVARIARefreshCharacterizeButtonEvent : CompositePresentationEvent<VALVARIARefreshCharacterizeButtonEventArgs>
    {
    }
}
