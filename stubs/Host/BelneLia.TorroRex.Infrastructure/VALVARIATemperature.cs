// Stand-in for the host's temperature value. The host's unit system converts between its units;
// this stand-in does the plainest conversion its callers need: C, F, K and R, the SI unit being K.
using System;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A temperature held in kelvin, read and written in other units.
    /// </summary>
    public class VALVARIATemperature : IValvariaPropertyValue
    {
        /// <summary>
        /// Whether the temperature holds a value.
        /// </summary>
        public enum ValueType
        {
            Invalid,
            Valid
        }

        private double _valueSI;
        private ValueType _vType = ValueType.Invalid;

        /// <summary>
        /// The unit that ValueInCurrentUnits uses; C unless set.
        /// </summary>
        public string CurrentUnit { get; set; } = "C";

        /// <summary>
        /// Invalid until a value is set.
        /// </summary>
        public ValueType VType
        {
            get { return _vType; }
        }

        /// <summary>
        /// The value in kelvin.
        /// </summary>
        public double ValueSI
        {
            get { return _valueSI; }
            set
            {
                _valueSI = value;
                _vType = ValueType.Valid;
            }
        }

        /// <summary>
        /// The value in the current unit.
        /// </summary>
        public double ValueInCurrentUnits
        {
            get { return GetValueInUnits(CurrentUnit); }
            set { SetValueInUnits(value, CurrentUnit); }
        }

        /// <summary>
        /// The value in the given unit.
        /// </summary>
        public double GetValueInUnits(string unit)
        {
            if (IsMarker(_valueSI))
            {
                return _valueSI;
            }
            switch (Normalize(unit))
            {
                case "K": return _valueSI;
                case "F": return _valueSI * 9.0 / 5.0 - 459.67;
                case "R": return _valueSI * 9.0 / 5.0;
                default: return _valueSI - 273.15;
            }
        }

        /// <summary>
        /// Sets the value given in the given unit.
        /// </summary>
        public void SetValueInUnits(double value, string unit)
        {
            if (IsMarker(value))
            {
                ValueSI = value;
                return;
            }
            switch (Normalize(unit))
            {
                case "K": ValueSI = value; break;
                case "F": ValueSI = (value + 459.67) * 5.0 / 9.0; break;
                case "R": ValueSI = value * 5.0 / 9.0; break;
                default: ValueSI = value + 273.15; break;
            }
        }

        /// <summary>
        /// The value as text (current culture) in the given unit.
        /// </summary>
        public string GetValueStringInUnits(IValvariaUnitValue unit)
        {
            return GetValueInUnits(unit).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// The temperature in the unit the set gives temperatures.
        /// </summary>
        public double GetValueInUnitSet(IValvariaUnitSet unitSet)
        {
            return GetValueInUnits(unitSet == null ? null : unitSet.GetUnitValueForDimension("Temperature"));
        }

        /// <summary>
        /// The temperature in the given unit, taken by its name.
        /// </summary>
        public double GetValueInUnits(IValvariaUnitValue unit)
        {
            return GetValueInUnits(unit == null ? null : unit.Name);
        }

        /// <summary>
        /// Sets the value given in the given unit, taken by its name.
        /// </summary>
        public void SetValueInUnits(double value, IValvariaUnitValue unit)
        {
            SetValueInUnits(value, unit == null ? null : unit.Name);
        }

        /// <summary>
        /// The IBP and FBP markers (plus or minus 1e30) stand for no temperature: no unit changes them.
        /// </summary>
        private static bool IsMarker(double value)
        {
            return Math.Abs(value) >= UI.Infrastructure.VALVARIAPreDefineValue.FBP;
        }

        private static string Normalize(string unit)
        {
            string u = (unit ?? string.Empty).ToUpperInvariant().Replace("DEG", string.Empty).Replace("°", string.Empty).Trim();
            return u.Length == 0 ? "C" : u.Substring(0, 1);
        }

        /// <summary>
        /// The kind of the value as a property value: real when set, empty when not; setting an
        /// empty kind clears the value's validity.
        /// </summary>
        ValvariaValueType IValvariaPropertyValue.VType
        {
            get { return _vType == ValueType.Valid ? ValvariaValueType.Real : ValvariaValueType.Empty; }
            set { _vType = (value == ValvariaValueType.Empty || value == ValvariaValueType.ValvariaValueNone) ? ValueType.Invalid : ValueType.Valid; }
        }

        /// <summary>
        /// The temperature in default units: the unit it is shown in (CurrentUnit), as a bound
        /// typed with a relation is read.
        /// </summary>
        public double ValueInDefaultUnits
        {
            get { return ValueInCurrentUnits; }
            set { ValueInCurrentUnits = value; }
        }

        /// <summary>
        /// The temperature in current units as text; empty when not set.
        /// </summary>
        public string ValueInCurrentUnitsString
        {
            get { return _vType == ValueType.Valid ? ValueInCurrentUnits.ToString() : string.Empty; }
        }

        /// <summary>
        /// How the temperature relates to its number, for a bound.
        /// </summary>
        public ValvariaRelative Relationship { get; set; }

        /// <summary>
        /// The number of a bound, in current units; setting it sets the temperature.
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

        /// <summary>
        /// Not used for a temperature.
        /// </summary>
        int IValvariaPropertyValue.IntegerValue { get; set; }

        /// <summary>
        /// Not used for a temperature.
        /// </summary>
        string IValvariaPropertyValue.StringValue { get; set; }

        /// <summary>
        /// Not used for a temperature.
        /// </summary>
        bool IValvariaPropertyValue.BooleanValue { get; set; }

        /// <summary>
        /// Not used for a temperature.
        /// </summary>
        System.DateTime IValvariaPropertyValue.DateTimeValue { get; set; }

        /// <summary>
        /// The state of the temperature.
        /// </summary>
        ValvariaValueState IValvariaPropertyValue.State { get; set; }
    }

    /// <summary>
    /// The host's names of the states a temperature value is in, as the grids compare a cut's
    /// bounds with them (kept here: a file VALVARIAValueType.cs would clash with
    /// ValvariaValueType.cs on a case-blind file system). NOT_SPECIFIED is Invalid (no value set).
    /// </summary>
    public static class VALVARIAValueType
    {
        /// <summary>
        /// The temperature holds no value.
        /// </summary>
        public const VALVARIATemperature.ValueType NOT_SPECIFIED = VALVARIATemperature.ValueType.Invalid;
    }
}
