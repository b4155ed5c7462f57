// Stand-in for the host's keys of the screens in its screen factory catalog.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The keys the screens are registered and opened under.
    /// </summary>
    public static class VALVARIAScreenFactoryKeys
    {
        /// <summary>
        /// The screen that imports assays from an Excel workbook.
        /// </summary>
        public const string ImportAssayScreenFactory = "ImportAssayScreenFactory";

        /// <summary>
        /// The screen registered under "AssaysScreenFactory".
        /// </summary>
        public const string AssaysScreenFactory = "AssaysScreenFactory";

        /// <summary>
        /// The screen registered under "BlendAssayScreenFactory".
        /// </summary>
        public const string BlendAssayScreenFactory = "BlendAssayScreenFactory";

        /// <summary>
        /// The screen registered under "BlendScreenFactory".
        /// </summary>
        public const string BlendScreenFactory = "BlendScreenFactory";

        /// <summary>
        /// The screen registered under "CaseScreenFactory".
        /// </summary>
        public const string CaseScreenFactory = "CaseScreenFactory";

        /// <summary>
        /// The screen registered under "CharacterizationDataScreenFactory".
        /// </summary>
        public const string CharacterizationDataScreenFactory = "CharacterizationDataScreenFactory";

        /// <summary>
        /// The screen registered under "InputSummaryScreenFactory".
        /// </summary>
        public const string InputSummaryScreenFactory = "InputSummaryScreenFactory";

        /// <summary>
        /// The screen registered under "AssayScreenFactory".
        /// </summary>
        public const string AssayScreenFactory = "AssayScreenFactory";

        /// <summary>
        /// The screen registered under "VALVARIAPropertyManagerScreenFactory".
        /// </summary>
        public const string VALVARIAPropertyManagerScreenFactory = "VALVARIAPropertyManagerScreenFactory";
    }
}
