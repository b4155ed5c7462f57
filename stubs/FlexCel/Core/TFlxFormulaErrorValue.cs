// Stand-in for FlexCel's FlexCel.Core.TFlxFormulaErrorValue: the value XlsFile.GetCellValue gives
// for a cell holding an Excel error. The cell itself is read by ClosedXML; this only names the error.

namespace FlexCel.Core
{
    /// <summary>
    /// The error values an Excel cell can hold.
    /// </summary>
    public enum TFlxFormulaErrorValue
    {
        /// <summary>#NULL!: two areas that should intersect do not.</summary>
        ErrNull,

        /// <summary>#DIV/0!: division by zero.</summary>
        ErrDiv0,

        /// <summary>#VALUE!: an argument or operand of the wrong type.</summary>
        ErrValue,

        /// <summary>#REF!: a reference to a cell that is not valid.</summary>
        ErrRef,

        /// <summary>#NAME?: a name that is not defined.</summary>
        ErrName,

        /// <summary>#NUM!: a number outside the domain of a function.</summary>
        ErrNum,

        /// <summary>#N/A: a value that is not available.</summary>
        ErrNA
    }
}
