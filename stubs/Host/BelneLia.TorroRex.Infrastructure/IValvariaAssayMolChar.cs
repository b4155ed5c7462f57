// Stand-in for the host's molecular characterization data of an assay: the members the module
// calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// An assay's molecular characterization data.
    /// </summary>
    public interface IValvariaAssayMolChar
    {
        /// <summary>
        /// The advanced analytical data (FT-ICR, GC-FI-ToF) by cut number.
        /// </summary>
        IList<IValvariaAssayMCAdvData> ListMCAdvData { get; }
    }
}
