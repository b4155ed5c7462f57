// Stand-in for FlexCel's FlexCel.XlsAdapter.XlsFile: one open workbook, held in memory, with a
// 1-based active sheet that the row and cell calls address. Only the members the module calls.
// The real reading and writing of .xlsx is handed to ClosedXML's XLWorkbook.
using System;
using System.IO;
using ClosedXML.Excel;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// An Excel workbook opened from a file, read and written cell by cell.
    /// </summary>
    public class XlsFile
    {
        #region Fields

        /// <summary>
        /// The file's bytes. ClosedXML reads the workbook from them and copies them again when it
        /// saves, so the file on disk is not held open and may be deleted before Save.
        /// </summary>
        private readonly MemoryStream _source;

        /// <summary>
        /// The workbook, read and changed in memory until Save.
        /// </summary>
        private readonly XLWorkbook _workbook;

        /// <summary>
        /// The 1-based index of the active sheet.
        /// </summary>
        private int _activeSheet;

        #endregion

        #region Constructors

        /// <summary>
        /// Opens the workbook at <paramref name="fileName"/>. The active sheet is the one the
        /// workbook was saved with active, or the first sheet.
        /// </summary>
        public XlsFile(string fileName)
        {
            _source = new MemoryStream(File.ReadAllBytes(fileName));
            _workbook = new XLWorkbook(_source);
            ActiveFileName = fileName;
            _activeSheet = 1;
            foreach (IXLWorksheet worksheet in _workbook.Worksheets)
            {
                if (worksheet.TabActive)
                {
                    _activeSheet = worksheet.Position;
                    break;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The name of the file the workbook was opened from.
        /// </summary>
        public string ActiveFileName { get; private set; }

        /// <summary>
        /// The number of sheets in the workbook.
        /// </summary>
        public int SheetCount
        {
            get { return _workbook.Worksheets.Count; }
        }

        /// <summary>
        /// The 1-based index of the sheet that RowCount, ColCountInRow, GetCellValue,
        /// GetStringFromCell and SetCellValue address.
        /// </summary>
        public int ActiveSheet
        {
            get { return _activeSheet; }
            set
            {
                if (value < 1 || value > SheetCount)
                {
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Sheet index must be between 1 and " + SheetCount + ".");
                }
                _activeSheet = value;
            }
        }

        /// <summary>
        /// The name of the active sheet.
        /// </summary>
        public string ActiveSheetByName
        {
            get { return ActiveWorksheet.Name; }
        }

        /// <summary>
        /// The last row of the active sheet that holds something (0 for an empty sheet).
        /// </summary>
        public int RowCount
        {
            get
            {
                IXLRow lastRow = ActiveWorksheet.LastRowUsed();
                return lastRow == null ? 0 : lastRow.RowNumber();
            }
        }

        /// <summary>
        /// The ClosedXML sheet at the active index.
        /// </summary>
        private IXLWorksheet ActiveWorksheet
        {
            get { return _workbook.Worksheet(_activeSheet); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The name of the sheet at the 1-based <paramref name="sheetIndex"/>.
        /// </summary>
        public string GetSheetName(int sheetIndex)
        {
            return _workbook.Worksheet(sheetIndex).Name;
        }

        /// <summary>
        /// The last column of <paramref name="row"/> on the active sheet that holds something
        /// (0 for an empty row).
        /// </summary>
        public int ColCountInRow(int row)
        {
            IXLCell lastCell = ActiveWorksheet.Row(row).LastCellUsed();
            return lastCell == null ? 0 : lastCell.Address.ColumnNumber;
        }

        /// <summary>
        /// The value of a cell of the active sheet (1-based row and column): null when empty, a
        /// double for a number (dates and times as their serial number), a string for text, a bool
        /// for a boolean, a TFlxFormulaErrorValue for an error. A formula gives its cached result.
        /// </summary>
        public object GetCellValue(int row, int col)
        {
            return ToFlexCelValue(ActiveWorksheet.Cell(row, col).CachedValue);
        }

        /// <summary>
        /// The value of a cell of the 1-based <paramref name="sheet"/>, as the other overload.
        /// ClosedXML keeps no format index, so <paramref name="XF"/> is set to 0, the workbook's
        /// default format.
        /// </summary>
        public object GetCellValue(int sheet, int row, int col, ref int XF)
        {
            XF = 0;
            return ToFlexCelValue(_workbook.Worksheet(sheet).Cell(row, col).CachedValue);
        }

        /// <summary>
        /// The text a cell of the active sheet shows, its value formatted by its number format
        /// ("" when empty).
        /// </summary>
        public string GetStringFromCell(int row, int col)
        {
            return ActiveWorksheet.Cell(row, col).GetFormattedString();
        }

        /// <summary>
        /// Sets a cell of the active sheet (1-based row and column) in memory; null empties it.
        /// </summary>
        public void SetCellValue(int row, int col, object value)
        {
            ActiveWorksheet.Cell(row, col).Value = XLCellValue.FromObject(value);
        }

        /// <summary>
        /// Writes the workbook to <paramref name="fileName"/>, with the active sheet as the one
        /// shown when it is opened.
        /// </summary>
        public void Save(string fileName)
        {
            foreach (IXLWorksheet worksheet in _workbook.Worksheets)
            {
                bool active = worksheet.Position == _activeSheet;
                worksheet.TabSelected = active;
                worksheet.TabActive = active;
            }
            _workbook.SaveAs(fileName);
        }

        /// <summary>
        /// A ClosedXML cell value as the object FlexCel gives for it.
        /// </summary>
        private static object ToFlexCelValue(XLCellValue value)
        {
            switch (value.Type)
            {
                case XLDataType.Blank:
                    return null;
                case XLDataType.Boolean:
                    return value.GetBoolean();
                case XLDataType.Number:
                case XLDataType.DateTime:
                case XLDataType.TimeSpan:
                    return value.GetUnifiedNumber();
                case XLDataType.Text:
                    return value.GetText();
                default:
                    return ToFlexCelError(value.GetError());
            }
        }

        /// <summary>
        /// A ClosedXML error as FlexCel's error value.
        /// </summary>
        private static TFlxFormulaErrorValue ToFlexCelError(XLError error)
        {
            switch (error)
            {
                case XLError.NullValue:
                    return TFlxFormulaErrorValue.ErrNull;
                case XLError.DivisionByZero:
                    return TFlxFormulaErrorValue.ErrDiv0;
                case XLError.IncompatibleValue:
                    return TFlxFormulaErrorValue.ErrValue;
                case XLError.CellReference:
                    return TFlxFormulaErrorValue.ErrRef;
                case XLError.NameNotRecognized:
                    return TFlxFormulaErrorValue.ErrName;
                case XLError.NumberInvalid:
                    return TFlxFormulaErrorValue.ErrNum;
                default:
                    return TFlxFormulaErrorValue.ErrNA;
            }
        }

        #endregion
    }
}
