// Stand-in for the host's places a change of the properties shown for an assay comes from.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Where a change of an assay's shown properties was made.
    /// </summary>
    public enum VALVARIASingleAssayPropertyChangeSourceEnum
    {
        /// <summary>The check boxes of the inspect table.</summary>
        FromInspectTableCheckbox,

        /// <summary>The characterization output table.</summary>
        FromCharacteriastionOutput
    }
}
