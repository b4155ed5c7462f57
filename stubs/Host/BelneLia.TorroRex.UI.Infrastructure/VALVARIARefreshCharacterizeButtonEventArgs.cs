// Stand-in for the arguments of the host's event: to make the ribbon re-query its characterize button.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published to make the ribbon re-query its characterize button.
    /// </summary>
    public class VALVARIARefreshCharacterizeButtonEventArgs
    {
        /// <summary>
        /// The view model the button acts on.
        /// </summary>
        public object AttachObject { get; set; }
    }
}
