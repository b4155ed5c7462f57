// Stand-in for the host's grid control: a plain WPF control holding the table it shows in an inner
// WPF DataGrid, a GridControlCell for each cell, and its selection and display settings. It hands
// what the user does to the module as the host's grid does: the selection (SelectedCells,
// SelectedRows, SelectedColumns, CurrentCell, SelectionChanged), edits (RequestAdorningEditor,
// GridCellValidation, CellControlEditModeChanged), the context menu with its default items
// (DefaultContextMenuOpening), copies (DataCopying), pastes (CanPasteChecking, DataPasting,
// CellPasting, DataPasteCompleted), column drags (ColumnDragCompleted) and double-clicks on a cell
// (MouseDoubleClick from the GridControlCell). A shown cell follows its record's changes.
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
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
            grid._pickedColumns.Clear();
            grid._dataGrid.Columns.Clear();
            DataTable table = e.NewValue as DataTable;
            grid._dataGrid.SelectionMode = grid.SelectionMode;
            grid._dataGrid.ItemsSource = table == null ? null : table.Rows;
            if (table != null)
            {
                // Each column shows its cells in GridControlCells, in the order of the columns'
                // DisplayIndex when they number the columns, else in table order.
                bool ordered = table.Columns.Select(c => c.DisplayIndex).OrderBy(i => i).SequenceEqual(Enumerable.Range(0, table.Columns.Count));
                for (int i = 0; i < table.Columns.Count; i++)
                {
                    grid._dataGrid.Columns.Add(new CellColumn(grid, table.Columns[i]));
                    if (!ordered)
                    {
                        table.Columns[i].DisplayIndex = i;
                    }
                }
                foreach (DataColumn column in table.Columns.OrderBy(c => c.DisplayIndex).ToList())
                {
                    grid._dataGrid.Columns[table.Columns.IndexOf(column)].DisplayIndex = column.DisplayIndex;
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
            _dataGrid.SelectionUnit = DataGridSelectionUnit.CellOrRowHeader;
            _dataGrid.CanUserAddRows = false;
            _dataGrid.CanUserDeleteRows = false;
            _dataGrid.ColumnReordered += DataGrid_ColumnReordered;
            _dataGrid.RowHeaderWidth = 16;
            _dataGrid.SelectedCellsChanged += DataGrid_SelectedCellsChanged;
            _dataGrid.CurrentCellChanged += DataGrid_CurrentCellChanged;
            _dataGrid.Sorting += DataGrid_Sorting;
            _dataGrid.BeginningEdit += DataGrid_BeginningEdit;
            _dataGrid.PreparingCellForEdit += DataGrid_PreparingCellForEdit;
            ContextMenu = new ContextMenu();
            ContextMenuOpening += GridControl_ContextMenuOpening;
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, (s, e) => Paste(), (s, e) => e.CanExecute = CurrentCell.Row != null));
            CommandManager.AddPreviewExecutedHandler(this, GridControl_PreviewExecuted);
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

        #region User actions

        private readonly List<DataColumn> _pickedColumns = new List<DataColumn>();
        private bool _pickingColumn;

        /// <summary>
        /// Shows a column's header text where the column has no header template of its own.
        /// </summary>
        private static readonly DataTemplate HeaderTextTemplate = CreateHeaderTextTemplate();

        private static DataTemplate CreateHeaderTextTemplate()
        {
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Header"));
            DataTemplate template = new DataTemplate { VisualTree = text };
            template.Seal();
            return template;
        }

        /// <summary>
        /// Whether the cell refuses edits: the cell or its column is read-only, or it is a label.
        /// </summary>
        internal static bool IsReadOnlyCell(IDataCell cell)
        {
            return cell.IsReadOnly || cell.UIType == CellUIType.Label || (cell.Column != null && cell.Column.IsReadOnly);
        }

        /// <summary>
        /// Whether the cell shows a check box, which a click edits.
        /// </summary>
        internal static bool IsCheckBoxCell(IDataCell cell)
        {
            return cell.UIType == CellUIType.CheckBox || cell.ValueType == DataRow.BooleanType;
        }

        /// <summary>
        /// The value of text entered into the cell: null for no text, a number for a number cell
        /// (false when the text is no number), else the text.
        /// </summary>
        internal static bool TryGetTypedValue(IDataCell cell, string text, out object value)
        {
            value = string.IsNullOrEmpty(text) ? null : text;
            if (value == null || cell.ValueType != DataRow.DoubleType)
            {
                return true;
            }
            double number;
            bool parsed = double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out number);
            value = number;
            return parsed;
        }

        /// <summary>
        /// Offers a value entered into the cell to GridCellValidation, through a cell like it that
        /// holds the value; when accepted the value is written to the cell. True when written or
        /// unchanged.
        /// </summary>
        internal bool WriteEditedValue(IDataCell cell, object value)
        {
            if (Equals(value, cell.Value))
            {
                return true;
            }
            DataCell entered = new DataCell(cell.Row, cell.Column, null, null) { Value = value, ValueType = cell.ValueType, Tag = cell.Tag, UIType = cell.UIType, ItemsSource = cell.ItemsSource, IsReadOnly = cell.IsReadOnly, HostControl = cell.HostControl };
            CellValueValidateEventArgs args = new CellValueValidateEventArgs(entered) { Result = true };
            System.EventHandler<CellValueValidateEventArgs> handler = GridCellValidation;
            if (handler != null)
            {
                handler(this, args);
            }
            if (!args.Result)
            {
                return false;
            }
            cell.Value = args.Value;
            return true;
        }

        /// <summary>
        /// Makes the shown cell the current cell and starts editing it.
        /// </summary>
        internal bool BeginCellEdit(GridControlCell host)
        {
            DataGridColumn column = _dataGrid.Columns.FirstOrDefault(c => c.Header == host.Column);
            if (column == null || host.Row == null)
            {
                return false;
            }
            _dataGrid.CurrentCell = new DataGridCellInfo(host.Row, column);
            return _dataGrid.BeginEdit();
        }

        /// <summary>
        /// Ends the edit of the current cell, keeping or dropping the change.
        /// </summary>
        internal bool EndCellEdit(bool commitChange)
        {
            return commitChange ? _dataGrid.CommitEdit(DataGridEditingUnit.Cell, true) : _dataGrid.CancelEdit(DataGridEditingUnit.Cell);
        }

        /// <summary>
        /// Raises CellControlEditModeChanged for the shown cell.
        /// </summary>
        internal void RaiseEditModeChanged(GridControlCell host)
        {
            System.EventHandler<GridControlCellEventArgs> handler = CellControlEditModeChanged;
            if (host != null && host.Cell != null && handler != null)
            {
                handler(this, new GridControlCellEventArgs { Cell = host.Cell, GridControlCell = host });
            }
        }

        /// <summary>
        /// Asks the module for an editor over the cell entering edit mode.
        /// </summary>
        internal void RaiseRequestAdorningEditor(BelneLia.TorroRex.Utility.RequestAdorningEditorRoutedEventArgs args)
        {
            System.EventHandler<BelneLia.TorroRex.Utility.RequestAdorningEditorRoutedEventArgs> handler = RequestAdorningEditor;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Takes the inner grid's selection: its cells, its whole rows, and the columns picked by
        /// their header while all their cells stay selected; then raises SelectionChanged.
        /// </summary>
        private void DataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (_pickingColumn)
            {
                return;
            }
            _selectedCells.Clear();
            foreach (DataGridCellInfo info in _dataGrid.SelectedCells)
            {
                DataRow row = info.Item as DataRow;
                DataColumn column = info.Column == null ? null : info.Column.Header as DataColumn;
                if (row != null && column != null)
                {
                    _selectedCells.Add(new DataCellInfo(row, column));
                }
            }
            _selectedRows.Clear();
            _selectedRows.AddRange(_dataGrid.SelectedItems.OfType<DataRow>());
            HashSet<DataCellInfo> selected = new HashSet<DataCellInfo>(_selectedCells);
            _pickedColumns.RemoveAll(c => BoundRows.Any(r => !selected.Contains(new DataCellInfo(r, c))));
            _selectedColumns.Clear();
            _selectedColumns.AddRange(_pickedColumns);
            if (DataSource != null)
            {
                foreach (DataColumn column in DataSource.Columns)
                {
                    column.IsColumnSelected = _pickedColumns.Contains(column);
                }
            }
            RoutedEventHandler handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, new RoutedEventArgs());
            }
        }

        private void DataGrid_CurrentCellChanged(object sender, System.EventArgs e)
        {
            DataGridCellInfo info = _dataGrid.CurrentCell;
            CurrentCell = new DataCellInfo(info.Item as DataRow, info.Column == null ? null : info.Column.Header as DataColumn);
        }

        /// <summary>
        /// A click on a column header selects the column (with Ctrl, adds it) instead of sorting.
        /// </summary>
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            e.Handled = true;
            PickColumn(e.Column, (Keyboard.Modifiers & ModifierKeys.Control) != 0);
        }

        /// <summary>
        /// Selects all cells of the shown column and picks it as a selected column, besides the
        /// columns picked before or instead of them.
        /// </summary>
        private void PickColumn(DataGridColumn shown, bool add)
        {
            DataColumn column = shown.Header as DataColumn;
            if (column == null || SelectionMode == DataGridSelectionMode.Single)
            {
                return;
            }
            _pickingColumn = true;
            if (!add)
            {
                _dataGrid.UnselectAllCells();
                _pickedColumns.Clear();
            }
            if (!_pickedColumns.Contains(column))
            {
                _pickedColumns.Add(column);
            }
            foreach (object item in _dataGrid.Items)
            {
                DataGridCellInfo info = new DataGridCellInfo(item, shown);
                if (!_dataGrid.SelectedCells.Contains(info))
                {
                    _dataGrid.SelectedCells.Add(info);
                }
            }
            _pickingColumn = false;
            DataGrid_SelectedCellsChanged(_dataGrid, null);
        }

        /// <summary>
        /// A column header dropped at another place: each DataColumn takes its new DisplayIndex,
        /// the dragged column is selected and ColumnDragCompleted raised with it, once the drop is
        /// done; a DisplayIndex the handlers set back moves the shown column back.
        /// </summary>
        private void DataGrid_ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            DataGridColumn shown = e.Column;
            DataColumn column = shown.Header as DataColumn;
            if (column == null)
            {
                return;
            }
            TakeDisplayIndexes();
            PickColumn(shown, false);
            Dispatcher.BeginInvoke(new System.Action(() =>
            {
                System.EventHandler<ColumnDragCompletedEventArgs> handler = ColumnDragCompleted;
                if (handler != null)
                {
                    handler(this, new ColumnDragCompletedEventArgs { Column = column });
                }
                if (_dataGrid.Columns.Contains(shown) && shown.DisplayIndex != column.DisplayIndex && column.DisplayIndex >= 0 && column.DisplayIndex < _dataGrid.Columns.Count)
                {
                    shown.DisplayIndex = column.DisplayIndex;
                    TakeDisplayIndexes();
                }
            }));
        }

        /// <summary>
        /// Gives each DataColumn the place its shown column has.
        /// </summary>
        private void TakeDisplayIndexes()
        {
            foreach (DataGridColumn shown in _dataGrid.Columns)
            {
                ((DataColumn)shown.Header).DisplayIndex = shown.DisplayIndex;
            }
        }

        /// <summary>
        /// Ctrl+C on the grid, outside a cell's text editor, copies through DataCopying instead of
        /// the inner grid's own copy.
        /// </summary>
        private void GridControl_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e.Command == ApplicationCommands.Copy && !(e.OriginalSource is TextBoxBase))
            {
                e.Handled = true;
                Copy();
            }
        }

        /// <summary>
        /// Copies the selection: DataCopying gets a new data object holding the selection's text
        /// (a line per row it takes in, the values of its shown columns in display order split by
        /// tabs, a cell outside the selection empty); unless a handler set Handled, that data
        /// object goes on the clipboard.
        /// </summary>
        private void Copy()
        {
            HashSet<DataCellInfo> selected = new HashSet<DataCellInfo>(_selectedCells);
            List<DataRow> rows = GridControlCopyEventArgs.GetOrderedIncludedRows(DataSource, _selectedRows, _selectedColumns, _selectedCells);
            List<DataColumn> columns = GridControlCopyEventArgs.GetOrderedIncludedColumns(DataSource, _selectedRows, _selectedColumns, _selectedCells)
                .Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
            string text = string.Concat(rows.Select(r => string.Join("\t", columns.Select(c => selected.Contains(new DataCellInfo(r, c)) ? r[c].ValueAsString : string.Empty)) + "\r\n"));
            DataObject data = new DataObject();
            data.SetText(text);
            GridControlCopyEventArgs args = new GridControlCopyEventArgs { DataObject = data, Text = text };
            System.EventHandler<GridControlCopyEventArgs> handler = DataCopying;
            if (handler != null)
            {
                handler(this, args);
            }
            if (!args.Handled)
            {
                Clipboard.SetDataObject(args.DataObject);
            }
        }

        private void DataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            DataRow row = e.Row.Item as DataRow;
            DataColumn column = e.Column.Header as DataColumn;
            IDataCell cell = row == null || column == null ? null : row[column];
            e.Cancel = cell == null || IsReadOnlyCell(cell) || IsCheckBoxCell(cell);
        }

        private void DataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            RaiseEditModeChanged(e.EditingElement as GridControlCell);
        }

        /// <summary>
        /// Opens the grid's context menu: its default items (column chooser, freeze, unfreeze),
        /// then DefaultContextMenuOpening with where it opens, for handlers to add their items.
        /// </summary>
        private void GridControl_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            e.Handled = true;
            DependencyObject source = e.OriginalSource as DependencyObject;
            GridControlCell cell = FindSelfOrParent(source, typeof(GridControlCell)) as GridControlCell;
            DataGridColumnHeader header = FindSelfOrParent(source, typeof(DataGridColumnHeader)) as DataGridColumnHeader;
            DataGridColumn headerColumn = header == null ? null : header.Column;
            Button button = FindSelfOrParent(source, typeof(Button)) as Button;
            DataColumn column = cell != null ? cell.Column : (headerColumn == null ? null : headerColumn.Header as DataColumn);
            ContextMenu menu = new ContextMenu { PlacementTarget = this };
            menu.Items.Add(new MenuItem { Header = DisplayColumnChooserCommand.Text, Command = DisplayColumnChooserCommand, CommandTarget = this });
            menu.Items.Add(new MenuItem { Header = FreezeColumnCommand.Text, Command = FreezeColumnCommand, CommandParameter = column, CommandTarget = this });
            menu.Items.Add(new MenuItem { Header = UnfreezeColumnCommand.Text, Command = UnfreezeColumnCommand, CommandParameter = column, CommandTarget = this });
            DefaultContextMenuEventArgs args = new DefaultContextMenuEventArgs
            {
                GridControl = this,
                DefaultContextMenu = menu,
                IsOpenFromGridCell = cell != null,
                SourceCell = cell,
                IsOpenFromRowHeader = FindSelfOrParent(source, typeof(DataGridRowHeader)) != null,
                IsOpenFromColumnHeader = headerColumn != null,
                SourceColumnHeader = headerColumn == null ? null : new GridControlColumnHeader { DisplayIndex = headerColumn.DisplayIndex, Column = headerColumn },
                IsOpenFromHeaderPrefixArea = button != null && button.Command == DataGrid.SelectAllCommand
            };
            args.IsOpenFromBlankArea = !args.IsOpenFromGridCell && !args.IsOpenFromRowHeader && !args.IsOpenFromColumnHeader && !args.IsOpenFromHeaderPrefixArea;
            System.EventHandler<DefaultContextMenuEventArgs> handler = DefaultContextMenuOpening;
            if (handler != null)
            {
                handler(this, args);
            }
            menu.IsOpen = true;
        }

        private static DependencyObject FindSelfOrParent(DependencyObject source, System.Type type)
        {
            return source != null && type.IsInstanceOfType(source) ? source : BelneLia.TorroRex.Utility.VALVARIAUtility.GetParentByType(source, type);
        }

        /// <summary>
        /// Pastes the clipboard's text from the current cell on: its lines are rows and its tabs
        /// part cells. DataPasting may cancel or take over the paste; each cell is offered to
        /// CellPasting (a read-only cell with Result false) and written when Result is true; then
        /// DataPasteCompleted tells the range filled.
        /// </summary>
        private void Paste()
        {
            DataRow startRow = CurrentCell.Row;
            DataColumn startColumn = CurrentCell.Column;
            GridControlCanPasteEventArgs canPaste = new GridControlCanPasteEventArgs();
            if (CanPasteChecking != null)
            {
                CanPasteChecking(this, canPaste);
            }
            if (DataSource == null || startRow == null || startColumn == null || !canPaste.CanPaste || !Clipboard.ContainsText())
            {
                return;
            }
            List<IList<string>> data = Clipboard.GetText().Replace("\r\n", "\n").TrimEnd('\n').Split('\n').Select(line => (IList<string>)line.Split('\t').ToList()).ToList();
            List<DataRow> rows = BoundRows.ToList();
            List<DataColumn> columns = _dataGrid.Columns.OrderBy(c => c.DisplayIndex).Select(c => (DataColumn)c.Header).ToList();
            GridControlPastingEventArgs pasting = new GridControlPastingEventArgs { StartRowIndex = rows.IndexOf(startRow), StartColumnIndex = columns.IndexOf(startColumn), PastingData = data };
            if (DataPasting != null)
            {
                DataPasting(this, pasting);
            }
            if (pasting.Cancel || pasting.Handled)
            {
                return;
            }
            int pastedRows = 0;
            int pastedColumns = 0;
            for (int r = 0; r < data.Count && pasting.StartRowIndex + r < rows.Count; r++)
            {
                for (int c = 0; c < data[r].Count && pasting.StartColumnIndex + c < columns.Count; c++)
                {
                    IDataCell cell = rows[pasting.StartRowIndex + r][columns[pasting.StartColumnIndex + c]];
                    object value;
                    if (!TryGetTypedValue(cell, data[r][c], out value))
                    {
                        continue;
                    }
                    CellPastingEventArgs cellPasting = new CellPastingEventArgs(cell, value, r, c) { Result = !IsReadOnlyCell(cell) };
                    if (CellPasting != null)
                    {
                        CellPasting(this, cellPasting);
                    }
                    if (cellPasting.Result)
                    {
                        cell.Value = cellPasting.Value;
                    }
                    pastedColumns = System.Math.Max(pastedColumns, c + 1);
                }
                pastedRows = r + 1;
            }
            if (DataPasteCompleted != null)
            {
                DataPasteCompleted(this, new GridControlPasteCompletedEventArgs { StartRowIndex = pasting.StartRowIndex, StartColumnIndex = pasting.StartColumnIndex, SelectedRowsCount = pastedRows, SelectedColumnsCount = pastedColumns });
            }
            _dataGrid.Items.Refresh();
        }

        /// <summary>
        /// A column of the inner grid showing one DataColumn: its header is the DataColumn, shown
        /// by the column's HeaderContentTemplate or as its header text, and each cell a
        /// GridControlCell; in edit mode the cell shows the editor a RequestAdorningEditor handler
        /// gives, else a combo box of the cell's choices or a text box.
        /// </summary>
        private class CellColumn : DataGridColumn
        {
            private readonly GridControl _grid;
            private readonly DataColumn _column;

            public CellColumn(GridControl grid, DataColumn column)
            {
                _grid = grid;
                _column = column;
                Header = column;
                Visibility = column.Visibility;
                CanUserSort = true;
                System.Windows.Data.BindingOperations.SetBinding(this, HeaderTemplateProperty, new System.Windows.Data.Binding("HeaderContentTemplate") { Source = column, TargetNullValue = HeaderTextTemplate });
            }

            protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
            {
                return CreateHost(dataItem, false);
            }

            protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
            {
                GridControlCell host = CreateHost(dataItem, true);
                if (host.Cell != null)
                {
                    _grid.CurrentCell = new DataCellInfo(host.Row, _column);
                    BelneLia.TorroRex.Utility.RequestAdorningEditorRoutedEventArgs request = new BelneLia.TorroRex.Utility.RequestAdorningEditorRoutedEventArgs { AdornedCell = host };
                    _grid.RaiseRequestAdorningEditor(request);
                    host.HasOwnEditor = request.AdorningEditor == null;
                    if (request.AdorningEditor != null)
                    {
                        host.Content = request.AdorningEditor;
                    }
                    else if ((host.Cell.UIType == CellUIType.ComboBox || host.Cell.UIType == CellUIType.Combo) && host.Cell.ItemsSource != null)
                    {
                        host.Content = new ComboBox { ItemsSource = host.Cell.ItemsSource, SelectedItem = host.Cell.Value };
                    }
                    else
                    {
                        host.Content = new TextBox { Text = host.Cell.ValueAsString };
                    }
                }
                return host;
            }

            protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
            {
                GridControlCell host = (GridControlCell)editingElement;
                TextBox text = host.HasOwnEditor ? host.Content as TextBox : null;
                TextCompositionEventArgs typed = editingEventArgs as TextCompositionEventArgs;
                if (text != null && typed != null)
                {
                    text.Text = typed.Text;
                    text.CaretIndex = text.Text.Length;
                }
                else if (text != null)
                {
                    text.SelectAll();
                }
                UIElement editor = host.Content as UIElement;
                if (editor != null)
                {
                    editor.Focus();
                }
                return null;
            }

            protected override bool CommitCellEdit(FrameworkElement editingElement)
            {
                GridControlCell host = editingElement as GridControlCell;
                if (host == null || host.Cell == null)
                {
                    return true;
                }
                if (host.HasOwnEditor)
                {
                    TextBox text = host.Content as TextBox;
                    object value = text == null ? ((ComboBox)host.Content).SelectedItem ?? host.Cell.Value : null;
                    if ((text != null && !TryGetTypedValue(host.Cell, text.Text, out value)) || !_grid.WriteEditedValue(host.Cell, value))
                    {
                        return false;
                    }
                }
                EndHostEdit(host);
                return true;
            }

            protected override void CancelCellEdit(FrameworkElement editingElement, object uneditedValue)
            {
                GridControlCell host = editingElement as GridControlCell;
                if (host != null)
                {
                    EndHostEdit(host);
                }
            }

            private void EndHostEdit(GridControlCell host)
            {
                host.IsInEditMode = false;
                host.Content = null;
                _grid.RaiseEditModeChanged(host);
            }

            private GridControlCell CreateHost(object dataItem, bool editing)
            {
                DataRow row = dataItem as DataRow;
                GridControlCell host = new GridControlCell { Grid = _grid, IsInEditMode = editing, Cell = row == null ? null : row[_column] };
                if (host.Cell != null)
                {
                    host.Cell.HostControl = host;
                }
                Bindings.BindingDataRow bound = row as Bindings.BindingDataRow;
                System.ComponentModel.INotifyPropertyChanged record = bound == null ? null : bound.DataItem as System.ComponentModel.INotifyPropertyChanged;
                if (!editing)
                {
                    host.ShowValue();
                    if (record != null)
                    {
                        host.FollowRecord(record);
                    }
                }
                return host;
            }
        }

        #endregion
    }
}
