/*
 * Grid editor that shows the view model's table and rejects any edited cell value that is not a
 * number from 0 to 1. The constructor binds the grid's data source to this control's
 * ViewModel.Table and turns off headers and filtering. Each edit then passes through the
 * validation handler, which either shows the out-of-range message and sets Result to false, or
 * leaves the edit as it is.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// VALVARIA GC Distillation Ratio Grid interaction logic
    /// </summary>
    public class AFAMGCDistRatioGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public AFAMGCDistRatioGridControl()
        {
            // The binding source is the control itself and the path goes through ViewModel, so the
            // grid follows a new view model or a replaced Table without further code.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding() { Source = this, Path = new PropertyPath("ViewModel.Table") });
            this.MainGrid.IsVerticalScrollDeferred = true;
            this.MainGrid.IsHorizontalScrollDeferred = true;
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.HeadersVisibility = DataGridHeadersVisibility.None;
            this.MainGrid.GridCellValidation += MainGrid_GridCellValidation;
        }

        private void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            BindingDataRow row = e.Cell.Row as BindingDataRow;
            VALVARIADataRecord record = row.DataItem as VALVARIADataRecord;
            int colIndex = e.Cell.Column.DisplayIndex;
            // A null value stays null, so TryParse fails and the edit goes to the rejection
            // branch.
            string value = e.Value == null ? null : e.Value.ToString();
            double distRatio;
            if (double.TryParse(value, out distRatio))
            {
                // Both ends are inclusive: 0 and 1 pass, while -0.1 or 1.5 are rejected.
                if (distRatio < 0 || distRatio > 1)
                {
                    VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.Msg_DistRatioValueOutOfRange);
                    e.Result = false;
                }
            }
            else
            {
                // Text that is not a number, such as "abc" or an empty string, gets the same
                // out-of-range message.
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.Msg_DistRatioValueOutOfRange);
                e.Result = false;
            }
        }
    }
}
