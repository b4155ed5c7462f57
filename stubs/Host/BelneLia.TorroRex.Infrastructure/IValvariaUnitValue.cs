// Stand-in for the host's unit interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// One unit of a dimension.
    /// </summary>
    public interface IValvariaUnitValue
    {
        /// <summary>
        /// The unit's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Converts a number in this unit to SI.
        /// </summary>
        double ConvertToSI(double value);

        /// <summary>
        /// Converts a number in SI to this unit.
        /// </summary>
        double ConvertSIToThis(double valueSI);
    }
}
