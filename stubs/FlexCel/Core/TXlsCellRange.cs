// Stand-in for FlexCel's FlexCel.Core.TXlsCellRange: a rectangle of cells, 1-based.

namespace FlexCel.Core
{
    /// <summary>
    /// A range of cells from (Top, Left) to (Bottom, Right), 1-based.
    /// </summary>
    public class TXlsCellRange
    {
        /// <summary>
        /// The range from row <paramref name="top"/>, column <paramref name="left"/> to row
        /// <paramref name="bottom"/>, column <paramref name="right"/>.
        /// </summary>
        public TXlsCellRange(int top, int left, int bottom, int right)
        {
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        /// <summary>The first row.</summary>
        public int Top { get; set; }

        /// <summary>The first column.</summary>
        public int Left { get; set; }

        /// <summary>The last row.</summary>
        public int Bottom { get; set; }

        /// <summary>The last column.</summary>
        public int Right { get; set; }
    }
}
