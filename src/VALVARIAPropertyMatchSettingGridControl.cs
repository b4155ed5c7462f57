/*
 * Grid editor for property match settings that asks its view model which columns are option
 * columns and gives those columns a radio-button header template. When a view model is attached,
 * the editor passes it a radio-button control template through the "SetControlTemplate" command
 * and then has it build its data. Each change of data source re-applies the header templates.
 * Pasting into the grid is always cancelled.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.EventArgs;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// VALVARIA property match setting grid control.
    /// </summary>
    public class VALVARIAPropertyMatchSettingGridControl : VALVARIACompositeEditorControl
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        public VALVARIAPropertyMatchSettingGridControl()
        {
            this.SetGridBinding("ViewModel.Table");
            this.MainGrid.AllowRecordFiltering = false;
            this.MainGrid.DataPasting += this.MainGrid_DataPasting;
        }

        /// <summary>
        /// This runs on every data source change, so a rebuilt table gets its option-column headers
        /// again.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, DataSourceChangedEventArgs e)
        {
            this.SetColumnsTemplate();
        }

        private void MainGrid_DataPasting(object sender, GridControlPastingEventArgs e)
        {
            // Every paste is refused, so cells change only through direct edits.
            e.Cancel = true;
        }

        /// <summary>
        /// Set the column template.
        /// </summary>
        private void SetColumnsTemplate()
        {
            // These checks skip the work while no table is bound yet.
            if (this.MainGrid != null && this.MainGrid.DataSource != null)
            {
                foreach (DataColumn column in this.MainGrid.DataSource.Columns)
                {
                    // The column goes in as Parameter, and the view model writes its answer into
                    // Result.
                    VALVARIACommandGeneralResult cmdResult = new VALVARIACommandGeneralResult() { Parameter = column };
                    this.ViewModel.RunCommand("IsOptionColumn", cmdResult);
                    // Only a boxed true counts; a null or non-bool Result leaves the default
                    // header.
                    if (cmdResult.Result is bool && (bool)cmdResult.Result)
                    {
                        column.HeaderContentTemplate = this.FindResource("TextBlockRadioButtonColumnHeaderTemplate") as DataTemplate;
                    }
                }
            }
        }

        /// <summary>
        /// View model changed event handler.
        /// </summary>
        /// <param name="oldValue">The old view model.</param>
        /// <param name="newValue">The new view model.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // A null new view model does nothing, and the old view model is not touched.
            if (newValue != null)
            {
                // The template is passed to the view model before its data is built.
                newValue.RunCommand("SetControlTemplate", this.FindResource("radioButtonTemplate") as ControlTemplate);
                newValue.BuildData();
            }
        }
    }
}
