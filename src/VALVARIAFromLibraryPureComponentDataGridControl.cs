/*
 * A pure-component grid for library assays that blocks column adding, deletion, component removal
 * and cut removal. It sets the validation result to false for every cell and ignores
 * adorning-editor requests. SetColumnsTemplate gives each column a header template chosen by its
 * tag type and marks every column read-only.
 */
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAFromLibraryPureComponentDataGridControl : VALVARIAPureComponentDataGridControl
    {

        public VALVARIAFromLibraryPureComponentDataGridControl()
            : base()
        {
        }

        /// <summary>
        /// These overrides are protected rather than public because an override must keep the base
        /// member's access level.
        /// </summary>
        protected override bool CanExecuteAddNewColumnCommand(object args)
        {
            return false;
        }

        protected override void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        protected override bool CanExecuteRemoveComponentCommand(object args)
        {
            return false;
        }

        protected override bool CanExecuteRemoveCutCommand(object args)
        {
            return false;
        }

        protected override void MainGrid_GridCellValidation(object sender, GridControls.CellValueValidateEventArgs e)
        {
            e.Result = false;
        }

        public override void MainGrid_RequestAdorningEditor(object sender, RequestAdorningEditorRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Nothing changes unless ViewModel is a VALVARIAFromLibraryPureComponentViewModel with a
        /// non-null Table. Add-new-property columns still get the add-new header but are locked
        /// like every other column.
        /// </summary>
        protected override void SetColumnsTemplate()
        {
            var viewModel = ViewModel as VALVARIAFromLibraryPureComponentViewModel;
            if (viewModel != null && viewModel.Table != null)
            {
                foreach (var column in viewModel.Table.Columns)
                {
                    // Every column Tag must be an VALVARIADataTag. Property columns reuse the
                    // temperature header template.
                    var tag = column.Tag as VALVARIADataTag;
                    if (tag.DataType == VALVARIADataColumnType.AddNewPropertyColumn)
                        column.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as System.Windows.DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.PropertyTemperature)
                        column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplateReadOnly") as System.Windows.DataTemplate;
                    else if (tag.DataType == VALVARIADataColumnType.PropertyNormal)
                        column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplate") as System.Windows.DataTemplate;
                    column.IsReadOnly = true;
                }
            }
        }
    }
}
