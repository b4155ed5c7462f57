using System;
using System.Data;
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The "Input Summary" section of an assay sheet in BelneLia format: a row per whole crude
    /// property, with the property's name in column A, its unit in column B and its value in
    /// column C. The table holds the columns A (name), B (unit) and C (value, a number or DBNull).
    /// A 'Distillate DMM Penetration' given in dmm is stored divided by 10, in mm.
    /// </summary>
    public class InputSummary : VALVARIABelneLiaFormatSection
    {
        /// <summary>
        /// The property whose value the sheets give in dmm.
        /// </summary>
        private const string PenetrationProperty = "Distillate DMM Penetration";

        /// <summary>
        /// The "Input Summary" section of the given sheet (1-based).
        /// </summary>
        public InputSummary(XlsFile xls, int sheetIndex)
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
                return "Input Summary";
            }
        }

        /// <summary>
        /// The title is enough: a section without rows gives an empty table.
        /// </summary>
        protected override bool CheckLayout()
        {
            return true;
        }

        /// <summary>
        /// Name, unit and value.
        /// </summary>
        protected override int GetColumnCount()
        {
            return 3;
        }

        /// <summary>
        /// Text for the name and the unit, a number for the value.
        /// </summary>
        protected override Type GetColumnType(int col)
        {
            return col == 3 ? typeof(double) : typeof(string);
        }

        /// <summary>
        /// A row per property.
        /// </summary>
        protected override void FillTable(DataTable table, object[,] data)
        {
            for (int i = 0; i <= data.GetUpperBound(0); i++)
            {
                string propertyName = ToText(data[i, 0]);
                string unit = ToText(data[i, 1]);
                object value = ToNumber(data[i, 2]);

                if (string.Equals(propertyName, PenetrationProperty, StringComparison.OrdinalIgnoreCase) && value is double)
                {
                    value = (double)value / 10;
                    unit = "mm";
                }

                table.Rows.Add(propertyName, unit, value);
            }
        }
    }
}
