// Stand-in for the host's back blending data of an assay: holds its four tables.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The streams of a back blending assay.
    /// </summary>
    public class VALVARIABackBlend : IValvariaBackBlend
    {
        /// <summary>
        /// The light stream's raw data.
        /// </summary>
        public IValvariaPropertiesForCutsTable LightStreamRaw { get; } = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The light stream's table.
        /// </summary>
        public IValvariaPropertiesForCutsTable LightStreamTable { get; } = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The heavy stream's raw data.
        /// </summary>
        public IValvariaPropertiesForCutsTable HeavyStreamRaw { get; } = new VALVARIAPropertiesForCutsTable();

        /// <summary>
        /// The heavy stream's table.
        /// </summary>
        public IValvariaPropertiesForCutsTable HeavyStreamTable { get; } = new VALVARIAPropertiesForCutsTable();
    }
}
