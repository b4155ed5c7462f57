/*
 * An input grid for library assays that disables column adding, cut and property removal, deletion
 * and pasting; it sets every cell validation result to false and ignores adorning-editor requests.
 * Unlike the other two library grids, its editability is not fixed: SetColumnsTemplate copies the
 * model's isInputReadOnly into every cell and column, so it follows whether the assay allows edit
 * input.
 */
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    internal class VALVARIAFromLibraryInputDataGridControl : VALVARIAInputDataGridControl
    {
        public VALVARIAFromLibraryInputDataGridControl()
            : base()
        {
        }

        public override bool CanExecuteAddNewColumnCommand(object args)
        {
            return false;
        }

        public override bool CanExecuteRemoveCutCommand(object args)
        {
            return false;
        }

        public override bool CanExecuteRemovePropertyCommand(object args)
        {
            return false;
        }

        public override void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        /// <summary>
        /// Pasting is refused by setting Result to false; the other two library grids shown do not
        /// override this handler.
        /// </summary>
        public override void MainGrid_CellPasting(object sender, GridControls.CellPastingEventArgs e)
        {
            e.Result = false;
        }

        protected override void MainGrid_GridCellValidation(object sender, GridControls.CellValueValidateEventArgs e)
        {
            e.Result = false;
        }

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
        }

        /// <summary>
        /// isInputReadOnly is read once per cell and once per column, and each read recomputes it
        /// from the parent's assay. An assay that is not from the library, or that has IsEditInput
        /// set, leaves cells and columns writable.
        /// </summary>
        public override void SetColumnsTemplate()
        {
            var viewModel = ViewModel as VALVARIAFromLibraryInputModel;
            if (viewModel != null && viewModel.Table != null)
            {
                foreach (var column in viewModel.Table.Columns)
                {
                    // Set IsReadonly
                    foreach (GridControls.DataRow row in viewModel.Table.Rows)
                    {
                        row[column].IsReadOnly = viewModel.isInputReadOnly;
                    }
                    // Each Tag must be a VALVARIADataTag; column types other than the three tested
                    // keep their current header template.
                    var tag = column.Tag as VALVARIADataTag;
                    if (tag.DataType == VALVARIADataColumnType.AddNewPropertyColumn)
                        column.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as System.Windows.DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.PropertyTemperature)
                        column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplateReadOnly") as System.Windows.DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.PropertyNormal)
                        column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as System.Windows.DataTemplate;

                    column.IsReadOnly = viewModel.isInputReadOnly;
                }
            }
        }
    }
}
