using System;
using System.Data;
using System.Globalization;
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// One section of an assay sheet in BelneLia format. Below the eleven description rows, a
    /// section starts at the row whose column A holds its title (compared trimmed, ignoring case)
    /// and runs down to the last row before the first row whose column A is empty. The title row
    /// gives the column headers from column B on. CalculateIndexes finds the section and decides
    /// IsBelneLiaFormat; GetDataTable copies the rows under the title, trimmed, into a table whose
    /// columns are named after the sheet's column letters ("A", "B", ...) and captioned with the
    /// headers of the title row.
    /// </summary>
    public abstract class VALVARIABelneLiaFormatSection
    {
        #region Member Variables

        /// <summary>
        /// The first row after the description rows (Assay Name to Notes).
        /// </summary>
        private const int FirstSectionRow = 12;

        private readonly XlsFile _xls;
        private readonly int _sheetIndex;
        private int _titleRow = -1;
        private int _lastRow = -1;
        private bool _isBelneLiaFormat = false;

        #endregion

        #region Constructor

        /// <summary>
        /// A section of the given sheet (1-based) of the workbook.
        /// </summary>
        protected VALVARIABelneLiaFormatSection(XlsFile xls, int sheetIndex)
        {
            _xls = xls;
            _sheetIndex = sheetIndex;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True once CalculateIndexes has found the section and its layout holds.
        /// </summary>
        public bool IsBelneLiaFormat
        {
            get
            {
                return _isBelneLiaFormat;
            }
        }

        /// <summary>
        /// The text in column A that starts the section.
        /// </summary>
        protected abstract string Title { get; }

        /// <summary>
        /// The row of the title, -1 until found.
        /// </summary>
        protected int TitleRow
        {
            get
            {
                return _titleRow;
            }
        }

        /// <summary>
        /// The last row of the section (the title row when no row follows it).
        /// </summary>
        protected int LastRow
        {
            get
            {
                return _lastRow;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Finds the title row and the last row of the section, then checks the section's layout.
        /// </summary>
        public void CalculateIndexes()
        {
            _titleRow = -1;
            _lastRow = -1;
            _isBelneLiaFormat = false;

            _xls.ActiveSheet = _sheetIndex;
            int rowCount = _xls.RowCount;
            for (int row = FirstSectionRow; row <= rowCount; row++)
            {
                if (string.Equals(GetCellText(row, 1), Title, StringComparison.OrdinalIgnoreCase))
                {
                    _titleRow = row;
                    break;
                }
            }

            if (_titleRow < 0)
            {
                return;
            }

            _lastRow = _titleRow;
            while (_lastRow < rowCount && GetCellText(_lastRow + 1, 1).Length > 0)
            {
                _lastRow++;
            }

            _isBelneLiaFormat = CheckLayout();
        }

        /// <summary>
        /// The section's rows as a table; null unless IsBelneLiaFormat.
        /// </summary>
        public DataTable GetDataTable()
        {
            if (!_isBelneLiaFormat)
            {
                return null;
            }

            int columnCount = GetColumnCount();
            object[,] data = ReadBlock(_titleRow + 1, _lastRow, columnCount);

            DataTable table = new DataTable(Title);
            for (int col = 1; col <= columnCount; col++)
            {
                DataColumn column = table.Columns.Add(GetExcelColumnName(col), GetColumnType(col));
                string header = GetCellText(_titleRow, col);
                if (col > 1 && header.Length > 0)
                {
                    column.Caption = header;
                }
            }

            FillTable(table, data);
            return table;
        }

        /// <summary>
        /// Whether the rows found have the section's layout.
        /// </summary>
        protected abstract bool CheckLayout();

        /// <summary>
        /// The number of columns the section reads, from column A on.
        /// </summary>
        protected abstract int GetColumnCount();

        /// <summary>
        /// The type of the table column for the given sheet column (1-based).
        /// </summary>
        protected abstract Type GetColumnType(int col);

        /// <summary>
        /// Adds the table's rows from the trimmed block; data[i, j] is the cell of the i-th row
        /// under the title and column j + 1.
        /// </summary>
        protected abstract void FillTable(DataTable table, object[,] data);

        /// <summary>
        /// The cell's value as text, trimmed; empty for an empty cell.
        /// </summary>
        protected string GetCellText(int row, int col)
        {
            return ToText(GetCellValue(row, col));
        }

        /// <summary>
        /// The cell's value as FlexCel gives it.
        /// </summary>
        protected object GetCellValue(int row, int col)
        {
            int format = -1;
            return _xls.GetCellValue(_sheetIndex, row, col, ref format);
        }

        /// <summary>
        /// A cell value as text, trimmed; empty for null.
        /// </summary>
        protected static string ToText(object value)
        {
            return value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture).Trim();
        }

        /// <summary>
        /// A cell value as a number: a number as it is, text when it parses in the current culture,
        /// otherwise DBNull.
        /// </summary>
        protected static object ToNumber(object value)
        {
            if (value is double)
            {
                return value;
            }

            double number;
            string text = value as string;
            if (text != null && double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
            {
                return number;
            }

            return DBNull.Value;
        }

        /// <summary>
        /// Reads rows firstRow to lastRow, columns 1 to columnCount, with text cells trimmed.
        /// </summary>
        private object[,] ReadBlock(int firstRow, int lastRow, int columnCount)
        {
            int rowCount = Math.Max(0, lastRow - firstRow + 1);
            object[,] data = new object[rowCount, columnCount];
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < columnCount; j++)
                {
                    data[i, j] = GetCellValue(firstRow + i, j + 1);
                }
            }

            TrimData(data);
            return data;
        }

        /// <summary>
        /// Trims the text cells of the block in place.
        /// </summary>
        private static void TrimData(object[,] obj)
        {
            for (int i = obj.GetLowerBound(0); i <= obj.GetUpperBound(0); i++)
            {
                for (int j = obj.GetLowerBound(1); j <= obj.GetUpperBound(1); j++)
                {
                    string value = obj[i, j] as string;
                    if (value != null)
                    {
                        obj[i, j] = value.Trim();
                    }
                }
            }
        }

        /// <summary>
        /// The sheet's name of a column: 1 is A, 26 is Z, 27 is AA.
        /// </summary>
        private static string GetExcelColumnName(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = string.Empty;
            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo).ToString() + columnName;
                dividend = (dividend - modulo) / 26;
            }

            return columnName;
        }

        #endregion
    }
}
