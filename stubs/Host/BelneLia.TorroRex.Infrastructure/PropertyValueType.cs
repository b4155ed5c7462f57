// Stand-in for the host's other name for the kinds of property value: the module compares a
// value's VType (a ValvariaValueType) against these.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The kinds of property value, as ValvariaValueType.
    /// </summary>
    public static class PropertyValueType
    {
        /// <summary>
        /// A value not set.
        /// </summary>
        public const ValvariaValueType Empty = ValvariaValueType.Empty;
    }
}
