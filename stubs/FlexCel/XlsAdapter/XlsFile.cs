// Stand-in for FlexCel's FlexCel.XlsAdapter.XlsFile: one open workbook, held in memory, with a
// 1-based active sheet that the row and cell calls address. Only the members the module calls.
// The real reading and writing of .xlsx is handed to ClosedXML's XLWorkbook. Row heights, column
// widths and formats written count, as in FlexCel, towards RowCount and ColCount, which the report
// uses as append cursors.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        private MemoryStream _source;

        /// <summary>
        /// The workbook, read and changed in memory until Save.
        /// </summary>
        private XLWorkbook _workbook;

        /// <summary>
        /// Per sheet, the last row and column given a height, width, format or value here.
        /// </summary>
        private readonly Dictionary<IXLWorksheet, int[]> _extent = new Dictionary<IXLWorksheet, int[]>();

        /// <summary>
        /// The formats added with AddFormat; SetCellFormat takes an index into it.
        /// </summary>
        private readonly List<TFlxFormat> _formats = new List<TFlxFormat>();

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

        /// <summary>
        /// A workbook without sheets, to be made with NewFile. FlexCel's argument allows
        /// overwriting files on Save, which ClosedXML always does.
        /// </summary>
        public XlsFile(bool allowOverwritingFiles)
        {
            _workbook = new XLWorkbook();
            _activeSheet = 0;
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
                return Math.Max(lastRow == null ? 0 : lastRow.RowNumber(), Extent(ActiveWorksheet)[0]);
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
        /// How many cells of <paramref name="row"/> on the active sheet hold something (0 for an
        /// empty row). As in FlexCel, this is not the last column: ColFromIndex gives each cell's.
        /// </summary>
        public int ColCountInRow(int row)
        {
            return ActiveWorksheet.Row(row).CellsUsed().Count();
        }

        /// <summary>
        /// The column of the <paramref name="colIndex"/>-th cell (1-based) of <paramref name="row"/>
        /// on the active sheet that holds something, 0 when the row has no such cell.
        /// </summary>
        public int ColFromIndex(int row, int colIndex)
        {
            IXLCell cell = ActiveWorksheet.Row(row).CellsUsed().OrderBy(c => c.Address.ColumnNumber).ElementAtOrDefault(colIndex - 1);
            return cell == null ? 0 : cell.Address.ColumnNumber;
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
            Touch(row, col);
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

        #region Writing

        /// <summary>
        /// The last column of the active sheet that holds something or was given a width, format
        /// or value here (0 for an empty sheet).
        /// </summary>
        public int ColCount
        {
            get
            {
                IXLColumn lastColumn = ActiveWorksheet.LastColumnUsed();
                return Math.Max(lastColumn == null ? 0 : lastColumn.ColumnNumber(), Extent(ActiveWorksheet)[1]);
            }
        }

        /// <summary>
        /// The name of the active sheet; setting it renames the sheet.
        /// </summary>
        public string SheetName
        {
            get { return ActiveWorksheet.Name; }
            set { ActiveWorksheet.Name = value; }
        }

        /// <summary>
        /// How the active sheet is shown (grid lines, headers, zero values, outline symbols).
        /// </summary>
        public TSheetOptions SheetOptions
        {
            get
            {
                IXLWorksheet ws = ActiveWorksheet;
                TSheetOptions options = TSheetOptions.AutomaticGridLineColors;
                if (ws.ShowFormulas) { options |= TSheetOptions.ShowFormulaText; }
                if (ws.ShowGridLines) { options |= TSheetOptions.ShowGridLines; }
                if (ws.ShowRowColHeaders) { options |= TSheetOptions.ShowRowAndColumnHeaders; }
                if (ws.ShowZeros) { options |= TSheetOptions.ZeroValues; }
                if (ws.RightToLeft) { options |= TSheetOptions.RightToLeft; }
                if (ws.ShowOutlineSymbols) { options |= TSheetOptions.OutlineSymbols; }
                return options;
            }
            set
            {
                IXLWorksheet ws = ActiveWorksheet;
                ws.ShowFormulas = (value & TSheetOptions.ShowFormulaText) != 0;
                ws.ShowGridLines = (value & TSheetOptions.ShowGridLines) != 0;
                ws.ShowRowColHeaders = (value & TSheetOptions.ShowRowAndColumnHeaders) != 0;
                ws.ShowZeros = (value & TSheetOptions.ZeroValues) != 0;
                ws.RightToLeft = (value & TSheetOptions.RightToLeft) != 0;
                ws.ShowOutlineSymbols = (value & TSheetOptions.OutlineSymbols) != 0;
            }
        }

        /// <summary>
        /// Whether the active sheet prints centred across the page.
        /// </summary>
        public bool PrintHCentered
        {
            get { return ActiveWorksheet.PageSetup.CenterHorizontally; }
            set { ActiveWorksheet.PageSetup.CenterHorizontally = value; }
        }

        /// <summary>
        /// Whether the active sheet prints centred down the page.
        /// </summary>
        public bool PrintVCentered
        {
            get { return ActiveWorksheet.PageSetup.CenterVertically; }
            set { ActiveWorksheet.PageSetup.CenterVertically = value; }
        }

        /// <summary>
        /// Whether the active sheet prints fitted to PrintNumberOfHorizontalPages pages across and
        /// PrintNumberOfVerticalPages down, instead of at a scale.
        /// </summary>
        public bool PrintToFit
        {
            get { return ActiveWorksheet.PageSetup.PagesWide >= 0 && ActiveWorksheet.PageSetup.PagesTall >= 0 && (ActiveWorksheet.PageSetup.PagesWide > 0 || ActiveWorksheet.PageSetup.PagesTall > 0); }
            set
            {
                if (value)
                {
                    ActiveWorksheet.PageSetup.FitToPages(Math.Max(PrintNumberOfHorizontalPages, 0), Math.Max(PrintNumberOfVerticalPages, 0));
                }
                else
                {
                    ActiveWorksheet.PageSetup.Scale = 100;
                }
            }
        }

        /// <summary>
        /// The pages across that the active sheet is fitted to (0 leaves it open); 1 by default.
        /// </summary>
        public int PrintNumberOfHorizontalPages
        {
            get { return ActiveWorksheet.PageSetup.PagesWide > 0 ? ActiveWorksheet.PageSetup.PagesWide : 1; }
            set { ActiveWorksheet.PageSetup.FitToPages(value, Math.Max(ActiveWorksheet.PageSetup.PagesTall, 0)); }
        }

        /// <summary>
        /// The pages down that the active sheet is fitted to (0 leaves it open).
        /// </summary>
        public int PrintNumberOfVerticalPages
        {
            get { return Math.Max(ActiveWorksheet.PageSetup.PagesTall, 0); }
            set { ActiveWorksheet.PageSetup.FitToPages(PrintNumberOfHorizontalPages, value); }
        }

        /// <summary>
        /// The horizontal print resolution of the active sheet, in dpi.
        /// </summary>
        public int PrintXResolution
        {
            get { return ActiveWorksheet.PageSetup.HorizontalDpi; }
            set { ActiveWorksheet.PageSetup.HorizontalDpi = value; }
        }

        /// <summary>
        /// The vertical print resolution of the active sheet, in dpi.
        /// </summary>
        public int PrintYResolution
        {
            get { return ActiveWorksheet.PageSetup.VerticalDpi; }
            set { ActiveWorksheet.PageSetup.VerticalDpi = value; }
        }

        /// <summary>
        /// The print options of the active sheet: Orientation set is portrait, not set landscape.
        /// </summary>
        public TPrintOptions PrintOptions
        {
            get { return ActiveWorksheet.PageSetup.PageOrientation == XLPageOrientation.Landscape ? TPrintOptions.None : TPrintOptions.Orientation; }
            set { ActiveWorksheet.PageSetup.PageOrientation = (value & TPrintOptions.Orientation) != 0 ? XLPageOrientation.Portrait : XLPageOrientation.Landscape; }
        }

        /// <summary>
        /// The paper the active sheet prints on.
        /// </summary>
        public TPaperSize PrintPaperSize
        {
            get { return (TPaperSize)(int)ActiveWorksheet.PageSetup.PaperSize; }
            set { ActiveWorksheet.PageSetup.PaperSize = (XLPaperSize)(int)value; }
        }

        /// <summary>
        /// The workbook's standard document properties.
        /// </summary>
        public TDocumentProperties DocumentProperties
        {
            get { return new TDocumentProperties(SetDocumentProperty); }
        }

        /// <summary>
        /// Starts a new workbook of <paramref name="sheetCount"/> empty sheets named Sheet1,
        /// Sheet2, ...; the first is active. ClosedXML writes every format as .xlsx.
        /// </summary>
        public void NewFile(int sheetCount, TExcelFileFormat fileFormat)
        {
            _source = null;
            _workbook = new XLWorkbook();
            _extent.Clear();
            _formats.Clear();
            for (int i = 1; i <= sheetCount; i++)
            {
                _workbook.Worksheets.Add("Sheet" + i);
            }
            _activeSheet = sheetCount > 0 ? 1 : 0;
        }

        /// <summary>
        /// Adds an empty sheet after the last, named Sheet n with the first free n. The active
        /// sheet stays as it was.
        /// </summary>
        public void AddSheet()
        {
            int n = _workbook.Worksheets.Count + 1;
            while (_workbook.Worksheets.Contains("Sheet" + n))
            {
                n++;
            }
            _workbook.Worksheets.Add("Sheet" + n);
            if (_activeSheet == 0)
            {
                _activeSheet = 1;
            }
        }

        /// <summary>
        /// Deletes <paramref name="sheetCount"/> sheets starting at the active one; the sheet
        /// before them (or the first) becomes active.
        /// </summary>
        public void DeleteSheet(int sheetCount)
        {
            for (int i = 0; i < sheetCount && _activeSheet <= SheetCount; i++)
            {
                IXLWorksheet ws = ActiveWorksheet;
                _extent.Remove(ws);
                ws.Delete();
            }
            _activeSheet = Math.Max(1, Math.Min(_activeSheet - 1, SheetCount));
        }

        /// <summary>
        /// Sets the height of a row of the active sheet, in twentieths of a point.
        /// </summary>
        public void SetRowHeight(int row, int height)
        {
            ActiveWorksheet.Row(row).Height = height / FlxConsts.RowMult;
            Touch(row, 0);
        }

        /// <summary>
        /// The width of a column of the active sheet, in 1/256 of a digit of the default font.
        /// </summary>
        public int GetColWidth(int col)
        {
            return (int)Math.Round(ActiveWorksheet.Column(col).Width * 256);
        }

        /// <summary>
        /// Sets the width of columns <paramref name="firstCol"/> to <paramref name="lastCol"/> of
        /// the active sheet, in 1/256 of a digit of the default font.
        /// </summary>
        public void SetColWidth(int firstCol, int lastCol, int width)
        {
            ActiveWorksheet.Columns(firstCol, lastCol).Width = width / 256.0;
            Touch(0, lastCol);
        }

        /// <summary>
        /// The format a cell of the active sheet shows: its own, or the workbook's default.
        /// </summary>
        public TFlxFormat GetCellVisibleFormatDef(int row, int col)
        {
            return FromStyle(ActiveWorksheet.Cell(row, col).Style);
        }

        /// <summary>
        /// Keeps a copy of <paramref name="format"/> and gives its index for SetCellFormat.
        /// </summary>
        public int AddFormat(TFlxFormat format)
        {
            _formats.Add(format.Clone());
            return _formats.Count - 1;
        }

        /// <summary>
        /// Gives a cell of the active sheet the format at <paramref name="XF"/> (from AddFormat).
        /// </summary>
        public void SetCellFormat(int row, int col, int XF)
        {
            ApplyFormat(ActiveWorksheet.Cell(row, col).Style, _formats[XF]);
            Touch(row, col);
        }

        /// <summary>
        /// Gives every cell of a range of the active sheet the format at <paramref name="XF"/>.
        /// </summary>
        public void SetCellFormat(int row1, int col1, int row2, int col2, int XF)
        {
            ApplyFormat(ActiveWorksheet.Range(row1, col1, row2, col2).Style, _formats[XF]);
            Touch(row2, col2);
        }

        /// <summary>
        /// Merges a range of the active sheet into one cell.
        /// </summary>
        public void MergeCells(int row1, int col1, int row2, int col2)
        {
            ActiveWorksheet.Range(row1, col1, row2, col2).Merge();
            Touch(row2, col2);
        }

        /// <summary>
        /// The name of a built-in style; ClosedXML keeps only the Normal style, the workbook's
        /// default.
        /// </summary>
        public string GetBuiltInStyleName(TBuiltInStyle style, int level)
        {
            return "Normal";
        }

        /// <summary>
        /// The format of a named style: the workbook's default (Normal) style.
        /// </summary>
        public TFlxFormat GetStyle(string name)
        {
            return FromStyle(_workbook.Style);
        }

        /// <summary>
        /// Sets a named style; the Normal style is the workbook's default, the font of every cell
        /// without its own format.
        /// </summary>
        public void SetStyle(string name, TFlxFormat format)
        {
            ApplyFormat(_workbook.Style, format);
            foreach (IXLWorksheet ws in _workbook.Worksheets)
            {
                ApplyFont(ws.Style.Font, format.Font);
            }
        }

        /// <summary>
        /// Copies the rows <paramref name="range"/> spans (whole rows, with their heights and
        /// formats) <paramref name="count"/> times, inserting them at <paramref name="destRow"/>
        /// and moving the rows below down. Only whole rows are copied (the report copies its page
        /// band); images are not copied.
        /// </summary>
        public void InsertAndCopyRange(TXlsCellRange range, int destRow, int destCol, int count, TFlxInsertMode insertMode)
        {
            IXLWorksheet ws = ActiveWorksheet;
            int rows = range.Bottom - range.Top + 1;
            int lastCol = Math.Max(ColCount, range.Right);
            for (int n = 0; n < count; n++)
            {
                int target = destRow + n * rows;
                if (target <= RowCount)
                {
                    ws.Row(target).InsertRowsAbove(rows);
                }
                int source = range.Top;
                if (range.Top >= target)
                {
                    source += rows;
                }
                ws.Range(source, 1, source + rows - 1, lastCol).CopyTo(ws.Cell(target, 1));
                for (int i = 0; i < rows; i++)
                {
                    ws.Row(target + i).Height = ws.Row(source + i).Height;
                }
                Touch(target + rows - 1, lastCol);
            }
        }

        /// <summary>
        /// Adds an image (PNG, JPEG, ...) to the active sheet, placed by the anchor's cells.
        /// </summary>
        public void AddImage(Stream image, TImageProperties properties)
        {
            IXLWorksheet ws = ActiveWorksheet;
            ClosedXML.Excel.Drawings.IXLPicture picture = ws.AddPicture(image);
            TClientAnchor anchor = properties == null ? null : properties.Anchor;
            if (anchor != null)
            {
                picture.MoveTo(ws.Cell(Math.Max(anchor.Row1, 1), Math.Max(anchor.Col1, 1)), 0, 0,
                    ws.Cell(Math.Max(anchor.Row2, 1), Math.Max(anchor.Col2, 1)), 0, 0);
                picture.Placement = anchor.AnchorType == TFlxAnchorType.MoveAndResize ? ClosedXML.Excel.Drawings.XLPicturePlacement.MoveAndSize
                    : anchor.AnchorType == TFlxAnchorType.MoveAndDontResize ? ClosedXML.Excel.Drawings.XLPicturePlacement.Move
                    : ClosedXML.Excel.Drawings.XLPicturePlacement.FreeFloating;
            }
        }

        /// <summary>
        /// Sets the page header and footer of the active sheet; a text without &amp;L, &amp;C or
        /// &amp;R goes to the centre.
        /// </summary>
        public void SetPageHeaderAndFooter(THeaderAndFooter headerAndFooter)
        {
            IXLPageSetup setup = ActiveWorksheet.PageSetup;
            setup.AlignHFWithMargins = headerAndFooter.AlignMargins;
            setup.ScaleHFWithDocument = headerAndFooter.ScaleWithDoc;
            setup.DifferentFirstPageOnHF = headerAndFooter.DiffFirstPage;
            setup.DifferentOddEvenPagesOnHF = headerAndFooter.DiffEvenPages;
            SetHeaderFooterText(setup.Header, headerAndFooter.DefaultHeader, headerAndFooter.DiffEvenPages ? XLHFOccurrence.OddPages : XLHFOccurrence.AllPages);
            SetHeaderFooterText(setup.Footer, headerAndFooter.DefaultFooter, headerAndFooter.DiffEvenPages ? XLHFOccurrence.OddPages : XLHFOccurrence.AllPages);
            if (headerAndFooter.DiffFirstPage)
            {
                SetHeaderFooterText(setup.Header, headerAndFooter.FirstHeader, XLHFOccurrence.FirstPage);
                SetHeaderFooterText(setup.Footer, headerAndFooter.FirstFooter, XLHFOccurrence.FirstPage);
            }
            if (headerAndFooter.DiffEvenPages)
            {
                SetHeaderFooterText(setup.Header, headerAndFooter.EvenHeader, XLHFOccurrence.EvenPages);
                SetHeaderFooterText(setup.Footer, headerAndFooter.EvenFooter, XLHFOccurrence.EvenPages);
            }
        }

        /// <summary>
        /// Sets the print margins of the active sheet, in inches.
        /// </summary>
        public void SetPrintMargins(TXlsMargins margins)
        {
            IXLMargins m = ActiveWorksheet.PageSetup.Margins;
            m.Left = margins.Left;
            m.Top = margins.Top;
            m.Right = margins.Right;
            m.Bottom = margins.Bottom;
            m.Header = margins.Header;
            m.Footer = margins.Footer;
        }

        /// <summary>
        /// Adds a page break below <paramref name="row"/> of the active sheet.
        /// </summary>
        public void InsertHPageBreak(int row)
        {
            ActiveWorksheet.PageSetup.AddHorizontalPageBreak(row);
        }

        /// <summary>
        /// Adds a page break right of <paramref name="col"/> of the active sheet.
        /// </summary>
        public void InsertVPageBreak(int col)
        {
            ActiveWorksheet.PageSetup.AddVerticalPageBreak(col);
        }

        /// <summary>
        /// The last row and column touched on a sheet, [row, column].
        /// </summary>
        private int[] Extent(IXLWorksheet ws)
        {
            int[] extent;
            if (!_extent.TryGetValue(ws, out extent))
            {
                extent = new int[2];
                _extent[ws] = extent;
            }
            return extent;
        }

        /// <summary>
        /// Records that a row and column of the active sheet were written.
        /// </summary>
        private void Touch(int row, int col)
        {
            int[] extent = Extent(ActiveWorksheet);
            extent[0] = Math.Max(extent[0], row);
            extent[1] = Math.Max(extent[1], col);
        }

        /// <summary>
        /// Sets one standard document property of the workbook.
        /// </summary>
        private void SetDocumentProperty(TPropertyId id, object value)
        {
            string text = value == null ? null : value.ToString();
            switch (id)
            {
                case TPropertyId.Title: _workbook.Properties.Title = text; break;
                case TPropertyId.Subject: _workbook.Properties.Subject = text; break;
                case TPropertyId.Author: _workbook.Properties.Author = text; break;
                case TPropertyId.Keywords: _workbook.Properties.Keywords = text; break;
                case TPropertyId.Comments: _workbook.Properties.Comments = text; break;
                case TPropertyId.Manager: _workbook.Properties.Manager = text; break;
                case TPropertyId.Company: _workbook.Properties.Company = text; break;
                case TPropertyId.Category: _workbook.Properties.Category = text; break;
            }
        }

        /// <summary>
        /// Writes a header or footer text with its &amp;L/&amp;C/&amp;R sections; the field codes
        /// &amp;P (page), &amp;N (pages), &amp;D (date), &amp;T (time), &amp;F (file) and &amp;A
        /// (sheet) become ClosedXML's fields.
        /// </summary>
        private static void SetHeaderFooterText(IXLHeaderFooter headerFooter, string text, XLHFOccurrence occurrence)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            IXLHFItem item = headerFooter.Center;
            System.Text.StringBuilder plain = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char code = i + 1 < text.Length ? text[i + 1] : '\0';
                if (text[i] != '&' || "LCRPNDTFA".IndexOf(code) < 0)
                {
                    plain.Append(text[i]);
                    continue;
                }
                if (plain.Length > 0)
                {
                    item.AddText(plain.ToString(), occurrence);
                    plain.Clear();
                }
                switch (code)
                {
                    case 'L': item = headerFooter.Left; break;
                    case 'C': item = headerFooter.Center; break;
                    case 'R': item = headerFooter.Right; break;
                    case 'P': item.AddText(XLHFPredefinedText.PageNumber, occurrence); break;
                    case 'N': item.AddText(XLHFPredefinedText.NumberOfPages, occurrence); break;
                    case 'D': item.AddText(XLHFPredefinedText.Date, occurrence); break;
                    case 'T': item.AddText(XLHFPredefinedText.Time, occurrence); break;
                    case 'F': item.AddText(XLHFPredefinedText.File, occurrence); break;
                    default: item.AddText(XLHFPredefinedText.SheetName, occurrence); break;
                }
                i++;
            }
            if (plain.Length > 0)
            {
                item.AddText(plain.ToString(), occurrence);
            }
        }

        /// <summary>
        /// A ClosedXML style as a FlexCel format.
        /// </summary>
        private static TFlxFormat FromStyle(IXLStyle style)
        {
            TFlxFormat format = new TFlxFormat();
            format.Font.Name = style.Font.FontName;
            format.Font.Size20 = (int)Math.Round(style.Font.FontSize * 20);
            format.Font.Family = (int)style.Font.FontFamilyNumbering;
            format.Font.Style = (style.Font.Bold ? TFlxFontStyles.Bold : TFlxFontStyles.None)
                | (style.Font.Italic ? TFlxFontStyles.Italic : TFlxFontStyles.None)
                | (style.Font.Strikethrough ? TFlxFontStyles.StrikeOut : TFlxFontStyles.None);
            format.Font.Color = FromColor(style.Font.FontColor);
            format.HAlignment = (THFlxAlignment)Enum.Parse(typeof(THFlxAlignment), MapHorizontal(style.Alignment.Horizontal));
            format.VAlignment = style.Alignment.Vertical == XLAlignmentVerticalValues.Top ? TVFlxAlignment.top
                : style.Alignment.Vertical == XLAlignmentVerticalValues.Center ? TVFlxAlignment.center
                : style.Alignment.Vertical == XLAlignmentVerticalValues.Justify ? TVFlxAlignment.justify
                : TVFlxAlignment.bottom;
            format.Borders.Left = FromBorder(style.Border.LeftBorder, style.Border.LeftBorderColor);
            format.Borders.Right = FromBorder(style.Border.RightBorder, style.Border.RightBorderColor);
            format.Borders.Top = FromBorder(style.Border.TopBorder, style.Border.TopBorderColor);
            format.Borders.Bottom = FromBorder(style.Border.BottomBorder, style.Border.BottomBorderColor);
            return format;
        }

        /// <summary>
        /// Gives a ClosedXML style a FlexCel format.
        /// </summary>
        private static void ApplyFormat(IXLStyle style, TFlxFormat format)
        {
            ApplyFont(style.Font, format.Font);
            style.Alignment.Horizontal = ToHorizontal(format.HAlignment);
            style.Alignment.Vertical = format.VAlignment == TVFlxAlignment.top ? XLAlignmentVerticalValues.Top
                : format.VAlignment == TVFlxAlignment.center ? XLAlignmentVerticalValues.Center
                : format.VAlignment == TVFlxAlignment.justify ? XLAlignmentVerticalValues.Justify
                : XLAlignmentVerticalValues.Bottom;
            style.Border.LeftBorder = ToBorderStyle(format.Borders.Left.Style);
            style.Border.LeftBorderColor = ToColor(format.Borders.Left.Color);
            style.Border.RightBorder = ToBorderStyle(format.Borders.Right.Style);
            style.Border.RightBorderColor = ToColor(format.Borders.Right.Color);
            style.Border.TopBorder = ToBorderStyle(format.Borders.Top.Style);
            style.Border.TopBorderColor = ToColor(format.Borders.Top.Color);
            style.Border.BottomBorder = ToBorderStyle(format.Borders.Bottom.Style);
            style.Border.BottomBorderColor = ToColor(format.Borders.Bottom.Color);
        }

        /// <summary>
        /// Gives a ClosedXML font a FlexCel font.
        /// </summary>
        private static void ApplyFont(IXLFont font, TFlxFont flxFont)
        {
            if (!string.IsNullOrEmpty(flxFont.Name))
            {
                font.FontName = flxFont.Name;
            }
            if (flxFont.Size20 > 0)
            {
                font.FontSize = flxFont.Size20 / 20.0;
            }
            font.FontFamilyNumbering = (XLFontFamilyNumberingValues)flxFont.Family;
            font.Bold = (flxFont.Style & TFlxFontStyles.Bold) != 0;
            font.Italic = (flxFont.Style & TFlxFontStyles.Italic) != 0;
            font.Strikethrough = (flxFont.Style & TFlxFontStyles.StrikeOut) != 0;
            font.FontColor = ToColor(flxFont.Color);
            font.FontScheme = flxFont.Scheme == TFontScheme.Major ? XLFontScheme.Major
                : flxFont.Scheme == TFontScheme.Minor ? XLFontScheme.Minor
                : XLFontScheme.None;
        }

        private static string MapHorizontal(XLAlignmentHorizontalValues value)
        {
            switch (value)
            {
                case XLAlignmentHorizontalValues.Left: return "left";
                case XLAlignmentHorizontalValues.Center: return "center";
                case XLAlignmentHorizontalValues.Right: return "right";
                case XLAlignmentHorizontalValues.Fill: return "fill";
                case XLAlignmentHorizontalValues.Justify: return "justify";
                case XLAlignmentHorizontalValues.CenterContinuous: return "center_across_selection";
                default: return "general";
            }
        }

        private static XLAlignmentHorizontalValues ToHorizontal(THFlxAlignment value)
        {
            switch (value)
            {
                case THFlxAlignment.left: return XLAlignmentHorizontalValues.Left;
                case THFlxAlignment.center: return XLAlignmentHorizontalValues.Center;
                case THFlxAlignment.right: return XLAlignmentHorizontalValues.Right;
                case THFlxAlignment.fill: return XLAlignmentHorizontalValues.Fill;
                case THFlxAlignment.justify: return XLAlignmentHorizontalValues.Justify;
                case THFlxAlignment.center_across_selection: return XLAlignmentHorizontalValues.CenterContinuous;
                default: return XLAlignmentHorizontalValues.General;
            }
        }

        private static TFlxOneBorder FromBorder(XLBorderStyleValues style, XLColor color)
        {
            TFlxBorderStyle flxStyle;
            switch (style)
            {
                case XLBorderStyleValues.Thin: flxStyle = TFlxBorderStyle.Thin; break;
                case XLBorderStyleValues.Medium: flxStyle = TFlxBorderStyle.Medium; break;
                case XLBorderStyleValues.Dashed: flxStyle = TFlxBorderStyle.Dashed; break;
                case XLBorderStyleValues.Dotted: flxStyle = TFlxBorderStyle.Dotted; break;
                case XLBorderStyleValues.Thick: flxStyle = TFlxBorderStyle.Thick; break;
                case XLBorderStyleValues.Double: flxStyle = TFlxBorderStyle.Double; break;
                case XLBorderStyleValues.Hair: flxStyle = TFlxBorderStyle.Hair; break;
                default: flxStyle = TFlxBorderStyle.None; break;
            }
            return new TFlxOneBorder { Style = flxStyle, Color = FromColor(color) };
        }

        private static XLBorderStyleValues ToBorderStyle(TFlxBorderStyle style)
        {
            switch (style)
            {
                case TFlxBorderStyle.Thin: return XLBorderStyleValues.Thin;
                case TFlxBorderStyle.Medium: return XLBorderStyleValues.Medium;
                case TFlxBorderStyle.Dashed: return XLBorderStyleValues.Dashed;
                case TFlxBorderStyle.Dotted: return XLBorderStyleValues.Dotted;
                case TFlxBorderStyle.Thick: return XLBorderStyleValues.Thick;
                case TFlxBorderStyle.Double: return XLBorderStyleValues.Double;
                case TFlxBorderStyle.Hair: return XLBorderStyleValues.Hair;
                default: return XLBorderStyleValues.None;
            }
        }

        private static TExcelColor FromColor(XLColor color)
        {
            if (color != null && color.ColorType == XLColorType.Color)
            {
                return TExcelColor.FromArgb(color.Color.R, color.Color.G, color.Color.B);
            }
            return TExcelColor.Automatic;
        }

        private static XLColor ToColor(TExcelColor color)
        {
            return color.IsAutomatic ? XLColor.FromIndex(64) : XLColor.FromArgb(color.R, color.G, color.B);
        }

        #endregion

        #endregion
    }
}
