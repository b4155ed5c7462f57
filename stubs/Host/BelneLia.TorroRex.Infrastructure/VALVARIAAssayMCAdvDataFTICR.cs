// Stand-in for the host's FT-ICR data of one cut and one ionisation mode: a plain holder of what
// callers set and read.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain holder of FT-ICR data of one cut in one mode.
    /// </summary>
    public class VALVARIAAssayMCAdvDataFTICR : IValvariaAssayMCAdvDataFTICR
    {
        /// <summary>
        /// Theoretical mass by peak id.
        /// </summary>
        public Dictionary<int, double> T_Mass { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Intensity by peak id.
        /// </summary>
        public Dictionary<int, double> Intensity { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Intensity times mass by peak id.
        /// </summary>
        public Dictionary<int, double> Int_Mass { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Kendrick mass defect by peak id.
        /// </summary>
        public Dictionary<int, double> Kmd { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Class name (or names joined by '|') by peak id.
        /// </summary>
        public Dictionary<int, string> Class { get; } = new Dictionary<int, string>();

        /// <summary>
        /// Peak type by peak id.
        /// </summary>
        public Dictionary<int, int> Type { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Carbon number by peak id.
        /// </summary>
        public Dictionary<int, int> C_Num { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Double bond equivalent by peak id.
        /// </summary>
        public Dictionary<int, int> DBE { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Plot point size by peak id.
        /// </summary>
        public Dictionary<int, double> PointSize { get; } = new Dictionary<int, double>();

        /// <summary>
        /// Hydrogen count by peak id.
        /// </summary>
        public Dictionary<int, int> H_Num { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Nitrogen count by peak id.
        /// </summary>
        public Dictionary<int, int> N_Num { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Oxygen count by peak id.
        /// </summary>
        public Dictionary<int, int> O_Num { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Sulfur count by peak id.
        /// </summary>
        public Dictionary<int, int> S_Num { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Carbon-13 count by peak id.
        /// </summary>
        public Dictionary<int, int> C13_Num { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Sulfur-34 count by peak id.
        /// </summary>
        public Dictionary<int, int> S34_Num { get; } = new Dictionary<int, int>();

        /// <summary>
        /// Mole (signal) distribution by class, each grid [carbon number, DBE] summing to 1.
        /// </summary>
        public Dictionary<string, double[,]> MolClassDictionary { get; } = new Dictionary<string, double[,]>();

        /// <summary>
        /// Mass distribution by class, each grid [carbon number, DBE] summing to 1.
        /// </summary>
        public Dictionary<string, double[,]> MassClassDictionary { get; } = new Dictionary<string, double[,]>();

        /// <summary>
        /// Reciprocal molecular weight by class, each grid [carbon number, DBE].
        /// </summary>
        public Dictionary<string, double[,]> MolecularWeightDictionary { get; } = new Dictionary<string, double[,]>();

        /// <summary>
        /// Each class's share of the whole signal; the shares sum to 1.
        /// </summary>
        public Dictionary<string, double> SignalClassDictionary { get; } = new Dictionary<string, double>();
    }
}
