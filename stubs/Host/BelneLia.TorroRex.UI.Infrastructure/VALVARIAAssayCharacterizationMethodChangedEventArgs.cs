// Stand-in for the arguments of the host's event: when an assay's characterization method changed.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when an assay's characterization method changed.
    /// </summary>
    public class VALVARIAAssayCharacterizationMethodChangedEventArgs
    {
        /// <summary>
        /// The assays concerned.
        /// </summary>
        public System.Collections.Generic.List<System.Guid> AssaysID { get; set; } = new System.Collections.Generic.List<System.Guid>();

        /// <summary>
        /// An empty change.
        /// </summary>
        public VALVARIAAssayCharacterizationMethodChangedEventArgs()
        {
        }

        /// <summary>
        /// The method of these assays changed.
        /// </summary>
        public VALVARIAAssayCharacterizationMethodChangedEventArgs(System.Collections.Generic.List<System.Guid> assaysID)
        {
            AssaysID = assaysID ?? new System.Collections.Generic.List<System.Guid>();
        }

        /// <summary>
        /// Whether the assays are now characterized by molecular methods.
        /// </summary>
        public bool IsMolecularMethod { get; set; }
    }
}
