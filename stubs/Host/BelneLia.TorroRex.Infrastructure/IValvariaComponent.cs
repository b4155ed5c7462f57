// Stand-in for the host's pure component interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A pure component, such as methane.
    /// </summary>
    public interface IValvariaComponent
    {
        /// <summary>
        /// The component's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The name shown for the component, such as "C1".
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The component's name as HYSYS shows it.
        /// </summary>
        string HysysDisplayName { get; }

        /// <summary>
        /// The group the component belongs to, such as "Paraffins".
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// The component's default maximum boiling point for GC distribution, in SI (K).
        /// </summary>
        double MaxBP { get; }

        /// <summary>
        /// The component's default standard deviation for GC distribution.
        /// </summary>
        double StdDeviation { get; }

        /// <summary>
        /// The component's normal boiling point.
        /// </summary>
        VALVARIATemperature BoilingPoint { get; }
    }
}
