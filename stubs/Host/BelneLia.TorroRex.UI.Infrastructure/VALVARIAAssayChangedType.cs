// Stand-in for the host's kinds of assay change.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// What changed about the assays.
    /// </summary>
    public enum VALVARIAAssayChangedType
    {
        AddAssay
    }
}
