// Stand-in for the host's states of a numeric value under the name NumericValueType: the
// VALVARIATemperature.ValueType values under the names callers use.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The states of a numeric value.
    /// </summary>
    public static class NumericValueType
    {
        /// <summary>
        /// No value set.
        /// </summary>
        public const VALVARIATemperature.ValueType NoValue = VALVARIATemperature.ValueType.Invalid;
    }
}
