// Stand-in for the host's assays summary of a case: the case's assays and the property columns
// added to the summary, kept with the case.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The assays summary of a case.
    /// </summary>
    public class VALVARIAAssaySummaryTable : IValvariaAssaySummaryTable
    {
        private readonly IValvariaCase _case;
        private readonly List<IValvariaCutProperty> _cutProperties = new List<IValvariaCutProperty>();

        /// <summary>
        /// Initializes a new instance for the case.
        /// </summary>
        public VALVARIAAssaySummaryTable(IValvariaCase valvariaCase)
        {
            _case = valvariaCase;
        }

        /// <summary>
        /// The case's assays.
        /// </summary>
        public IEnumerable<IValvariaAssay> Assays
        {
            get { return _case.Assays; }
        }

        /// <summary>
        /// The property columns, in column order.
        /// </summary>
        public IList<IValvariaCutProperty> CutProperties
        {
            get { return _cutProperties; }
        }
    }
}
