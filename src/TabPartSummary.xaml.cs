/*
 * Code-behind for a summary user control; its constructor only loads the layout defined in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for TabPartSummary.xaml
    /// </summary>
    public partial class TabPartSummary : UserControl
    {
        public TabPartSummary()
        {
            InitializeComponent();
        }
    }
}
