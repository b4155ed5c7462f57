// Stand-in for the host's table of property display names. The host shows each property under a
// display name of its own; this stand-in has no such table and shows a property under its name.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The display names of properties.
    /// </summary>
    public static class VALVARIAPropertyDisplayName
    {
        /// <summary>
        /// The display name of the named property (here, the name itself).
        /// </summary>
        public static string GetDisplayNameFromPropName(string propName)
        {
            return propName;
        }
    }
}
