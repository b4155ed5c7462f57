// Stand-in for the host's kinds of property value.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The kind of a property value.
    /// </summary>
    public enum ValvariaValueType
    {
        Empty,
        Real,
        ValvariaValueNone,
        ValvariaValueInt,
        ValvariaValueCubic,
        ValvariaValueReal,
        ValvariaValueString,
        ValvariaValueBoolean,
        ValvariaValueDate,
        /// <summary>A numeric value, under the name the molecular characterization uses.</summary>
        Value = Real,
        /// <summary>A numeric value (the averages of a molecule class).</summary>
        REAL = Real,
        /// <summary>A numeric value (the averages of a class weight).</summary>
        RealYield = Real,
        /// <summary>No value defined: an empty cell.</summary>
        Undefined = Empty,
        /// <summary>No value: an empty bound or cell.</summary>
        None = ValvariaValueNone,
        /// <summary>A value given in default units.</summary>
        Default = Real,
        /// <summary>The engine's code of a value not known.</summary>
        vaf_UNKNOWN = Empty,
        /// <summary>The engine's code of a real value.</summary>
        vaf_REAL = Real,
        vtMissing = Empty,

        /// <summary>No value (the lower-case name some callers use).</summary>
        empty = Empty,

        /// <summary>A whole number.</summary>
        Integer = ValvariaValueInt,

        /// <summary>A text.</summary>
        String = ValvariaValueString,

        /// <summary>A value that could not be worked out.</summary>
        Invalid = 100,

        /// <summary>A measured (input) value; a set value here.</summary>
        Measured = Real,

        /// <summary>An actual value, as opposed to a relative one; a set value here.</summary>
        ValvariaValueType_Actual = Real,

        /// <summary>No value exists.</summary>
        ValvariaValueType_NotExist = ValvariaValueNone,
        Float = Real,

        /// <summary>A value marked invalid: shown as an empty cell.</summary>
        valvariaValInValid = Invalid,

        /// <summary>An estimated value, not measured.</summary>
        Estimated = 101,

        /// <summary>A value not given yet (a new point of a curve).</summary>
        Missing = 102,

        /// <summary>A value set aside: its point is not used.</summary>
        Void = 103
    }
}
