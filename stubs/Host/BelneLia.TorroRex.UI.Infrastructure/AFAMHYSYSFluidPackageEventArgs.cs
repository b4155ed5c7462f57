// Stand-in for the arguments of the host's fluid package event.
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// What happened to which fluid package of which case.
    /// </summary>
    public class AFAMHYSYSFluidPackageEventArgs
    {
        /// <summary>
        /// The case concerned.
        /// </summary>
        public Guid CaseId { get; set; }

        /// <summary>
        /// The kind of change.
        /// </summary>
        public HYSYSFluidPackageChangeType ChangeType { get; set; }

        /// <summary>
        /// The package concerned.
        /// </summary>
        public Guid FluidPackageID { get; set; }

        /// <summary>
        /// The package's name before the change.
        /// </summary>
        public string OldFluidPackageName { get; set; }
    }
}
