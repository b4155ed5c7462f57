// Stand-in for the host's summary table of a case: the case's assays and the property columns
// the user added to the assays summary, kept with the case.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The assays summary of a case.
    /// </summary>
    public interface IValvariaAssaySummaryTable
    {
        /// <summary>
        /// The case's assays.
        /// </summary>
        IEnumerable<IValvariaAssay> Assays { get; }

        /// <summary>
        /// The property columns, in column order.
        /// </summary>
        IList<IValvariaCutProperty> CutProperties { get; }
    }
}
