/*
 * Builds a read-only grid table that sets experimental, estimated and error values of regression
 * properties side by side across cuts. BuildData replaces Table with a new table and then raises
 * RebuildDataTableEvent, which the grid control handles by applying header templates again. The
 * columns come from CreateBindingFields: two frozen label columns, then one column for each
 * experimental cut. The rows come from BuildBindingData, which refills RawData with three records
 * for each property. Row colors and display masks are then set by row position, so they rely on
 * those records staying in groups of three.
 */
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using System.Collections;


namespace BelneLia.TorroRex.BasicScreens
{
    public class ResidualAndSummaryGridControlViewModel : TabPartGridControlViewModelBasis
    {
        /// <summary>
        /// Raised at the end of each BuildData, after Table and base.BuildData are done, so
        /// handlers already see the new table.
        /// </summary>
        public event EventHandler<EventArgs> RebuildDataTableEvent;

        /// <summary>
        /// Holds the records behind the current table. It is cleared and refilled on each build and
        /// set as the table's ItemsSource.
        /// </summary>
        public VALVARIADataCollection RawData = new VALVARIADataCollection();

        public ResidualAndSummaryGridControlViewModel(IUnityContainer container, IEventAggregator eventAggregator)
            : base(container, eventAggregator) { }

        public override void BuildData()
        {
            Table = BuildBindingData();
            base.BuildData();
            if (RebuildDataTableEvent != null)
            {
                RebuildDataTableEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Resolves the document on every read, so it reports the document's current case at that
        /// moment rather than one fixed at construction.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                var document = UnityContainer.Resolve<IValvariaDocument>();
                return document.GetCurrentCase();
            }
        }

        public IValvariaUnitTable UnitTable
        {
            get { return UnityContainer.Resolve<IValvariaUnitTable>(); }
        }

        /// <summary>
        /// Each record's DataColumns list is indexed by the column keys from CreateBindingFields:
        /// index 0 holds the property name, index 1 the row label, then one value per cut from
        /// index 2. A null property is skipped whole, so every property that is kept gives exactly
        /// three consecutive records.
        /// </summary>
        private DataTable BuildBindingData()
        {
            BindingDataTable table = new BindingDataTable( CreateBindingFields());
            RawData.Clear();
            int rows = Assay.RegressionExp.Properties.Length;
            int columns = Assay.RegressionExp.Cuts.Length;
            string propname=null;
            for(int row=0;row<rows;row++)
            {
                VALVARIADataRecord drRecord = new VALVARIADataRecord();
                var propertyInstance = Assay.RegressionExp.Properties[row];
                if (propertyInstance == null)
                    continue;

                drRecord.Tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.PropertyDefinition,
                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(propertyInstance, Case.CurrentUnits),
                    PropertyInstance = propertyInstance
                };
                (drRecord.Tag as VALVARIADataTag).PropertyParameter.Record = drRecord;
                propname = Assay.RegressionExp.Properties[row].Description;
                drRecord.DataColumns.Add(propname);
                drRecord.DataColumns.Add("Exp.");
                // The cut count comes from the experimental table, and the estimate and error
                // tables are read with the same index i, so they are expected to hold at least as
                // many cuts.
                for (int i=0;i< columns; i++)
                {
                    var propertyIndexer = Assay.RegressionExp.Cuts[i];
                    var propertyValue = GetDoubleValue(Assay.RegressionExp, propertyInstance, propertyIndexer);

                    // Cut yields are blanked when the cut spans the whole range from IBP to FBP
                    // (see FilteredDataPoint).
                    if(FilteredDataPoint(i, propname) == true)
                    {
                        propertyValue = null;
                    }
                    drRecord.DataColumns.Add(propertyValue);
                }
                RawData.DataRecords.Add(drRecord);
                drRecord = new VALVARIADataRecord();

                // The estimate record gets its own tag for the same property, so only the error
                // record carries no tag. Estimate values are never filtered.
                drRecord.Tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.PropertyDefinition,
                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(propertyInstance, Case.CurrentUnits),
                    PropertyInstance = propertyInstance
                };
                (drRecord.Tag as VALVARIADataTag).PropertyParameter.Record = drRecord;
                drRecord.DataColumns.Add(null);
                drRecord.DataColumns.Add("Est.");
                for (int i=0;i<columns;i++)
                {
                    var propertyIndexer = Assay.RegressionEst.Cuts[i];
                    drRecord.DataColumns.Add(GetDoubleValue(Assay.RegressionEst, propertyInstance, propertyIndexer));
                }
                RawData.DataRecords.Add(drRecord);
                drRecord = new VALVARIADataRecord();
                drRecord.DataColumns.Add(null);
                drRecord.DataColumns.Add("Err.");
                // Error values are taken as ValueSI with no unit conversion, and only when the
                // value type is Real; filtered points and other value types stay null.
                for (int i = 0; i < columns; i++)
                {
                    double? propertyValue;
                    propertyValue = null;
                    if (FilteredDataPoint(i, propname) == true)
                    {
                    }
                    else
                    {
                        var propertyIndexer = Assay.RegressionErr.Cuts[i];
                        var pv = Assay.RegressionErr[propertyIndexer, propertyInstance];
                        if (pv != null)
                        {
                            if (pv.VType == ValvariaValueType.Real)
                                propertyValue = pv.ValueSI;
                        }                    
                   }
                    drRecord.DataColumns.Add(propertyValue);
                }
                RawData.DataRecords.Add(drRecord);
            }
            table.ItemsSource = RawData.DataRecords;
            SetTableBackGround(table);
            FormatTable(table);
            return table;
        }



        /// <summary>
        /// Columns are keyed "[0]", "[1]", "[2]" and so on to match the record indexes. Their
        /// widths come from ColumnWidthSetting under the same position, falling back to 200, 70 and
        /// DataColumnWidth.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            var tag =  new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.TemperatureLablesColumn,
                UnitTable = UnitTable,
                Case = Case
            };
            var temUnit = Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            double columnwidth = 200;
            double controlWidth = 70;

            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(0))
            {
                columnwidth = ColumnWidthSetting[0];
            }
            BindingDataColumn bindingColumn;
                // The name column's header spans the label column too, and both columns share one
                // labels tag; the grid control uses that tag to choose their header template and
                // copy captions.
                bindingColumn = new BindingDataColumn("[0]")
                {
                    Header = VALVARIABasicScreensResource.TextPropertyColumn,
                    DefaultDataType = DataRow.StringType,
                    Width = columnwidth,
                    Tag = tag,
                    IsColumnSelected = true,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    IsFrozen = true,
                    CanChangeVisibility = false,
                    HeaderColumnSpan = 2,
                    IsReadOnly = true,
                };
            columns.Add(bindingColumn);

            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(1))
            {
                controlWidth = ColumnWidthSetting[1];
            }
            bindingColumn = new BindingDataColumn("[1]")
            {
                Header = VALVARIABasicScreensResource.TextPropertyColumn,
                DefaultDataType = DataRow.StringType,
                Width = controlWidth,
                Tag = tag,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsFrozen = true,
                CanChangeVisibility = false,
                IsReadOnly = true,
            };
            columns.Add(bindingColumn);

            // Cut columns start at position 2, right after the two label columns, so addcount
            // serves both as the record index and as the width key.
            int addcount = 2;
            //create the cut columns
            foreach (var cut in Assay.RegressionExp.Cuts.Cuts)
            {
                tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.TemperatureDataColumn,
                    CutDescription = cut,
                    Case = Case,
                };

                controlWidth = VALVARIAPreDefineValue.DataColumnWidth;
                if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(addcount))
                {
                    controlWidth = ColumnWidthSetting[addcount];
                }
                bindingColumn = new BindingDataColumn("[" + addcount.ToString()+"]")
                {
                    Header = cut.Name,
                    DefaultDataType = DataRow.DoubleType,
                    Width = controlWidth,
                    Tag = tag,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    CanSorting = false,
                    CellContentHorizontalAlignment = HorizontalAlignment.Right,
                    IsReadOnly = true,
                };                
                columns.Add(bindingColumn);
                addcount++;
            }
            return columns;
        }
        //get value from cuts
        private double? GetDoubleValue(IValvariaPropertiesForCutsTable cutsTable, IValvariaPropertyInstance pi, IValvariaCutDescription cut)
        {
            double? value = null;
            try
            {
                var propertyValue = cutsTable[cut, pi];
                if (propertyValue != null)
                {
                    value = VALVARIAGetValueUtility.GetPropertyValueFromEngineByInstanceUnit(Case, pi, propertyValue) as double?;
                }

            }
            catch (Exception)
            {

            }
            return value;
        }

        /// <summary>
        /// Only properties whose names start with CutYieldByVol or CutYieldByWt are filtered. A
        /// point is hidden only for a cut whose lower and upper temperatures, in current units, are
        /// within TOL of IBP and FBP respectively.
        /// </summary>
        bool FilteredDataPoint(int iCut, string propName)
        {
            if (propName.StartsWith("CutYieldByVol") == false &&
                propName.StartsWith("CutYieldByWt") == false)
                return false;

            var ic = Assay.RegressionExp.Cuts[iCut];
            if ((Math.Abs(ic.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL) &&
                (Math.Abs(ic.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL))
                return true;

            return false;
        }

        private void SetTableBackGround(DataTable table)
        {
            // Rows are painted in bands of three so each property's group shares a color. For i =
            // 4: 4 / 3 = 1 and 1 % 2 = 1, giving AliceBlue; rows 0 to 2 and 6 to 8 stay white.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                int band = ((i/3)%2);
                Color c1 = Colors.White;
                if (band != 0)
                    c1 = Colors.AliceBlue;
                for (int j = 0; j < table.Columns.Count; j++)
                {
                    table.Rows[i][j].Background = new SolidColorBrush(c1);
                }
            }
        }

        /// <summary>
        /// Masks are set from column 1 onward, so the name column is left as it is.
        /// </summary>
        private void FormatTable(BindingDataTable table)
        {
            if (table.Rows.Count > 0 && table.Columns.Count > 0)
            {
                int rowIndex = -1;
                foreach (var rw in table.Rows)
                {
                    if (!string.IsNullOrEmpty((rw[1].Value as string)) && (rw[1].Value as string) == "Err.")
                    {
                        rw[1].Tooltip = VALVARIABasicScreensResource.TooltipMCError;
                    }
                    rowIndex++;
                    var dr = rw as BindingDataRow;
                    if (dr == null)
                        continue;

                    VALVARIADataRecord itemData = dr.DataItem as VALVARIADataRecord;
                    if (itemData == null)
                    {
                        continue;
                    }

                    VALVARIADataTag tag = itemData.Tag as VALVARIADataTag;

                    for(int j=1;j< table.Columns.Count;j++)
                    {
                        //for error line set to 2 decimal places
                        if(rowIndex %3 == 2)
                        {
                            rw[j].Mask = "f2";
                            continue;
                        }
                        if (tag.DataType.Equals(VALVARIADataColumnType.AddNewColumn))
                            continue;

                        if (tag.PropertyInstance == null)
                            continue;
                        // Experimental and estimate rows use the property's own output format,
                        // which ConvertFormat turns into a mask.
                        rw[j].Mask = VALVARIAUtility.ConvertFormat(tag.PropertyInstance.Property.OutputFormat);
                    }                   
                }
            }
        }
        #region shared funcions

        /// <summary>
        /// Looks up the property named "Temperature" in the property list resolved from the
        /// container.
        /// </summary>
        public IValvariaProperty GetTemperatureProperty()
        {
            var propertyList = UnityContainer.Resolve<IValvariaPropertyList>();
            return propertyList.Find("Temperature");
        }

        /// <summary>
        /// Takes the temperature unit of the first cut in the "Input" raw data table; when that
        /// table is absent, it is first created and filled from MergedRawData. Returns null when
        /// there are no cuts, and the current case's temperature unit when the first cut has none.
        /// </summary>
        public IValvariaUnitValue GetLUTempUnit()
        {
            //get standard lowertemprature unit
            IValvariaPropertiesForCutsTable srd = null;
            if (Assay.namedRawDataCuts.ContainsKey("Input"))
                srd = Assay.namedRawDataCuts["Input"];
            else
            {
                srd = Assay.CreateRawDataTable("Input");
                srd.MergeAndOverwrite(Assay.MergedRawData);
            }

            if (srd == null)
                return null;

            if (srd.Cuts.Length <= 0)
                return null;

            if (srd.Cuts[0].TemperatureUnit == null)
            {
                return Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }
            else
                return srd.Cuts[0].TemperatureUnit;
        }


        #endregion

    }
}
