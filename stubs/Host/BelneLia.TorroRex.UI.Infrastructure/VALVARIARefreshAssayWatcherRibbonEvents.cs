// Stand-in for the host's event asking the assay watcher to refresh its ribbon for a tab.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Published when a screen's selected tab changes what the assay watcher's ribbon shows.
    /// </summary>
    public class VALVARIARefreshAssayWatcherRibbonEvents : CompositePresentationEvent<VALVARIARefreshAssayWatcherRibbonEventArgs>
    {
    }
}
