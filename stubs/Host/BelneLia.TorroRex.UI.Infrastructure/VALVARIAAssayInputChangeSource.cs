// Stand-in for the host's kinds of source of an assay input change.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Where a change of an assay's input was made.
    /// </summary>
    public enum VALVARIAAssayInputChangeSource
    {
        /// <summary>Not said.</summary>
        VALVARIAAssayChangeSourceNone,
        /// <summary>On an input screen.</summary>
        VALVARIAAssayChangeSourceScreen
    }
}
