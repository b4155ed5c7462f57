// Stand-in for the host shell's choices of reusing an open screen.
namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// When the shell shows an open screen instead of a new one.
    /// </summary>
    public enum ShowScreenReuseOptions
    {
        /// <summary>
        /// Always a new tab.
        /// </summary>
        NewTabMode,

        /// <summary>
        /// The open screen of the same key whose subject is equal.
        /// </summary>
        ForEqualSubjectSingleton
    }
}
