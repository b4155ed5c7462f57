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
        /// The value in the given unit.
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
    }
}
