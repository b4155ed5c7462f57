/*
 * A WPF wizard page that hosts two grids, one for whole-crude properties and one for pure
 * components. When its ViewModel is set, it routes each child view model to a grid by the child's
 * Type string. The Up and Down buttons of each grid read the selected cells, turn them into
 * distinct ascending row indexes, and send them as "PropUp", "PropDown", "PureUp" or "PureDown" to
 * that grid's view model. After a move, the grid is scrolled to keep the moved rows in view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BelneLia.TorroRex.CommonUI.Themes;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// VALVARIASetWholeCrudeControl.xaml 的交互逻辑
    /// </summary>
    public partial class VALVARIASetWholeCrudeControl : UserControl,IValvariaWizardWorkspaceControl
    {
        /// <summary>
        /// The change callback forwards each new view model to the child grids; a plain binding
        /// alone would not reach them.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
  "ViewModel", typeof(VALVARIASetWholeCrudeViewModel), typeof(VALVARIASetWholeCrudeControl),
  new UIPropertyMetadata(null, OnViewModelPropertyChanged));

        public VALVARIASetWholeCrudeControl()
        {
            InitializeComponent();
        }


        #region IValvariaWizardWorkspaceControl Members

        /// <summary>
        /// Each get returns a new empty list, and the setter discards its value, so this page adds
        /// no buttons to the wizard.
        /// </summary>
        public List<Button> CustomerizedButtons
        {
            get
            {
                return new List<Button>();
            }
            set { }
        }

        #region Properties

        public VALVARIASetWholeCrudeViewModel ViewModel
        {
            get { return (VALVARIASetWholeCrudeViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        #region Event handler

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VALVARIASetWholeCrudeControl control = d as VALVARIASetWholeCrudeControl;
            if (control != null)
            {
                // Only a non-null value sets DataContext here; the null case is handled in
                // OnViewModelChanged.
                if (e.NewValue != null)
                    control.DataContext = e.NewValue;
                IValvariaViewModel oldViewModel = e.OldValue as IValvariaViewModel;
                IValvariaViewModel newViewModel = e.NewValue as IValvariaViewModel;
                control.OnViewModelChanged(oldViewModel, newViewModel);
            }
        }

        private void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                foreach (IValvariaViewModel child in newValue.Children)//第一级子viewmodel 对应页面
                {
                    // Children are matched on their Type string. A child of any other type is
                    // ignored, and a grid with no matching child keeps its previous view model.
                    switch (child.Type)
                    {
                        case "VALVARIAMoleculeDefineViewModel":
                            this.DataContext = newValue;
                            VALVARIAPureComponentDefineGridControl.ViewModel = child;
                            break;
                        case "VALVARIAWholeCrudePropertyDefineViewModel":
                            this.DataContext = newValue;
                            VALVARIAWholeCrudePropertyDefineGridControl.ViewModel = child;
                            break;
                       default:
                            break;
                    }
                }
            }
            else
            {
                // Clearing the view model clears the page's DataContext and both grids.
                this.DataContext = newValue;
                VALVARIAWholeCrudePropertyDefineGridControl.ViewModel = newValue;
                VALVARIAPureComponentDefineGridControl.ViewModel = newValue;
            }
        }


        void proUp_Click(object sender, RoutedEventArgs e)
        {
            List<int> RowsIndexes = GetSelectedPropRowsIndexes();
            if (RowsIndexes.Count == 0)
                return;
            VALVARIAWholeCrudePropertyDefineGridControl.ViewModel.RunCommand("PropUp", RowsIndexes);
            // The first selected cell is scrolled into view after the rows move up.
            if (VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.SelectedCells.Count() != 0)
                VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.ScrollIntoView(VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.SelectedCells.First());
        }

        void proDown_Click(object sender, RoutedEventArgs e)
        {
            List<int> RowsIndexes = GetSelectedPropRowsIndexes();
            if (RowsIndexes.Count == 0)
                return;
            VALVARIAWholeCrudePropertyDefineGridControl.ViewModel.RunCommand("PropDown", RowsIndexes);
            // If the selection held the second-to-last row, that row is now last. For 10 rows with
            // row 8 selected, PropDown moves it to 9, so the last bound row is scrolled into view.
            // Otherwise the last selected cell is used.
            if (RowsIndexes.Contains(VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.BoundRows.Count() - 2) && VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.BoundRows.Count() != 0)
            {
                VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.ScrollIntoView(VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.BoundRows.Last());
            }
            else if (VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.SelectedCells.Count() != 0)
            {
                VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.ScrollIntoView(VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.SelectedCells.Last());
            }
        }

        void pureUp_Click(object sender, RoutedEventArgs e)
        {
            List<int> RowsIndexes = GetSelectedPureRowsIndexes();
            if (RowsIndexes.Count == 0)
                return;
            VALVARIAPureComponentDefineGridControl.ViewModel.RunCommand("PureUp", RowsIndexes);
            if (VALVARIAPureComponentDefineGridControl.MainGrid.SelectedCells.Count() != 0)
                VALVARIAPureComponentDefineGridControl.MainGrid.ScrollIntoView(VALVARIAPureComponentDefineGridControl.MainGrid.SelectedCells.First());

        }

        void pureDown_Click(object sender, RoutedEventArgs e)
        {
            List<int> RowsIndexes = GetSelectedPureRowsIndexes();
            if (RowsIndexes.Count == 0)
                return;
            VALVARIAPureComponentDefineGridControl.ViewModel.RunCommand("PureDown", RowsIndexes);
            // Unlike the other handlers, this scrolls to the last selected cell without first
            // checking that any cells are selected.
            VALVARIAPureComponentDefineGridControl.MainGrid.ScrollIntoView(VALVARIAPureComponentDefineGridControl.MainGrid.SelectedCells.Last());
        }
        #endregion

        #region Parameter Define
        /// <summary>
        /// Maps each selected cell to its row index by comparing row references against the table
        /// rows, and gives each row once, in ascending order; cells whose row is not found are
        /// dropped. DataSource must be a BindingDataTable.
        /// </summary>
        List<int> GetSelectedPropRowsIndexes()
        {
            List<int> RowsIndexes = new List<int>();
            List<DataCellInfo> SelectedCellList = VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.SelectedCells.ToList();

            BindingDataTable table = VALVARIAWholeCrudePropertyDefineGridControl.MainGrid.DataSource as BindingDataTable;
            foreach (DataCellInfo info in SelectedCellList)
            {
                // Rows are matched by reference equality against the table's Rows, not by value.
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    if (info.Row == table.Rows[i]) { RowsIndexes.Add(i); break; }
                }
            }
            // One index per row, ascending, however many of its cells are selected.
            return RowsIndexes.Distinct().OrderBy(i => i).ToList();
        }

        /// <summary>
        /// Same mapping for the pure-component grid. PureUp and PureDown rely on its ascending
        /// order to move adjacent rows as a block.
        /// </summary>
        List<int> GetSelectedPureRowsIndexes()
        {
            List<int> RowsIndexes = new List<int>();
            List<DataCellInfo> SelectedCellList = VALVARIAPureComponentDefineGridControl.MainGrid.SelectedCells.ToList();

            BindingDataTable table = VALVARIAPureComponentDefineGridControl.MainGrid.DataSource as BindingDataTable;
            foreach (DataCellInfo info in SelectedCellList)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    // The inner loop stops at the first reference match, so each cell adds at most
                    // one index before Distinct.
                    if (info.Row == table.Rows[i]) { RowsIndexes.Add(i); break; }
                }
            }
            // One index per row, ascending, however many of its cells are selected.
            return RowsIndexes.Distinct().OrderBy(i => i).ToList();
        }
        #endregion

        #endregion

     

        #endregion
    }
}
