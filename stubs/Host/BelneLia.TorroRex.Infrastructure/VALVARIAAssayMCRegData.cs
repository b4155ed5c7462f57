// Stand-in for the host's regression data entry: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain regression data entry.
    /// </summary>
    public class VALVARIAAssayMCRegData : IValvariaAssayMCRegData
    {
        /// <summary>
        /// The property's name.
        /// </summary>
        public string MCRegDataName { get; set; }

        /// <summary>
        /// The standard deviation, in percent.
        /// </summary>
        public double MCRegStdDev { get; set; }
    }
}
