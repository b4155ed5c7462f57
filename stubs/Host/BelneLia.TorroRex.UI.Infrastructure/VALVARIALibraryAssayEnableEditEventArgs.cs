// Stand-in for the arguments of the host's event: when editing of a library assay's input was enabled.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when editing of a library assay's input was enabled.
    /// </summary>
    public class VALVARIALibraryAssayEnableEditEventArgs
    {
        /// <summary>
        /// The assay concerned.
        /// </summary>
        public System.Guid AssayID { get; set; }
    }
}
