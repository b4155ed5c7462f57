/*
 * Grid of viscosity parameters in which each row item is an ObservableCollection of
 * MCParamBaseCellValue, and each column's binding path selects one element of it. Clicking the
 * prefix image of a RegressImage cell toggles whether that parameter is regressed. Switching it on
 * is allowed only after a viscosity validation passes; otherwise the validation message appears in
 * a detail dialog. Editing an MCParamValue cell opens the RegressionControl composite editor over
 * the cell, seeded with the parameter. Cell validation hides that editor, and closing it ends the
 * cell's edit mode.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure.Commands;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure.Commands;
using BelneLia.TorroRex.UI.Infrastructure.Extended;
using System.Runtime;
using BelneLia.TorroRex.GridControls.Interface;


namespace BelneLia.TorroRex.BasicScreens
{
    public class ViscosityGridControl : MCParameterBasisGridControl
    {
        public ViscosityGridControl() : base()
        {
            this.MainGrid.AlternatingRowBackground = null;
            this.MainGrid.GridCellValidation += MainGrid_GridCellValidation;
            this.MainGrid.MouseLeftButtonUp += MainGrid_MouseLeftButtonUp;
        }
        private void MainGrid_SelectionChanged(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        /// <summary>
        /// A click may land on the image inside a cell, so the visual tree is walked up to the
        /// owning GridControlCell; clicks on anything else are ignored.
        /// </summary>
        private void MainGrid_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            GridControlCell cellobj = null;
            
            if (e.OriginalSource is Image)
            {
                cellobj = VALVARIAUtility.GetParentByType(e.OriginalSource as DependencyObject, typeof(GridControlCell)) as GridControlCell;
            }
            else if (e.OriginalSource is GridControlCell)
            {
                cellobj = e.OriginalSource as GridControlCell;
            }
            if (cellobj != null)
                ChangeCellStatus(cellobj);

        }

        private void ChangeCellStatus(GridControlCell cellobj)
        {
            // Cells without a prefix image are not toggleable and are ignored.
            if (cellobj.Cell == null || cellobj.Cell.PrefixImage == null)
                return;
            
            ViscosityGridControlViewModel vm = this.ViewModel as ViscosityGridControlViewModel;
            if (vm == null)
                return;

            // GetInnerIndex maps the column's binding path to a position in the row's collection.
            // subPath is the text after the first dot, so A.RegressImage gives RegressImage. A
            // path without a dot yields the whole path, because IndexOf returns -1.
            var path = (cellobj.Cell.Column as BindingDataColumn).BindingPath;
            var innerIndex = vm.GetInnerIndex(path);
            if (innerIndex == null)
                return;
            var subPath = path.Substring(path.IndexOf(".") + 1);
            var itemCollection = (cellobj.Cell.Row as BindingDataRow).DataItem as ObservableCollection<MCParamBaseCellValue>;
            if (itemCollection == null)
                return;
            var item = itemCollection[innerIndex.Value];
            if (item == null)
                return;

            if (cellobj != null && cellobj.Cell != null)
            {
                var imagePath = string.Empty;
                IValvariaUnitTable table = vm.UnityContainer.Resolve<IValvariaUnitTable>();
                if (string.Equals(subPath, "RegressImage"))
                {
                    if (item.MCToBeRegressed != null)
                    {
                        // Turning regression off is always allowed. Turning it on requires the
                        // assay to pass the viscosity regression check, which fills messageDetail
                        // through the ref argument for the dialog shown on failure.
                        bool oldvalue = item.MCToBeRegressed.Value;
                        if (oldvalue)
                        {
                            item.MCToBeRegressed = !oldvalue;
                        }
                        else
                        {
                            string caption = VALVARIAShellResource.Shell_ProductName;
                            string messageDetail = String.Empty;
                            IValvariaAssay assayobj = vm.Assay;
                            string groupName = assayobj.MolChar.DicGroupName != null && assayobj.MolChar.DicGroupName.ContainsKey(item.MCParamName) ?
                                                              assayobj.MolChar.DicGroupName[item.MCParamName] : null;
                            IValvariaUnitTable unitTable = vm.UnityContainer.Resolve<IValvariaUnitTable>();
                            if (AFAMMCDataPointsAndRegresseParameterCheck.ValidateParametersCanbeRegressedOfViscosity(vm.Assay, unitTable, ref messageDetail, false))
                                item.MCToBeRegressed = !oldvalue;
                            else
                            {
                                var win = new VALVARIADetailMessageControl();
                                win.DetailInformation = messageDetail;
                                win.ShowDialog();
                            }
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Builds the new view model's data as soon as it is attached; nothing is done when the
        /// view model is cleared.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
                newValue.BuildData();
        }

        /// <summary>
        /// Each guard returns without setting an editor, so the editor appears only for an item
        /// found through the current column's binding path and the adorned row.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            GridControl grid = sender as GridControl;
            if (grid == null) return;
            var curCell = grid.CurrentCell;
            if (grid.CurrentCell.Row == null || grid.CurrentCell.Data == null) return;
            GridControlCell cell = grid.CurrentCell.Data.HostControl;
            if (cell == null) return;
            if (e.AdornedCell == null) return;
            BindingDataRow rowObj = e.AdornedCell.Row as BindingDataRow;
            if (rowObj == null) return;
            ViscosityGridControlViewModel vm = this.ViewModel as ViscosityGridControlViewModel;
            if (vm == null) return;
            if (grid.CurrentCell.Data == null) return;
            if (grid.CurrentCell.Data.Column == null) return;
            if ((grid.CurrentCell.Data.Column as BindingDataColumn) == null) return;
            var path = (grid.CurrentCell.Data.Column as BindingDataColumn).BindingPath;
            var innerIndex = vm.GetInnerIndex(path);
            if (innerIndex == null) return;
            var subPath = path.Substring(path.IndexOf(".") + 1);
            var itemCollection = rowObj.DataItem as ObservableCollection<MCParamBaseCellValue>;
            if (itemCollection == null) return;
            var item = itemCollection[innerIndex.Value];
            if (item == null) return;
            // Only the MCParamValue column gets the regression editor, and only while its cell is
            // in edit mode.
            if (string.Equals(subPath, "MCParamValue"))
            {
                if (!cell.IsInEditMode)
                    return;
                IValvariaCompositeControl editor = this.GetCompositeControl("RegressionControl");
                if (editor != null)
                {
                    // InitializeControl is called with null before the editor is attached to the
                    // cell. It is then called again with a tag whose customized object wraps the
                    // item's ParaBase.
                    editor.InitializeControl(null);
                    e.AdorningEditor = editor as System.Windows.Controls.Control;
                    editor.AdorningCell = cell;
                    VALVARIADataTag dataTag = new VALVARIADataTag();
                    VALVARIARegressionData regressionData = new VALVARIARegressionData();
                    regressionData.Param = item.ParaBase;
                    dataTag.CustomizedObject = regressionData;
                    editor.InitializeControl(dataTag);
                }
                else
                {
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }
        }

        /// <summary>
        /// Closing the composite control ends the cell's edit mode if possible, committing or
        /// discarding according to isCommitChange.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            if (e.AdorningCell != null)
            {
                e.AdorningCell.EndEditModeIfPossible(e.isCommitChange);
            }
        }
        /// <summary>
        /// Validation of any cell hides the adorning editor and detaches its cell.
        /// RequestAdorningEditor assigns a cell again the next time it opens the editor.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            this.AdorningEditorManager.HideEditor();
            IValvariaCompositeControl editor = this.GetCompositeControl("RegressionControl");
            if (editor != null)
                editor.AdorningCell = null;
        }
    }
}
