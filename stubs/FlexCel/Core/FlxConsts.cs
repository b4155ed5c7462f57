// Stand-in for FlexCel's FlexCel.Core.FlxConsts and ExcelMetrics: the unit factors of row heights
// (twentieths of a point) and column widths (1/256 of the width of the default font's digit).

namespace FlexCel.Core
{
    /// <summary>
    /// FlexCel's unit constants.
    /// </summary>
    public static class FlxConsts
    {
        /// <summary>
        /// Row height units per point: heights are in twentieths of a point.
        /// </summary>
        public const double RowMult = 20;
    }

    /// <summary>
    /// Measures of a workbook's default font.
    /// </summary>
    public static class ExcelMetrics
    {
        /// <summary>
        /// Column width units per pixel: a column unit is 1/256 of a digit, and a digit of the
        /// default font is taken as 7 pixels wide (Calibri 11 and Arial 10 at 96 dpi).
        /// </summary>
        public static double ColMult(FlexCel.XlsAdapter.XlsFile xls)
        {
            return 256.0 / 7.0;
        }
    }
}
