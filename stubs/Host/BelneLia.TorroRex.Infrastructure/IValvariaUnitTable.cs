// Stand-in for the host's unit table interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The unit dimensions known to the program.
    /// </summary>
    public interface IValvariaUnitTable
    {
        /// <summary>
        /// The dimension of that name, or null.
        /// </summary>
        IValvariaUnitDimension FindDimension(string name);

        /// <summary>
        /// The set of SI units, one per dimension.
        /// </summary>
        IValvariaUnitSet SISet { get; }

        /// <summary>
        /// The named unit set (such as "Field"), or null.
        /// </summary>
        IValvariaUnitSet FindUnitSet(string name);
    }
}
