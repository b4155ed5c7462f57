// Stand-in for the host shell's event that asks the shell to show a screen.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// Published to show a screen: the shell builds it through its screen factory catalog.
    /// </summary>
    public class ShowScreenEvent : CompositePresentationEvent<ShowScreenEventArgs>
    {
    }
}
