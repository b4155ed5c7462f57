/*
 * Presents a grid in which each row defines a property. The grid's data source is bound to the
 * view model's Table. Text cells are edited through a hosted parameter control, and a unit control
 * is registered alongside it. When a view model arrives, its data is built and each composite
 * control that is found is passed to a view-model command for setup. Cell validation asks the view
 * model whether a property is a duplicate, and clicking the header of the new-row placeholder
 * starts editing its first cell. Closing detaches the two handlers that the constructor attaches.
 */
using System;

using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;

using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.EventArgs;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;


namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAPropertyDefineGridControl : VALVARIACompositeEditorControl
    {
        public VALVARIAPropertyDefineGridControl()
        {
            // The binding is sourced on this control with the path ViewModel.Table, so the grid
            // follows whichever Table the current view model exposes.
            BindingOperations.SetBinding(
                 MainGrid, GridControl.DataSourceProperty,
                 new System.Windows.Data.Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });
            MainGrid.AllowRecordFiltering = false;
            MainGrid.HeadersVisibility = System.Windows.Controls.DataGridHeadersVisibility.All;
            // The trailing placeholder row is the one that MainGrid_PreviewMouseLeftButtonUp
            // reacts to.
            MainGrid.ShowLastRowAsNewlyAdded = true;

            // These keys are the names that GetCompositeControl uses later to find each control.
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true });
            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
            this.MainGrid.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(MainGrid_PreviewMouseLeftButtonUp);

            this.MainGrid.BorderThickness = new System.Windows.Thickness(1);
            this.MainGrid.BorderBrush = new System.Windows.Media.SolidColorBrush(Colors.LightGray);
            this.MainGrid.AlternatingRowBackground = new System.Windows.Media.SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Acts only on a click on the row header itself, only for the placeholder row, and only
        /// when there is at least one column. Focus is set before editing begins, and a cell that
        /// is already editing is left alone.
        /// </summary>
        private void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DataRowHeaderControl)
            {
                DataRowHeaderControl rowHeader = e.OriginalSource as DataRowHeaderControl;
                BindingDataRow row = rowHeader.DataContext as BindingDataRow;
                if (row != null && row.IsNewlyAdded)
                {
                    if (row.DataTable.Columns.Count > 0)
                    {
                        IDataCell dataCell = row[0];
                        if (dataCell != null && dataCell.HostControl != null && !dataCell.HostControl.IsInEditMode)
                        {
                            dataCell.HostControl.Focus();
                            dataCell.HostControl.BeginEditModeIfPossible(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting e.Result to false rejects the cell value. The view model's IsDuplicateProperty
        /// command decides the result by writing a bool into cgr.Result.
        /// </summary>
        void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (ViewModel == null) return;
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord record = row.DataItem as VALVARIADataRecord;
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            // A row with no tag, or a tag whose PropertyName is null or empty, is rejected before
            // the view model is asked.
            if (tag == null) { e.Result = false; return; }
            if (String.IsNullOrEmpty(tag.PropertyParameter.PropertyName)) { e.Result = false; return; }

            VALVARIACommandGeneralResult cgr = new VALVARIACommandGeneralResult();
            cgr.Parameter = tag;
            ViewModel.RunCommand("IsDuplicateProperty", cgr);
            bool? isDuplicate = cgr.Result as bool?;
            // When the command reports false, meaning no duplicate, the value is accepted because
            // e.Result becomes true.
            if (isDuplicate.HasValue && isDuplicate.Value == false) { e.Result = !isDuplicate.Value; return; }
            else if (isDuplicate.HasValue && isDuplicate.Value == true)
            {
                MessageBox.Show(VALVARIABasicScreensResource.Message_PropertyAlreadyExist,
                                VALVARIAShellResource.Shell_ProductName,
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
                e.Result = false;
                // When the duplicate name is on a row that has no PropertyInstance yet, the value
                // is accepted but the tag's PropertyParameter is cleared. A row that already has
                // an instance stays rejected.
                if (tag.PropertyInstance == null)
                {
                    e.Result = true;
                    tag.PropertyParameter = null;
                }
                return;
            }
            // Reached when the command leaves Result unset or sets something other than a bool, so
            // the value is rejected.
            e.Result = false;
        }

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl gridControl = sender as GridControl;
            if (gridControl == null) return;

            DataRow selectedRow = gridControl.CurrentCell.Row;
            IDataCell DataCell = gridControl.CurrentCell.Data;

            if (selectedRow == null || DataCell == null) return;

            GridControlCell gridControlCell = DataCell.HostControl;
            if (gridControlCell == null) return;

            // The editor is supplied only for the current cell, and only while that cell is in
            // edit mode.
            if (!gridControlCell.IsInEditMode) return;

            // Cells of other column types keep e.AdorningEditor as it was.
            // The view model tags this column Text.
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.Text))
            {
                VALVARIADataTag parameter = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (parameter != null)
                {
                    IValvariaAssay assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;
                    IValvariaCompositeControl parameterControl = GetCompositeControl("ParameterControl");
                    if (parameterControl != null)
                    {
                        // The control is initialized with the row's tag before it is returned as
                        // the editor. AdorningCell is recorded so that
                        // CompositeControl_HideControl can later end editing on this exact cell.
                        parameterControl.InitializeControl(parameter);
                        e.AdorningEditor = parameterControl as Control;
                        parameterControl.AdorningCell = gridControlCell;
                    }
                    else
                    {
                        // When no parameter control or no tag is found, any visible editor is
                        // hidden and none is supplied for this cell.
                        base.AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
                else
                {
                    base.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                // Data is built before the commands run, so that the commands configure the
                // controls against the new view model.
                newValue.BuildData();
                VALVARIAPropertyParameterControl parameterControl = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
                if (parameterControl != null)
                {
                    VALVARIACommandGeneralResult cgr = new VALVARIACommandGeneralResult();
                    cgr.Parameter = parameterControl;
                    // Each command gets its control through cgr.Parameter, so the view model can
                    // configure the control directly.
                    ViewModel.RunCommand("Configuration ParameterControl", cgr);
                }

                VALVARIAUnitControl unitControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (unitControl != null)
                {
                    VALVARIACommandGeneralResult cgr = new VALVARIACommandGeneralResult();
                    cgr.Parameter = unitControl;
                    ViewModel.RunCommand("GetPropertyGroup", cgr);
                }
            }
        }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                // Commits or discards the pending edit on the cell that was recorded when the
                // editor was shown, as the hide event requests.
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        public override void Closing()
        {
            MainGrid.GridCellValidation -= MainGrid_GridCellValidation;
            // Removing a newly created delegate works because delegates compare equal when their
            // target and method match.
            this.MainGrid.PreviewMouseLeftButtonUp -= new MouseButtonEventHandler(MainGrid_PreviewMouseLeftButtonUp);
            // Only an VALVARIABasicViewModel is cleared before the base closing runs.
            if(ViewModel != null && ViewModel is VALVARIABasicViewModel)
            {
                ViewModel = null;
            }
            base.Closing();
        }

        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// Gives every column whose default type is string the header template from resources, and
        /// leaves other columns as they are. FindResource throws if the key cannot be resolved.
        /// </summary>
        public void SetColumnsTemplate()
        {
            if (this.MainGrid != null && this.MainGrid.DataSource != null)
            {
                foreach (DataColumn column in MainGrid.DataSource.Columns)
                {
                    if (column.DefaultDataType == DataRow.StringType)
                        column.HeaderContentTemplate = this.FindResource("TextBlockColumnHeaderLeftContentTemplate") as DataTemplate;
                }
            }
        }

    }
}
