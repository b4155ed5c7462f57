// Stand-in for the arguments of the host's event: to make the ribbon renew its plot gallery.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published to make the ribbon renew its plot gallery.
    /// </summary>
    public class VALVARIAUpdatePlotGalleryEventArgs
    {
        /// <summary>
        /// The view model whose plots are offered.
        /// </summary>
        public object AttachObject { get; set; }
    }
}
