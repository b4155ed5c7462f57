// Stand-in for the host's states of a numeric value such as a cut's temperature bound: the
// VALVARIATemperature.ValueType values under the names callers use.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The states of a numeric value.
    /// </summary>
    public static class ValvariaNumericValueType
    {
        /// <summary>
        /// No value set.
        /// </summary>
        public const VALVARIATemperature.ValueType Unset = VALVARIATemperature.ValueType.Invalid;
    }
}
