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
    }
}
