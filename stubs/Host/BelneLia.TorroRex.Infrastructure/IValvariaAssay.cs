// Stand-in for the host's assay model interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// An assay: its name and its characterization table (cuts by properties).
    /// </summary>
    public interface IValvariaAssay
    {
        /// <summary>
        /// The assay's name.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The cut property values of the assay.
        /// </summary>
        IValvariaPropertiesForCutsTable Characterization { get; }
    }
}
