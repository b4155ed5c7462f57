// Stand-in for the host's molecular characterization parameter (a class weight, a viscosity
// parameter or a distribution parameter): the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// One molecular characterization parameter with its bounds and regression flag.
    /// </summary>
    public interface IValvariaAssayMCParamBase
    {
        /// <summary>
        /// The class the parameter belongs to.
        /// </summary>
        string MCClassName { get; set; }

        /// <summary>
        /// The parameter's name, such as a class name for a class weight or "k2" for viscosity.
        /// </summary>
        string MCParamName { get; set; }

        /// <summary>
        /// The parameter's value; FEMPTY when unset.
        /// </summary>
        double MCParamValue { get; set; }

        /// <summary>
        /// How the value came about: 0 as loaded, 1 entered by the user, 2 regressed.
        /// </summary>
        int MCParamStatus { get; set; }

        /// <summary>
        /// Whether the regression may change the value.
        /// </summary>
        bool MCToBeRegressed { get; set; }

        /// <summary>
        /// The smallest value allowed.
        /// </summary>
        double LowerBound { get; set; }

        /// <summary>
        /// The largest value allowed.
        /// </summary>
        double UpperBound { get; set; }

        /// <summary>
        /// Whether the value lies within its bounds.
        /// </summary>
        bool IsValueValid { get; }
    }
}
