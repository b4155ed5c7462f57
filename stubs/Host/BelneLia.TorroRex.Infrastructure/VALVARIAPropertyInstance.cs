// Stand-in for the host's property instance: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain property instance.
    /// </summary>
    public class VALVARIAPropertyInstance : IValvariaPropertyInstance
    {
        /// <summary>
        /// Creates an instance of the property.
        /// </summary>
        public VALVARIAPropertyInstance(IValvariaProperty property)
        {
            Property = property;
        }

        /// <summary>
        /// The property definition.
        /// </summary>
        public IValvariaProperty Property { get; set; }

        private readonly VALVARIAPropertyValue _parameter = new VALVARIAPropertyValue();

        /// <summary>
        /// The instance's parameter, such as the percent of a distillation point or a component.
        /// </summary>
        public IValvariaPropertyValue Parameter
        {
            get { return _parameter; }
        }

        /// <summary>
        /// The unit the parameter is given in.
        /// </summary>
        public IValvariaUnitValue ParameterUnitValue { get; set; }

        /// <summary>
        /// The method, such as a curve type.
        /// </summary>
        public string Method { get; set; }

        /// <summary>
        /// The unit the values are given in.
        /// </summary>
        public IValvariaUnitValue UnitValue { get; set; }

        /// <summary>
        /// The property's dimension.
        /// </summary>
        public IValvariaUnitDimension UnitDimension
        {
            get { return Property == null ? null : Property.UnitDimension; }
        }

        /// <summary>
        /// The property's dimension name.
        /// </summary>
        public string UnitDimensionName
        {
            get { return Property == null ? null : Property.UnitDimensionName; }
        }
    }
}
