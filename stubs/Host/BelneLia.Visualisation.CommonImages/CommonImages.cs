// Stand-in for the shell's shared icon set: the host ships drawn 16-pixel icons; the stand-in draws
// each as a plain 16 by 16 shape in the icon's colour (blue circle for information, amber triangle
// for a warning, red circle for an error).
using System.Windows;
using System.Windows.Media;

namespace BelneLia.Visualisation.CommonImages
{
    /// <summary>
    /// The shell's shared icons.
    /// </summary>
    public class CommonImages
    {
        private static readonly CommonImages _instance = new CommonImages();

        /// <summary>
        /// The one icon set.
        /// </summary>
        public static CommonImages Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The 16-pixel information icon.
        /// </summary>
        public ImageSource Information_16
        {
            get { return Draw(Brushes.SteelBlue, new EllipseGeometry(new Point(8, 8), 8, 8)); }
        }

        /// <summary>
        /// The 16-pixel warning icon.
        /// </summary>
        public ImageSource Warning_16
        {
            get { return Draw(Brushes.Goldenrod, Geometry.Parse("M 8,0 L 16,16 L 0,16 Z")); }
        }

        /// <summary>
        /// The 16-pixel error icon.
        /// </summary>
        public ImageSource Error_16
        {
            get { return Draw(Brushes.Firebrick, new EllipseGeometry(new Point(8, 8), 8, 8)); }
        }

        private static ImageSource Draw(Brush brush, Geometry shape)
        {
            DrawingImage image = new DrawingImage(new GeometryDrawing(brush, null, shape));
            image.Freeze();
            return image;
        }
    }
}
