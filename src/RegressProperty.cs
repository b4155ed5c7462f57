/*
 * Decides which assay property names regression supports, what default standard deviation a
 * property gets, and which table of an assay holds a property. IsSupport is the filter:
 * GetAllSupportedMCPropertyNameList scans the "Input" raw-data cut, then component data, then
 * distillation data, and collects each supported name once, in first-seen order.
 * GetCutTableContainsTheProperty searches the same three tables in the same order and returns the
 * first one holding the name. DefaultStdDevValue stands alone and gives 1.0 to any name it does
 * not list. All members are static and share no state.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Holds only static methods and no fields, so calls are independent of each other.
    /// </summary>
    class RegressProperty
    {
        #region Static Methods

        /// <summary>
        /// Is Support
        /// </summary>
        /// <param name="propName"></param>
        /// <returns></returns>
        public static bool IsSupport(string propName)
        {
            // Matching is exact and case-sensitive, so "rvp" returns false. Some names that
            // DefaultStdDevValue lists, such as "LiquidDensity" or "Watson K", are absent here and
            // count as unsupported.
            switch (propName)
            {
                case "CutYieldByVol":
                case "CutYieldByWt":
                case "CutYieldByMol":
                case "StdLiquidDensity":
                case "MolecularWeight":
                case "KinematicViscosity":
                case "SulfurByWt":
                case "AromByVol":
                case "AromByWt":
                case "NaphthenesByVol":
                case "NaphthenesByWt":
                case "ParaffinsByVol":
                case "ParaffinsByWt":
                case "RVP":
                case "TVP":
                case "CarbonByWt":
                case "HydrogenByWt":
                case "CtoHRatioByWt":
                case "ThiophenesByVol":
                case "ThiophenesByWt":
                case "TotalAcidNumber":
                case "WaxContent":
                case "N+2A":
                case "BasicNitrogenByWt":
                case "NitrogenByWt":
                case "SulfideByWt":
                case "NaphthalenesByVol":
                case "NaphthalenesByWt":
                case "nParaffinsByVol":
                case "nParaffinsByWt":
                case "isoParaffinsByVol":
                case "isoParaffinsByWt":
                case "GrossHeatingValue":
                case "NetHeatingValue":
                case "RONClear":
                case "MONClear":
                case "CetaneNumber":
                case "VanadiumByWt":
                case "NickelByWt":

                // The detailed per-ring and per-type entries from here down get the same true
                // result as the bulk properties above.
                case "Arom-1RingByWt":
                case "Arom-2RingByWt":
                case "Arom-3RingByWt":
                case "Arom-4RingByWt":
                case "Arom-4+RingByWt":
                case "AromaticCarbon_Ca":
                case "C13-NMR-AromaticCarbon_Ca":
                case "C13-NMR-IsoparaffinicCarbon_Cip":
                case "C13-NMR-NaphthenicCarbon_Cn":
                case "C13-NMR-NparaffinicCarbon_Cnp":
                case "C13-NMR-ParaffinicCarbon_Ctp":
                case "BasicNitrogenRing-0A0NByWt":
                case "BasicNitrogenRing-1NByWt":
                case "BasicNitrogenRing-1AByWt":
                case "BasicNitrogenRing-1A1NByWt":
                case "BasicNitrogenRing-2AByWt":
                case "BasicNitrogenRing-2NByWt":
                case "BasicNitrogenRing-2A1NByWt":
                case "BasicNitrogenRing-1A2NByWt":
                case "BasicNitrogenRing-3AByWt":
                case "BasicNitrogenRing-3NByWt":
                case "BasicNitrogenRing-2A1+NByWt":
                case "BasicNitrogenRing-1A2+NByWt":
                case "BasicNitrogenRing-3+AByWt":
                case "BasicNitrogenRing-0A3+NByWt":
                case "Thiophenes-0A0NByWt":
                case "Thiophenes-1AByWt":
                case "Thiophenes-1NByWt":
                case "Thiophenes-1A1NByWt":
                case "Thiophenes-2AByWt":
                case "Thiophenes-2NByWt":
                case "Thiophenes-2A1NByWt":
                case "Thiophenes-1A2NByWt":
                case "Thiophenes-3AByWt":
                case "Thiophenes-3NByWt":
                case "Thiophenes-1A2+NByWt":
                case "Thiophenes-2A1+NByWt":
                case "Thiophenes-3+AByWt":
                case "Thiophenes-0A3+NByWt":
                case "NaphthenicCarbon_Cn":
                case "Naphthenes-1RingByWt":
                case "Naphthenes-2RingByWt":
                case "Naphthenes-3RingByWt":
                case "Naphthenes-4RingByWt":
                case "Naphthenes-4+RingByWt":
                case "HydroArom-1A1NByWt":
                case "HydroArom-1A2NByWt":
                case "HydroArom-1A3NByWt":
                case "HydroArom-Naphthalene1NByWt":
                case "HydroArom-FluoreneByWt":
                case "HydroArom-2A2NByWt":
                case "HydroArom-3A1NByWt":
                case "HydroArom-1A3+NByWt":
                case "HydroArom-2A2+NByWt":
                case "HydroArom-3A1+NByWt":
                case "HydroArom-3+AByWt":
                case "NeutralNitrogen-0A0NByWt":
                case "NeutralNitrogen-1AByWt":
                case "NeutralNitrogen-2AByWt":
                case "NeutralNitrogen-3AByWt":
                case "NeutralNitrogen-1NByWt":
                case "NeutralNitrogen-2NByWt":
                case "NeutralNitrogen-3NByWt":
                case "NeutralNitrogen-1A1NByWt":
                case "NeutralNitrogen-2A1NByWt":
                case "NeutralNitrogen-1A2NByWt":
                case "NeutralNitrogen-2A1+NByWt":
                case "NeutralNitrogen-1A2+NByWt":
                case "NeutralNitrogen-3+AByWt":
                case "NeutralNitrogen-0A3+NByWt":
                case "DiAromByWt":
                case "DiAromByVol":
                case "MonoAromByVol":
                case "MonoAromByWt":
                case "PolyAromByVol":
                case "PolyAromByWt":
                case "TriAromByVol":
                case "TriAromByWt":
                case "OlefinsByVol":
                case "OlefinsByWt":
                    return true;
                // The whole-composition names form their own group but return the same true.
                case "MassComposition":
                case "VolumeComposition":    
                    return true;
                // These names are matched literally, spaces and "@" included, so any other
                // spelling of them is rejected.
                case "Distillation Mass @ X Pct":
                case "Distillation Vol @ X Pct":
                    return true;
                // Any other name, including null or empty, is unsupported.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Get the default std dev
        /// </summary>
        /// <param name="propName"></param>
        /// <returns></returns>
        public static double DefaultStdDevValue(string propName)
        {
            // Starting at 1.0 means any name not matched below, including null, returns 1.0.
            double stdValue = 1.0;
            switch (propName)
            {
                // For example "MolecularWeight" returns 0.1, and "RVP" in the next group returns
                // 10.0.
                case "StdLiquidDensity":
                case "LiquidDensity":
                case "SpecificVolume":
                case "MolecularWeight":
                    stdValue = 0.1;
                    break;
                case "RVP":
                case "TVP":
                case "KinematicViscosity":
                case "DynamicViscosity":
                case "WaxContent":
                    stdValue = 10.0;
                    break;
                // The check does not depend on IsSupport, so names that IsSupport rejects, such as
                // "C5Mass" or "RefractIdx", still get 3.0 here.
                case "ParaffinsByVol":
                case "ParaffinsByWt":
                case "AromByVol":
                case "AromByWt":
                case "NaphthenesByVol":
                case "NaphthenesByWt":
                case "CarbonByWt":
                case "HydrogenByWt":
                case "CtoHRatioByWt":
                case "ThiophenesByVol":
                case "ThiophenesByWt":
                case "C5Mass":
                case "C5Vol":
                case "N+2A":
                case "N+A":
                case "ConradsonCarbonByWt":
                case "SulfideByWt":
                case "nC7ByWt":
                case "MicroCarbonResidueByWt":
                case "NaphthenicAcidByWt":
                case "NaphthenicAcidByVol":
                case "SaturatesByVol":
                case "SaturatesByWt":
                case "RefractIdx":
                case "NaphthalenesByVol":
                case "NaphthalenesByWt":
                case "nParaffinsByVol":
                case "nParaffinsByWt":
                case "isoParaffinsByVol":
                case "isoParaffinsByWt":
                case "MercaptanSulfurByWt":
                case "RamsCarbonResidueByWt":
                case "AromaticityFactor":
                case "BasicNitrogenByWt":
                case "NitrogenByWt":
                case "TotalAcidNumber":
                case "OlefinsByVol":
                case "OlefinsByWt":
                    stdValue = 3.0;
                    break;
                // This group and the other 1.0 groups below set the same value as the starting
                // default, so they return what an unlisted name would.
                case "Watson K":
                case "SulfurByWt":
                case "CentroidBoilTemp":
                case "GrossHeatingValue":
                case "NetHeatingValue":
                    stdValue = 1.0;
                    break;
                // For example "RONClear" returns 5.0.
                case "RONClear":
                case "MONClear":
                case "AnilinePoint":
                case "AnilineGravityProduct":
                case "DieselIndex":
                    stdValue = 5.0;
                    break;
                case "NickelByWt":
                case "VanadiumByWt":
                    stdValue = 1.0;
                    break;
                case "MassComposition":
                case "VolumeComposition":
                case "MoleComposition":
                    // The int literal 1 is converted to the double 1.0.
                    stdValue = 1;
                    break;
                case "Distillation Mass @ X Pct":
                case "Distillation Vol @ X Pct":
                    stdValue = 1.0;
                    break;
            }

            return stdValue;
        }

        /// <summary>
        /// Get all the supported property inside the assay
        /// </summary>
        /// <returns></returns>
        public static List<string> GetAllSupportedMCPropertyNameList(IValvariaAssay assay)
        {
            // Contains on a List keeps the result free of duplicates in first-seen order, at the
            // cost of a linear search for each property.
            List<string> propNameList = new List<string>();

            // The assay and its namedRawDataCuts must be non-null; a null "Input" cut or null
            // Properties only skips this table.
            if (assay.namedRawDataCuts["Input"] != null && assay.namedRawDataCuts["Input"].Properties != null)
            {
                foreach (IValvariaPropertyInstance prop in assay.namedRawDataCuts["Input"].Properties.PropertyInstances)
                {
                    // Unsupported names are dropped before the duplicate check, so the list holds
                    // only names IsSupport accepts.
                    if (!IsSupport(prop.Property.Name))
                        continue;

                    // A name already taken is skipped; if "RVP" appears in both the Input cut and
                    // component data, it is added once, at its Input position.
                    if (propNameList.Contains(prop.Property.Name))
                        continue;

                    propNameList.Add(prop.Property.Name);
                }
            }

            // Component data is scanned second and adds only names the Input cut did not supply.
            if (assay.ComponentData != null && assay.ComponentData.Properties != null)
            {
                foreach (IValvariaPropertyInstance prop in assay.ComponentData.Properties.PropertyInstances)
                {
                    if (!IsSupport(prop.Property.Name))
                        continue;

                    if (propNameList.Contains(prop.Property.Name))
                        continue;

                    propNameList.Add(prop.Property.Name);
                }
            }

            // Distillation data is scanned last under the same two rules.
            if (assay.DistillationData != null && assay.DistillationData.Properties != null)
            {
                foreach (IValvariaPropertyInstance prop in assay.DistillationData.Properties.PropertyInstances)
                {
                    if (!IsSupport(prop.Property.Name))
                        continue;

                    if (propNameList.Contains(prop.Property.Name))
                        continue;

                    propNameList.Add(prop.Property.Name);
                }
            }

            // An assay whose tables are null or hold no supported property yields an empty list
            // rather than null.
            return propNameList;
        }

        /// <summary>
        /// Get cut table contains the property
        /// </summary>
        /// <param name="assay"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public static IValvariaPropertiesForCutsTable GetCutTableContainsTheProperty(IValvariaAssay assay, String propertyName)
        {
            // string.Equals compares ordinally and case-sensitively, and no IsSupport filter
            // applies here, so any property name can be found.
            if (assay.namedRawDataCuts["Input"] != null && assay.namedRawDataCuts["Input"].Properties != null)
            {
                foreach (IValvariaPropertyInstance prop in assay.namedRawDataCuts["Input"].Properties.PropertyInstances)
                {
                    if(string.Equals(prop.Property.Name, propertyName))
                    {
                        // Returns the whole table on the first match; the search order Input,
                        // component, distillation decides which table wins when several hold the
                        // name.
                        return assay.namedRawDataCuts["Input"];
                    }
                }
            }
            if (assay.ComponentData != null && assay.ComponentData.Properties != null)
            {
                foreach (IValvariaPropertyInstance prop in assay.ComponentData.Properties.PropertyInstances)
                {
                    if (string.Equals(prop.Property.Name, propertyName))
                    {
                        return assay.ComponentData;
                    }
                }
            }
            if (assay.DistillationData != null && assay.DistillationData.Properties != null)
            {
                foreach (IValvariaPropertyInstance prop in assay.DistillationData.Properties.PropertyInstances)
                {
                    if (string.Equals(prop.Property.Name, propertyName))
                    {
                        return assay.DistillationData;
                    }
                }
            }

            // Null means none of the three tables holds the name, so callers must check for it.
            return null;
        }

        #endregion
    }
}
