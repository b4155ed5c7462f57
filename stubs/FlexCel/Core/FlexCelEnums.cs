// Stand-in for FlexCel's FlexCel.Core enumerations that the module names: alignments, border and
// font styles, sheet and print options, paper size, anchors, insert mode, file format, built-in
// styles and document property ids. XlsFile maps each to ClosedXML's own values.
using System;

namespace FlexCel.Core
{
    /// <summary>Horizontal alignment of a cell.</summary>
    public enum THFlxAlignment
    {
        /// <summary>Text left, numbers right.</summary>
        general,
        /// <summary>Left.</summary>
        left,
        /// <summary>Centred.</summary>
        center,
        /// <summary>Right.</summary>
        right,
        /// <summary>Repeated to fill the cell.</summary>
        fill,
        /// <summary>Justified.</summary>
        justify,
        /// <summary>Centred across the selection.</summary>
        center_across_selection
    }

    /// <summary>Vertical alignment of a cell.</summary>
    public enum TVFlxAlignment
    {
        /// <summary>Top.</summary>
        top,
        /// <summary>Centred.</summary>
        center,
        /// <summary>Bottom.</summary>
        bottom,
        /// <summary>Justified.</summary>
        justify
    }

    /// <summary>The line style of a border.</summary>
    public enum TFlxBorderStyle
    {
        /// <summary>No line.</summary>
        None,
        /// <summary>Thin line.</summary>
        Thin,
        /// <summary>Medium line.</summary>
        Medium,
        /// <summary>Dashed line.</summary>
        Dashed,
        /// <summary>Dotted line.</summary>
        Dotted,
        /// <summary>Thick line.</summary>
        Thick,
        /// <summary>Double line.</summary>
        Double,
        /// <summary>Hair line.</summary>
        Hair
    }

    /// <summary>Font styles.</summary>
    [Flags]
    public enum TFlxFontStyles
    {
        /// <summary>Regular.</summary>
        None = 0,
        /// <summary>Bold.</summary>
        Bold = 1,
        /// <summary>Italic.</summary>
        Italic = 2,
        /// <summary>Struck out.</summary>
        StrikeOut = 4
    }

    /// <summary>The theme font scheme of a font.</summary>
    public enum TFontScheme
    {
        /// <summary>Not a theme font.</summary>
        None,
        /// <summary>The theme's minor (body) font.</summary>
        Minor,
        /// <summary>The theme's major (heading) font.</summary>
        Major
    }

    /// <summary>How a sheet is shown.</summary>
    [Flags]
    public enum TSheetOptions
    {
        /// <summary>Nothing shown.</summary>
        None = 0,
        /// <summary>Formulas shown instead of their values.</summary>
        ShowFormulaText = 1,
        /// <summary>Grid lines shown.</summary>
        ShowGridLines = 2,
        /// <summary>Row and column headers shown.</summary>
        ShowRowAndColumnHeaders = 4,
        /// <summary>Zero values shown.</summary>
        ZeroValues = 8,
        /// <summary>Grid lines in the automatic colour.</summary>
        AutomaticGridLineColors = 16,
        /// <summary>Right to left.</summary>
        RightToLeft = 32,
        /// <summary>Outline symbols shown.</summary>
        OutlineSymbols = 64
    }

    /// <summary>Print options.</summary>
    [Flags]
    public enum TPrintOptions
    {
        /// <summary>Landscape, default settings.</summary>
        None = 0,
        /// <summary>Portrait when set, landscape when not.</summary>
        Orientation = 2
    }

    /// <summary>Paper sizes.</summary>
    public enum TPaperSize
    {
        /// <summary>Printer default.</summary>
        Undefined = 0,
        /// <summary>Letter, 8.5 x 11 in.</summary>
        Letter = 1,
        /// <summary>Legal, 8.5 x 14 in.</summary>
        Legal = 5,
        /// <summary>A4, 210 x 297 mm.</summary>
        A4 = 9
    }

    /// <summary>How an image moves and sizes with its cells.</summary>
    public enum TFlxAnchorType
    {
        /// <summary>Moves and resizes with the cells.</summary>
        MoveAndResize,
        /// <summary>Moves with the cells, keeps its size.</summary>
        MoveAndDontResize,
        /// <summary>Neither moves nor resizes.</summary>
        DontMoveAndDontResize
    }

    /// <summary>How inserted cells move the existing ones.</summary>
    public enum TFlxInsertMode
    {
        /// <summary>Whole rows move down.</summary>
        ShiftRowDown,
        /// <summary>Whole columns move right.</summary>
        ShiftColRight,
        /// <summary>Cells of the range move down.</summary>
        ShiftRangeDown,
        /// <summary>Cells of the range move right.</summary>
        ShiftRangeRight,
        /// <summary>Nothing moves; cells are overwritten.</summary>
        NoneDown,
        /// <summary>Nothing moves; cells are overwritten.</summary>
        NoneRight
    }

    /// <summary>Excel file formats.</summary>
    public enum TExcelFileFormat
    {
        /// <summary>Excel 2007 .xlsx.</summary>
        v2007,
        /// <summary>Excel 2010 .xlsx.</summary>
        v2010,
        /// <summary>Excel 2013 .xlsx.</summary>
        v2013,
        /// <summary>Excel 2016 .xlsx.</summary>
        v2016
    }

    /// <summary>Excel's built-in cell styles.</summary>
    public enum TBuiltInStyle
    {
        /// <summary>The Normal style, the format of cells without their own.</summary>
        Normal
    }

    /// <summary>Standard document properties.</summary>
    public enum TPropertyId
    {
        /// <summary>The title.</summary>
        Title,
        /// <summary>The subject.</summary>
        Subject,
        /// <summary>The author.</summary>
        Author,
        /// <summary>The keywords.</summary>
        Keywords,
        /// <summary>The comments.</summary>
        Comments,
        /// <summary>The manager.</summary>
        Manager,
        /// <summary>The company.</summary>
        Company,
        /// <summary>The category.</summary>
        Category
    }
}
