/*
 * Grid editor for the advanced analytical cut table: it binds its main grid to the view model's
 * Table, styles the grid and its column headers, and validates edits to the IBP and FBP cells.
 * Validation reads IBP and FBP from the row's columns 2 and 3. It accepts either the literal
 * column name or a number in a fixed range that keeps IBP below FBP, and warns through a message
 * box when the order is broken. Unit changes are forwarded to the view model as a command, and
 * closing detaches a basic view model before the base class cleans up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.BasicScreens.Viewmodel.Delegate;
using BelneLia.TorroRex.GridControls.View;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// MainGrid and ViewModel come from the base class; the grid's DataSource follows
    /// ViewModel.Table through the binding made in the constructor.
    /// </summary>
    public class VALVARIAAdvancedAnalyticalDataGridControl : VALVARIACompositeEditorControl
    {

        #region constructor
        public VALVARIAAdvancedAnalyticalDataGridControl()
        {
            // Binding through this control's ViewModel.Table means replacing the view model
            // re-points the grid with no extra code.
            BindingOperations.SetBinding(MainGrid, GridControl.DataSourceProperty, new Binding { Source = this, Path = new PropertyPath("ViewModel.Table") });

            MainGrid.AllowRecordFiltering = false;
            MainGrid.HeadersVisibility = DataGridHeadersVisibility.All;
            this.MainGrid.BorderThickness = new Thickness(1);
            this.MainGrid.BorderBrush = new SolidColorBrush(Colors.LightGray);
            this.MainGrid.AlternatingRowBackground = new SolidColorBrush(Colors.White);
            this.MainGrid.IsVerticalScrollDeferred = true;
            this.MainGrid.IsHorizontalScrollDeferred = true;
            // Edits to grid cells are checked in MainGrid_GridCellValidation.
            this.MainGrid.GridCellValidation += MainGrid_GridCellValidation;
        }
        #endregion

        #region validation
        /// <summary>
        /// Sets e.Result only for columns whose Tag is a VALVARIADataTag with property name IBP or
        /// FBP; other cells, and any edit made while the selected column's display index is 1,
        /// leave e.Result as it was.
        /// </summary>
        void MainGrid_GridCellValidation(object sender, CellValueValidateEventArgs e)
        {
            if (ViewModel == null)
                return;
            // Assumes the row is a BindingDataRow holding a VALVARIADataRecord and the column tag
            // carries a PropertyParameter.
            var bindingDataRow = e.Cell.Row as BindingDataRow;
            var dataRow = bindingDataRow.DataItem as VALVARIADataRecord;
            var rowTag = dataRow.Tag as VALVARIADataTag;
            var cellTag = e.Cell.Column.Tag as VALVARIADataTag;
            string currentStr = e.Cell.Value as string;

            // validation only apply to cut range property
            if (e.Cell.Column.Tag is VALVARIADataTag && GetSelectedColumnIndex() != 1)
            {
                double currentValue;
                bool resultNum;

                // A null or unparsable entry gives resultNum false, which rejects the edit unless
                // the text is the column name itself.
                GetNum(e.Cell.Value as string, out currentValue, out resultNum);

                if (cellTag.PropertyParameter.PropertyName == "IBP")
                {
                    // Typing the column name, in any letter case, is accepted as is, without a
                    // numeric check.
                    if (currentStr != null && String.Equals(currentStr.ToUpperInvariant(), "IBP"))
                    {
                        e.Result = true;
                    }
                    else if (resultNum && IsWithinIBPAndFBP(currentValue))
                    {
                        // Example: IBP 120 with FBP "350" passes; IBP 400 with FBP "350" shows the
                        // warning and is rejected; an empty FBP accepts any in-range IBP.
                        double FBPValue;
                        bool resultNumFBPValue;
                        // Column 3 holds FBP, matching the header set by position in
                        // MainGrid_DataSourceChanged.
                        GetNum(dataRow[3] as string, out FBPValue, out resultNumFBPValue);

                        if (resultNumFBPValue && currentValue < FBPValue)
                        {
                            e.Result = true;
                        }
                        else if (string.IsNullOrEmpty(dataRow[3] as string))
                        {
                            // A blank FBP gives no upper value to compare against, so any in-range
                            // IBP is accepted.
                            e.Result = true;
                        }
                        else
                        {
                            // A non-empty FBP that is not a number also lands here, so the warning
                            // is shown and the edit rejected.
                            MessageBox.Show(VALVARIAShellResource.Message_GreaterInitialTemperature, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                            e.Result = false;
                        }
                    }
                    else
                    {
                        e.Result = false;
                    }
                }
                else if (cellTag.PropertyParameter.PropertyName == "FBP")
                {
                    // The FBP branch mirrors IBP: the text FBP is accepted in any case, and a
                    // number must be in range and above the IBP in column 2.
                    if (currentStr != null && String.Equals(currentStr.ToUpperInvariant(), "FBP"))
                    {
                        e.Result = true;
                    }
                    else if (resultNum && IsWithinIBPAndFBP(currentValue))
                    {
                        double IBPValue;
                        bool resultNumIBPValue;
                        GetNum(dataRow[2] as string, out IBPValue, out resultNumIBPValue);

                        // Strictly greater: an FBP equal to IBP is rejected with the warning.
                        if (resultNumIBPValue && currentValue > IBPValue)
                        {
                            e.Result = true;
                        }
                        else if (string.IsNullOrEmpty(dataRow[2] as string))
                        {
                            e.Result = true;
                        }
                        else
                        {
                            MessageBox.Show(VALVARIAShellResource.Message_GreaterInitialTemperature, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            e.Result = false;
                        }
                    }
                    else
                    {
                        e.Result = false;
                    }
                }
            }
        }

        #region helper

        /// <summary>
        /// Returns 0 when nothing is selected, which lets validation run; otherwise it returns the
        /// first selected cell's column display index.
        /// </summary>
        private int GetSelectedColumnIndex()
        {
            if (MainGrid.SelectedCells == null || MainGrid.SelectedCells.Count() == 0)
                return 0;
            return MainGrid.SelectedCells.First().Column.DisplayIndex;
        }

        /// <summary>
        /// num is -1 for null input; after a failed TryParse it is 0, so callers must check
        /// parseResult rather than num. Parsing follows the current culture.
        /// </summary>
        private void GetNum(string para, out double num, out bool parseResult)
        {
            num = -1; parseResult = false;
            if (para == null)
                return;

            parseResult = double.TryParse(para, out num);
        }

        /// <summary>
        /// Both bounds are exclusive: 12344.9 passes, while 12345 and -12345 fail.
        /// </summary>
        private bool IsWithinIBPAndFBP(double num)
        {
            if (num < 12345 && num > -12345)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
        #endregion

        #region Override Functions

        /// <summary>
        /// Set the ViewModel into the control when the ViewModel is changed
        /// </summary>
        /// <param name="oldValue">Old value of the viewmodel.</param>
        /// <param name="newValue">New Value of the viewmodel.</param>
        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
        }

        public override void Closing()
        {
            // Only a VALVARIABasicViewModel is detached. This happens before base.Closing runs, so
            // base then sees a null ViewModel.
            if (ViewModel != null && ViewModel is VALVARIABasicViewModel)
            {
                ViewModel = null;
            }

            base.Closing();
        }

        /// <summary>
        /// Every string-typed column except those headed IBP or FBP gets the left-aligned non-bold
        /// header template; columns 2 and 3 then get the temperature-with-unit header by position,
        /// so the table needs at least four columns with IBP and FBP in those places.
        /// </summary>
        public override void MainGrid_DataSourceChanged(object sender, GridControls.EventArgs.DataSourceChangedEventArgs e)
        {
            if (this.MainGrid != null && this.MainGrid.DataSource != null)
            {
                foreach (var item in this.MainGrid.DataSource.Columns)
                {
                    if (String.Equals(item.Header, "IBP") || String.Equals(item.Header, "FBP"))
                        continue;
                    else
                        if (item.DefaultDataType == DataRow.StringType)
                            item.HeaderContentTemplate = FindResource("TextBlockColumnHeaderLeftNoBoldContentTemplate") as DataTemplate;
                }
                var ibpColumn = this.MainGrid.DataSource.Columns[2];
                ibpColumn.HeaderContentTemplate = FindResource("ColumnTemperatureWithUnit") as DataTemplate;
                var fbpColumn = this.MainGrid.DataSource.Columns[3];
                fbpColumn.HeaderContentTemplate = FindResource("ColumnTemperatureWithUnit") as DataTemplate;
            }
        }
        #endregion Override Functions

        /// <summary>
        /// Sends the property and unit names, in that order, as a two-item list to the view model's
        /// ChangeCutUnitCommand; ViewModel must be set, as it is used without a check.
        /// </summary>
        public override void UpdatePropertyData(string propName, string unitName)
        {
            ViewModel.RunCommand(VALVARIAAdvancedAnalyticalDataViewModel.ChangeCutUnitCommand, new List<String>() { propName, unitName });
        }
    }
}
