// Stand-in for the host shell's event that sets the status bar text.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// Published to set the status bar text.
    /// </summary>
    public class UpdateStatusTextEvent : CompositePresentationEvent<UpdateStatusTextEventArgs>
    {
    }
}
