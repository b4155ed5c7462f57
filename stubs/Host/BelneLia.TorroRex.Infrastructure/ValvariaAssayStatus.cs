// Stand-in for the host's states of an assay.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The state of an assay's characterization.
    /// </summary>
    public enum ValvariaAssayStatus
    {
        ValvariaAssayInputOnly,
        ValvariaAssayInputChanged,
        ValvariaAssayCharacterized,
        ValvariaAssayCharacterizationFailed,
        ValvariaAssayCharacterizationRecommended,
        ValvariaAssayInvalidFluidPackage
    }
}
