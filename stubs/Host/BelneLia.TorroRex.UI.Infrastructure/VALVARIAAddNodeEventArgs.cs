// Stand-in for the arguments of the host's event: when nodes were added under a tree node, or the node itself changed.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when nodes were added under a tree node, or the node itself changed.
    /// </summary>
    public class VALVARIAAddNodeEventArgs
    {
        /// <summary>
        /// The node concerned.
        /// </summary>
        public IValvariaViewModel Updatenode { get; set; }

        /// <summary>
        /// The nodes added under it; empty when only the node changed.
        /// </summary>
        public System.Collections.Generic.List<IValvariaViewModel> SubModels { get; set; } = new System.Collections.Generic.List<IValvariaViewModel>();
    }
}
