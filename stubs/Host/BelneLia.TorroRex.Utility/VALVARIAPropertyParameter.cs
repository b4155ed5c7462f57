// Stand-in for the host's property parameter: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A property's name with the unit it is shown in.
    /// </summary>
    public class VALVARIAPropertyParameter
    {
        /// <summary>
        /// The property's name.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// The unit the value is shown in.
        /// </summary>
        public string UnitValue { get; set; }

        /// <summary>
        /// The name of the dimension of the property's values.
        /// </summary>
        public string DimensionName { get; set; }

        /// <summary>
        /// The name of the dimension of the property's parameter.
        /// </summary>
        public string ParameterUnit { get; set; }

        /// <summary>
        /// The unit the parameter value is given in.
        /// </summary>
        public string ParameterUnitValue { get; set; }

        /// <summary>
        /// The parameter's number, or null without one.
        /// </summary>
        public double? ParameterValue { get; set; }

        /// <summary>
        /// The parameter as an object, such as a component's name.
        /// </summary>
        public object ParameterObjectValue { get; set; }
    }
}
