// Stand-in for the host's property definition: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain property definition.
    /// </summary>
    public class VALVARIAProperty : IValvariaProperty
    {
        /// <summary>
        /// Creates a property with the given name.
        /// </summary>
        public VALVARIAProperty(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The property's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The property's output format, such as "0.00".
        /// </summary>
        public string OutputFormat { get; set; }

        /// <summary>
        /// The dimension of the property's values, or null.
        /// </summary>
        public IValvariaUnitDimension UnitDimension { get; set; }

        /// <summary>
        /// The name of UnitDimension, or null.
        /// </summary>
        public string UnitDimensionName
        {
            get { return UnitDimension == null ? null : UnitDimension.Name; }
        }

        /// <summary>
        /// The kind of the property's parameter; ValvariaValueNone unless set.
        /// </summary>
        public ValvariaValueType ParameterType { get; set; } = ValvariaValueType.ValvariaValueNone;

        /// <summary>
        /// The name of the dimension of the property's parameter, or null.
        /// </summary>
        public string ParameterUnitDimensionName { get; set; }

        /// <summary>
        /// The property's PIMS tag.
        /// </summary>
        public string PIMSTag { get; set; }

        /// <summary>
        /// Whether the property is computed by a formula.
        /// </summary>
        public bool IsFormula { get; set; }
    }
}
