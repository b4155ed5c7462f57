// Stand-in for the arguments of the host's event: when assays were deleted.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when assays were deleted.
    /// </summary>
    public class VALVARIAAssayDeletedEventArgs
    {
        /// <summary>
        /// The deleted assays.
        /// </summary>
        public System.Collections.Generic.List<System.Guid> AssaysID { get; set; } = new System.Collections.Generic.List<System.Guid>();

        /// <summary>
        /// Their case.
        /// </summary>
        public System.Guid CaseId { get; set; }
    }
}
