// Stand-in for the host's regression data entry: a property the regression fits, with its
// standard deviation.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A property the molecular characterization regression fits.
    /// </summary>
    public interface IValvariaAssayMCRegData
    {
        /// <summary>
        /// The property's name.
        /// </summary>
        string MCRegDataName { get; set; }

        /// <summary>
        /// The standard deviation, in percent.
        /// </summary>
        double MCRegStdDev { get; set; }
    }
}
