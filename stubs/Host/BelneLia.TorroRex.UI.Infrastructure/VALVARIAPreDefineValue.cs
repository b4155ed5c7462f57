// Stand-in for the host's predefined values. The host marks the open ends of the whole crude with
// values of its own; this stand-in uses values far outside any temperature.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Predefined marker values.
    /// </summary>
    public static class VALVARIAPreDefineValue
    {
        /// <summary>
        /// The initial boiling point: the lower end of the whole crude.
        /// </summary>
        public const double IBP = -1.0e30;

        /// <summary>
        /// The final boiling point: the upper end of the whole crude.
        /// </summary>
        public const double FBP = 1.0e30;

        /// <summary>
        /// The value that marks a cell as empty; far outside any property value.
        /// </summary>
        public const double FEMPTY = -1.0e20;

        /// <summary>
        /// The tolerance within which two values (such as temperatures) are taken as equal.
        /// </summary>
        public const double TOL = 1.0e-6;

        /// <summary>
        /// The width of a grid's data column unless a saved width is given.
        /// </summary>
        public const double DataColumnWidth = 100.0;
    }
}
