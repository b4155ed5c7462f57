using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Maps the distillation curve types shown in the grids (TBP, D86, D2887, D1160) to the
    /// engine's codes stored in a property instance's Method and a cut's CurveType, and back.
    /// </summary>
    public static class CurveType
    {
        #region Engine codes

        /// <summary>
        /// The engine's code of a true boiling point curve.
        /// </summary>
        public const string TBP = "TBP";

        /// <summary>
        /// The engine's code of an ASTM D86 curve.
        /// </summary>
        public const string D86 = "D86";

        /// <summary>
        /// The engine's code of an ASTM D2887 curve.
        /// </summary>
        public const string D2887 = "D2887";

        /// <summary>
        /// The engine's code of an ASTM D1160 curve.
        /// </summary>
        public const string D1160 = "D1160";

        #endregion

        #region Conversions

        /// <summary>
        /// The engine's code of a curve type shown as that text; empty for a text that names no
        /// curve type.
        /// </summary>
        public static string DisplayTextToCurveType(string displayText)
        {
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextTBP)) return TBP;
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextD86)) return D86;
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextD2887)) return D2887;
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextD1160)) return D1160;
            return string.Empty;
        }

        /// <summary>
        /// The text shown for an engine's curve type code; an instance without a method is a TBP
        /// curve, and an unknown code is shown as it is.
        /// </summary>
        public static string CurveTypeToDisplayText(string curveType)
        {
            if (string.IsNullOrEmpty(curveType) || string.Equals(curveType, TBP)) return VALVARIABasicScreensResource.TextTBP;
            if (string.Equals(curveType, D86)) return VALVARIABasicScreensResource.TextD86;
            if (string.Equals(curveType, D2887)) return VALVARIABasicScreensResource.TextD2887;
            if (string.Equals(curveType, D1160)) return VALVARIABasicScreensResource.TextD1160;
            return curveType;
        }

        #endregion
    }
}
