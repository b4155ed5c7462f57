/*
 * Turns each assay of a case into display tables. For every assay it builds a one-row header table
 * of column captions and cut names. It also builds a content table whose first two rows hold the
 * cut temperature bounds and whose later rows hold one property each, with one column per cut
 * after four fixed columns. DisplayBuiltCase drives the work: it stores the case and unit table in
 * fields that the row helpers read, turns the header tables into a list of column-indexed
 * dictionaries, and can transpose every content table. Unit names are looked up through the case's
 * current unit set, which DisplayBuiltCase switches to the SI set before each assay is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The case and unit table are stored in fields by DisplayBuiltCase and read by
    /// getFirstThreeColumns and getRemainingColumns, so those helpers depend on DisplayBuiltCase
    /// having stored them first.
    /// </summary>
    internal class VALVARIADisplayBuiltCase : IValvariaDisplayBuiltCase
    {
        #region Member Variables

        private IValvariaCase _valvariaCase = null;
        private IValvariaUnitTable _valvariaUnitTable = null;

        /// <summary>
        /// Each entry is "cut name,property name,value type" text added by getRemainingColumns; the
        /// first two lists split entries by whether the type is Real, the third takes every entry,
        /// and none of them is cleared, so they grow across calls.
        /// </summary>
        private IList<string> _lstTestValueTypeNotReal = null;
        private IList<string> _lstTestValueTypeReal = null;
        private IList<string> _lstTestValueType = null;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public VALVARIADisplayBuiltCase()
        {
            _lstTestValueTypeNotReal = new List<string>();
            _lstTestValueTypeReal = new List<string>();
            _lstTestValueType = new List<string>();
        }
        #endregion

        #region IValvariaDisplayBuiltCase
        /// <summary>
        /// dsContentOfCase must already hold a DataSet, since content tables are added to it;
        /// lstHeaderOfCase is replaced with a newly built list on every call.
        /// </summary>
        public void DisplayBuiltCase(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable,
            bool isFlip, ref List<Dictionary<int, List<string>>> lstHeaderOfCase, ref DataSet dsContentOfCase)
        {
            this._valvariaCase = valvariaCase;
            this._valvariaUnitTable = valvariaUnitTable;

            // The header tables are gathered in this local DataSet only to be turned into the
            // dictionary list below.
            DataSet dsHeaderOfcase = new DataSet();

            foreach (IValvariaAssay assay in _valvariaCase.Assays)
            {
                DataTable dtHeaderOfAssay = new DataTable();
                DataTable dtContentOfAssay = new DataTable();
                // getFirstThreeColumns takes unit names from CurrentUnits, so the set must be in
                // place before GetHeaderAndContentOfAssay runs.
                _valvariaCase.CurrentUnits = _valvariaUnitTable.SISet; // The raw data is in SI. 

                // If the assay has no named cut tables, the two empty tables created above are
                // added as they are.
                this.GetHeaderAndContentOfAssay(assay, ref dtHeaderOfAssay, ref dtContentOfAssay);
                dsHeaderOfcase.Tables.Add(dtHeaderOfAssay);

                dsContentOfCase.Tables.Add(dtContentOfAssay);
            }

            // One dictionary per assay, in the same order as the content tables.
            lstHeaderOfCase = generateListHeaderOfCase(dsHeaderOfcase);

            if (isFlip)
            {
                // The flipped set is a new DataSet, so the caller's reference ends up pointing to
                // different table objects than the ones just added.
                dsContentOfCase = flipDataSet(dsContentOfCase);
            }
        }

        /// <summary>
        /// Each named cut table overwrites both outputs, so only the last entry of namedRawDataCuts
        /// reaches the caller; when there is none, the tables passed in are left untouched.
        /// </summary>
        public void GetHeaderAndContentOfAssay(IValvariaAssay assay, ref DataTable dtHeaderOfAssay, ref DataTable dtContentOfAssay)
        {
            foreach (KeyValuePair<string, IValvariaPropertiesForCutsTable> namedCut in assay.namedRawDataCuts)
            {
                IValvariaPropertiesForCutsTable table = namedCut.Value;

                // get dataTable of header part
                dtHeaderOfAssay = getHeaderOfAssay(table);
                // get dataTable of content part
                dtContentOfAssay = getContentOfAssay(table);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Create a header template.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private DataTable getHeaderOfAssay(IValvariaPropertiesForCutsTable table)
        {
            DataTable dtHeaderOfAssay = new DataTable();

            #region define the content of header part
            // Example: a table with 3 cuts gives 7 string columns, "Column 0" to "Column 6", and
            // one row whose cells 4 to 6 hold the cut names in cut order.
            for (int i = 0; i < 4 + table.Cuts.Length; i++)
            {
                dtHeaderOfAssay.Columns.Add(string.Format("Column {0}", i), typeof(string));
            }

            for (int i = 0; i < 1; i++)
            {
                dtHeaderOfAssay.Rows.Add();
            }

            // These four captions head the four fixed columns that getFirstThreeColumns fills for
            // each property.
            dtHeaderOfAssay.Rows[0][0] = VALVARIABasicScreensResource.TextPropertyName;
            dtHeaderOfAssay.Rows[0][1] = VALVARIABasicScreensResource.TextHeaderPropertyUnit;
            dtHeaderOfAssay.Rows[0][2] = VALVARIABasicScreensResource.TextHeaderParameterValue;
            dtHeaderOfAssay.Rows[0][3] = VALVARIABasicScreensResource.TextHeaderParameterUnit;

            for (int j = 4; j < dtHeaderOfAssay.Columns.Count; j++)
            {
                dtHeaderOfAssay.Rows[0][j] = table.Cuts[j - 4].Name;
            }
            #endregion define the content of header part
            return dtHeaderOfAssay;
        }

        /// <summary>
        /// Create a content template.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private DataTable getContentOfAssay(IValvariaPropertiesForCutsTable table)
        {
            DataTable dtContentOfAssay = new DataTable();
            // Two leading rows are reserved for the lower and upper cut temperatures, and four
            // leading columns for property name, property unit, parameter value and parameter
            // unit.
            int nHeadBlankRows = 2;
            int nHeadBlankColumns = 4;
            #region add header columns and rows
            // Example: 5 properties and 3 cuts give 7 rows and 7 columns; property r lands on row
            // r + 2 and cut c on column c + 4.
            for (int i = 0; i < nHeadBlankRows + table.Properties.Length; i++)
            {
                dtContentOfAssay.Rows.Add();
            }

            for (int i = 0; i < nHeadBlankColumns + table.Cuts.Length; i++)
            {
                dtContentOfAssay.Columns.Add(string.Format("Column {0}", i), typeof(string));
            }
            #endregion add header columns and rows

            #region set value
            getFirstTwoRows(table, nHeadBlankColumns, dtContentOfAssay);

            for (int r = 0; r < table.Properties.Length; r++)
            {
                IValvariaPropertyInstance ins = table.Properties[r];

                // the first three columns
                getFirstThreeColumns(nHeadBlankRows, r, ins, dtContentOfAssay);

                // the remaining columns
                getRemainingColumns(table, nHeadBlankRows, nHeadBlankColumns, r, ins, dtContentOfAssay);
            }

            #endregion set value
            return dtContentOfAssay;
        }

        /// <summary>
        /// set the value of the first and second row.
        /// </summary>
        private static void getFirstTwoRows(IValvariaPropertiesForCutsTable table, int nHeadBlankColumns, DataTable dtContent)
        {
            // In the two leading rows, the four fixed cells get a label, the text "C" and two
            // empty strings; only the cut columns carry temperatures.
            dtContent.Rows[0][0] = VALVARIABasicScreensResource.TextHeaderLowerTemperature;
            dtContent.Rows[0][1] = "C";
            dtContent.Rows[0][2] = "";
            dtContent.Rows[0][3] = "";

            dtContent.Rows[1][0] = VALVARIABasicScreensResource.TextHeaderUpperTemperature;
            dtContent.Rows[1][1] = "C";
            dtContent.Rows[1][2] = "";
            dtContent.Rows[1][3] = "";

            for (int i = 0; i < table.Cuts.Length; i++)
            {
                IValvariaCutDescription cut = table.Cuts[i];

                // The lower bound shows as "IBP" only when it equals the predefined value exactly;
                // otherwise it is written with two decimals, so 350 becomes "350.00".
                if (cut.LowerTemperature.ValueInCurrentUnits == VALVARIAPreDefineValue.IBP)
                {
                    dtContent.Rows[0][i + nHeadBlankColumns] = "IBP";
                }
                else
                {
                    dtContent.Rows[0][i + nHeadBlankColumns] = cut.LowerTemperature.ValueInCurrentUnits.ToString("F2");
                }

                // The upper bound follows the same rule, showing "FBP" on an exact match.
                if (cut.UpperTemperature.ValueInCurrentUnits == VALVARIAPreDefineValue.FBP)
                {
                    dtContent.Rows[1][i + nHeadBlankColumns] = "FBP";
                }
                else
                {
                    dtContent.Rows[1][i + nHeadBlankColumns] = cut.UpperTemperature.ValueInCurrentUnits.ToString("F2");
                }
            }
        }

        /// <summary>
        /// set value of properties name.
        /// </summary>
        /// <param name="nHeadBlankRows"></param>
        /// <param name="r"></param>
        /// <param name="ins"></param>
        /// <param name="dtContent"></param>
        private void getFirstThreeColumns(int nHeadBlankRows, int r, IValvariaPropertyInstance ins, DataTable dtContent)
        {
            // Fills four cells of the property's row (name, unit, parameter value and parameter
            // unit), leaving empty strings where a part does not apply.
            string propertyName = string.Empty;
            string propertyUnit = string.Empty;
            string propertyInstanceValue = string.Empty;
            string propertyInstanceUnit = string.Empty;

            propertyName = ins.Property.Name;

            // The unit is written only when the instance has a unit dimension; its name is looked
            // up by dimension name in the case's current unit set.
            if (ins.UnitDimension != null)
            {
                propertyUnit = _valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.UnitDimensionName).Name;
            }
            // The parameter value and unit are written together, only when both the parameter and
            // its unit dimension name exist, so either both cells are filled or neither.
            if (ins.Parameter != null && ins.Property.ParameterUnitDimensionName != null)
            {
                propertyInstanceValue = ins.Parameter.ValueInCurrentUnits.ToString("F2");
                propertyInstanceUnit = _valvariaCase.CurrentUnits.GetUnitValueForDimension(ins.Property.ParameterUnitDimensionName).Name;
            }

            dtContent.Rows[r + nHeadBlankRows][0] = propertyName;
            dtContent.Rows[r + nHeadBlankRows][1] = propertyUnit;
            dtContent.Rows[r + nHeadBlankRows][2] = propertyInstanceValue;
            dtContent.Rows[r + nHeadBlankRows][3] = propertyInstanceUnit;
        }

        /// <summary>
        /// set the rest values besides the first three columns.
        /// </summary>
        /// <param name="table"></param>
        /// <param name="nHeadBlankRows"></param>
        /// <param name="nHeadBlankColumns"></param>
        /// <param name="r"></param>
        /// <param name="ins"></param>
        /// <param name="dtContent"></param>
        private void getRemainingColumns(IValvariaPropertiesForCutsTable table, int nHeadBlankRows, int nHeadBlankColumns, int r, IValvariaPropertyInstance ins, DataTable dtContent)
        {
            // Each cut column of the property row is filled from the table's cut-and-property
            // indexer; where that gives null, the cell stays DBNull.
            for (int cc = 0; cc < table.Cuts.Length; cc++)
            {
                IValvariaCutDescription cut = table.Cuts[cc];
                IValvariaPropertyValue value = table[cut, ins];

                #region ValueType and DataType
                // The value type of every non-null value is recorded as text before the display
                // value is set.
                if (value != null)
                {
                    if (value.VType != ValvariaValueType.Real)
                    {
                        _lstTestValueTypeNotReal.Add(string.Format("{0},{1},{2}", cut.Name, ins.Property.Name, value.VType.ToString()));
                    }

                    if (value.VType == ValvariaValueType.Real)
                    {
                        _lstTestValueTypeReal.Add(string.Format("{0},{1},{2}", cut.Name, ins.Property.Name, value.VType.ToString()));
                    }

                    _lstTestValueType.Add(string.Format("{0},{1},{2}", cut.Name, ins.Property.Name, value.VType.ToString()));
                }
                #endregion ValueType and DataType

                #region set value
                if (value != null)
                {
                    // Formatting with "{0}" turns a null engine result into an empty string.
                    object currentValue = VALVARIAGetValueUtility.GetPropertyValueFromEngine(_valvariaCase, ins, value);
                    dtContent.Rows[r + nHeadBlankRows][cc + nHeadBlankColumns] = string.Format("{0}", currentValue);
                }

                #endregion set value
            }
        }


        /// <summary>
        /// Each header table becomes a dictionary keyed by column index, whose list holds that
        /// column's cell text row by row. With the single header row from getHeaderOfAssay, key 4
        /// maps to a one-item list holding the first cut's name. DBNull cells become empty strings
        /// through ToString.
        /// </summary>
        private List<Dictionary<int, List<string>>> generateListHeaderOfCase(DataSet dsHeaderOfCase)
        {
            List<Dictionary<int, List<string>>> lstHeaderOfCase = new List<Dictionary<int, List<string>>>();
            for (int i = 0; i < dsHeaderOfCase.Tables.Count; i++)
            {
                Dictionary<int, List<string>> dicHeader = new Dictionary<int, List<string>>();
                DataTable dt = dsHeaderOfCase.Tables[i];
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    List<string> lstHeader = new List<string>();
                    for (int k = 0; k < dt.Rows.Count; k++)
                    {
                        lstHeader.Add(dt.Rows[k][j].ToString());
                    }

                    dicHeader.Add(j, lstHeader);
                }
                lstHeaderOfCase.Add(dicHeader);
            }
            return lstHeaderOfCase;
        }

        /// <summary>
        /// Transposes a table: the result has one string column per source row and one row per
        /// source column, so cell [r, c] of the result is cell [c, r] of the source. Example: a
        /// table of 7 rows and 5 columns becomes 5 rows by 7 columns, with columns renamed "Column
        /// n".
        /// </summary>
        private DataTable flipDataTable(DataTable dt)
        {
            DataTable dtFlip = new DataTable();

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dtFlip.Columns.Add(string.Format("Column {0}", i), typeof(string));
            }

            for (int i = 0; i < dt.Columns.Count; i++)
            {
                dtFlip.Rows.Add();
            }

            for (int r = 0; r < dtFlip.Rows.Count; r++)
            {
                for (int cc = 0; cc < dtFlip.Columns.Count; cc++)
                {
                    dtFlip.Rows[r][cc] = dt.Rows[cc][r];
                }
            }
            return dtFlip;
        }

        /// <summary>
        /// Table order is kept, so the i-th flipped table still lines up with the i-th header
        /// dictionary.
        /// </summary>
        private DataSet flipDataSet(DataSet ds)
        {
            DataSet dsFlip = new DataSet();

            for (int i = 0; i < ds.Tables.Count; i++)
            {
                dsFlip.Tables.Add(this.flipDataTable(ds.Tables[i]));
            }
            return dsFlip;
        }
        #endregion
    }
}
