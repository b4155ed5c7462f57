// Stand-in for the host's property instance interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A property as used by an assay table.
    /// </summary>
    public interface IValvariaPropertyInstance
    {
        /// <summary>
        /// The property definition.
        /// </summary>
        IValvariaProperty Property { get; set; }

        /// <summary>
        /// The instance's parameter, such as the percent of a distillation point or a component.
        /// </summary>
        IValvariaPropertyValue Parameter { get; }

        /// <summary>
        /// The unit the parameter is given in.
        /// </summary>
        IValvariaUnitValue ParameterUnitValue { get; set; }

        /// <summary>
        /// The method, such as a curve type.
        /// </summary>
        string Method { get; set; }

        /// <summary>
        /// The unit the values are given in.
        /// </summary>
        IValvariaUnitValue UnitValue { get; set; }

        /// <summary>
        /// The dimension of the values, or null.
        /// </summary>
        IValvariaUnitDimension UnitDimension { get; set; }

        /// <summary>
        /// The name of the dimension of the values, or null.
        /// </summary>
        string UnitDimensionName { get; }

        /// <summary>
        /// The instance's text: the property name, with the parameter's text when it has one.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The instance's id.
        /// </summary>
        System.Guid uuid { get; }
    }
}
