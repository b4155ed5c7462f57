// Stand-in for the host's event asking the simulation environment to show an assay's input.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure.Events
{
    /// <summary>
    /// Published to show the input view of an assay.
    /// </summary>
    public class VALVARIAInputViewEvent : CompositePresentationEvent<VALVARIAInputViewEventArgs>
    {
    }
}
