// Stand-in for the host's helper that reads values through the engine. The host asks its engine,
// which may derive the value; this stand-in gives the stored value in the case's current unit of
// the instance's dimension.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Reads property values for display.
    /// </summary>
    public static class VALVARIAGetValueUtility
    {
        /// <summary>
        /// The value as a number in the case's current unit of the instance's dimension (SI
        /// without either), or null when it is empty.
        /// </summary>
        public static object GetPropertyValueFromEngine(IValvariaCase valvariaCase, IValvariaPropertyInstance ins, IValvariaPropertyValue value)
        {
            if (value == null || value.VType == ValvariaValueType.Empty)
            {
                return null;
            }
            IValvariaUnitValue unit = valvariaCase.CurrentUnits == null || ins.UnitDimensionName == null ? null : valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName);
            return value.GetValueInUnits(unit);
        }
    }
}
