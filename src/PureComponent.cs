using System;
using System.Data;
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The "Pure Components" section of an assay sheet in BelneLia format. The title row names,
    /// from column D on, the cuts the values belong to (up to the first empty header). Each row
    /// below gives a component's label in column A, the property in column B, its unit in column C
    /// and a value per cut from column D on. The table holds the columns A (label), B (property),
    /// C (unit), then a number column per cut, captioned with the cut's name.
    /// </summary>
    public class PureComponent : VALVARIABelneLiaFormatSection
    {
        /// <summary>
        /// The column of the first cut.
        /// </summary>
        private const int FirstCutColumn = 4;

        private int _cutCount = 0;

        /// <summary>
        /// The "Pure Components" section of the given sheet (1-based).
        /// </summary>
        public PureComponent(XlsFile xls, int sheetIndex)
            : base(xls, sheetIndex)
        {
        }

        /// <summary>
        /// The section's title.
        /// </summary>
        protected override string Title
        {
            get
            {
                return "Pure Components";
            }
        }

        /// <summary>
        /// Counts the cut headers; the section needs at least one cut.
        /// </summary>
        protected override bool CheckLayout()
        {
            _cutCount = 0;
            while (GetCellText(TitleRow, FirstCutColumn + _cutCount).Length > 0)
            {
                _cutCount++;
            }

            return _cutCount > 0;
        }

        /// <summary>
        /// Label, property, unit and the cuts.
        /// </summary>
        protected override int GetColumnCount()
        {
            return FirstCutColumn - 1 + _cutCount;
        }

        /// <summary>
        /// Text for label, property and unit, numbers for the cuts.
        /// </summary>
        protected override Type GetColumnType(int col)
        {
            return col >= FirstCutColumn ? typeof(double) : typeof(string);
        }

        /// <summary>
        /// A row per component and property.
        /// </summary>
        protected override void FillTable(DataTable table, object[,] data)
        {
            int columnCount = data.GetUpperBound(1) + 1;
            for (int i = 0; i <= data.GetUpperBound(0); i++)
            {
                object[] row = new object[columnCount];
                for (int j = 0; j < columnCount; j++)
                {
                    row[j] = j < FirstCutColumn - 1 ? (object)ToText(data[i, j]) : ToNumber(data[i, j]);
                }

                table.Rows.Add(row);
            }
        }
    }
}
