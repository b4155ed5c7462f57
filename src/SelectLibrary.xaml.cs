/*
 * Hosts the library selection view as generic window content: it lets the window close whenever
 * asked and gives itself as the UI.
 */
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Controls;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Interaction logic for SelectLibrary.xaml
    /// </summary>
    public partial class SelectLibrary : UserControl, IValvariaGenericWindowContent
    {
        public SelectLibrary()
        {
            InitializeComponent();
        }

        public bool CanClose()
        {
            return true;
        }

        public Control GetUI()
        {
            return this;
        }
    }
}
