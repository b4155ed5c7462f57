// Stand-in for the host's property value interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// One property value.
    /// </summary>
    public interface IValvariaPropertyValue
    {
        /// <summary>
        /// The value in the property's current unit.
        /// </summary>
        double ValueInCurrentUnits { get; set; }
    }
}
