// Stand-in for the host's fluid package of a case (the reference system an assay is
// characterized with): the members the module calls.
using System;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A fluid package of a case, which its assays refer to.
    /// </summary>
    public interface IValvariaAssayRefsys : IRefsysFluidPackage
    {
        /// <summary>
        /// The package's id.
        /// </summary>
        Guid uuid { get; }
    }
}
