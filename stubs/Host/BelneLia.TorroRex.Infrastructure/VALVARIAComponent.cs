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

        /// <summary>
        /// The group the component belongs to.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// The default maximum boiling point for GC distribution, in SI (K).
        /// </summary>
        public double MaxBP { get; set; }

        /// <summary>
        /// The default standard deviation for GC distribution.
        /// </summary>
        public double StdDeviation { get; set; }

        /// <summary>
        /// The normal boiling point.
        /// </summary>
        public VALVARIATemperature BoilingPoint { get; } = new VALVARIATemperature();
    }
}
