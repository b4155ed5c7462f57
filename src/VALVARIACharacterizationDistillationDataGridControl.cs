using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Distillation grid of the characterization output. It shows the characterized distillation
    /// view model's table read-only: a new view model builds its data, every entered value is
    /// refused and Delete clears nothing.
    /// </summary>
    public class VALVARIACharacterizationDistillationDataGridControl : VALVARIABasicDistillationGridControl
    {
        /// <summary>
        /// A read-only distillation grid.
        /// </summary>
        public VALVARIACharacterizationDistillationDataGridControl()
        {
            MainGrid.AllowRecordFiltering = false;
            MainGrid.GridCellValidation += MainGrid_GridCellValidation;
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteDeleteCommand, CanExecuteDeleteCommand));
        }

        /// <summary>
        /// Builds the new view model's table and sets up its column headers.
        /// </summary>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            VALVARIABasicDistillationViewModel viewModel = newValue as VALVARIABasicDistillationViewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.BuildData();
            SetColumnsTemplate();
        }

        /// <summary>
        /// No value is entered into the output.
        /// </summary>
        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            e.Result = false;
        }

        private void CanExecuteDeleteCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            e.Handled = true;
        }

        private void ExecuteDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }
    }
}
