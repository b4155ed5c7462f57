// Stand-in for the arguments of the host's fluid package check: valid unless a subscriber says
// otherwise.
using System;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The package to check and the verdict.
    /// </summary>
    public class VALVARIAConfirmFluidPackageIsValidEventArgs
    {
        /// <summary>
        /// Initializes a new instance for the package.
        /// </summary>
        public VALVARIAConfirmFluidPackageIsValidEventArgs(Guid fluidPackageId, string fluidPackageName)
        {
            FluidPackageID = fluidPackageId;
            FluidPackageName = fluidPackageName;
        }

        /// <summary>
        /// The package.
        /// </summary>
        public Guid FluidPackageID { get; private set; }

        /// <summary>
        /// The package's name.
        /// </summary>
        public string FluidPackageName { get; private set; }

        /// <summary>
        /// The assay that would get it.
        /// </summary>
        public Guid AssayID { get; set; }

        /// <summary>
        /// The verdict.
        /// </summary>
        public bool IsValid { get; set; } = true;

        /// <summary>
        /// Why the package was refused.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
