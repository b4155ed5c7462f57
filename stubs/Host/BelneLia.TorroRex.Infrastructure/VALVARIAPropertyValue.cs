// Stand-in for the host's property value: a plain holder of what callers set and read. The host's
// unit system converts between units; this stand-in holds the value in SI and converts with the
// factor and offset of a VALVARIAUnitValue (any other unit, or none, is taken as SI). Its current
// units are SI.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain property value, held in SI.
    /// </summary>
    public class VALVARIAPropertyValue : IValvariaPropertyValue
    {
        private double _valueSI;

        /// <summary>
        /// Creates an empty value.
        /// </summary>
        public VALVARIAPropertyValue()
        {
            VType = ValvariaValueType.Empty;
        }

        /// <summary>
        /// Creates a value.
        /// </summary>
        public VALVARIAPropertyValue(double value)
        {
            ValueInCurrentUnits = value;
        }

        /// <summary>
        /// The value in the property's current unit (SI here).
        /// </summary>
        public double ValueInCurrentUnits
        {
            get { return ValueSI; }
            set { ValueSI = value; }
        }

        /// <summary>
        /// The value in SI; setting it makes the value Real.
        /// </summary>
        public double ValueSI
        {
            get { return _valueSI; }
            set
            {
                _valueSI = value;
                VType = ValvariaValueType.Real;
            }
        }

        /// <summary>
        /// Whether the value is set (Real) or empty.
        /// </summary>
        public ValvariaValueType VType { get; set; }

        /// <summary>
        /// The value as text (current culture) in the given unit.
        /// </summary>
        public string GetValueStringInUnits(IValvariaUnitValue unit)
        {
            return GetValueInUnits(unit).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The dimension of the value, such as "Temperature" for a parameter; null when unknown.
        /// </summary>
        public string DimensionName { get; set; }

        /// <summary>
        /// The value in the unit the set gives its dimension; in SI when the dimension is unknown.
        /// </summary>
        public double GetValueInUnitSet(IValvariaUnitSet unitSet)
        {
            IValvariaUnitValue unit = unitSet == null || string.IsNullOrEmpty(DimensionName) ? null : unitSet.GetUnitValueForDimension(DimensionName);
            return GetValueInUnits(unit);
        }

        /// <summary>
        /// The value in the given unit (in SI without one).
        /// </summary>
        public double GetValueInUnits(IValvariaUnitValue unit)
        {
            VALVARIAUnitValue plain = unit as VALVARIAUnitValue;
            return plain == null ? _valueSI : plain.FromSI(_valueSI);
        }

        /// <summary>
        /// Sets the value given in the given unit.
        /// </summary>
        public void SetValueInUnits(double value, IValvariaUnitValue unit)
        {
            VALVARIAUnitValue plain = unit as VALVARIAUnitValue;
            ValueSI = plain == null ? value : plain.ToSI(value);
        }

        /// <summary>
        /// The value as an integer, for integer parameters.
        /// </summary>
        public int IntegerValue { get; set; }

        /// <summary>
        /// The value as text, for string parameters.
        /// </summary>
        public string StringValue { get; set; }

        /// <summary>
        /// The value as a boolean, for boolean parameters.
        /// </summary>
        public bool BooleanValue { get; set; }

        /// <summary>
        /// The value as a date, for date parameters.
        /// </summary>
        public System.DateTime DateTimeValue { get; set; }

        /// <summary>
        /// Whether the value holds data.
        /// </summary>
        public ValvariaValueState State { get; set; }

        /// <summary>
        /// The value in default units; the stand-in's default units are SI.
        /// </summary>
        public double ValueInDefaultUnits
        {
            get { return ValueSI; }
            set { ValueSI = value; }
        }

        /// <summary>
        /// The value in current units as text; empty when there is no value.
        /// </summary>
        public string ValueInCurrentUnitsString
        {
            get { return VType == ValvariaValueType.Empty || VType == ValvariaValueType.ValvariaValueNone ? string.Empty : ValueInCurrentUnits.ToString(); }
        }

        /// <summary>
        /// How the value relates to its number.
        /// </summary>
        public ValvariaRelative Relationship { get; set; }

        /// <summary>
        /// The number of a value given as a bound, in current units; setting it sets the value.
        /// </summary>
        public double RelativeValueInCurrentUnits
        {
            get { return ValueInCurrentUnits; }
            set { ValueInCurrentUnits = value; }
        }

        /// <summary>
        /// Sets the number of a bound given in the given unit; it sets the value.
        /// </summary>
        public void RelativeSetValueInUnits(double value, IValvariaUnitValue unit)
        {
            SetValueInUnits(value, unit);
        }
    }
}
