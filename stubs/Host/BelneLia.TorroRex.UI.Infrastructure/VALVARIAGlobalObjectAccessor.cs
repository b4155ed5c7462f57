// Stand-in for the host's global object accessor: the one place the host keeps its Unity
// container for code that is not given one. The host sets it at start-up.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Gives access to the host's container.
    /// </summary>
    public class VALVARIAGlobalObjectAccessor
    {
        private static readonly VALVARIAGlobalObjectAccessor _instance = new VALVARIAGlobalObjectAccessor();

        /// <summary>
        /// The accessor.
        /// </summary>
        public static VALVARIAGlobalObjectAccessor Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The host's container.
        /// </summary>
        public IUnityContainer UnityContainer { get; set; }

        /// <summary>
        /// Resolves a service from the host's container.
        /// </summary>
        public T Resolve<T>()
        {
            return UnityContainer.Resolve<T>();
        }
    }
}
