// Stand-in for the host's ImageResources: the shared images of the shell's screens. The icons are
// drawn as plain coloured shapes; the logo is a small PNG kept as a resource of this assembly,
// so that it can be read back through its pack URI (Application.GetResourceStream).
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace BelneLia.TorroRex
{
    /// <summary>
    /// The shell's shared images.
    /// </summary>
    public static class ImageResources
    {
        /// <summary>
        /// The product logo printed at the top of each report page: a BitmapImage whose UriSource
        /// is the pack URI of the PNG resource.
        /// </summary>
        public static ImageSource AspenLogo
        {
            get
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = new Uri("pack://application:,,,/VALVARIA.Utility;component/BelneLia.TorroRex/Images/AspenLogo.png", UriKind.Absolute);
                image.EndInit();
                return image;
            }
        }

        /// <summary>The marker of a wizard step in the navigation pane.</summary>
        public static ImageSource WizardTriangle
        {
            get { return Shape("M0,0 L8,5 L0,10 Z", Colors.SteelBlue); }
        }

        /// <summary>A complete status.</summary>
        public static ImageSource StatusComplete16
        {
            get { return Shape("M0,8 L6,14 L16,2 L14,0 L6,10 L2,6 Z", Colors.Green); }
        }

        /// <summary>An incomplete status.</summary>
        public static ImageSource StatusInComplete16
        {
            get { return Shape("M0,0 L16,0 L16,16 L0,16 Z M4,4 L4,12 L12,12 L12,4 Z", Colors.Gray); }
        }

        /// <summary>A read-only status.</summary>
        public static ImageSource StatusReadOnly16
        {
            get { return Shape("M2,7 L14,7 L14,16 L2,16 Z", Colors.DimGray); }
        }

        /// <summary>A warning status.</summary>
        public static ImageSource StatusWarning16
        {
            get { return Shape("M8,0 L16,16 L0,16 Z", Colors.Orange); }
        }

        /// <summary>A red diamond (an error).</summary>
        public static ImageSource Status_RedDiamond
        {
            get { return Shape("M8,0 L16,8 L8,16 L0,8 Z", Colors.Red); }
        }

        /// <summary>A yellow triangle (a warning).</summary>
        public static ImageSource Status_YellowTriangle
        {
            get { return Shape("M8,0 L16,16 L0,16 Z", Colors.Gold); }
        }

        /// <summary>Regression switched on.</summary>
        public static ImageSource RegressionOn
        {
            get { return Shape("M0,16 L4,8 L8,10 L16,0 L16,16 Z", Colors.SeaGreen); }
        }

        /// <summary>Regression switched off.</summary>
        public static ImageSource RegressionOff
        {
            get { return Shape("M0,16 L4,8 L8,10 L16,0 L16,16 Z", Colors.LightGray); }
        }

        /// <summary>
        /// A frozen image of a filled path.
        /// </summary>
        private static ImageSource Shape(string geometry, Color color)
        {
            GeometryDrawing drawing = new GeometryDrawing(new SolidColorBrush(color), null, Geometry.Parse(geometry));
            DrawingImage image = new DrawingImage(drawing);
            image.Freeze();
            return image;
        }
    }
}
