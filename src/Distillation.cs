using System;
using System.Data;
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The "Distillation" section of an assay sheet in BelneLia format. Three rows give, by their
    /// label in column A, the curve's "Curve Type", "Basis" and "Temperature Units" in column B;
    /// every row whose column A is a number gives a percent distilled and, in column B, its
    /// temperature. Other rows (such as column headers) are passed over. The table holds the
    /// columns A (percent) and B (temperature, DBNull when empty), with the three settings in
    /// its ExtendedProperties under their labels.
    /// </summary>
    public class Distillation : VALVARIABelneLiaFormatSection
    {
        /// <summary>
        /// The label of the curve type row.
        /// </summary>
        public const string CurveTypeLabel = "Curve Type";

        /// <summary>
        /// The label of the basis row.
        /// </summary>
        public const string BasisLabel = "Basis";

        /// <summary>
        /// The label of the temperature unit row.
        /// </summary>
        public const string TemperatureUnitsLabel = "Temperature Units";

        private static readonly string[] SettingLabels = new string[] { CurveTypeLabel, BasisLabel, TemperatureUnitsLabel };

        /// <summary>
        /// The "Distillation" section of the given sheet (1-based).
        /// </summary>
        public Distillation(XlsFile xls, int sheetIndex)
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
                return "Distillation";
            }
        }

        /// <summary>
        /// The section needs its three setting rows.
        /// </summary>
        protected override bool CheckLayout()
        {
            foreach (string label in SettingLabels)
            {
                if (FindSettingRow(label) < 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Percent and temperature.
        /// </summary>
        protected override int GetColumnCount()
        {
            return 2;
        }

        /// <summary>
        /// Both are numbers.
        /// </summary>
        protected override Type GetColumnType(int col)
        {
            return typeof(double);
        }

        /// <summary>
        /// The settings, then a row per percent distilled.
        /// </summary>
        protected override void FillTable(DataTable table, object[,] data)
        {
            foreach (string label in SettingLabels)
            {
                table.ExtendedProperties.Add(label, GetCellText(FindSettingRow(label), 2));
            }

            for (int i = 0; i <= data.GetUpperBound(0); i++)
            {
                object percent = ToNumber(data[i, 0]);
                if (percent is double)
                {
                    table.Rows.Add(percent, ToNumber(data[i, 1]));
                }
            }
        }

        /// <summary>
        /// The row of the section whose column A holds the label, or -1.
        /// </summary>
        private int FindSettingRow(string label)
        {
            for (int row = TitleRow + 1; row <= LastRow; row++)
            {
                if (string.Equals(GetCellText(row, 1), label, StringComparison.OrdinalIgnoreCase))
                {
                    return row;
                }
            }

            return -1;
        }
    }
}
