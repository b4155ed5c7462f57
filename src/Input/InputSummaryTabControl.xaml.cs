/*
 * Code-behind for a WPF user control whose layout is declared in XAML. The constructor does
 * nothing except load that markup.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Toolbars;
using BelneLia.TorroRex.BasicScreens.ViewModel;
using BelneLia.TorroRex.Helper;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Columns;
using BelneLia.TorroRex.Utility.AppDialogForm;
using Infragistics.Windows.DockManager;

namespace BelneLia.TorroRex.BasicScreens.Input
{
    public partial class InputSummaryTabControl : UserControl
    {
        public InputSummaryTabControl()
        {
            // Builds the XAML-declared element tree. Named elements stay null until this returns.
            InitializeComponent();
        }
    }
}
