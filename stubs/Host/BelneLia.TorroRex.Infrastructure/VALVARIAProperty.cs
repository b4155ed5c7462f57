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
            // The host's property list defines each property's parameter; the stand-in knows the
            // parameters of the properties the module creates by name: a temperature for the
            // distillation points, a percent distilled for the distillation curves (whose values
            // are temperatures), a component's name for the compositions.
            switch (name)
            {
                case "Distillation Mass @ Temp":
                case "Distillation Vol @ Temp":
                    ParameterType = ValvariaValueType.Real;
                    ParameterUnitDimensionName = "Temperature";
                    break;
                case "Distillation Mass @ X Pct":
                case "Distillation Vol @ X Pct":
                    ParameterType = ValvariaValueType.Real;
                    ParameterUnitDimensionName = "Percent";
                    _valueDimensionName = "Temperature";
                    break;
                case "MassComposition":
                case "VolumeComposition":
                case "MoleComposition":
                    ParameterType = ValvariaValueType.String;
                    break;
            }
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
        /// The name of the dimension of the values of a property known by name (the distillation
        /// curves' temperatures), shown while UnitDimension is not set.
        /// </summary>
        private readonly string _valueDimensionName;

        /// <summary>
        /// The name of UnitDimension; without one, that of a property known by name, or null.
        /// </summary>
        public string UnitDimensionName
        {
            get { return UnitDimension == null ? _valueDimensionName : UnitDimension.Name; }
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

        /// <summary>
        /// The name of the property group the property belongs to.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// The unit the property is shown in unless a unit set says otherwise; null when none.
        /// </summary>
        public IValvariaUnitValue DefaultUnit { get; set; }

        /// <summary>
        /// The class of the property.
        /// </summary>
        public ValvariaPropertyClass PropertyClass { get; set; }

        /// <summary>
        /// The smallest valid value; no limit by default.
        /// </summary>
        public double LowerLimit { get; set; } = double.MinValue;

        /// <summary>
        /// How values above the data range are extrapolated.
        /// </summary>
        public string ExtrapolationAboveRange { get; set; }

        /// <summary>
        /// The dimension of the property's values (UnitDimension).
        /// </summary>
        public IValvariaUnitDimension Units
        {
            get { return UnitDimension; }
        }

        /// <summary>
        /// The dimension of the property's parameter, or null.
        /// </summary>
        public IValvariaUnitDimension ParameterUnits { get; set; }

        /// <summary>
        /// The name of the property's parameter; empty without one.
        /// </summary>
        public string ParameterName { get; set; }

        /// <summary>
        /// The largest valid value; no limit by default.
        /// </summary>
        public double UpperLimit { get; set; } = double.MaxValue;

        /// <summary>
        /// The estimation method the property is worked out by, or empty.
        /// </summary>
        public string EstimationMethod { get; set; }
    }
}
