// Stand-in for the host's event: to ask whether the licence allows a characterization.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published to ask whether the licence allows a characterization.
    /// </summary>
    public class VALVARIACheckLicenseEvent : CompositePresentationEvent<VALVARIACheckLicenseEventArgs>
    {
    }
}
