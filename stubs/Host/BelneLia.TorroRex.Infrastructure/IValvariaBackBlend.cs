// Stand-in for the host's back blending data of an assay: its light and heavy streams.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The streams of a back blending assay.
    /// </summary>
    public interface IValvariaBackBlend
    {
        /// <summary>
        /// The light stream's raw data.
        /// </summary>
        IValvariaPropertiesForCutsTable LightStreamRaw { get; }

        /// <summary>
        /// The light stream's table.
        /// </summary>
        IValvariaPropertiesForCutsTable LightStreamTable { get; }

        /// <summary>
        /// The heavy stream's raw data.
        /// </summary>
        IValvariaPropertiesForCutsTable HeavyStreamRaw { get; }

        /// <summary>
        /// The heavy stream's table.
        /// </summary>
        IValvariaPropertiesForCutsTable HeavyStreamTable { get; }
    }
}
