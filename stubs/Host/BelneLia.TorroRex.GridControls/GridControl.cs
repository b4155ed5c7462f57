// Stand-in for the host's grid control: a plain WPF control holding the table it shows (in an
// inner WPF DataGrid, its cells' values as read-only text), its selection and display settings,
// and raising the events the module's editors handle.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls.EventArgs;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A grid showing a data table.
    /// </summary>
    public class GridControl : Control
    {
        /// <summary>
        /// The table the grid shows.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(DataTable), typeof(GridControl),
                new PropertyMetadata(null, OnDataSourcePropertyChanged));

        private readonly List<DataCellInfo> _selectedCells = new List<DataCellInfo>();

        /// <summary>
        /// Raised when the grid is given another table.
        /// </summary>
        public event System.EventHandler<DataSourceChangedEventArgs> DataSourceChanged;

        /// <summary>
        /// Raised to check a value entered in a cell; handlers set the event's Result.
        /// </summary>
        public event System.EventHandler<CellValueValidateEventArgs> GridCellValidation;

        /// <summary>
        /// Raised for each value pasted into a cell; handlers set the event's Result.
        /// </summary>
        public event System.EventHandler<CellPastingEventArgs> CellPasting;

        /// <summary>
        /// The table the grid shows.
        /// </summary>
        public DataTable DataSource
        {
            get { return (DataTable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        /// <summary>
        /// Whether the user may filter the rows.
        /// </summary>
        public bool AllowRecordFiltering { get; set; }

        /// <summary>
        /// Which headers (row, column) are shown.
        /// </summary>
        public DataGridHeadersVisibility HeadersVisibility { get; set; }

        /// <summary>
        /// The background of every other row.
        /// </summary>
        public Brush AlternatingRowBackground { get; set; }

        /// <summary>
        /// Whether vertical scrolling redraws only when the thumb is released.
        /// </summary>
        public bool IsVerticalScrollDeferred { get; set; }

        /// <summary>
        /// Whether horizontal scrolling redraws only when the thumb is released.
        /// </summary>
        public bool IsHorizontalScrollDeferred { get; set; }

        /// <summary>
        /// The cells selected, in the order they were selected.
        /// </summary>
        public IList<DataCellInfo> SelectedCells
        {
            get { return _selectedCells; }
        }

        private static void OnDataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridControl grid = (GridControl)d;
            grid._dataGrid.Columns.Clear();
            DataTable table = e.NewValue as DataTable;
            grid._dataGrid.ItemsSource = table == null ? null : table.Rows;
            if (table != null)
            {
                // Each column shows its cells' values as text, read-only.
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    grid._dataGrid.Columns.Add(new DataGridTextColumn { Header = table.Columns[i], IsReadOnly = true, Binding = new System.Windows.Data.Binding("[" + i + "].Value") });
                }
            }
            System.EventHandler<DataSourceChangedEventArgs> handler = grid.DataSourceChanged;
            if (handler != null)
            {
                handler(grid, new DataSourceChangedEventArgs());
            }
        }

        private readonly List<DataRow> _selectedRows = new List<DataRow>();
        private DataCellInfo _currentCell = new DataCellInfo(null, null);

        /// <summary>
        /// Raised before the grid's context menu opens; handlers may add items to it.
        /// </summary>
        public event System.EventHandler<DefaultContextMenuEventArgs> DefaultContextMenuOpening;

        /// <summary>
        /// Raised when the selected rows or cells change.
        /// </summary>
        public event RoutedEventHandler SelectionChanged;

        /// <summary>
        /// Raised when a cell enters or leaves edit mode.
        /// </summary>
        public event System.EventHandler<GridControlCellEventArgs> CellControlEditModeChanged;

        /// <summary>
        /// Raised when a cell in edit mode asks for an editor to show over it.
        /// </summary>
        public event System.EventHandler<BelneLia.TorroRex.Utility.RequestAdorningEditorRoutedEventArgs> RequestAdorningEditor;

        /// <summary>
        /// The rows selected, in the order they were selected.
        /// </summary>
        public IList<DataRow> SelectedRows
        {
            get { return _selectedRows; }
        }

        private readonly List<DataColumn> _selectedColumns = new List<DataColumn>();

        /// <summary>
        /// The columns selected as a whole.
        /// </summary>
        public IList<DataColumn> SelectedColumns
        {
            get { return _selectedColumns; }
        }

        /// <summary>
        /// The cell with the focus; a cell without row and data when there is none.
        /// </summary>
        public DataCellInfo CurrentCell
        {
            get { return _currentCell; }
            set { _currentCell = value ?? new DataCellInfo(null, null); }
        }

        /// <summary>
        /// Whether the last row is shown as the row for adding a new item.
        /// </summary>
        public bool ShowLastRowAsNewlyAdded { get; set; }

        /// <summary>
        /// The rows of the grid's table, in order (none without a table).
        /// </summary>
        public IEnumerable<DataRow> BoundRows
        {
            get { return DataSource == null ? new List<DataRow>() : DataSource.Rows; }
        }

        /// <summary>
        /// Asks the grid to bring a row or cell into view; the stand-in shows every row.
        /// </summary>
        public void ScrollIntoView(object item)
        {
        }

        /// <summary>
        /// Whether the filter row under the headers is shown.
        /// </summary>
        public Visibility FilterHeaderVisibility
        {
            get { return (Visibility)GetValue(FilterHeaderVisibilityProperty); }
            set { SetValue(FilterHeaderVisibilityProperty, value); }
        }

        /// <summary>
        /// Whether the filter row under the headers is shown; bindable.
        /// </summary>
        public static readonly DependencyProperty FilterHeaderVisibilityProperty =
            DependencyProperty.Register("FilterHeaderVisibility", typeof(Visibility), typeof(GridControl), new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Raised before a cut, so the editor can refuse it.
        /// </summary>
        public event System.EventHandler<GridControlCanCutEventArgs> CanCutChecking;

        /// <summary>
        /// Raised before a paste, so the editor can cancel it.
        /// </summary>
        public event System.EventHandler<GridControlPastingEventArgs> DataPasting;

        /// <summary>
        /// Raised after a paste, with the range of cells it filled.
        /// </summary>
        public event System.EventHandler<GridControlPasteCompletedEventArgs> DataPasteCompleted;

        /// <summary>
        /// Shows each column's filter cell as FilterHeaderVisibility says; the plain grid has no
        /// filter cells, so there is nothing to sync.
        /// </summary>
        public void SyncColumnsFilterVisibility()
        {
        }

        /// <summary>
        /// The column layout (widths by position) as text, for LoadLayoutSettings.
        /// </summary>
        public string SaveLayoutSettings(bool includeWidths)
        {
            if (DataSource == null)
            {
                return string.Empty;
            }
            List<string> widths = new List<string>();
            foreach (DataColumn column in DataSource.Columns)
            {
                widths.Add(column.Width.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return string.Join(";", widths);
        }

        /// <summary>
        /// Gives the columns the widths of a layout from SaveLayoutSettings.
        /// </summary>
        public void LoadLayoutSettings(string layout)
        {
            if (DataSource == null || string.IsNullOrEmpty(layout))
            {
                return;
            }
            string[] widths = layout.Split(';');
            for (int i = 0; i < widths.Length && i < DataSource.Columns.Count; i++)
            {
                double width;
                if (double.TryParse(widths[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out width))
                {
                    DataSource.Columns[i].Width = width;
                }
            }
        }

        /// <summary>
        /// Shows the table's values again.
        /// </summary>
        public void RefreshData()
        {
            DataTable table = DataSource;
            SetValue(DataSourceProperty, null);
            SetValue(DataSourceProperty, table);
        }

        /// <summary>
        /// Whether one row or several may be selected.
        /// </summary>
        public DataGridSelectionMode SelectionMode { get; set; } = DataGridSelectionMode.Extended;

        /// <summary>
        /// The height of a row; the grid's rows are all this high.
        /// </summary>
        public double RowHeight { get; set; } = 22.0;

        /// <summary>
        /// The height of the column header.
        /// </summary>
        public double ColumnHeaderHeight { get; set; } = 24.0;

        /// <summary>
        /// The height of a row.
        /// </summary>
        public double GetRowHeight()
        {
            return RowHeight;
        }

        /// <summary>
        /// The height of the column header.
        /// </summary>
        public double GetColumnHeaderHeight()
        {
            return ColumnHeaderHeight;
        }

        /// <summary>
        /// Raised to ask whether a paste may run.
        /// </summary>
        public event System.EventHandler<GridControlCanPasteEventArgs> CanPasteChecking;

        /// <summary>
        /// Raised when the selection is dragged out of the grid.
        /// </summary>
        public event System.EventHandler<GridControlDataDraggingEventArgs> DataDragging;

        /// <summary>
        /// Raised when the selection is copied.
        /// </summary>
        public event System.EventHandler<GridControlCopyEventArgs> DataCopying;

        /// <summary>
        /// Whether the selection may be dragged out of the grid.
        /// </summary>
        public bool IsAllowDrag { get; set; }
    
        /// <summary>
        /// The inner data grid; its columns carry the table's columns as headers, in order.
        /// </summary>
        public readonly DataGrid _dataGrid = new DataGrid();

        /// <summary>
        /// The grid's sort: the column sorted by and the direction.
        /// </summary>
        public GridSortingInfo SortingInfo { get; } = new GridSortingInfo();

        /// <summary>
        /// Raised when the user dropped a dragged column at its new place.
        /// </summary>
        public event System.EventHandler<ColumnDragCompletedEventArgs> ColumnDragCompleted;

        /// <summary>
        /// Shows the column chooser; the plain grid has none, so only the column settings count.
        /// </summary>
        public static readonly System.Windows.Input.RoutedUICommand DisplayColumnChooserCommand =
            new System.Windows.Input.RoutedUICommand("Column Chooser", "DisplayColumnChooser", typeof(GridControl));

        /// <summary>
        /// Freezes the column given as parameter at the left.
        /// </summary>
        public static readonly System.Windows.Input.RoutedUICommand FreezeColumnCommand =
            new System.Windows.Input.RoutedUICommand("Freeze", "FreezeColumn", typeof(GridControl));

        /// <summary>
        /// Unfreezes the column given as parameter.
        /// </summary>
        public static readonly System.Windows.Input.RoutedUICommand UnfreezeColumnCommand =
            new System.Windows.Input.RoutedUICommand("Unfreeze", "UnfreezeColumn", typeof(GridControl));

        /// <summary>
        /// Shows the inner data grid as the control's only child.
        /// </summary>
        public GridControl()
        {
            _dataGrid.AutoGenerateColumns = false;
            AddVisualChild(_dataGrid);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _dataGrid;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            _dataGrid.Measure(constraint);
            return _dataGrid.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _dataGrid.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        static GridControl()
        {
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(GridControl), new System.Windows.Input.CommandBinding(DisplayColumnChooserCommand, (s, e) => { }, (s, e) => e.CanExecute = ((GridControl)s).DataSource != null));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(GridControl), new System.Windows.Input.CommandBinding(FreezeColumnCommand, (s, e) => SetFrozen(e.Parameter as DataColumn, true), (s, e) => e.CanExecute = e.Parameter is DataColumn && !((DataColumn)e.Parameter).IsFrozen));
            System.Windows.Input.CommandManager.RegisterClassCommandBinding(typeof(GridControl), new System.Windows.Input.CommandBinding(UnfreezeColumnCommand, (s, e) => SetFrozen(e.Parameter as DataColumn, false), (s, e) => e.CanExecute = e.Parameter is DataColumn && ((DataColumn)e.Parameter).IsFrozen));
        }

        private static void SetFrozen(DataColumn column, bool frozen)
        {
            if (column != null)
            {
                column.IsFrozen = frozen;
            }
        }
    }
}
