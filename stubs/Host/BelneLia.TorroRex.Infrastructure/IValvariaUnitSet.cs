// Stand-in for the host's unit set interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A choice of one unit per dimension, such as the SI set.
    /// </summary>
    public interface IValvariaUnitSet
    {
        /// <summary>
        /// The set's unit of the named dimension, or null.
        /// </summary>
        IValvariaUnitValue GetUnitValueForDimension(string dimensionName);
    }
}
