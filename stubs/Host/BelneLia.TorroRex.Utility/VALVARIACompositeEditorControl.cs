// Stand-in for the host's composite editor: the base of the module's grid editors, a plain WPF
// control holding its view model and showing its grid.
using System.Windows;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A grid editor bound to a view model.
    /// </summary>
    public class VALVARIACompositeEditorControl : UserControl
    {
        /// <summary>
        /// The editor's view model; a change calls OnViewModelChanged.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(IValvariaViewModel), typeof(VALVARIACompositeEditorControl),
                new PropertyMetadata(null, OnViewModelPropertyChanged));

        private readonly GridControl _mainGrid = new GridControl();

        /// <summary>
        /// Creates the editor showing its grid.
        /// </summary>
        public VALVARIACompositeEditorControl()
        {
            Content = _mainGrid;
            _mainGrid.DataSourceChanged += MainGrid_DataSourceChanged;
            _mainGrid.RequestAdorningEditor += MainGrid_RequestAdorningEditor;
            _mainGrid.DataCopying += MainGrid_DataCopying;
        }

        /// <summary>
        /// The editor's view model.
        /// </summary>
        public IValvariaViewModel ViewModel
        {
            get { return (IValvariaViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// The grid the editor shows.
        /// </summary>
        public GridControl MainGrid
        {
            get { return _mainGrid; }
        }

        /// <summary>
        /// Called when the editor is given another view model.
        /// </summary>
        public virtual void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }

        /// <summary>
        /// Called when the grid is given another table.
        /// </summary>
        public virtual void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the editor's screen closes; the host keeps nothing of the editor here.
        /// </summary>
        public virtual void Closing()
        {
        }

        private static void OnViewModelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((VALVARIACompositeEditorControl)d).OnViewModelChanged((IValvariaViewModel)e.OldValue, (IValvariaViewModel)e.NewValue);
        }

        /// <summary>
        /// Records a change of a property's data, such as its unit, through the view model's
        /// "UpdatePropertyData" command.
        /// </summary>
        public virtual void UpdatePropertyData(string propertyName, string value)
        {
            if (ViewModel != null)
            {
                ViewModel.RunCommand("UpdatePropertyData", new string[] { propertyName, value });
            }
        }

        private readonly System.Collections.Generic.Dictionary<string, IValvariaCompositeControl> _compositeControls =
            new System.Collections.Generic.Dictionary<string, IValvariaCompositeControl>();
        private readonly VALVARIAAdorningEditorManager _adorningEditorManager = new VALVARIAAdorningEditorManager();

        /// <summary>
        /// Shows and hides the editor over the grid's cells.
        /// </summary>
        public VALVARIAAdorningEditorManager AdorningEditorManager
        {
            get { return _adorningEditorManager; }
        }

        /// <summary>
        /// Keeps an editor under a key; its closing calls CompositeControl_HideControl.
        /// </summary>
        public void InsertCompositeControl(string key, IValvariaCompositeControl control)
        {
            _compositeControls[key] = control;
            control.HideControl += CompositeControl_HideControl;
        }

        /// <summary>
        /// The editor kept under the key, or null.
        /// </summary>
        public IValvariaCompositeControl GetCompositeControl(string key)
        {
            IValvariaCompositeControl control;
            return _compositeControls.TryGetValue(key, out control) ? control : null;
        }

        /// <summary>
        /// Called when a cell of the grid asks for an editor; the base gives none.
        /// </summary>
        public virtual void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called when an editor closes; the base ends the cell's edit mode, keeping or dropping
        /// the change.
        /// </summary>
        public virtual void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        /// <summary>
        /// The temperature property the editor's column headers use; the base has none.
        /// </summary>
        public virtual BelneLia.TorroRex.Infrastructure.IValvariaProperty GetTemperatureProperty()
        {
            return null;
        }

        /// <summary>
        /// The unit of the cut temperatures in the column headers; the base has none.
        /// </summary>
        public virtual BelneLia.TorroRex.Infrastructure.IValvariaUnitValue GetLUTempUnit()
        {
            return null;
        }

        /// <summary>
        /// The headers of the selected columns as text for the clipboard: one line of the
        /// selected columns' headers, separated by tabs.
        /// </summary>
        public virtual string GetSelectColumnString()
        {
            System.Collections.Generic.List<string> headers = new System.Collections.Generic.List<string>();
            if (MainGrid.DataSource != null)
            {
                foreach (DataColumn column in MainGrid.DataSource.Columns)
                {
                    if (column.IsColumnSelected || IsSelectedCellInCol(column))
                    {
                        headers.Add(column.Header == null ? string.Empty : column.Header.ToString());
                    }
                }
            }
            return string.Join("\t", headers) + System.Environment.NewLine;
        }

        /// <summary>
        /// Whether a selected cell of the grid lies in the column.
        /// </summary>
        public bool IsSelectedCellInCol(DataColumn column)
        {
            foreach (IDataCell cell in MainGrid.SelectedCells)
            {
                if (cell != null && cell.Column == column)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The width of each column by position, as BackupColumnWidth last read them.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, double> ColumnWidthSetting { get; set; }

        /// <summary>
        /// Reads the grid's column widths into ColumnWidthSetting.
        /// </summary>
        public void BackupColumnWidth()
        {
            if (ColumnWidthSetting == null)
            {
                ColumnWidthSetting = new System.Collections.Generic.Dictionary<int, double>();
            }
            if (MainGrid.DataSource == null)
            {
                return;
            }
            for (int i = 0; i < MainGrid.DataSource.Columns.Count; i++)
            {
                ColumnWidthSetting[i] = MainGrid.DataSource.Columns[i].Width;
            }
        }

        /// <summary>
        /// Binds the grid's table to the path, read from this editor (such as "ViewModel.Table").
        /// </summary>
        public void SetGridBinding(string path)
        {
            System.Windows.Data.BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new System.Windows.Data.Binding() { Source = this, Path = new PropertyPath(path) });
        }

        /// <summary>
        /// The editor's command that adds a column (the add button of column headers binds to it); the editor sets it.
        /// </summary>
        public System.Windows.Input.ICommand AddNewColumnCommand { get; set; }

        /// <summary>
        /// The editor's command that deletes the selected rows; the editor sets it.
        /// </summary>
        public System.Windows.Input.ICommand DeleteCommand { get; set; }

        /// <summary>
        /// The editor's command that removes a property (or row) from the grid; the editor sets it.
        /// </summary>
        public System.Windows.Input.ICommand RemovePropertyCommand { get; set; }

        /// <summary>
        /// The command that removes the chosen cuts (columns); the editor sets it.
        /// </summary>
        public System.Windows.Input.ICommand RemoveCutCommand { get; set; }

        /// <summary>
        /// Answers a request for the column widths of the grid showing the asking view model.
        /// </summary>
        public void BackupColumnWidth(VALVARIAGridBackUpColumnWidthEventArgs e)
        {
            VALVARIABasicViewModel viewModel = ViewModel as VALVARIABasicViewModel;
            if (e == null || viewModel == null || !e.VmId.Equals(viewModel.DataId))
            {
                return;
            }
            BackupColumnWidth();
            e.ColumnWidths = new System.Collections.Generic.Dictionary<int, double>(ColumnWidthSetting);
        }

        /// <summary>
        /// Gives the grid's columns the widths in ColumnWidthSetting.
        /// </summary>
        public void RestoreColumnWidth()
        {
            if (ColumnWidthSetting == null || MainGrid.DataSource == null)
            {
                return;
            }
            for (int i = 0; i < MainGrid.DataSource.Columns.Count; i++)
            {
                double width;
                if (ColumnWidthSetting.TryGetValue(i, out width))
                {
                    MainGrid.DataSource.Columns[i].Width = width;
                }
            }
        }

        /// <summary>
        /// Shows the cuts' temperatures in that unit; the base editor shows no cuts.
        /// </summary>
        public virtual void UpdateLUTempUnit(BelneLia.TorroRex.Infrastructure.IValvariaUnitValue unit)
        {
        }

        /// <summary>
        /// Shows a cut's new name and temperatures; the base editor shows no cuts.
        /// </summary>
        public virtual void UpdateCutData(BelneLia.TorroRex.Infrastructure.IValvariaCutDescription cut)
        {
        }

        /// <summary>
        /// Whether another cut has those temperatures; the base editor shows no cuts.
        /// </summary>
        public virtual bool HasDuplicatedCut(VALVARIADataTag tag, string lt, string ut)
        {
            return false;
        }

        /// <summary>
        /// Copies the selection: its records go to the data object as "ClipboardGridCellData",
        /// with the editor's additional data.
        /// </summary>
        public virtual void MainGrid_DataCopying(object sender, GridControlCopyEventArgs e)
        {
            System.Collections.ObjectModel.ObservableCollection<VALVARIADataRecord> datas = new System.Collections.ObjectModel.ObservableCollection<VALVARIADataRecord>();
            GetSelectedCellsData(e, datas);
            if (e.DataObject == null)
            {
                e.DataObject = new DataObject();
            }
            e.DataObject.SetData("ClipboardGridCellData", new ClipboardGridCellData() { DataRecords = datas });
            InsertAdditionalData(e.DataObject);
        }

        /// <summary>
        /// The values of the selected cells, a record per row that has one.
        /// </summary>
        public virtual void GetSelectedCellsData(GridControlCopyEventArgs e, System.Collections.ObjectModel.ObservableCollection<VALVARIADataRecord> datas)
        {
            foreach (System.Linq.IGrouping<DataRow, DataCellInfo> row in System.Linq.Enumerable.GroupBy(MainGrid.SelectedCells, c => c.Row))
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                foreach (DataCellInfo cell in row)
                {
                    record.DataColumns.Add(cell.Data == null ? null : cell.Data.Value);
                }
                datas.Add(record);
            }
        }

        /// <summary>
        /// Adds the editor's own formats to copied data; the base adds none.
        /// </summary>
        public virtual void InsertAdditionalData(IDataObject newdata)
        {
        }

        /// <summary>
        /// Takes the editor kept under the key off the grid.
        /// </summary>
        public void RemoveCompositeControl(string key)
        {
            IValvariaCompositeControl control;
            if (key != null && _compositeControls.TryGetValue(key, out control))
            {
                control.HideControl -= CompositeControl_HideControl;
                _compositeControls.Remove(key);
            }
        }

        /// <summary>
        /// Called when the screen's zoom changes; the base scales nothing.
        /// </summary>
        public virtual void OnZoomChanged(double oldValue, double newValue)
        {
        }
    }
}
