// Stand-in for the host shell's options of showing a screen: a plain holder of what callers set
// and read.
namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// How a screen is shown.
    /// </summary>
    public class ShowScreenOptions
    {
        /// <summary>
        /// Whether the screen opens in a new tab.
        /// </summary>
        public bool CreateNewTab { get; set; }

        /// <summary>
        /// The name of the pane the screen opens in.
        /// </summary>
        public string PaneName { get; set; }

        /// <summary>
        /// When an open screen is shown instead of a new one.
        /// </summary>
        public ShowScreenReuseOptions ReuseExisting { get; set; }
    }
}
