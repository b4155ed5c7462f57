/*
 * A distillation data grid for library assays turns off column adding, deleting, property insert
 * and removal, and cut removal and sync. It sets the validation result to false for every cell and
 * ignores adorning-editor requests. SetColumnsTemplate gives each column a header template chosen
 * by its tag type and marks every column read-only.
 */
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAFromLibraryDistillationDataGridControl : VALVARIADistillationDataGridControl
    {
        public VALVARIAFromLibraryDistillationDataGridControl()
            : base()
        {
        }

        public override bool CanExecuteAddNewColumnCommand(object args)
        {
            return false;
        }

        public override void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        public override bool CanExecuteInsertPropertyCommand(object args)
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

        public override  bool CanExecuteSyncCutCommand(object args)
        {
            return false;
        }

        /// <summary>
        /// Every cell validation ends with Result set to false, whatever value was entered.
        /// </summary>
        protected override void MainGrid_GridCellValidation(object sender, GridControls.CellValueValidateEventArgs e)
        {
            e.Result = false;
        }

        public override void MainGrid_RequestAdorningEditor(object sender, Utility.RequestAdorningEditorRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Nothing changes unless ViewModel is a VALVARIAFromLibraryDistillationViewModel with a
        /// non-null Table. Column types other than the three tested keep their current header
        /// template.
        /// </summary>
        protected override void SetColumnsTemplate()
        {
            var viewModel = ViewModel as VALVARIAFromLibraryDistillationViewModel;
            if (viewModel != null && viewModel.Table != null)
            {
                foreach (var column in viewModel.Table.Columns)
                {
                    // Every column Tag must be an VALVARIADataTag; any other Tag throws here.
                    var tag = column.Tag as VALVARIADataTag;
                    if (tag.DataType == VALVARIADataColumnType.VALVARIADataColumnTypeAddNewColumnButton)
                        column.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.VALVARIADataColumnTypeTemperature)
                        column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplateReadOnly") as DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.VALVARIADataColumnTypeProperty)
                        column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as DataTemplate;
                    // This is set for every column whatever its tag, so even the add-new-column
                    // button column is locked.
                    column.IsReadOnly = true;
                }
            }
        }

    }
}
