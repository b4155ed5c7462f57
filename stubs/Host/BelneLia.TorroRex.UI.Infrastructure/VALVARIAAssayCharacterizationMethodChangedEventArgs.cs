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
    }
}
