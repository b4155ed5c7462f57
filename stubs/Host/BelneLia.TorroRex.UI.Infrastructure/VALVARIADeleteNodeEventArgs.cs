// Stand-in for the arguments of the host's event: when nodes were removed from under a tree node.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The arguments of the event published when nodes were removed from under a tree node.
    /// </summary>
    public class VALVARIADeleteNodeEventArgs
    {
        /// <summary>
        /// The node concerned.
        /// </summary>
        public IValvariaViewModel Updatenode { get; set; }

        /// <summary>
        /// The nodes removed.
        /// </summary>
        public System.Collections.Generic.List<IValvariaViewModel> SubModels { get; set; } = new System.Collections.Generic.List<IValvariaViewModel>();
    }
}
