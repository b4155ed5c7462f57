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
        ValvariaValueDate
    }
}
