/*
 * Reads an Excel workbook through FlexCel and turns each sheet in the expected label layout into a
 * list of DataTables keyed by its 1-based sheet index. A sheet qualifies when cells A1 to A11 hold
 * the fixed labels that IsAspenWorksheetFormat checks. AddInputTableToAssayTables then requires an
 * assay name in B1 and builds the input summary table, storing the sheet's metadata in its
 * ExtendedProperties. The PureComponent table follows, and in the logging overload the
 * distillation table after it. That overload also applies a sheet-name filter, writes to the
 * download log and raises HasImportError for sheets that fail the label check, while
 * GetAssaysNames lists B1 assay names with numbered suffixes for duplicates.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using FlexCel.XlsAdapter;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Utility.ValvariaBelneLiaFormat;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// GetAssaysFromExcel class implements IValvariaGetAssaysFromExcel,
    /// which retruns a Dictionary contains the tables.
    /// </summary>
    public class VALVARIAGetAssaysFromExcel : IValvariaGetAssaysFromExcel
    {
        #region Propert

        /// <summary>
        /// Assay Name
        /// </summary>
        private string AssayName
        {
            // Each label string serves twice: as the text IsAspenWorksheetFormat expects in column
            // A, and as the key under which AddInputTableToAssayTables stores the matching
            // metadata value.
            get
            {
                return "Assay Name";
            }

        }

        /// <summary>
        /// Loading Systems
        /// </summary>
        private string LoadingSystems
        {
            get
            {
                return "Loading Systems";
            }
        }

        /// <summary>
        /// Assay ID
        /// </summary>
        private string AssayId
        {
            get
            {
                return "Assay ID";
            }
        }

        /// <summary>
        /// PIMSTag
        /// </summary>
        private string PimsTag
        {
            get
            {
                return "PIMSTag";
            }
        }

        /// <summary>
        /// Oil Field
        /// </summary>
        private string OilField
        {
            get
            {
                return "Oil Field";
            }
        }

        /// <summary>
        /// Country
        /// </summary>
        private string Country
        {
            get
            {
                return "Country";
            }
        }

        /// <summary>
        /// Region
        /// </summary>
        private string Region
        {
            get
            {
                return "Region";
            }
        }

        /// <summary>
        /// Data Source Name
        /// </summary>
        private string DataSourceName
        {
            get
            {
                return "DataSourceName";
            }
        }

        /// <summary>
        /// Page Number
        /// </summary>
        private string PageNumber
        {
            get
            {
                return "Page Number";
            }
        }

        /// <summary>
        /// Data Source Year
        /// </summary>
        private string DataSourceYear
        {
            get
            {
                return "DataSourceYear";
            }
        }

        /// <summary>
        /// Notes
        /// </summary>
        private string Notes
        {
            get
            {
                return "Notes";
            }
        }

        /// <summary>
        /// LogBelneLia, LogOf, LogCannotConvert and LogError supply the fixed text that
        /// AppendErrorMessage writes to the download log.
        /// </summary>
        private string LogBelneLia
        {
            get
            {
                return "BelneLia";
            }
        }

        private string LogOf
        {
            get
            {
                return "of";
            }
        }

        private string LogCannotConvert
        {
            get
            {
                return "The assay could not be successfully converted into Assay Management format.";
            }
        }

        private string LogError
        {
            get
            {
                return "Error";
            }
        }


        /// <summary>
        /// Property UnityContainer
        /// </summary>
        public IUnityContainer UnityContainer
        {
            get
            {
                return this._container;
            }

            set
            {
                this._container = value;
            }
        }

        /// <summary>
        /// Property EventAggregator
        /// </summary>
        public IEventAggregator EventAggregator
        {
            get 
            {
                return this._eventAggregator; 
            }

            set
            {
                this._eventAggregator = value;
            }
        }

        #endregion

        #region Member Variables
        private IUnityContainer _container = null;
        private IEventAggregator _eventAggregator = null;

        /// <summary>
        /// Set when a sheet fails the label check in the logging overload and never cleared
        /// afterwards, so HasImportError reflects failures from every call made on this instance.
        /// </summary>
        private bool _hasImportError = false;
        #endregion

        #region Constructor
        /// <summary>
        /// VALVARIAGetAssaysFromExcel Constructor
        /// </summary>
        /// <param name="container">IUnityContainer instance</param>
        public VALVARIAGetAssaysFromExcel(IUnityContainer container)
        {
            // This constructor leaves EventAggregator null.
            this.UnityContainer = container;
        }

        /// <summary>
        /// VALVARIAGetAssaysFromExcel Constructor
        /// </summary>
        /// <param name="container">IUnityContainer instance</param>
        /// <param name="eventAggregator">IEventAggregator instance</param>
        public VALVARIAGetAssaysFromExcel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.UnityContainer = container;
            this.EventAggregator = eventAggregator;
        }
        #endregion

        #region IValvariaGetAssaysFromExcel
        /// <summary>
        /// Get Assays From Excel
        /// </summary>
        /// <param name="strFileName">Excel File Name</param>
        /// <param name="importSheetNameList">Import Sheet Name List</param>
        /// <returns>Assay Tables List</returns>
        Dictionary<int, List<DataTable>> IValvariaGetAssaysFromExcel.GetAssaysFromExcel(string strFileName, List<string> importSheetNameList, VALVARIADownloadLog logFile)
        {
            // Keys are 1-based sheet indexes, so numbers are missing for sheets that were filtered
            // out, failed the check or had no valid assay name.
            Dictionary<int, List<DataTable>> assayContentTable = new Dictionary<int, List<DataTable>>();
            XlsFile xls = new XlsFile(strFileName);

            for (int sheet = 1; sheet <= xls.SheetCount; sheet++)
            {
                // A null importSheetNameList imports every sheet; otherwise the sheet name must
                // match a list entry exactly, case included.
                if (!(importSheetNameList == null || importSheetNameList.Contains(xls.GetSheetName(sheet))))
                {
                    // not in the select tabs, skip.
                    continue;
                }

                List<DataTable> assayTableList = new List<DataTable>();
                // A sheet that fails the label check is logged as not convertible and adds nothing
                // to the result.
                if (!this.IsAspenWorksheetFormat(xls, sheet))
                {
                    AppendErrorMessage(strFileName, xls, sheet, logFile);
                    _hasImportError = true;
                }
                else
                {
                    bool bValidTab = false;
                    // The table list is positional: input summary first, then the PureComponent
                    // table, then the distillation table when present. The first two may be null
                    // entries, and the third is left out entirely when that section is not in the
                    // expected format.
                    this.AddInputTableToAssayTables(assayTableList, xls, sheet, out bValidTab);
                    if (bValidTab==true)
                    {
                        AddGCDataTableToAssayTables(assayTableList, xls, sheet);
                        AddDistillationData(assayTableList, xls, sheet);
                        // Keys cannot collide because each sheet index is visited once.
                        assayContentTable.Add(sheet, assayTableList);
                    }
                    // This line is written for every sheet that passed the label check, including
                    // those whose A1 to C1 cells left bValidTab false and were therefore not
                    // added.
                    logFile.AddLine("\tconverted " + xls.GetSheetName(sheet));
                }
            }
            return assayContentTable;
        }


        /// <summary>
        /// Get Assays From Excel
        /// </summary>
        /// <param name="strFileName">Excel File Name</param>
        /// <returns>Assay Tables List</returns>
        Dictionary<int, List<DataTable>> IValvariaGetAssaysFromExcel.GetAssaysFromExcel(string strFileName)
        {
            // Unlike the logging overload, this reads every sheet, skips failing sheets without
            // logging or touching HasImportError, and builds only the input summary and
            // PureComponent tables.
            Dictionary<int, List<DataTable>> assayContentTable = new Dictionary<int, List<DataTable>>();
            XlsFile xls = new XlsFile(strFileName);
            for (int sheet = 1; sheet <= xls.SheetCount; sheet++)
            {
                List<DataTable> assayTableList = new List<DataTable>();
                if (!this.IsAspenWorksheetFormat(xls, sheet))
                {
                    continue;
                }
                else
                {
                    bool bValidTab = false;
                    this.AddInputTableToAssayTables(assayTableList, xls, sheet, out bValidTab);
                    if (bValidTab == true)
                    {
                        AddGCDataTableToAssayTables(assayTableList, xls, sheet);
                        assayContentTable.Add(sheet, assayTableList);
                    }
                }
            }
            return assayContentTable;
        }

        private void AppendErrorMessage(string fileName, 
                                        XlsFile xls, 
                                        int sheetIndex,
                                        VALVARIADownloadLog logFile)
        {
            string CompanyName = this.LogBelneLia;

            FileInfo fi = new FileInfo(fileName);
            string name = fi.Name;
            string tabName = xls.GetSheetName(sheetIndex);
            
            // PopTab runs before the entries are added; the sheet is named as tab plus "of" plus
            // FileInfo.Name, which drops the directory, e.g. "Sheet2 of assays.xlsx".
            logFile.PopTab();
            string msg = string.Format(VALVARIABasicScreensResource.ConvertErrorMsg,
                                System.Environment.NewLine,
                                CompanyName,
                                System.Environment.NewLine);

            logFile.AddConvertInfo(CompanyName, tabName + " " + this.LogOf + " " + name, this.LogError, msg);

            string convertError = "\t" + this.LogCannotConvert;
            logFile.AddLine(convertError);
        }

        /// <summary>
        /// Is Aspen Worksheet Format
        /// </summary>
        /// <param name="xls">Specify which customer format XlsFile</param>
        /// <param name="sheetIndex">Specify which sheet</param>
        /// <returns>bool value, return true if the format is BelneLia format.</returns>
        private bool IsAspenWorksheetFormat(XlsFile xls, int sheetIndex)
        {
            // A null workbook counts as not matching.
            if (xls == null)
                return false;

            int format = -1;

            // The cells are read with an as-string cast, so a numeric or empty cell yields null
            // and fails its comparison.
            string strassayName = xls.GetCellValue(sheetIndex, 1, 1, ref format) as string;

            string strloadingSystems = xls.GetCellValue(sheetIndex, 2, 1, ref format) as string;

            string strassayId = xls.GetCellValue(sheetIndex, 3, 1, ref format) as string;

            string strpimsTag = xls.GetCellValue(sheetIndex, 4, 1, ref format) as string;

            string stroilField = xls.GetCellValue(sheetIndex, 5, 1, ref format) as string;

            string strCountry = xls.GetCellValue(sheetIndex, 6, 1, ref format) as string;

            string strRegion = xls.GetCellValue(sheetIndex, 7, 1, ref format) as string;

            string strdataSourceName = xls.GetCellValue(sheetIndex, 8, 1, ref format) as string;

            string strPageNumber = xls.GetCellValue(sheetIndex, 9, 1, ref format) as string;

            string strdataSourceYear = xls.GetCellValue(sheetIndex, 10, 1, ref format) as string;

            string strnotes = xls.GetCellValue(sheetIndex, 11, 1, ref format) as string;

            // A6 and A7 are read but not compared, so the result depends on the other nine labels;
            // comparison ignores case under the current culture but does not trim, so "assay name"
            // passes while "Assay Name " with a trailing space fails.
            return this.StringEquals(strassayName, AssayName)
                && this.StringEquals(strloadingSystems, LoadingSystems)
                && this.StringEquals(strassayId, AssayId)
                && this.StringEquals(strpimsTag, PimsTag)
                && this.StringEquals(stroilField, OilField)
                && this.StringEquals(strdataSourceName, DataSourceName)
                && this.StringEquals(strPageNumber, PageNumber)
                && this.StringEquals(strdataSourceYear, DataSourceYear)
                && this.StringEquals(strnotes, Notes);
        }


        private bool StringEquals(string stringA, string stringB)
        {
            return string.Equals(stringA, stringB, StringComparison.CurrentCultureIgnoreCase);
        }

        private void AddGCDataTableToAssayTables(List<DataTable> assayTables, XlsFile xls, int sheetIndex)
        {
            // A null is still appended when the section is not in the expected format, so the
            // PureComponent slot keeps its position in the list.
            DataTable pureTable = null;
            PureComponent pure = new PureComponent(xls, sheetIndex);

            pure.CalculateIndexes();
            if (pure.IsBelneLiaFormat)
            {
                pureTable = pure.GetDataTable();
            }

            assayTables.Add(pureTable);
        }


        /// <summary>
        /// Add input table to the assay tables list.
        /// </summary>
        /// <param name="assayTables"></param>
        /// <param name="xls"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="bValidTab">true if the sheet holds a valid assay name</param>
        private void AddInputTableToAssayTables(List<DataTable> assayTables, XlsFile xls, int sheetIndex, out bool bValidTab)
        {
            // bValidTab is set false first, so it stays false on every path where A1, B1 or C1 do
            // not qualify.
            bValidTab = false;
            int format = -1;
            object oassayName = xls.GetCellValue(sheetIndex, 1, 1, ref format);
            // Null cells become empty strings, and A1 is trimmed and upper-cased, so spacing and
            // case do not matter for this test, unlike in IsAspenWorksheetFormat.
            string assayName = (oassayName == null) ? string.Empty : oassayName.ToString().Trim().ToUpperInvariant();

            object oAssayValue = xls.GetCellValue(sheetIndex, 1, 2, ref format);
            string assayValue = (oAssayValue == null) ? string.Empty : oAssayValue.ToString().Trim();

            object oSourceValue = xls.GetCellValue(sheetIndex, 1, 3, ref format);
            string sourceValue = (oSourceValue == null) ? string.Empty : oSourceValue.ToString().Trim();

            // A1 must read "ASSAY NAME", B1 must hold a value and C1 must be empty; only then is a
            // table appended. Example: A1 "Assay Name ", B1 "Crude1" and C1 blank qualify; any
            // value in C1 rejects the sheet.
            if (assayName == "ASSAY NAME" &&
                !string.IsNullOrEmpty(assayValue) && 
                string.IsNullOrEmpty(sourceValue))
            {
                bValidTab = true;
                #region Asaay Name Cell
                // Metadata comes from column B of rows 2 to 8, 10 and 11, with empty cells stored
                // as empty strings; row 9 is not read here.
                object oLoadingSystems = xls.GetCellValue(sheetIndex, 2, 2, ref format);
                string loadingSystems = oLoadingSystems == null ? string.Empty : oLoadingSystems.ToString();

                object oassayId = xls.GetCellValue(sheetIndex, 3, 2, ref format);
                string assayId = oassayId == null ? string.Empty : oassayId.ToString();

                object opimsTag = xls.GetCellValue(sheetIndex, 4, 2, ref format);
                string pimsTag = opimsTag == null ? string.Empty : opimsTag.ToString();

                object oOilField = xls.GetCellValue(sheetIndex, 5, 2, ref format);
                string oilField = oOilField == null ? string.Empty : oOilField.ToString();

                object oCountry = xls.GetCellValue(sheetIndex, 6, 2, ref format);
                string country = oCountry == null ? string.Empty : oCountry.ToString();

                object oRegion = xls.GetCellValue(sheetIndex, 7, 2, ref format);
                string region = oRegion == null ? string.Empty : oRegion.ToString();

                object odataSourceName = xls.GetCellValue(sheetIndex, 8, 2, ref format);
                string dataSourceName = odataSourceName == null ? string.Empty : odataSourceName.ToString();

                object odataSourceYear = xls.GetCellValue(sheetIndex, 10, 2, ref format);
                string dataSourceYear = odataSourceYear == null ? string.Empty : odataSourceYear.ToString();

                object onotes = xls.GetCellValue(sheetIndex, 11, 2, ref format);
                string notes = onotes == null ? string.Empty : onotes.ToString();

                DataTable BelneLiaInputSummaryTable = null;

                // When the summary section is not in the expected format, a null table is still
                // appended below, so the list position is kept.
                InputSummary input = new InputSummary(xls, sheetIndex);
                    input.CalculateIndexes();
                if (input.IsBelneLiaFormat)
                {
                    BelneLiaInputSummaryTable = input.GetDataTable();

                    // Only the properties that the program knows and may take from a file stay.
                    foreach (DataRow row in BelneLiaInputSummaryTable.Select())
                    {
                        if (!CanPropertyAddToInputSummary(row[0] as string))
                            BelneLiaInputSummaryTable.Rows.Remove(row);
                    }

                    // The B1 assay name becomes the table name, and each metadata value is stored
                    // under its label string.
                    BelneLiaInputSummaryTable.TableName = assayValue;
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(LoadingSystems, loadingSystems);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(AssayId, assayId);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(PimsTag, pimsTag);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(OilField, oilField);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(Country, country);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(Region, region);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(DataSourceName, dataSourceName);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(DataSourceYear, dataSourceYear);
                    BelneLiaInputSummaryTable.ExtendedProperties.Add(Notes, notes);
                }
                #endregion

                assayTables.Add(BelneLiaInputSummaryTable);
            }
        }

        private bool CanPropertyAddToInputSummary(string propertyName)
        {
            // A property the program does not know is dropped and a formula property is always
            // kept; any other property is kept unless the filter excludes it for the imported-file
            // source.
            IValvariaProperty property = VALVARIAUtility.GetValvariaProperty(this.UnityContainer, propertyName);

            if (property == null)
                return false;

            if (!property.IsFormula &&
                VALVARIAPropertyFilter.excludePropertyFromSource(propertyName, VALVARIAPropertyDisplaySource.PropertyTableImportedFile))
            {
                return false;
            }

            return true;
        }

        private static void TrimData(object[,] obj)
        {
            // Bounds are read from the array rather than assumed to start at 0, so arrays with
            // other lower bounds are walked fully; only string cells are replaced, with their
            // trimmed text.
            for (int i = obj.GetLowerBound(0); i <= obj.GetUpperBound(0); i++)
            {
                for (int j = obj.GetLowerBound(1); j <= obj.GetUpperBound(1); j++)
                {
                    object value = obj[i, j];
                    if (value is string && value != null)
                        obj[i, j] = value.ToString().Trim();
                }
            }
        }

        /// <summary>
        /// To Convert 'Distillate DMM Penetration' Unit to 'mm'.
        /// Customer Format Data Example: 
        /// 'Distillate DMM Penetration', '-1'
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        private string ConvertDMMUnitToMMForPenetration(string Value)
        {
            if (Value != "")
            {
                double convertValue = Convert.ToDouble(Value);
                convertValue = convertValue / 10;
                Value = Convert.ToString(convertValue);
            }
            return Value;
        }

        /// <summary>
        /// Decimal to Excel Column Name
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <returns></returns>
        private string GetExcelColumnName(int columnNumber)
        {
            // Converts a 1-based column number to letters in bijective base 26. Example: 28 gives
            // remainder 1, "B", and leaves 1, which gives "A", so the result is "AB". 26 gives
            // "Z", and zero or a negative number gives an empty string.
            int dividend = columnNumber;
            string columnName = string.Empty;
            int modulo;

            while (dividend > 0)
            {
                modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }

        /// <summary>
        /// IValvariaGetAssaysFromExcel.GetAssaysNames
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns></returns>
        List<string> IValvariaGetAssaysFromExcel.GetAssaysNames(string strFileName)
        {
            List<string> assayNames = new List<string>();

            XlsFile xls = new XlsFile(strFileName);
            int formatIndex = -1;

            // Sheets are scanned from the second one, so the first sheet never contributes a name
            // and entry i of the result belongs to sheet i + 2.
            for (int sheet = 2; sheet <= xls.SheetCount; sheet++)
            {
                // Assay Name
                object objectAssayName = xls.GetCellValue(sheet, 1, 2, ref formatIndex);

                string strAssayName = string.Empty;

                if (objectAssayName != null)
                {
                    strAssayName = objectAssayName.ToString();
                }

                string strAssayNameTemp = strAssayName;

                int index = 0; 

                // A repeated name gets the first free "(n)" suffix: three sheets named "Crude"
                // yield "Crude", "Crude(1)" and "Crude(2)"; empty B1 cells are handled the same
                // way, giving "", "(1)" and so on.
                while (true)
                {
                    if (!assayNames.Contains(strAssayNameTemp))
                    {
                        break;
                    }

                    index++;

                    strAssayNameTemp = string.Format("{0}({1})", strAssayName, index);
                }

                assayNames.Add(string.Format("{0}", strAssayNameTemp));
            }
            return assayNames;
        }

        /// <summary>
        /// Reports whether any sheet on this instance failed the label check in the logging
        /// overload.
        /// </summary>
        public bool HasImportError
        {
            get
            {
                return this._hasImportError;
            }
        }
        private void AddDistillationData(List<DataTable> assayTables, XlsFile xls, int sheetIndex)
        {
            // Unlike the other two sections, nothing is appended when the distillation data is not
            // in the expected format, so the list then holds two tables.
            Distillation distillation = new Distillation(xls, sheetIndex);

            distillation.CalculateIndexes();
            if (!distillation.IsBelneLiaFormat)
                return;

            DataTable distillationTable = distillation.GetDataTable();
            assayTables.Add(distillationTable);

        }

        #endregion
    }
}
