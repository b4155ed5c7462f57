// Stand-in for the host's service giving the assays chosen in a summary view.
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Gives the assays selected in a summary view model.
    /// </summary>
    public interface IValvariaAssaySummary
    {
        /// <summary>
        /// The selected assays, or null when the view model is not a summary.
        /// </summary>
        List<IValvariaAssay> GetAllSelectedAssays(IValvariaViewModel viewModel);
    }
}
