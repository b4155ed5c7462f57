// Stand-in for FlexCel's FlexCel.Core.TImageProperties and TClientAnchor: where an image added
// with XlsFile.AddImage sits, from a cell (with an offset) to a cell (with an offset).

namespace FlexCel.Core
{
    /// <summary>
    /// The properties of an image added to a sheet.
    /// </summary>
    public class TImageProperties
    {
        /// <summary>Where the image sits.</summary>
        public TClientAnchor Anchor { get; set; }
    }

    /// <summary>
    /// An image's place: its top-left and bottom-right cells (1-based) with offsets, in 1/255 of
    /// the row's height (dy) and 1/1024 of the column's width (dx).
    /// </summary>
    public class TClientAnchor
    {
        /// <summary>
        /// An anchor from (row1, col1) plus (dy1, dx1) to (row2, col2) plus (dy2, dx2).
        /// </summary>
        public TClientAnchor(TFlxAnchorType anchorType, int row1, int dy1, int col1, int dx1, int row2, int dy2, int col2, int dx2)
        {
            AnchorType = anchorType;
            Row1 = row1;
            Dy1 = dy1;
            Col1 = col1;
            Dx1 = dx1;
            Row2 = row2;
            Dy2 = dy2;
            Col2 = col2;
            Dx2 = dx2;
        }

        /// <summary>How the image moves with its cells.</summary>
        public TFlxAnchorType AnchorType { get; set; }

        /// <summary>The top row.</summary>
        public int Row1 { get; set; }

        /// <summary>The offset in the top row, in 1/255 of its height.</summary>
        public int Dy1 { get; set; }

        /// <summary>The left column.</summary>
        public int Col1 { get; set; }

        /// <summary>The offset in the left column, in 1/1024 of its width.</summary>
        public int Dx1 { get; set; }

        /// <summary>The bottom row.</summary>
        public int Row2 { get; set; }

        /// <summary>The offset in the bottom row, in 1/255 of its height.</summary>
        public int Dy2 { get; set; }

        /// <summary>The right column.</summary>
        public int Col2 { get; set; }

        /// <summary>The offset in the right column, in 1/1024 of its width.</summary>
        public int Dx2 { get; set; }
    }
}
