// Stand-in for the host shell's status bar text arguments: a plain holder of what callers set and
// read.
using System.Windows.Media;

namespace BelneLia.Visualisation.CommonShell
{
    /// <summary>
    /// The text to show in the status bar, and its colour.
    /// </summary>
    public class UpdateStatusTextEventArgs
    {
        /// <summary>
        /// The text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The text's colour.
        /// </summary>
        public Brush TextForeground { get; set; }
    }
}
