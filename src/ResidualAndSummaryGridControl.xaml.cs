/*
 * Shows a view model's regression table in a grid and gives its columns header templates chosen by
 * the tag each column carries. The grid's DataSource is bound to ViewModel.Table. The templates
 * are applied again when the view model is replaced, when its rebuild event fires, and when a
 * SourceUpdated event arrives for DataSource. Temperature and unit lookups are passed to the view
 * model. The header text copied with a selection is built as three tab-separated lines from the
 * visible columns that take part.
 */
using System;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.UI.Ribbon;
using BelneLia.TorroRex.Utility;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;


namespace BelneLia.TorroRex.BasicScreens
{
    public class ResidualAndSummaryGridControl : VALVARIACompositeEditorControl
    {

        public ResidualAndSummaryGridControl()
        {
            // The binding path starts at this control and goes through ViewModel, so the grid
            // follows ViewModel.Table as binding updates arrive; NotifyOnSourceUpdated lets the
            // SourceUpdated handler below run for this binding.
            BindingOperations.SetBinding(this.MainGrid, GridControl.DataSourceProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath("ViewModel.Table"),
                NotifyOnSourceUpdated = true
            });

            MainGrid.AllowRecordFiltering = false;
            SourceUpdated += ResidualAndSummaryGridControl_SourceUpdated;
        }

        /// <summary>
        /// Only updates for the grid's DataSource property apply the header templates again; other
        /// SourceUpdated events on this control are ignored.
        /// </summary>
        private void ResidualAndSummaryGridControl_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            if (e.Property.Name == "DataSource")
                SetColumnsTemplate();
        }

        public override void OnViewModelChanged(IValvariaViewModel oldValue, IValvariaViewModel newValue)
        {
            // BuildData raises the view model's rebuild event, but this control subscribes only
            // afterwards, so the first templates come from the direct call that follows.
            if (newValue != null)
            {
                newValue.BuildData();
                SetColumnsTemplate();
                ResidualAndSummaryGridControlViewModel residualViewModel = newValue as ResidualAndSummaryGridControlViewModel;
                if (residualViewModel != null)
                    residualViewModel.RebuildDataTableEvent += OnDataTableRebuild;
            }
            // Unsubscribing from the old view model keeps its later rebuilds from calling back
            // into this control.
            if (oldValue != null)
            {
                ResidualAndSummaryGridControlViewModel oldViewModel = oldValue as ResidualAndSummaryGridControlViewModel;
                if (oldViewModel != null)
                    oldViewModel.RebuildDataTableEvent -= OnDataTableRebuild;
            }
        }

        private void OnDataTableRebuild(object sender, EventArgs args)
        {
           SetColumnsTemplate();
        }

        /// <summary>
        /// Columns without a VALVARIADataTag keep their default header. FindResource throws when a
        /// key is not found, so all three templates must be defined in this control's resources.
        /// </summary>
        private void SetColumnsTemplate()
        {
            ResidualAndSummaryGridControlViewModel residualViewModel = ViewModel as ResidualAndSummaryGridControlViewModel;
            if (residualViewModel != null)
            {
                if(residualViewModel.Table != null)
                {
                    foreach (DataColumn column in residualViewModel.Table.Columns)
                    {
                        VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                        if (tag == null)
                            continue;

                        // Only these three tag kinds change a header; columns tagged as property
                        // definitions or any other kind keep theirs. In the view model's layout
                        // both leading label columns carry the labels tag and so share one
                        // template.
                        if (tag.DataType == VALVARIADataColumnType.AddNewColumn)
                            column.HeaderContentTemplate = FindResource("AddNewColumnHeaderTemplate") as DataTemplate;
                        else if (tag.DataType == VALVARIADataColumnType.TemperatureDataColumn)
                            column.HeaderContentTemplate = FindResource("TemperatureDataColumnHeaderTemplateReadOnly") as DataTemplate;
                        else if (tag.DataType == VALVARIADataColumnType.TemperatureLablesColumn)
                            column.HeaderContentTemplate = FindResource("TemperatureColumnHeaderTemplateReadOnly") as DataTemplate;
                    } 
                }
            }
        }

        /// <summary>
        /// This getter and GetLUTempUnit pass straight to the view model, so they need ViewModel to
        /// be a ResidualAndSummaryGridControlViewModel.
        /// </summary>
        public override IValvariaProperty GetTemperatureProperty()
        {
            ResidualAndSummaryGridControlViewModel residualViewModel = ViewModel as ResidualAndSummaryGridControlViewModel;
            return residualViewModel.GetTemperatureProperty();
        }

        public override IValvariaUnitValue GetLUTempUnit()
        {
            ResidualAndSummaryGridControlViewModel dataViewModel = ViewModel as ResidualAndSummaryGridControlViewModel;
            return dataViewModel.GetLUTempUnit();
        }

        /// <summary>
        /// Builds the header block copied with a selection as three lines of tab-separated cells:
        /// cut names, lower temperatures and upper temperatures. A visible column takes part when
        /// it is itself selected, when any row is selected (which brings in every visible column),
        /// or when a selected cell lies in it.
        /// </summary>
        public override string GetSelectColumnString()
        {
            ResidualAndSummaryGridControlViewModel residualViewModel = ViewModel as ResidualAndSummaryGridControlViewModel;
            StringBuilder[] sbHeaders = new StringBuilder[] { new StringBuilder(), new StringBuilder(), new StringBuilder() };
            bool hasColumn = false;


            foreach (DataColumn col in residualViewModel.Table.Columns)
            {
                if (col.Visibility == Visibility.Collapsed)
                    continue;
                if (col.IsColumnSelected || MainGrid.SelectedRows.Count() > 0 || IsSelectedCellInCol(col))
                {
                    VALVARIADataTag tag = col.Tag as VALVARIADataTag;

                    // The label column whose header spans two columns writes an empty name cell
                    // and the lower and upper temperature captions, with the unit name added when
                    // a unit is found. The other label column writes only a tab, so the two label
                    // columns together make two cells.
                    if (tag != null && tag.DataType == VALVARIADataColumnType.TemperatureLablesColumn)
                    {
                        hasColumn = true;
                        if (col.HeaderColumnSpan == 2)
                        {
                            IValvariaUnitValue luTempUnit = GetLUTempUnit();
                            sbHeaders[0].Append("");
                            if (luTempUnit != null)
                            {
                                sbHeaders[1].Append(VALVARIABasicScreensResource.TextLTHeader + " (" + luTempUnit.Name + ") ");
                                sbHeaders[2].Append(VALVARIABasicScreensResource.TextUTHeader + " (" + luTempUnit.Name + ") ");
                            }
                            else
                            {
                                sbHeaders[1].Append(VALVARIABasicScreensResource.TextLTHeader);
                                sbHeaders[2].Append(VALVARIABasicScreensResource.TextUTHeader);
                            }
                        }
                        else
                        {
                            sbHeaders[0].Append("\t");
                            sbHeaders[1].Append("\t");
                            sbHeaders[2].Append("\t");
                        }
                    }
                    else if (tag != null && tag.DataType == VALVARIADataColumnType.TemperatureDataColumn)
                    {
                        // A tab is written only after an earlier copied column, so a cut copied
                        // without the label columns starts its line with no leading tab.
                        if (hasColumn)
                        {
                            sbHeaders[0].Append("\t");
                            sbHeaders[1].Append("\t");
                            sbHeaders[2].Append("\t");
                        }

                       IValvariaUnitValue luTempUnit = residualViewModel.GetLUTempUnit();
                        sbHeaders[0].Append(tag.CutDescription.Name);
                        hasColumn = true;
                        double temValue = 0.0;
                        // An unset bound appends nothing, which leaves an empty cell that still
                        // lines up with its name because the tab was written above. Temperatures
                        // are converted into the unit from GetLUTempUnit, the same unit named in
                        // the captions.
                        if (tag.CutDescription.LowerTemperature.VType != ValvariaNumericValueType.Unset)
                        {
                            temValue = tag.CutDescription.LowerTemperature.GetValueInUnits(luTempUnit);
                            sbHeaders[1].Append(VALVARIAUtility.ConvertSpecialValueToString(temValue));
                        }
                        else
                        {
                            sbHeaders[1].Append(string.Empty);
                        }
                        if (tag.CutDescription.UpperTemperature.VType != ValvariaNumericValueType.Unset)
                        {
                            temValue = tag.CutDescription.UpperTemperature.GetValueInUnits(luTempUnit);
                            sbHeaders[2].Append(VALVARIAUtility.ConvertSpecialValueToString(temValue));
                        }
                        else
                        {
                            sbHeaders[2].Append(string.Empty);
                        }
                    }
                    else  //for a blank column
                    {
                        // A column that is neither a label nor a temperature column still takes a
                        // cell, which is kept empty, so cells stay aligned with the grid's
                        // columns.
                        if (hasColumn)
                        {
                            sbHeaders[0].Append("\t");
                            sbHeaders[1].Append("\t");
                            sbHeaders[2].Append("\t");
                        }
                    }
                }
            }

            // The three lines are joined in name, lower, upper order, and each one is followed by
            // Environment.NewLine, the last one included.
            StringBuilder sbResult = new StringBuilder();
            foreach (StringBuilder sb in sbHeaders)
            {
                sbResult.Append(sb.ToString());
                sbResult.Append(Environment.NewLine);
            }
            return sbResult.ToString();
        }

    }
}
