using System.Collections.Generic;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The petroleum property names of the simulator's .inp files (PROP-NAME, BULK-PROP,
    /// PROP-CURVE) and the assay properties they are written from. The .inp export writes only
    /// properties whose name is a value here, under the key.
    /// </summary>
    public static class PlusPropAndAAMPropMap
    {
        /// <summary>
        /// The .inp property name by the assay property name it is written from.
        /// </summary>
        public static readonly Dictionary<string, string> PlusPropAndAAMPropMapDic = new Dictionary<string, string>()
        {
            { "SULFUR", "SulfurByWt" },
            { "MERCAPTAN", "MercaptanSulfurByWt" },
            { "NITROGEN", "NitrogenByWt" },
            { "BASIC-NITROGEN", "BasicNitrogenByWt" },
            { "HYDROGEN", "HydrogenByWt" },
            { "CARBON", "CarbonByWt" },
            { "NICKEL", "NickelByWt" },
            { "VANADIUM", "VanadiumByWt" },
            { "ACIDITY", "TotalAcidNumber" },
            { "CCR", "MicroCarbonResidueByWt" },
            { "RAMSBOTTOM", "RamsCarbonResidueByWt" },
            { "WAX", "WaxContent" },
            { "PARAFFIN", "ParaffinsByVol" },
            { "NAPHTHENE", "NaphthenesByVol" },
            { "AROMATIC", "AromaticCarbon_Ca" },
            { "ANILINE-PT", "AnilinePoint" },
            { "POUR-PT", "PourPoint" },
            { "SMOKE-PT", "SmokePt" },
            { "PENETRATION", "Penetration" },
            { "RON", "RONClear" },
            { "MON", "MONClear" },
            { "MW", "MolecularWeight" },
            { "KVISC", "KinematicViscosity" }
        };
    }
}
