// Stand-in for the host's event: to bring the parameters tab of the screens of some assays to the front.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published to bring the parameters tab of the screens of some assays to the front.
    /// </summary>
    public class VALVARIAFocusTabEventParameterTab : CompositePresentationEvent<VALVARIAFocusTabEventParameterTabArgs>
    {
    }
}
