using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Steps the automatic molecular profile generation takes for one property: checking the
    /// property for regression, and marking for regression the class weights the property informs.
    /// </summary>
    public static class VALVARIAMcProfileGeneratorHelper
    {
        /// <summary>
        /// Checks the property for regression with its default standard deviation; a property
        /// already checked keeps its own.
        /// </summary>
        public static void CheckPropertyRegression(IValvariaAssay assay, IValvariaPropertyInstance property)
        {
            if (assay == null || assay.MolChar == null || property == null || property.Property == null)
            {
                return;
            }
            string propName = property.Property.Name;
            if (assay.MolChar.ListRegData.ContainsKey(propName))
            {
                return;
            }
            assay.MolChar.SetRegressionData(propName, RegressProperty.DefaultStdDevValue(propName));
        }

        /// <summary>
        /// Marks for regression the class weight of each class the property informs, as long as
        /// the data points allow one more regressed parameter for that class.
        /// </summary>
        public static void CheckClassRegression(IValvariaAssay assay, IValvariaPropertyInstance property)
        {
            if (assay == null || assay.MolChar == null || property == null || property.Property == null)
            {
                return;
            }
            foreach (string className in GetInformedClasses(property.Property.Name))
            {
                CheckClassWeightRegression(assay, assay.MolChar.ListClassWeight.FirstOrDefault(p => p != null && p.MCParamName == className));
            }
        }

        /// <summary>
        /// Marks the class weight for regression, unless it is marked already or the data points
        /// of its class allow no more regressed parameters.
        /// </summary>
        public static void CheckClassWeightRegression(IValvariaAssay assay, IValvariaAssayMCParamBase classWeight)
        {
            if (classWeight == null || classWeight.MCToBeRegressed)
            {
                return;
            }
            string className = classWeight.MCParamName;
            string groupName = assay.MolChar.DicGroupName.ContainsKey(className) ? assay.MolChar.DicGroupName[className] : null;
            string detail = string.Empty;
            if (AFAMMCDataPointsAndRegresseParameterCheck.ValidateParametersCanbeRegressedOfMolecularSpecification(assay, ref detail, groupName, className, false, true))
            {
                classWeight.MCToBeRegressed = true;
            }
        }

        /// <summary>
        /// The molecule classes whose weights a trace property informs.
        /// </summary>
        private static IEnumerable<string> GetInformedClasses(string propertyName)
        {
            switch (propertyName)
            {
                case "NickelByWt":
                    return new[] { "Nickel Porphyrins [Ni]" };
                case "VanadiumByWt":
                    return new[] { "Vanadium Porphyrins [VO]" };
                case "BasicNitrogenByWt":
                    return new[] { "Basic Nitrogen [N1]" };
                case "NitrogenByWt":
                    return new[] { "Neutral Nitrogen [N1]" };
                case "TotalAcidNumber":
                    return new[] { "Phenols [O1]", "Aromatic Acids [O2]", "Paraffinic Acids [O2]" };
                default:
                    return new string[0];
            }
        }
    }
}
