// Stand-in for the host's event asking a grid for its column widths before its table is rebuilt.
using Microsoft.Practices.Composite.Presentation.Events;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Asks the grid of a view model for its column widths; subscribers answer during Publish.
    /// </summary>
    public class VALVARIAGridBackUpColumnWidthEvent : CompositePresentationEvent<VALVARIAGridBackUpColumnWidthEventArgs>
    {
    }
}
