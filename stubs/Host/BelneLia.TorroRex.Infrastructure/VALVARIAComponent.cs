// Stand-in for the host's pure component: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain pure component.
    /// </summary>
    public class VALVARIAComponent : IValvariaComponent
    {
        /// <summary>
        /// Creates a component with its name and the name shown for it.
        /// </summary>
        public VALVARIAComponent(string name, string displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        /// <summary>
        /// The component's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name shown for the component, such as "C1".
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The component's name as HYSYS shows it.
        /// </summary>
        public string HysysDisplayName { get; set; }
    }
}
