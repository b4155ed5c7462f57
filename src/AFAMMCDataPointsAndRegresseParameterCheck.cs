using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Weighs the data points the regression has against the parameters it is to regress. A
    /// property's data points are its numeric values in the assay's Input table, counted only while
    /// the property is checked for regression (in MolChar.ListRegData). Each property informs
    /// certain molecule classes; a class's parameters may be regressed only while the points of
    /// its properties outnumber its regressed parameters (class weight and distribution
    /// parameters). Bulk (general) properties inform the hydrocarbon classes, kinematic viscosity
    /// the viscosity parameters.
    /// </summary>
    public static class AFAMMCDataPointsAndRegresseParameterCheck
    {
        #region Property and class tables

        /// <summary>
        /// The hydrocarbon classes, informed by the general properties.
        /// </summary>
        private static readonly string[] _hydrocarbonClasses = { "Paraffins [HC]", "Naphthenes [HC]", "Aromatics [HC]" };

        /// <summary>
        /// The classes each specific property informs.
        /// </summary>
        private static readonly Dictionary<string, string[]> _propertyClasses = new Dictionary<string, string[]>
        {
            { "MercaptanSulfurByWt", new[] { "Mercaptans [S1]" } },
            { "SulfideByWt", new[] { "Sulfoxide [SOx]" } },
            { "ThiophenesByVol", new[] { "Thiophene/Sulfide [S1]" } },
            { "ThiophenesByWt", new[] { "Thiophene/Sulfide [S1]" } },
            { "SulfurByWt", new[] { "Mercaptans [S1]", "Thiophene/Sulfide [S1]", "Sulfoxide [SOx]" } },
            { "BasicNitrogenByWt", new[] { "Basic Nitrogen [N1]", "Basic Nitrogen [N2]", "Basic Nitrogen/Oxygen [N1Ox]", "Basic Nitrogen/Sulfur [N1S1]" } },
            { "NitrogenByWt", new[] { "Neutral Nitrogen [N1]" } },
            { "NaphthenicAcidByVol", new[] { "Paraffinic Acids [O2]" } },
            { "NaphthenicAcidByWt", new[] { "Paraffinic Acids [O2]" } },
            { "TotalAcidNumber", new[] { "Phenols [O1]", "Aromatic Acids [O2]", "Paraffinic Acids [O2]" } },
            { "NickelByWt", new[] { "Nickel Porphyrins [Ni]" } },
            { "VanadiumByWt", new[] { "Vanadium Porphyrins [VO]" } }
        };

        /// <summary>
        /// The kind of each specific property; every other property is general.
        /// </summary>
        private static readonly Dictionary<string, MCPropertyClass> _specificProperties = new Dictionary<string, MCPropertyClass>
        {
            { "SulfurByWt", MCPropertyClass.Sulfur },
            { "MercaptanSulfurByWt", MCPropertyClass.Sulfur },
            { "SulfideByWt", MCPropertyClass.Sulfur },
            { "ThiophenesByVol", MCPropertyClass.Sulfur },
            { "ThiophenesByWt", MCPropertyClass.Sulfur },
            { "NitrogenByWt", MCPropertyClass.Nitrogen },
            { "BasicNitrogenByWt", MCPropertyClass.Nitrogen },
            { "NaphthenicAcidByVol", MCPropertyClass.Oxygen },
            { "NaphthenicAcidByWt", MCPropertyClass.Oxygen },
            { "TotalAcidNumber", MCPropertyClass.Oxygen },
            { "NickelByWt", MCPropertyClass.Metal },
            { "VanadiumByWt", MCPropertyClass.Metal },
            { "KinematicViscosity", MCPropertyClass.Viscosity },
            { "DynamicViscosity", MCPropertyClass.Viscosity }
        };

        #endregion

        #region Property kinds

        /// <summary>
        /// The kind of a regression property. The detailed ring and NMR properties of a class
        /// family count with that family ("Thiophenes-1AByWt" is sulfur, "BasicNitrogenRing-..." and
        /// "NeutralNitrogen-..." nitrogen); everything else not listed is general.
        /// </summary>
        public static MCPropertyClass GetPropertyClass(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return MCPropertyClass.General;
            }
            MCPropertyClass kind;
            if (_specificProperties.TryGetValue(propertyName, out kind))
            {
                return kind;
            }
            if (propertyName.StartsWith("Thiophenes-"))
            {
                return MCPropertyClass.Sulfur;
            }
            if (propertyName.StartsWith("BasicNitrogenRing-") || propertyName.StartsWith("NeutralNitrogen-"))
            {
                return MCPropertyClass.Nitrogen;
            }
            return MCPropertyClass.General;
        }

        /// <summary>
        /// Whether the class is one of the hydrocarbon classes.
        /// </summary>
        public static bool IsHydrocarbonClass(string className)
        {
            return _hydrocarbonClasses.Contains(className);
        }

        #endregion

        #region Data points

        /// <summary>
        /// Data points of mercaptan sulfur (MercaptanSulfurByWt).
        /// </summary>
        public static int GetMercaptaneSulfurPropertyDataPoints(IValvariaAssay assay)
        {
            return GetCheckedPropertyDataPoints(assay, "MercaptanSulfurByWt");
        }

        /// <summary>
        /// Data points of sulfide (SulfideByWt), which informs the sulfoxide class.
        /// </summary>
        public static int GetSulfoxidePropertyDataPoints(IValvariaAssay assay)
        {
            return GetCheckedPropertyDataPoints(assay, "SulfideByWt");
        }

        /// <summary>
        /// Data points of thiophenes (ThiophenesByVol and ThiophenesByWt).
        /// </summary>
        public static int GetThiopheneSulfidePropertyDataPoints(IValvariaAssay assay)
        {
            return GetCheckedPropertyDataPoints(assay, "ThiophenesByVol", "ThiophenesByWt");
        }

        /// <summary>
        /// Data points of basic nitrogen (BasicNitrogenByWt).
        /// </summary>
        public static int GetBasicNitrogenPropertyDataPoints(IValvariaAssay assay)
        {
            return GetCheckedPropertyDataPoints(assay, "BasicNitrogenByWt");
        }

        /// <summary>
        /// Data points of naphthenic acid (NaphthenicAcidByVol and NaphthenicAcidByWt).
        /// </summary>
        public static int GetNaphthenicAcidPropertyDataPoints(IValvariaAssay assay)
        {
            return GetCheckedPropertyDataPoints(assay, "NaphthenicAcidByVol", "NaphthenicAcidByWt");
        }

        /// <summary>
        /// Data points of kinematic viscosity, every reference temperature counted.
        /// </summary>
        public static int GetViscosityPropertyDataPoints(IValvariaAssay assay, IValvariaUnitTable unitTable)
        {
            return GetCheckedPropertyDataPoints(assay, "KinematicViscosity");
        }

        /// <summary>
        /// Whether the Input table holds any viscosity value, checked for regression or not.
        /// </summary>
        public static bool HasViscosityInputData(IValvariaAssay assay, IValvariaUnitTable unitTable)
        {
            return CountValues(assay, "KinematicViscosity") + CountValues(assay, "DynamicViscosity") > 0;
        }

        #endregion

        #region Regressed parameters

        /// <summary>
        /// Regressed parameters of the mercaptan class.
        /// </summary>
        public static int GetRegressedMercaptaneSulfurParametersNumber(IValvariaAssay assay)
        {
            return GetRegressedParametersNumber(assay, _propertyClasses["MercaptanSulfurByWt"]);
        }

        /// <summary>
        /// Regressed parameters of the sulfoxide class.
        /// </summary>
        public static int GetRegressedSulfoxideParametersNumber(IValvariaAssay assay)
        {
            return GetRegressedParametersNumber(assay, _propertyClasses["SulfideByWt"]);
        }

        /// <summary>
        /// Regressed parameters of the thiophene/sulfide class.
        /// </summary>
        public static int GetRegressedThiopheneSulfideParametersNumber(IValvariaAssay assay)
        {
            return GetRegressedParametersNumber(assay, _propertyClasses["ThiophenesByWt"]);
        }

        /// <summary>
        /// Regressed parameters of the basic nitrogen classes.
        /// </summary>
        public static int GetRegressedBasicNitrogenParametersNumber(IValvariaAssay assay)
        {
            return GetRegressedParametersNumber(assay, _propertyClasses["BasicNitrogenByWt"]);
        }

        /// <summary>
        /// Regressed parameters of the class naphthenic acid informs (paraffinic acids).
        /// </summary>
        public static int GetRegressedNaphthenicAcidParametersNumber(IValvariaAssay assay)
        {
            return GetRegressedParametersNumber(assay, _propertyClasses["NaphthenicAcidByWt"]);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Whether one more parameter of the class may be regressed: the data points of the
        /// properties informing the class must outnumber its regressed parameters plus the new
        /// one. When they do not, detail gets the guide message for the class.
        /// </summary>
        public static bool ValidateParametersCanbeRegressedOfMolecularSpecification(IValvariaAssay assay, ref string detail, string groupName, string className, bool isDistributionParameter, bool isClassWeight)
        {
            if (assay == null || assay.MolChar == null || string.IsNullOrEmpty(className))
            {
                return false;
            }
            string[] classes;
            int dataPoints = GetClassDataPoints(assay, className, out classes);
            int parameters = GetRegressedParametersNumber(assay, classes);
            if (dataPoints >= parameters + 1)
            {
                return true;
            }
            detail = MCMessageSystem.GetGuideMessageOfMolecularSpecification(assay, groupName, className, isClassWeight);
            return false;
        }

        /// <summary>
        /// Whether one more viscosity parameter may be regressed: the viscosity data points must
        /// outnumber the regressed viscosity parameters plus the new one. When they do not,
        /// detail gets the viscosity guide message.
        /// </summary>
        public static bool ValidateParametersCanbeRegressedOfViscosity(IValvariaAssay assay, IValvariaUnitTable unitTable, ref string detail, bool isChecking)
        {
            if (assay == null || assay.MolChar == null)
            {
                return false;
            }
            int dataPoints = GetViscosityPropertyDataPoints(assay, unitTable);
            int parameters = assay.MolChar.ListViscosity.Count(p => p != null && p.MCToBeRegressed);
            if (dataPoints >= parameters + 1)
            {
                return true;
            }
            detail = MCMessageSystem.GetGuideMessageOfViscosity(assay);
            return false;
        }

        /// <summary>
        /// After a property left the regression data: the classes it informed lose regressed
        /// parameters, last first, until their data points cover the ones left.
        /// </summary>
        public static void CheckRegressedParameters(IValvariaAssay assay, string propertyName, IValvariaUnitTable unitTable)
        {
            if (assay == null || assay.MolChar == null)
            {
                return;
            }
            MCPropertyClass kind = GetPropertyClass(propertyName);
            if (kind == MCPropertyClass.Viscosity)
            {
                int points = GetViscosityPropertyDataPoints(assay, unitTable);
                List<IValvariaAssayMCParamBase> regressed = assay.MolChar.ListViscosity.Where(p => p != null && p.MCToBeRegressed).ToList();
                for (int i = regressed.Count - 1; i >= 0 && regressed.Count(p => p.MCToBeRegressed) > points; i--)
                {
                    regressed[i].MCToBeRegressed = false;
                }
                return;
            }
            string[] classes;
            if (kind == MCPropertyClass.General)
            {
                classes = _hydrocarbonClasses;
            }
            else if (!_propertyClasses.TryGetValue(propertyName, out classes))
            {
                return;
            }
            foreach (string className in classes)
            {
                string[] informedClasses;
                int dataPoints = GetClassDataPoints(assay, className, out informedClasses);
                List<IValvariaAssayMCParamBase> parameters = GetRegressedParameters(assay, informedClasses);
                for (int i = parameters.Count - 1; i >= 0 && i >= dataPoints; i--)
                {
                    parameters[i].MCToBeRegressed = false;
                }
            }
        }

        /// <summary>
        /// After the assay's input changed: every class and the viscosity parameters keep only as
        /// many regressed parameters as their data points cover.
        /// </summary>
        public static void CheckRegressedParametersAfterAssayInputChanged(IValvariaAssay assay, IValvariaUnitTable unitTable)
        {
            if (assay == null || assay.MolChar == null)
            {
                return;
            }
            CheckRegressedParameters(assay, "KinematicViscosity", unitTable);
            CheckRegressedParameters(assay, "CutYieldByVol", unitTable);
            foreach (string propertyName in _propertyClasses.Keys)
            {
                CheckRegressedParameters(assay, propertyName, unitTable);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The data points informing a class, and (out) the classes whose regressed parameters
        /// they must cover: the hydrocarbon classes share the points of the general properties; a
        /// specific class takes the points of every property informing it; a class no property
        /// informs falls back to the general points.
        /// </summary>
        private static int GetClassDataPoints(IValvariaAssay assay, string className, out string[] classes)
        {
            if (IsHydrocarbonClass(className) || !_propertyClasses.Values.Any(c => c.Contains(className)))
            {
                classes = IsHydrocarbonClass(className) ? _hydrocarbonClasses : new[] { className };
                int generalPoints = 0;
                foreach (string propertyName in assay.MolChar.ListRegData.Keys)
                {
                    if (GetPropertyClass(propertyName) == MCPropertyClass.General)
                    {
                        generalPoints += CountValues(assay, propertyName);
                    }
                }
                return generalPoints;
            }
            string[] properties = _propertyClasses.Where(p => p.Value.Contains(className)).Select(p => p.Key).ToArray();
            classes = new[] { className };
            return GetCheckedPropertyDataPoints(assay, properties);
        }

        /// <summary>
        /// The numeric values, in the Input table, of those of the properties that are checked
        /// for regression.
        /// </summary>
        private static int GetCheckedPropertyDataPoints(IValvariaAssay assay, params string[] propertyNames)
        {
            if (assay == null || assay.MolChar == null)
            {
                return 0;
            }
            int count = 0;
            foreach (string propertyName in propertyNames)
            {
                if (assay.MolChar.ListRegData.ContainsKey(propertyName))
                {
                    count += CountValues(assay, propertyName);
                }
            }
            return count;
        }

        /// <summary>
        /// The numeric values of every instance of the property in the Input table.
        /// </summary>
        private static int CountValues(IValvariaAssay assay, string propertyName)
        {
            IValvariaPropertiesForCutsTable input;
            if (assay.namedRawDataCuts == null || !assay.namedRawDataCuts.TryGetValue("Input", out input) || input == null || input.Properties == null)
            {
                return 0;
            }
            int count = 0;
            foreach (IValvariaPropertyInstance instance in input.Properties.PropertyInstancesForProperty(propertyName))
            {
                count += input.ValuesForProperty(instance).Count(v => v.Value != null && v.Value.VType == ValvariaValueType.Value);
            }
            return count;
        }

        /// <summary>
        /// The number of regressed parameters of the classes.
        /// </summary>
        private static int GetRegressedParametersNumber(IValvariaAssay assay, string[] classes)
        {
            return GetRegressedParameters(assay, classes).Count;
        }

        /// <summary>
        /// The regressed parameters of the classes: class weights first, then the distribution
        /// parameters, in list order.
        /// </summary>
        private static List<IValvariaAssayMCParamBase> GetRegressedParameters(IValvariaAssay assay, string[] classes)
        {
            List<IValvariaAssayMCParamBase> result = new List<IValvariaAssayMCParamBase>();
            if (assay == null || assay.MolChar == null)
            {
                return result;
            }
            result.AddRange(assay.MolChar.ListClassWeight.Where(p => p != null && p.MCToBeRegressed && classes.Contains(p.MCParamName)));
            foreach (IValvariaAssayMCMolDist dist in assay.MolChar.ListMolDistribution)
            {
                if (dist == null || !classes.Contains(dist.BelongToClass))
                {
                    continue;
                }
                if (dist.Parameter1 != null && dist.Parameter1.MCToBeRegressed)
                {
                    result.Add(dist.Parameter1);
                }
                if (dist.Parameter2 != null && dist.Parameter2.MCToBeRegressed)
                {
                    result.Add(dist.Parameter2);
                }
            }
            return result;
        }

        #endregion
    }
}
