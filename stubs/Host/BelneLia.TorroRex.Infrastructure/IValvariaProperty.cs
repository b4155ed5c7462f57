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

        /// <summary>
        /// The name of the property group the property belongs to.
        /// </summary>
        string GroupName { get; }

        /// <summary>
        /// The unit the property is shown in unless a unit set says otherwise; null when none.
        /// </summary>
        IValvariaUnitValue DefaultUnit { get; }

        /// <summary>
        /// The class of the property, which filters where it is offered.
        /// </summary>
        ValvariaPropertyClass PropertyClass { get; }

        /// <summary>
        /// The smallest valid value, in the unit callers read the value in.
        /// </summary>
        double LowerLimit { get; }

        /// <summary>
        /// How values above the data range are extrapolated ("None" or empty for not at all).
        /// </summary>
        string ExtrapolationAboveRange { get; }

        /// <summary>
        /// The dimension of the property's values.
        /// </summary>
        IValvariaUnitDimension Units { get; }

        /// <summary>
        /// The dimension of the property's parameter, or null.
        /// </summary>
        IValvariaUnitDimension ParameterUnits { get; }

        /// <summary>
        /// The name of the property's parameter, such as "Temperature"; empty without one.
        /// </summary>
        string ParameterName { get; }

        /// <summary>
        /// The largest valid value, in SI.
        /// </summary>
        double UpperLimit { get; }

        /// <summary>
        /// The estimation method the property is worked out by (such as a viscosity correlation),
        /// or empty when it has none.
        /// </summary>
        string EstimationMethod { get; }
    }
}
