/*
 * Provides the editing grid for whole-crude properties, bound to the view model's Table and fitted
 * with two pop-up editors, one for the property parameter and one for the unit. Cell edits are
 * checked by running named commands on the view model: a count limit, a tag and name check and a
 * duplicate test. Clicking the header of the new row opens the property cell for editing. The view
 * model's commands configure both editors when a view model is assigned, and Closing detaches the
 * grid handlers before the base class closes.
 */
using System;

using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;

using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

 
namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAWholeCrudePropertyDefineGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Column index of the property cell that is opened for editing on the new row; it is set
        /// to 1 in the constructor and never changed.
        /// </summary>
        int _propertyIndex;

        // Constructor 
        public VALVARIAWholeCrudePropertyDefineGridControl()
        {
            _propertyIndex = 1;

            // Binding through the ViewModel.Table path lets the grid follow a replaced view model,
            // and each new data source triggers MainGrid_DataSourceChanged, which resets the
            // header templates.
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty,
                new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });

            MainGrid.AllowRecordFiltering = false;
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            // The new-row header click handler depends on this setting, because it only acts on
            // rows flagged IsNewlyAdded.
            MainGrid.ShowLastRowAsNewlyAdded = true;

            // These keys are looked up again by GetCompositeControl, so the strings must match.
            InsertCompositeControl("ParameterControl", new VALVARIAPropertyParameterControl() { IsAllowChangeProperty = true});
            InsertCompositeControl("UnitControl", new VALVARIAUnitControl());

            // Both handlers are removed again in Closing.
            MainGrid.GridCellValidation += GridControl_GridCellValidation;
            MainGrid.PreviewMouseLeftButtonUp += MainGrid_PreviewMouseLeftButtonUp;

            MainGrid.BorderThickness = new Thickness(1);
            MainGrid.BorderBrush = new SolidColorBrush(Colors.LightGray);
            MainGrid.AlternatingRowBackground = new SolidColorBrush(Colors.White);
        }

        /// <summary>
        /// Boolean cells are always accepted, while string cells pass through the count limit, the
        /// tag check, the property name check and the duplicate test in that order. Cells of any
        /// other value type leave e.Result as it was.
        /// </summary>
        void GridControl_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (ViewModel == null)
                return;
            GridControl gridControl = sender as GridControl;
            VALVARIACommandGeneralResult cmd = new VALVARIACommandGeneralResult();
            ViewModel.RunCommand("GetSelectedWholeCrudeProperty", cmd);
            object value = cmd.Result;
            // A null result leaves selectedCount at 0, so the count limit never rejects.
            int selectedCount = 0;
            if (value != null)
            {
                // The command result is unboxed as int, so a non-null result of another type
                // throws InvalidCastException.
                selectedCount = (int)value;
            }
            if (e.Cell.ValueType == DataRow.BooleanType)
            {
                e.Result = true; 
            }
            else if (e.Cell.ValueType == DataRow.StringType && selectedCount > 39)
            {
                // Counts of 40 and above are rejected before any tag or duplicate check runs.
                e.Result = false;
                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.Msg_NumberOfItemsLimitedForWholeCrudeProperty, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else if (e.Cell.ValueType == DataRow.StringType)
            {
                BindingDataRow row = e.Cell.Row as BindingDataRow;
                VALVARIADataRecord data = row.DataItem as VALVARIADataRecord;
                VALVARIADataTag tag = data.Tag as VALVARIADataTag;
                if (tag == null)
                {
                    e.Result = false;
                    return;
                }
                if (String.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
                {
                    e.Result = false;
                    return;
                }

                VALVARIACommandGeneralResult duplicateCmd = new VALVARIACommandGeneralResult();
                duplicateCmd.Parameter = tag;
                ViewModel.RunCommand("IsDuplicatePropertyWholeCrude", duplicateCmd);
                // A result that is not a bool gives null, which the else branch turns into a
                // rejection.
                bool? ret = duplicateCmd.Result as bool?;
                if (ret == true)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.Message_PropertyAlreadyExist, VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                    e.Result = false;

                    // A duplicate whose tag has no PropertyInstance is still accepted, but its
                    // PropertyParameter is cleared.
                    if (tag.PropertyInstance == null)
                    {
                        e.Result = true;
                        tag.PropertyParameter = null;
                    }
                }
                else
                {
                    // Only an explicit false from the duplicate test accepts the edit. For
                    // example, true is handled above, and false gives true here, but null gives
                    // false here.
                    e.Result = ret == false;
                }
            }

        }

        void MainGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only clicks that land on a row header are handled; clicks on cells pass through.
            if (e.OriginalSource is DataRowHeaderControl)
            {
                DataRowHeaderControl headerControl = e.OriginalSource as DataRowHeaderControl;
                BindingDataRow row = headerControl.DataContext as BindingDataRow;
                if (row != null && row.IsNewlyAdded)
                {
                    if (row.DataTable.Columns.Count > 0)
                    {
                        // Focusing the host control before starting edit mode opens the property
                        // cell editor directly from the header click.
                        IDataCell cell = row[_propertyIndex];
                        if (cell != null && cell.HostControl != null && !cell.HostControl.IsInEditMode)
                        {
                            cell.HostControl.Focus();
                            cell.HostControl.BeginEditModeIfPossible(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Supplies the parameter editor only for a property cell whose host control is already in
        /// edit mode, initialising it with the cell's tag. Adorned cells of other types leave
        /// e.AdorningEditor untouched.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl gridControl = sender as GridControl;
            if (gridControl == null)
                return;
            // The current cell is a DataCellInfo, not an IDataCell.
            DataCellInfo dataCell = gridControl.CurrentCell;
            if (gridControl.CurrentCell.Row == null || gridControl.CurrentCell.Data == null)
                return;
            GridControlCell hostControl = gridControl.CurrentCell.Data.HostControl;
            if (hostControl == null || !hostControl.IsInEditMode)
                return;
            if (VALVARIAGridCellHelp.IsCellType(e.AdornedCell, VALVARIADataColumnType.PropertyCell))
            {
                VALVARIADataTag tag = VALVARIAGridCellHelp.GetCellDataContext(e.AdornedCell);
                if (tag != null)
                {
                    IValvariaAssay assay = ViewModel.Parent.GetDataObject() as IValvariaAssay;

                    IValvariaCompositeControl propertyParamControl = GetCompositeControl("ParameterControl");
                    if (propertyParamControl != null)
                    {
                        propertyParamControl.InitializeControl(tag);
                        e.AdorningEditor = propertyParamControl as Control;
                        // The host cell is stored on the editor so that
                        // CompositeControl_HideControl can end its edit mode when the editor
                        // closes.
                        propertyParamControl.AdorningCell = hostControl;
                    }
                    else
                    {
                        AdorningEditorManager.HideEditor();
                        e.AdorningEditor = null;
                    }
                }
                else
                {
                    AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
        }

        /// <summary>
        /// Data is built first so the Configuration ParameterControl and GetPropertyGroup commands
        /// run against a filled view model; each command receives the editor control as its
        /// parameter. A null new value does nothing.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
            {
                newValue.BuildData();
                VALVARIAPropertyParameterControl propParamControl = GetCompositeControl("ParameterControl") as VALVARIAPropertyParameterControl;
                if (propParamControl != null)
                {
                    VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult();
                    cmdResult.Parameter = propParamControl;
                    ViewModel.RunCommand("Configuration ParameterControl", cmdResult);
                }

                VALVARIAUnitControl uControl = GetCompositeControl("UnitControl") as VALVARIAUnitControl;
                if (uControl != null)
                {
                    VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult();
                    cmdResult.Parameter = uControl;
                    ViewModel.RunCommand("GetPropertyGroup", cmdResult);
                }
            }
        }

        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                // The edit is committed or discarded according to isCommitChange.
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }

        public override void Closing()
        {
            MainGrid.GridCellValidation -= GridControl_GridCellValidation;
            MainGrid.PreviewMouseLeftButtonUp -= MainGrid_PreviewMouseLeftButtonUp;
            // Only a VALVARIABasicViewModel is detached; other view models stay assigned through
            // base.Closing.
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
            {
                ViewModel = null;
            }

            base.Closing();
        }

        public override void MainGrid_DataSourceChanged(object sender, GridControls.EventArgs.DataSourceChangedEventArgs e)
        {
            SetColumnsTemplate();
        }

        /// <summary>
        /// Boolean columns get the check-box header and string columns the left-aligned text
        /// header, while columns of other types keep their current header template.
        /// </summary>
        public void SetColumnsTemplate()
        {
            if (MainGrid != null && MainGrid.DataSource != null)
            {
                foreach (BelneLia.TorroRex.GridControls.DataColumn c in MainGrid.DataSource.Columns)
                {
                    if (c.DefaultDataType == DataRow.BooleanType)
                        c.HeaderContentTemplate = FindResource("CheckBoxColumnHeaderTemplate") as DataTemplate;
                    else if (c.DefaultDataType == DataRow.StringType)
                        c.HeaderContentTemplate = FindResource("TextBlockColumnHeaderLeftContentTemplate") as DataTemplate;
                }
            }
        }


    }
}
