// Stand-in for the host's fluid package of an assay: its components, the hypothetical ones last.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The components an assay is represented by in a simulation.
    /// </summary>
    public interface IRefsysFluidPackage
    {
        /// <summary>
        /// The components, in order.
        /// </summary>
        IList<IRefsysComponent> Components { get; }

        /// <summary>
        /// The last hypothetical component, or null.
        /// </summary>
        IRefsysComponent LastHypo();

        /// <summary>
        /// The package's name.
        /// </summary>
        string FluidPackageName { get; set; }

        /// <summary>
        /// Whether assays can be characterized with it.
        /// </summary>
        bool IsValid { get; set; }
    }
}
