// Stand-in for the host's assay calculation engine interface: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The assay calculation engine.
    /// </summary>
    public interface IValvariaCalculateAssay
    {
        /// <summary>
        /// Fits a curve through the points (x, y) and gives its values at the working points;
        /// false when no curve could be fitted.
        /// </summary>
        bool GenerateCurve(List<double> x, List<double> y, List<double> workingX, out List<double> result);

        /// <summary>
        /// Runs the molecular characterization of the assay: a regression of the parameters marked
        /// for it when MolChar.EnableRegression is set, an evaluation of the profile otherwise.
        /// </summary>
        void RunRegression(IValvariaAssay assay);

        /// <summary>
        /// Loads a molecular profile into the assay: a built-in profile by name, or a user profile
        /// file by path; false when the engine does not accept it.
        /// </summary>
        bool SetSelectedMolecularProfile(IValvariaAssay assay, string profile, bool isBuiltIn);

        /// <summary>
        /// Saves the assay's molecular profile to a file.
        /// </summary>
        void SaveSelectedMolecularProfile(IValvariaAssay assay, string fileName);

        /// <summary>
        /// Recharacterizes the assay with its flash data (FlashAssay's bulk values and
        /// distillation points).
        /// </summary>
        void FlashAssay(IValvariaAssay assay);

        /// <summary>
        /// Looks up the molecular profile that fits the assay and loads it.
        /// </summary>
        void FindProfforAssay(IValvariaAssay assay);
    }
}
