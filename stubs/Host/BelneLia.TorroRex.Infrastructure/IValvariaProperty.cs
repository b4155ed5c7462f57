// Stand-in for the host's property definition interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A property definition.
    /// </summary>
    public interface IValvariaProperty
    {
        /// <summary>
        /// The property's name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The property's output format, such as "0.00".
        /// </summary>
        string OutputFormat { get; }

        /// <summary>
        /// The dimension of the property's values, or null.
        /// </summary>
        IValvariaUnitDimension UnitDimension { get; }

        /// <summary>
        /// The name of the dimension of the property's values, or null.
        /// </summary>
        string UnitDimensionName { get; }

        /// <summary>
        /// The kind of the property's parameter (ValvariaValueNone without one).
        /// </summary>
        ValvariaValueType ParameterType { get; }

        /// <summary>
        /// The name of the dimension of the property's parameter, or null.
        /// </summary>
        string ParameterUnitDimensionName { get; }

        /// <summary>
        /// The property's PIMS tag.
        /// </summary>
        string PIMSTag { get; set; }

        /// <summary>
        /// Whether the property is computed by a formula.
        /// </summary>
        bool IsFormula { get; }
    }
}
