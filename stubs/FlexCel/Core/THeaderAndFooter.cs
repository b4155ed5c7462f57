// Stand-in for FlexCel's FlexCel.Core.THeaderAndFooter and TXlsMargins: a sheet's page header and
// footer texts (Excel's codes, such as &P for the page number) and its print margins in inches.

namespace FlexCel.Core
{
    /// <summary>
    /// The page headers and footers of a sheet.
    /// </summary>
    public class THeaderAndFooter
    {
        /// <summary>Whether header and footer align with the page margins.</summary>
        public bool AlignMargins { get; set; }

        /// <summary>Whether header and footer scale with the document.</summary>
        public bool ScaleWithDoc { get; set; }

        /// <summary>Whether the first page has its own header and footer.</summary>
        public bool DiffFirstPage { get; set; }

        /// <summary>Whether even pages have their own header and footer.</summary>
        public bool DiffEvenPages { get; set; }

        /// <summary>The header of every page.</summary>
        public string DefaultHeader { get; set; }

        /// <summary>The footer of every page.</summary>
        public string DefaultFooter { get; set; }

        /// <summary>The first page's header.</summary>
        public string FirstHeader { get; set; }

        /// <summary>The first page's footer.</summary>
        public string FirstFooter { get; set; }

        /// <summary>The even pages' header.</summary>
        public string EvenHeader { get; set; }

        /// <summary>The even pages' footer.</summary>
        public string EvenFooter { get; set; }
    }

    /// <summary>
    /// Print margins, in inches.
    /// </summary>
    public class TXlsMargins
    {
        /// <summary>
        /// Margins left, top, right, bottom, header and footer, in inches.
        /// </summary>
        public TXlsMargins(double left, double top, double right, double bottom, double header, double footer)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            Header = header;
            Footer = footer;
        }

        /// <summary>Left margin.</summary>
        public double Left { get; set; }

        /// <summary>Top margin.</summary>
        public double Top { get; set; }

        /// <summary>Right margin.</summary>
        public double Right { get; set; }

        /// <summary>Bottom margin.</summary>
        public double Bottom { get; set; }

        /// <summary>Header margin.</summary>
        public double Header { get; set; }

        /// <summary>Footer margin.</summary>
        public double Footer { get; set; }
    }
}
