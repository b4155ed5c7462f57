// Stand-in for the host's FT-ICR data of one cut and one ionisation mode: the members the module
// calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// FT-ICR data of one cut in one mode (APPI, ESI+ or ESI-): per-peak maps and per-class
    /// distributions.
    /// </summary>
    public interface IValvariaAssayMCAdvDataFTICR
    {
        /// <summary>
        /// Theoretical mass by peak id.
        /// </summary>
        Dictionary<int, double> T_Mass { get; }

        /// <summary>
        /// Intensity by peak id.
        /// </summary>
        Dictionary<int, double> Intensity { get; }

        /// <summary>
        /// Intensity times mass by peak id.
        /// </summary>
        Dictionary<int, double> Int_Mass { get; }

        /// <summary>
        /// Kendrick mass defect by peak id.
        /// </summary>
        Dictionary<int, double> Kmd { get; }

        /// <summary>
        /// Class name (or names joined by '|') by peak id.
        /// </summary>
        Dictionary<int, string> Class { get; }

        /// <summary>
        /// Peak type by peak id.
        /// </summary>
        Dictionary<int, int> Type { get; }

        /// <summary>
        /// Carbon number by peak id.
        /// </summary>
        Dictionary<int, int> C_Num { get; }

        /// <summary>
        /// Double bond equivalent by peak id.
        /// </summary>
        Dictionary<int, int> DBE { get; }

        /// <summary>
        /// Plot point size by peak id.
        /// </summary>
        Dictionary<int, double> PointSize { get; }

        /// <summary>
        /// Hydrogen count by peak id.
        /// </summary>
        Dictionary<int, int> H_Num { get; }

        /// <summary>
        /// Nitrogen count by peak id.
        /// </summary>
        Dictionary<int, int> N_Num { get; }

        /// <summary>
        /// Oxygen count by peak id.
        /// </summary>
        Dictionary<int, int> O_Num { get; }

        /// <summary>
        /// Sulfur count by peak id.
        /// </summary>
        Dictionary<int, int> S_Num { get; }

        /// <summary>
        /// Carbon-13 count by peak id.
        /// </summary>
        Dictionary<int, int> C13_Num { get; }

        /// <summary>
        /// Sulfur-34 count by peak id.
        /// </summary>
        Dictionary<int, int> S34_Num { get; }

        /// <summary>
        /// Mole (signal) distribution by class, each grid [carbon number, DBE] summing to 1.
        /// </summary>
        Dictionary<string, double[,]> MolClassDictionary { get; }

        /// <summary>
        /// Mass distribution by class, each grid [carbon number, DBE] summing to 1.
        /// </summary>
        Dictionary<string, double[,]> MassClassDictionary { get; }

        /// <summary>
        /// Reciprocal molecular weight by class, each grid [carbon number, DBE].
        /// </summary>
        Dictionary<string, double[,]> MolecularWeightDictionary { get; }

        /// <summary>
        /// Each class's share of the whole signal; the shares sum to 1.
        /// </summary>
        Dictionary<string, double> SignalClassDictionary { get; }
    }
}
