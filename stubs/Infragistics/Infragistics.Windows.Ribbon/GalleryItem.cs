// Stand-in for Infragistics' gallery item: an entry of a ribbon gallery, as a plain WPF
// dependency object holding its text, tooltip and tag.
using System.Windows;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// An entry of a ribbon gallery.
    /// </summary>
    public class GalleryItem : DependencyObject
    {
        /// <summary>
        /// The entry's text.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The entry's key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// What the entry carries.
        /// </summary>
        public object Tag { get; set; }
    }
}
