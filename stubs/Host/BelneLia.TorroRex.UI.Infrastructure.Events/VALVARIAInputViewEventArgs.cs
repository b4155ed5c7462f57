// Stand-in for the host's arguments of the input view request: a plain holder.
namespace BelneLia.TorroRex.UI.Infrastructure.Events
{
    /// <summary>
    /// The assay whose input view is asked for.
    /// </summary>
    public class VALVARIAInputViewEventArgs
    {
        /// <summary>
        /// The assay's id.
        /// </summary>
        public System.Guid AssayId { get; set; }
    }
}
