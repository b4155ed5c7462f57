// Stand-in for the host's kinds of assay library, in the order the profile choice lists them:
// the built-in library first, then the user's own.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The kinds of assay library.
    /// </summary>
    public enum AssayLibraryType
    {
        /// <summary>The built-in library.</summary>
        BuiltIn = 0,
        /// <summary>A user library or file.</summary>
        User = 1
    }
}
