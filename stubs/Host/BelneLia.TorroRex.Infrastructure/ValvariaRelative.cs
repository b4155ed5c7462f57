// Stand-in for the host's relation of a value given as a bound ("&lt;" or "&gt;" a number).
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// How a value relates to the number stored.
    /// </summary>
    public enum ValvariaRelative
    {
        /// <summary>The value is the number.</summary>
        Equal,
        /// <summary>The value is below the number.</summary>
        LessThan,
        /// <summary>The value is above the number.</summary>
        GreaterThan
    }
}
