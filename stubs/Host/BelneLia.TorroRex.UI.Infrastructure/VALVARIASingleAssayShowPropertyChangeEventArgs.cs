// Stand-in for the arguments of the host's event: when the properties shown for single assays changed.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when the properties shown for single assays changed.
    /// </summary>
    public class VALVARIASingleAssayShowPropertyChangeEventArgs
    {
        /// <summary>
        /// The case concerned.
        /// </summary>
        public System.Guid CaseId { get; set; }
    }
}
