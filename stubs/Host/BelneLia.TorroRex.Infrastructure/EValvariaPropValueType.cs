// Stand-in for the host's names of the kinds of property value used by the input checks: the
// ValvariaValueType values under those names.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Kinds of property value, as ValvariaValueType values.
    /// </summary>
    public static class EValvariaPropValueType
    {
        /// <summary>
        /// No value.
        /// </summary>
        public const ValvariaValueType eNone = ValvariaValueType.Empty;
    }
}
