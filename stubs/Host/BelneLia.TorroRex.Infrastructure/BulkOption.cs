// Stand-in for the host's choices of how a property of an assay is matched in characterization.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// How a property is matched: by cut values, by both, or by the bulk (whole-crude) value.
    /// </summary>
    public enum BulkOption
    {
        /// <summary>
        /// Match the cut values.
        /// </summary>
        Cut,

        /// <summary>
        /// Match the cut values and the bulk value.
        /// </summary>
        Both,

        /// <summary>
        /// Match the bulk value.
        /// </summary>
        Bulk
    }
}
