using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The segment list of the Excel segment selection dialog: a check box per segment (shown by
    /// its UI name and class) and a check-all box.
    /// </summary>
    public class AFAMMCSelectExcelAssayControl : UserControl
    {
        private readonly ObservableCollection<MCAssayDiscreteSegmentInfo> _segments = new ObservableCollection<MCAssayDiscreteSegmentInfo>();
        private readonly CheckBox _checkAll = new CheckBox() { Content = "Check all", IsChecked = true, Margin = new Thickness(5) };

        /// <summary>
        /// Builds the list and the check-all box.
        /// </summary>
        public AFAMMCSelectExcelAssayControl()
        {
            FrameworkElementFactory box = new FrameworkElementFactory(typeof(CheckBox));
            box.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.TwoWay });
            box.SetBinding(ContentControl.ContentProperty, new Binding("SegmentNameUI"));
            box.SetBinding(FrameworkElement.ToolTipProperty, new Binding("ClassName"));
            ItemsControl list = new ItemsControl() { ItemsSource = _segments, ItemTemplate = new DataTemplate() { VisualTree = box }, Margin = new Thickness(5) };
            _checkAll.Click += CheckAll_Click;
            DockPanel.SetDock(_checkAll, Dock.Top);
            DockPanel panel = new DockPanel();
            panel.Children.Add(_checkAll);
            panel.Children.Add(new ScrollViewer() { Content = list, MaxHeight = 400 });
            Content = panel;
        }

        /// <summary>
        /// The segments listed, in the order they were added.
        /// </summary>
        public ObservableCollection<MCAssayDiscreteSegmentInfo> DistributionConversionToDiscreteSegmentInfo
        {
            get { return _segments; }
        }

        /// <summary>
        /// Whether the check-all box can be used.
        /// </summary>
        public bool CheckAllEnabled
        {
            get { return _checkAll.IsEnabled; }
            set { _checkAll.IsEnabled = value; }
        }

        /// <summary>
        /// Adds a segment, checked.
        /// </summary>
        public void AddSegmentToDiscreteConversion(string engineSegmentName, string className, string uiSegmentName)
        {
            _segments.Add(new MCAssayDiscreteSegmentInfo()
            {
                SegmentNameEngine = engineSegmentName,
                ClassName = className,
                SegmentNameUI = uiSegmentName,
                DisplayID = _segments.Count.ToString()
            });
        }

        private void CheckAll_Click(object sender, RoutedEventArgs e)
        {
            bool check = _checkAll.IsChecked == true;
            foreach (MCAssayDiscreteSegmentInfo segment in _segments.ToList())
            {
                segment.IsChecked = check;
            }
        }
    }
}
