// Stand-in for Prism v1's IModule: the entry point the host calls once a module is loaded.
namespace Microsoft.Practices.Composite.Modularity
{
    /// <summary>
    /// A module the host loads and then initializes.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Lets the module register its types and screens with the host.
        /// </summary>
        void Initialize();
    }
}
