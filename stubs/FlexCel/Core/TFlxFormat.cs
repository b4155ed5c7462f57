// Stand-in for FlexCel's FlexCel.Core.TFlxFormat: a cell format (font, alignment, borders) as
// XlsFile.GetCellVisibleFormatDef reads it from a cell and XlsFile.AddFormat/SetCellFormat apply
// it. XlsFile maps it to and from ClosedXML's cell style.

namespace FlexCel.Core
{
    /// <summary>
    /// A cell's format: font, alignment and borders.
    /// </summary>
    public class TFlxFormat
    {
        /// <summary>
        /// A format with the default font, general alignment and no borders.
        /// </summary>
        public TFlxFormat()
        {
            Font = new TFlxFont();
            Borders = new TFlxBorders();
            HAlignment = THFlxAlignment.general;
            VAlignment = TVFlxAlignment.bottom;
        }

        /// <summary>The font.</summary>
        public TFlxFont Font { get; set; }

        /// <summary>The four borders.</summary>
        public TFlxBorders Borders { get; set; }

        /// <summary>The horizontal alignment.</summary>
        public THFlxAlignment HAlignment { get; set; }

        /// <summary>The vertical alignment.</summary>
        public TVFlxAlignment VAlignment { get; set; }

        /// <summary>
        /// A copy that can be changed without changing this one.
        /// </summary>
        public TFlxFormat Clone()
        {
            return new TFlxFormat
            {
                Font = Font.Clone(),
                Borders = Borders.Clone(),
                HAlignment = HAlignment,
                VAlignment = VAlignment
            };
        }
    }

    /// <summary>
    /// A font: name, size in twentieths of a point, family, style and colour.
    /// </summary>
    public class TFlxFont
    {
        /// <summary>A Calibri 11 pt font.</summary>
        public TFlxFont()
        {
            Name = "Calibri";
            Size20 = 220;
            Color = TExcelColor.Automatic;
        }

        /// <summary>The font's name.</summary>
        public string Name { get; set; }

        /// <summary>The size in twentieths of a point (240 is 12 pt).</summary>
        public int Size20 { get; set; }

        /// <summary>The font family number (0 none, 1 roman, 2 swiss, ...).</summary>
        public int Family { get; set; }

        /// <summary>Bold, italic, ...</summary>
        public TFlxFontStyles Style { get; set; }

        /// <summary>The colour.</summary>
        public TExcelColor Color { get; set; }

        /// <summary>The theme font scheme.</summary>
        public TFontScheme Scheme { get; set; }

        /// <summary>A copy.</summary>
        public TFlxFont Clone()
        {
            return (TFlxFont)MemberwiseClone();
        }
    }

    /// <summary>
    /// The four borders of a cell.
    /// </summary>
    public class TFlxBorders
    {
        /// <summary>No borders.</summary>
        public TFlxBorders()
        {
            Left = new TFlxOneBorder();
            Right = new TFlxOneBorder();
            Top = new TFlxOneBorder();
            Bottom = new TFlxOneBorder();
        }

        /// <summary>The left border.</summary>
        public TFlxOneBorder Left { get; set; }

        /// <summary>The right border.</summary>
        public TFlxOneBorder Right { get; set; }

        /// <summary>The top border.</summary>
        public TFlxOneBorder Top { get; set; }

        /// <summary>The bottom border.</summary>
        public TFlxOneBorder Bottom { get; set; }

        /// <summary>A copy.</summary>
        public TFlxBorders Clone()
        {
            return new TFlxBorders { Left = Left.Clone(), Right = Right.Clone(), Top = Top.Clone(), Bottom = Bottom.Clone() };
        }
    }

    /// <summary>
    /// One border of a cell: its line style and colour.
    /// </summary>
    public class TFlxOneBorder
    {
        /// <summary>No line, automatic colour.</summary>
        public TFlxOneBorder()
        {
            Color = TExcelColor.Automatic;
        }

        /// <summary>The line style.</summary>
        public TFlxBorderStyle Style { get; set; }

        /// <summary>The colour.</summary>
        public TExcelColor Color { get; set; }

        /// <summary>A copy.</summary>
        public TFlxOneBorder Clone()
        {
            return (TFlxOneBorder)MemberwiseClone();
        }
    }
}
