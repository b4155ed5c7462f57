// Stand-in for the host shell's helpers of screens. The host binds a screen's scale to the
// shell's zoom setting; the stand-in has no zoom setting and gives the screen a scale of 1.
using System.Windows;
using System.Windows.Media;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Helpers of the shell's screens.
    /// </summary>
    public static class VALVARIAShellHelpers
    {
        /// <summary>
        /// Scales the screen's layout by the shell's zoom (1 in the stand-in).
        /// </summary>
        public static void BindScreenZoomToScaleTransform(FrameworkElement screen)
        {
            screen.LayoutTransform = new ScaleTransform(1.0, 1.0);
        }
    }
}
