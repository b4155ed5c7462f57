/*
 * Hosts a grid editor for a property table and returns itself as the UI of a generic window. The
 * constructor registers a three-state tick-box header template as a local resource and hooks the
 * load and resize events. When a view model arrives, SetColumnsTemplate looks that template up and
 * assigns it to every boolean column. CanClose first runs the view model's ApplySelection command.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Contracts;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    public class AFAMMCPropertyGrid : VALVARIACompositeEditorControl, IValvariaGenericWindowContent
    {       
        /// <summary>
        /// Never blocks closing: it applies the selection through the view model and then always
        /// returns true.
        /// </summary>
        public bool CanClose()
	    {
		    this.ViewModel.RunCommand("ApplySelection", null);
		    return true;
	    }

	    public Control GetUI()
	    {
		    return this;
	    }

        public AFAMMCPropertyGrid()
        {
            SetGridBinding("ViewModel.Table");
            // The header template of the tick column is the grid's own: the view model is given
            // before the grid is placed in its window. It ticks the column's IsChecked (three-state).
            FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(CheckBox.IsThreeStateProperty, true);
            checkBox.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new System.Windows.Data.Binding("IsChecked") { Mode = System.Windows.Data.BindingMode.TwoWay });
            // This must be registered before any view model change, because SetColumnsTemplate
            // fetches it by this key with FindResource, which throws if the key is missing.
            Resources.Add("CheckBoxColumnHeaderTemplate", new DataTemplate() { VisualTree = checkBox });

            MainGrid.FilterHeaderVisibility = Visibility.Visible;

            this.SizeChanged += new SizeChangedEventHandler(AFAMMCPropertyGridControl_SizeChanged);
            this.Loaded += new RoutedEventHandler(AFAMMCPropertyGridControl_Loaded);
        }

        void AFAMMCPropertyGridControl_Loaded(object sender, RoutedEventArgs e)
        {
            MainGrid.SyncColumnsFilterVisibility();
        }

        void AFAMMCPropertyGridControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double header_height = MainGrid.GetColumnHeaderHeight();
            double row_height = MainGrid.GetRowHeight();
            // Fits a whole number of rows: for example, height 200, header 30 and rows of 24 give
            // 170/24 truncated to 7, so MaxHeight becomes 30 + 168 + 4 = 202.
            int row = (int)((e.NewSize.Height - header_height) / row_height);
            // When less than one whole row fits, the previous MaxHeight is kept.
            if (row >= 1)
                MainGrid.MaxHeight = header_height + row_height * row + 4;
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                SetColumnsTemplate();
            }
        }

        public void SetColumnsTemplate()
        {
            // Any other view model type, or a missing table, leaves the headers untouched.
            AFAMMCPropertyViewModel vm = this.ViewModel as AFAMMCPropertyViewModel;
            if (vm != null && vm.Table != null)
            {
                foreach (DataColumn column in vm.Table.Columns)
                {
                    // Only columns of boolean type get the tick-box header; the others keep their
                    // default.
                    if (column.DefaultDataType == DataRow.BooleanType)
                    {
                        column.HeaderContentTemplate = this.FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
                    }
                }
            }
        }
    }
}
