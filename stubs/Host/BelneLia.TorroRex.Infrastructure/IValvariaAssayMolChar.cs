// Stand-in for the host's molecular characterization data of an assay: the members the module
// calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// An assay's molecular characterization data.
    /// </summary>
    public interface IValvariaAssayMolChar
    {
        /// <summary>
        /// The advanced analytical data (FT-ICR, GC-FI-ToF) by cut number.
        /// </summary>
        IList<IValvariaAssayMCAdvData> ListMCAdvData { get; }

        /// <summary>
        /// The class weights, one per molecule class.
        /// </summary>
        List<IValvariaAssayMCParamBase> ListClassWeight { get; }

        /// <summary>
        /// The viscosity parameters.
        /// </summary>
        List<IValvariaAssayMCParamBase> ListViscosity { get; }

        /// <summary>
        /// The molecular distributions of all classes.
        /// </summary>
        List<IValvariaAssayMCMolDist> ListMolDistribution { get; }

        /// <summary>
        /// The properties the regression fits, by property name.
        /// </summary>
        Dictionary<string, IValvariaAssayMCRegData> ListRegData { get; }

        /// <summary>
        /// The group each molecule class belongs to, by class name.
        /// </summary>
        Dictionary<string, string> DicGroupName { get; }

        /// <summary>
        /// Per class name: average carbon number, boiling point and standard density, in SI.
        /// </summary>
        Dictionary<string, List<IValvariaPropertyValue>> DicAvgProperty { get; }

        /// <summary>
        /// Adds (or updates) a property the regression fits, with its standard deviation.
        /// </summary>
        void SetRegressionData(string propName, double stdDev);

        /// <summary>
        /// Whether the next run regresses (true) or only evaluates (false).
        /// </summary>
        bool EnableRegression { get; set; }

        /// <summary>
        /// Whether the molecular characterization input is complete.
        /// </summary>
        bool InputComplete { get; set; }

        /// <summary>
        /// The regression's state code as the engine and the screens set it; 1 when the last run
        /// converged.
        /// </summary>
        int RegStatusFlag { get; set; }

        /// <summary>
        /// The regression's state as text.
        /// </summary>
        string RegStatusText { get; set; }

        /// <summary>
        /// The regression's tolerance.
        /// </summary>
        double RegTol { get; set; }

        /// <summary>
        /// The regression's iteration limit.
        /// </summary>
        int RegMaxIter { get; set; }

        /// <summary>
        /// The sloppy (slack) value of the regression.
        /// </summary>
        double SloppyValue { get; set; }

        /// <summary>
        /// The iterations the last run took.
        /// </summary>
        int NumberOfIteration { get; set; }

        /// <summary>
        /// The objective function of the last run, as text.
        /// </summary>
        string ObjectiveFunction { get; set; }

        /// <summary>
        /// The weighted sum of squares left by the last run.
        /// </summary>
        double Residual { get; set; }

        /// <summary>
        /// The molecular library version the assay uses.
        /// </summary>
        string MCAssayVersion { get; set; }
    }
}
