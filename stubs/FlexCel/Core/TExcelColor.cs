// Stand-in for FlexCel's FlexCel.Core.TExcelColor and TUIColor: a colour as XlsFile's formats take
// it, either Excel's automatic colour or an RGB value. XlsFile hands it to ClosedXML as an XLColor.

namespace FlexCel.Core
{
    /// <summary>
    /// A colour of a cell's font or border: automatic or RGB.
    /// </summary>
    public struct TExcelColor
    {
        /// <summary>
        /// Whether the colour is Excel's automatic colour (black text, black borders).
        /// </summary>
        public bool IsAutomatic { get; private set; }

        /// <summary>The red part, 0 to 255.</summary>
        public byte R { get; private set; }

        /// <summary>The green part, 0 to 255.</summary>
        public byte G { get; private set; }

        /// <summary>The blue part, 0 to 255.</summary>
        public byte B { get; private set; }

        /// <summary>
        /// Excel's automatic colour.
        /// </summary>
        public static TExcelColor Automatic
        {
            get { return new TExcelColor { IsAutomatic = true }; }
        }

        /// <summary>
        /// An RGB colour.
        /// </summary>
        public static TExcelColor FromArgb(byte r, byte g, byte b)
        {
            return new TExcelColor { R = r, G = g, B = b };
        }
    }

    /// <summary>
    /// A colour given by its RGB parts; it converts to a TExcelColor.
    /// </summary>
    public struct TUIColor
    {
        /// <summary>The red part.</summary>
        public byte R { get; private set; }

        /// <summary>The green part.</summary>
        public byte G { get; private set; }

        /// <summary>The blue part.</summary>
        public byte B { get; private set; }

        /// <summary>
        /// An RGB colour.
        /// </summary>
        public static TUIColor FromArgb(byte r, byte g, byte b)
        {
            return new TUIColor { R = r, G = g, B = b };
        }

        /// <summary>
        /// The same colour as an Excel colour.
        /// </summary>
        public static implicit operator TExcelColor(TUIColor color)
        {
            return TExcelColor.FromArgb(color.R, color.G, color.B);
        }
    }
}
