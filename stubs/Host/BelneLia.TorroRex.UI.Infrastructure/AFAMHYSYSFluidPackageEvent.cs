// Stand-in for the host's event announcing a change of a case's fluid packages.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when a fluid package is added, renamed, copied or removed.
    /// </summary>
    public class AFAMHYSYSFluidPackageEvent : CompositePresentationEvent<AFAMHYSYSFluidPackageEventArgs>
    {
    }
}
