// Stand-in for the host grid's column header control: a plain WPF control holding the header's
// content, searched for the controls it shows.
using System;
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// The control showing a column's header.
    /// </summary>
    public class DataColumnHeaderControl : ContentControl
    {
        /// <summary>
        /// The first element of that type in the header, the content included; null when none.
        /// </summary>
        public DependencyObject GetChildByType(Type type)
        {
            DependencyObject content = Content as DependencyObject;
            if (content != null && type.IsInstanceOfType(content))
            {
                return content;
            }
            return BelneLia.TorroRex.Utility.VALVARIAUtility.GetChildByType(content, type);
        }
    }
}
