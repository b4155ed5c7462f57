/*
 * Hosts the molecular specification summary grid and turns clicks on its cells into actions. When
 * a view model is attached, the grid asks it to build its data. When the grid requests an adorning
 * editor, the current cell's column binding path decides what happens. The molecular distribution
 * column opens the view model's segment setting dialog, the regress image column toggles the row's
 * regression flag after a validation check, and the parameter value column attaches a shared
 * regression control as the cell editor. Group header rows from the view model trigger none of
 * these.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using Infragistics.Windows.DataPresenter;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.CommonModule;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class MolecularSpecificationSummaryGridControl : MCParameterBasisGridControl
    {
        public MolecularSpecificationSummaryGridControl()
        {
            MainGrid.AlternatingRowBackground = null;
            MainGrid.SelectionChanged += MainGrid_SelectionChanged;
            MainGrid.MouseLeftButtonUp += MainGrid_MouseLeftButtonUp;
        }

        private void MainGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            
        }

        private void MainGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A left click that lands on an image makes the adorner manager re-check its editor;
            // clicks anywhere else are ignored.
            if (e.OriginalSource is System.Windows.Controls.Image)
            {
                this.AdorningEditorManager.VerifyAdorner();
            }
        }
        /// <summary>
        /// The table is rebuilt as soon as a new view model is attached. A null new view model is
        /// ignored.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            if (newValue != null)
                newValue.BuildData();
        }




        #region Mouse Event Handler


        /// <summary>
        /// Each guard returns without setting an editor, so a missing grid, current cell, host
        /// control, adorned row, cell value or summary view model leaves the request unanswered.
        /// </summary>
        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
            var grid = sender as GridControl;
            if (grid == null)
                return;

            var row = grid.CurrentCell.Row;
            var data = grid.CurrentCell.Data;
            if (row == null || data == null)
                return;
            var hostcell = grid.CurrentCell.Data.HostControl;
            if (hostcell == null)
                return;


            if (e.AdornedCell == null)
                return;


            var bdrow = e.AdornedCell.Row as BindingDataRow;
            if (bdrow == null)
                return;

            var cellvalue = bdrow.DataItem as MCParamBaseCellValue;
            if (cellvalue == null)
                return;

            // Group header rows wrap a class weight item only to show the group name, so they get
            // no editor and no action.
            if (cellvalue is MolecularSpecificationSummaryParamBaseCellValueWrapper)
                return;


            var vm = this.ViewModel as MolecularSpecificationSummaryGridControlViewModel;
            if (vm == null)
                return;

            if (grid.CurrentCell.Data == null)
                return;
            if (grid.CurrentCell.Data.Column == null)
                return;

            if (!(grid.CurrentCell.Data.Column is BindingDataColumn))
                return;


            // The view model builds each column's binding path from the plain property name, so
            // the comparisons below match on those names.
            string bindingPath = (grid.CurrentCell.Data.Column as BindingDataColumn).BindingPath;

            if (string.Equals(bindingPath, nameof(MCClassWeightCellValue.MolecularDistribution)))
            {
                vm.CreateSegmentSettingDialog(cellvalue);
            }

            if (string.Equals(bindingPath, nameof(MCParamBaseCellValue.RegressImage)))
            {

                // A null flag means the row has no regression state, and the click does nothing.
                // Switching off always succeeds. Switching on happens only when the regression
                // check passes for this parameter and its group; otherwise the check's detail text
                // is shown in a modal message window.
                if (cellvalue.MCToBeRegressed != null)
                {
                    if (cellvalue.MCToBeRegressed == true)
                    {
                        cellvalue.MCToBeRegressed = !(bool)cellvalue.MCToBeRegressed;
                    }
                    else
                    {
                        bool flag = true;
                        string detail = string.Empty;

                        var assay = vm.Assay;
                        // The group name is null for parameters that are not in the assay's group
                        // dictionary, or when that dictionary is null.
                        string paraGroupname = (assay.MolChar.DicGroupName != null && assay.MolChar.DicGroupName.ContainsKey(cellvalue.MCParamName)) ? assay.MolChar.DicGroupName[cellvalue.MCParamName] : null;
                        flag = AFAMMCDataPointsAndRegresseParameterCheck.ValidateParametersCanbeRegressedOfMolecularSpecification(vm.Assay,
                            ref detail,
                            paraGroupname,
                            cellvalue.MCParamName,
                            false,
                            true);

                        if (flag)
                        {
                            cellvalue.MCToBeRegressed = !(bool)cellvalue.MCToBeRegressed;
                        }
                        else
                        {
                            VALVARIADetailMessageControl win = new VALVARIADetailMessageControl();
                            win.DetailInformation = detail;
                            win.ShowDialog();
                        }


                    }
                }

            }


            if (string.Equals(bindingPath, nameof(MCParamBaseCellValue.MCParamValue)))
            {
                // The regression editor appears only while the host cell is in edit mode.
                if (hostcell.IsInEditMode == false)
                    return;
                IValvariaCompositeControl ctrl = this.GetCompositeControl("RegressionControl");
                if (ctrl != null)
                {
                    //If there are more than two Regression Control, must initialize with null first.

                    ctrl.InitializeControl(null);
                    e.AdorningEditor = ctrl as Control;
                    ctrl.AdorningCell = hostcell;


                    //This is the shared scenario between MlecularCharacterization and AssayDefinition?all the screens which reside Regression Value column and can popup the regression control.

                    //add a data tag first
                    VALVARIADataTag customizedObjectTag = new VALVARIADataTag();
                    // The data tag hands the row's underlying parameter to the control, which was
                    // reset with null just before.
                    customizedObjectTag.CustomizedObject = new VALVARIARegressionData() { Param = cellvalue.ParaBase };
                    ctrl.InitializeControl(customizedObjectTag);
                }
                else
                {
                    //Make sure to hide the editor if any time there is no editor available.
                    this.AdorningEditorManager.HideEditor();
                    e.AdorningEditor = null;
                }
            }

        }

        /// <summary>
        /// When a composite control hides, the regression control is detached from the cell it was
        /// adorning.
        /// </summary>
        public override void CompositeControl_HideControl(object sender, VALVARIAHideControlEventArgs e)
        {
            IValvariaCompositeControl ctrl = this.GetCompositeControl("RegressionControl");
            if (ctrl != null)
            {
                ctrl.AdorningCell = null;
            }

        }
        #endregion

    }
}
