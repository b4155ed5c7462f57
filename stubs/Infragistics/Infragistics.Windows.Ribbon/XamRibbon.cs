// Stand-in for the Infragistics ribbon: plain WPF controls holding tabs of groups of tools.
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Infragistics.Windows.Ribbon
{
    /// <summary>
    /// A ribbon: its tabs.
    /// </summary>
    public class XamRibbon : Control
    {
        /// <summary>
        /// The ribbon's tabs.
        /// </summary>
        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();
    }

    /// <summary>
    /// A tab of a ribbon: its groups.
    /// </summary>
    public class RibbonTabItem : TabItem
    {
        /// <summary>
        /// The tab's groups.
        /// </summary>
        public ObservableCollection<RibbonGroup> RibbonGroups { get; } = new ObservableCollection<RibbonGroup>();
    }

    /// <summary>
    /// A captioned group of ribbon tools.
    /// </summary>
    public class RibbonGroup : ItemsControl
    {
        /// <summary>
        /// The group's caption.
        /// </summary>
        public string Caption { get; set; }
    }
}
