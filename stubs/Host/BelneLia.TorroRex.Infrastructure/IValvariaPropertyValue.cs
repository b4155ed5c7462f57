// Stand-in for the host's property value interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// One property value.
    /// </summary>
    public interface IValvariaPropertyValue
    {
        /// <summary>
        /// The value as text in the given unit.
        /// </summary>
        string GetValueStringInUnits(IValvariaUnitValue unit);

        /// <summary>
        /// The value in the unit the unit set gives the value's dimension.
        /// </summary>
        double GetValueInUnitSet(IValvariaUnitSet unitSet);

        /// <summary>
        /// The value in the property's current unit.
        /// </summary>
        double ValueInCurrentUnits { get; set; }

        /// <summary>
        /// The value in the dimension's SI unit.
        /// </summary>
        double ValueSI { get; set; }

        /// <summary>
        /// Whether the value is set (Real) or empty.
        /// </summary>
        ValvariaValueType VType { get; set; }

        /// <summary>
        /// The value in the given unit.
        /// </summary>
        double GetValueInUnits(IValvariaUnitValue unit);

        /// <summary>
        /// Sets the value given in the given unit.
        /// </summary>
        void SetValueInUnits(double value, IValvariaUnitValue unit);

        /// <summary>
        /// The value as an integer, for integer parameters.
        /// </summary>
        int IntegerValue { get; set; }

        /// <summary>
        /// The value as text, for string parameters.
        /// </summary>
        string StringValue { get; set; }

        /// <summary>
        /// The value as a boolean, for boolean parameters.
        /// </summary>
        bool BooleanValue { get; set; }

        /// <summary>
        /// The value as a date, for date parameters.
        /// </summary>
        System.DateTime DateTimeValue { get; set; }

        /// <summary>
        /// Whether the value holds data.
        /// </summary>
        ValvariaValueState State { get; set; }

        /// <summary>
        /// The value in the property's default units.
        /// </summary>
        double ValueInDefaultUnits { get; set; }

        /// <summary>
        /// The value in current units as text; empty when there is no value.
        /// </summary>
        string ValueInCurrentUnitsString { get; }

        /// <summary>
        /// How the value relates to its number, for a value given as a bound.
        /// </summary>
        ValvariaRelative Relationship { get; set; }

        /// <summary>
        /// The number of a value given as a bound, in current units.
        /// </summary>
        double RelativeValueInCurrentUnits { get; set; }

        /// <summary>
        /// Sets the number of a value given as a bound, in the given unit.
        /// </summary>
        void RelativeSetValueInUnits(double value, IValvariaUnitValue unit);
    }
}
