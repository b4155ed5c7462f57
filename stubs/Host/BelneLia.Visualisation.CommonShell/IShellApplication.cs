// Stand-in for the host shell's application: the members the module calls.
namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// The shell application.
    /// </summary>
    public interface IShellApplication
    {
        /// <summary>
        /// The shell's active window (a WPF Window in the desktop shell), or null.
        /// </summary>
        object ActiveWindow { get; }
    }
}
