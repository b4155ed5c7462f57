// Stand-in for the host's fluid package: holds what callers set and read.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A fluid package.
    /// </summary>
    public class VALVARIAAssayRefsys : IValvariaAssayRefsys
    {
        /// <summary>
        /// The package's id, new for each package.
        /// </summary>
        public Guid uuid { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The package's name.
        /// </summary>
        public string FluidPackageName { get; set; }

        /// <summary>
        /// Whether assays can be characterized with it; true for a new package.
        /// </summary>
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// The components, in order.
        /// </summary>
        public IList<IRefsysComponent> Components { get; } = new List<IRefsysComponent>();

        /// <summary>
        /// The last hypothetical component (the hypothetical ones come last), or null.
        /// </summary>
        public IRefsysComponent LastHypo()
        {
            return Components.Count == 0 ? null : Components[Components.Count - 1];
        }
    }
}
