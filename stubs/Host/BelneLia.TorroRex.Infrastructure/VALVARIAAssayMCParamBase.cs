// Stand-in for the host's molecular characterization parameter: a plain holder of what callers set
// and read; the value counts as valid when it lies within its bounds.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain molecular characterization parameter.
    /// </summary>
    public class VALVARIAAssayMCParamBase : IValvariaAssayMCParamBase
    {
        /// <summary>
        /// The value that marks an unset parameter (the host's FEMPTY).
        /// </summary>
        private const double EmptyValue = -1.0e20;

        /// <summary>
        /// The class the parameter belongs to.
        /// </summary>
        public string MCClassName { get; set; }

        /// <summary>
        /// The parameter's name.
        /// </summary>
        public string MCParamName { get; set; }

        /// <summary>
        /// The parameter's value; unset until given.
        /// </summary>
        public double MCParamValue { get; set; } = EmptyValue;

        /// <summary>
        /// How the value came about.
        /// </summary>
        public int MCParamStatus { get; set; }

        /// <summary>
        /// Whether the regression may change the value.
        /// </summary>
        public bool MCToBeRegressed { get; set; }

        /// <summary>
        /// The smallest value allowed.
        /// </summary>
        public double LowerBound { get; set; }

        /// <summary>
        /// The largest value allowed.
        /// </summary>
        public double UpperBound { get; set; } = double.MaxValue;

        /// <summary>
        /// Whether the value lies within its bounds.
        /// </summary>
        public bool IsValueValid
        {
            get { return MCParamValue >= LowerBound && MCParamValue <= UpperBound; }
        }
    }
}
