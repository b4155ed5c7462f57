// Stand-in for the host's event: to bring a tab of the screens of some assays to the front.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published to bring a tab of the screens of some assays to the front.
    /// </summary>
    public class VALVARIAFocusTabEvent : CompositePresentationEvent<VALVARIAFocusTabEventArgs>
    {
    }
}
