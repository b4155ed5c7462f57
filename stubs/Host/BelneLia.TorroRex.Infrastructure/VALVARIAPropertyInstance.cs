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
            get
            {
                if (_parameter.DimensionName == null && Property != null)
                {
                    _parameter.DimensionName = Property.ParameterUnitDimensionName;
                }
                return _parameter;
            }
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
            get { return _unitDimensionSet ? _unitDimension : (Property == null ? null : Property.UnitDimension); }
            set
            {
                _unitDimension = value;
                _unitDimensionSet = true;
            }
        }

        /// <summary>
        /// The instance's own dimension once set (null clears it); the property's shows until then.
        /// </summary>
        private IValvariaUnitDimension _unitDimension;
        private bool _unitDimensionSet;

        /// <summary>
        /// The property's dimension name.
        /// </summary>
        public string UnitDimensionName
        {
            get { return Property == null ? null : Property.UnitDimensionName; }
        }

        /// <summary>
        /// The property name, with the parameter's text (a component) in brackets when it has one.
        /// </summary>
        public string Description
        {
            get
            {
                string name = Property == null ? string.Empty : Property.Name;
                return string.IsNullOrEmpty(_parameter.StringValue) ? name : name + " (" + _parameter.StringValue + ")";
            }
        }

        /// <summary>
        /// The instance's id, new for each instance.
        /// </summary>
        public System.Guid uuid { get; } = System.Guid.NewGuid();
    }
}
