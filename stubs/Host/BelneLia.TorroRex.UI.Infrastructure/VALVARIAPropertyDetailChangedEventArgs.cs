// Stand-in for the arguments of the host's event: when a property's details changed.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when a property's details changed.
    /// </summary>
    public class VALVARIAPropertyDetailChangedEventArgs
    {
        /// <summary>
        /// The property concerned.
        /// </summary>
        public string PropertyName { get; set; }
    }
}
