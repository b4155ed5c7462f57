using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Maps the bases shown in the grids (Mass, Volume, Mole) to the engine's basis names stored
    /// in a cut's LightBasis ("mass", "volume", "mole"), and back.
    /// </summary>
    public static class Basis
    {
        #region Engine names

        /// <summary>
        /// The engine's name of the mass basis.
        /// </summary>
        public const string Mass = "mass";

        /// <summary>
        /// The engine's name of the volume basis.
        /// </summary>
        public const string Volume = "volume";

        /// <summary>
        /// The engine's name of the mole basis.
        /// </summary>
        public const string Mole = "mole";

        #endregion

        #region Conversions

        /// <summary>
        /// The engine's name of the basis shown as that text; empty for a text that names no
        /// basis.
        /// </summary>
        public static string DisplayTextToBasis(string displayText)
        {
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextMassBasis)) return Mass;
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextVolumeBasis)) return Volume;
            if (string.Equals(displayText, VALVARIABasicScreensResource.TextMoleBasis)) return Mole;
            return string.Empty;
        }

        /// <summary>
        /// The text shown for an engine's basis name; empty for an unknown name.
        /// </summary>
        public static string BasisToDisplayText(string basis)
        {
            if (string.Equals(basis, Mass)) return VALVARIABasicScreensResource.TextMassBasis;
            if (string.Equals(basis, Volume)) return VALVARIABasicScreensResource.TextVolumeBasis;
            if (string.Equals(basis, Mole)) return VALVARIABasicScreensResource.TextMoleBasis;
            return string.Empty;
        }

        #endregion
    }
}
