using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Sets up an assay's regression automatically: checks for regression the supported
    /// properties that hold data in the Input table, each with its default standard deviation,
    /// and marks for regression the hydrocarbon class weights as far as the data points allow.
    /// The basic setup takes the bulk (general) properties only, leaving out the additional PONA
    /// properties (wax, naphthalenes, n- and iso-paraffins, heating values) and the trace
    /// properties; the full setup takes every supported property with data and also marks the
    /// class weights the trace properties inform.
    /// </summary>
    public class AutoSetupClass
    {
        private readonly IValvariaAssay _assay;

        /// <summary>
        /// Sets up the given assay.
        /// </summary>
        public AutoSetupClass(IValvariaAssay assay)
        {
            _assay = assay;
        }

        /// <summary>
        /// Runs the basic (true) or the full (false) setup.
        /// </summary>
        public void Setup(bool isBasicSetup)
        {
            if (_assay == null || _assay.MolChar == null)
            {
                return;
            }
            IValvariaPropertiesForCutsTable input;
            if (!_assay.namedRawDataCuts.TryGetValue("Input", out input) || input == null || input.Properties == null)
            {
                return;
            }
            List<IValvariaPropertyInstance> traceProperties = new List<IValvariaPropertyInstance>();
            foreach (IValvariaPropertyInstance instance in input.Properties.PropertyInstances)
            {
                string propName = instance.Property.Name;
                if (!RegressProperty.IsSupport(propName) || !HasData(input, instance))
                {
                    continue;
                }
                MCPropertyClass kind = AFAMMCDataPointsAndRegresseParameterCheck.GetPropertyClass(propName);
                if (isBasicSetup && (kind != MCPropertyClass.General || VALVARIAAutoGenerateMCProfileSupport_Version2.IsAdditonPropertyForPONARegress(propName)))
                {
                    continue;
                }
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, instance);
                if (kind != MCPropertyClass.General && kind != MCPropertyClass.Viscosity)
                {
                    traceProperties.Add(instance);
                }
            }
            foreach (IValvariaAssayMCParamBase classWeight in _assay.MolChar.ListClassWeight.Where(p => p != null && AFAMMCDataPointsAndRegresseParameterCheck.IsHydrocarbonClass(p.MCParamName)))
            {
                VALVARIAMcProfileGeneratorHelper.CheckClassWeightRegression(_assay, classWeight);
            }
            foreach (IValvariaPropertyInstance instance in traceProperties)
            {
                VALVARIAMcProfileGeneratorHelper.CheckClassRegression(_assay, instance);
            }
        }

        /// <summary>
        /// Whether the instance holds a numeric value at some cut.
        /// </summary>
        private static bool HasData(IValvariaPropertiesForCutsTable table, IValvariaPropertyInstance instance)
        {
            return table.ValuesForProperty(instance).Any(v => v.Value != null && v.Value.VType == ValvariaValueType.Value);
        }
    }
}
