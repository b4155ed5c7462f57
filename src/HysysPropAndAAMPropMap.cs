using System.Collections.Generic;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The property labels of the planning CSV files and the assay properties they are written
    /// from. A property with no label of its own in the exported table is written under the key
    /// whose value is its name.
    /// </summary>
    public static class HysysPropAndAAMPropMap
    {
        /// <summary>
        /// The CSV label by the assay property name it is written from.
        /// </summary>
        public static readonly Dictionary<string, string> HysysPropAndAAMPropMapDic = new Dictionary<string, string>()
        {
            { "Std Liquid Density", "StdLiquidDensity" },
            { "Sulfur Wt Pct", "SulfurByWt" },
            { "Mercaptan Sulfur Wt Pct", "MercaptanSulfurByWt" },
            { "Nitrogen Wt Pct", "NitrogenByWt" },
            { "Basic Nitrogen Wt Pct", "BasicNitrogenByWt" },
            { "Hydrogen Wt Pct", "HydrogenByWt" },
            { "Carbon Wt Pct", "CarbonByWt" },
            { "Nickel Wt Pct", "NickelByWt" },
            { "Vanadium Wt Pct", "VanadiumByWt" },
            { "Total Acid Number", "TotalAcidNumber" },
            { "Micro Carbon Residue Wt Pct", "MicroCarbonResidueByWt" },
            { "Ramsbottom Carbon Residue Wt Pct", "RamsCarbonResidueByWt" },
            { "Wax Content", "WaxContent" },
            { "Pn Vol Pct", "nParaffinsByVol" },
            { "Pn Wt Pct", "nParaffinsByWt" },
            { "Naphthenes Vol Pct", "NaphthenesByVol" },
            { "Naphthenes Wt Pct", "NaphthenesByWt" },
            { "Paraffins Vol Pct", "ParaffinsByVol" },
            { "Paraffins Wt Pct", "ParaffinsByWt" },
            { "Aniline Point", "AnilinePoint" },
            { "Pour Point", "PourPoint" },
            { "Smoke Point", "SmokePt" },
            { "Research Octane Number", "RONClear" },
            { "Motor Octane Number", "MONClear" },
            { "Molecular Weight", "MolecularWeight" },
            { "Kinematic Viscosity", "KinematicViscosity" }
        };
    }
}
