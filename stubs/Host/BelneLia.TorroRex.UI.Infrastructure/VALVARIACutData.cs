// Stand-in for the host's description of a cut added or changed in a grid: a plain holder of what
// callers set and read.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A cut as typed in a grid: its name, its bounds as typed (in the grid's temperature unit, or
    /// "IBP" / "FBP") and the grid column it is in.
    /// </summary>
    public class VALVARIACutData
    {
        /// <summary>
        /// The cut's name.
        /// </summary>
        public string CutName { get; set; }

        /// <summary>
        /// The lower bound as typed.
        /// </summary>
        public string LowerTemplerature { get; set; }

        /// <summary>
        /// The upper bound as typed.
        /// </summary>
        public string UpperTemperature { get; set; }

        /// <summary>
        /// The grid column of the cut.
        /// </summary>
        public int ColIndex { get; set; }
    }
}
