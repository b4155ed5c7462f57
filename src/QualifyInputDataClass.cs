/*
 * Checks whether an assay's molecular-characterization inputs are complete enough to use.
 * IsInputDataQualified walks the class weights, viscosities and distribution parameters, failing
 * on any value within TOL of the FEMPTY sentinel or flagged invalid. IsInputPropertyQualified
 * looks for at least one usable cut-yield value among the cuts of the "Input" table that are not
 * whole crude.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    class QualifyInputDataClass
    {
        public QualifyInputDataClass(IValvariaAssay assay)
        {
            Assay = assay;
        }

        private IValvariaAssay Assay { get; set; }

        /// <summary>
        /// Filled by Unity property injection; it must be set before IsInputPropertyQualified
        /// reaches its unit-table lookup.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        public bool IsInputDataQualified()
        {
            bool qualified = true;

            if (Assay == null) return false;
            // Disabled characterization makes the result false, but the loops below still run;
            // they can only return false early.
            if (!Assay.MolecularCharacterization) qualified = false;
            if (Assay.MolChar == null) return false;

            foreach (IValvariaAssayMCParamBase param in Assay.MolChar.ListClassWeight)
            {
                if (Math.Abs(VALVARIAPreDefineValue.FEMPTY - param.MCParamValue) < VALVARIAPreDefineValue.TOL)
                    return false;
                if (param.IsValueValid == false)
                    return false;
            }

            foreach (IValvariaAssayMCParamBase param in Assay.MolChar.ListViscosity)
            {
                if (Math.Abs(VALVARIAPreDefineValue.FEMPTY - param.MCParamValue) < VALVARIAPreDefineValue.TOL)
                    return false;
                if (param.IsValueValid == false)
                    return false;
            }

            foreach (IValvariaAssayMCMolDist dist in Assay.MolChar.ListMolDistribution)
            {
                // Uniform distributions need no parameters; function type 4 is handled like Gamma
                // below and also needs Parameter2.
                if (dist.FunctionType == (int)ValvariaMCDistributionFunctionType.Uniform) continue; //  Lumps
                if (dist.Parameter1 == null) return false;
                if (Math.Abs(VALVARIAPreDefineValue.FEMPTY - dist.Parameter1.MCParamValue) < VALVARIAPreDefineValue.TOL)
                    return false;

                if (dist.Parameter1.IsValueValid == false)
                    return false;
                if (dist.FunctionType == (int)ValvariaMCDistributionFunctionType.Gamma || dist.FunctionType == 4)
                {
                    if (dist.Parameter2 == null) return false;
                    if (Math.Abs(VALVARIAPreDefineValue.FEMPTY - dist.Parameter2.MCParamValue) < VALVARIAPreDefineValue.TOL)
                        return false;
                    if (dist.Parameter2.IsValueValid == false) return false;
                }
            }

            return qualified;
        }

        /// <summary>
        /// Are all the properties in "Inputs" tab qualified
        /// </summary>
        /// <returns></returns>
        public bool IsInputPropertyQualified()
        {
            if (Assay == null) return false;
            if (!Assay.MolecularCharacterization) return false;
            if (Assay.MolChar == null) return false;
            // With regression disabled no cut-yield data is required, so the check passes.
            if (!Assay.MolChar.EnableRegression) return true;

            if (Assay.namedRawDataCuts["Input"] == null) return false;

            IValvariaPropertiesForCutsTable myTable = Assay.namedRawDataCuts["Input"];
            IValvariaPropertyInstance currentMCPropertyInst = VALVARIAUtility.GetPropertyInstance("CutYieldByVol", myTable);
            if (currentMCPropertyInst == null)
                currentMCPropertyInst = VALVARIAUtility.GetPropertyInstance("CutYieldByWt", myTable);
            // Yield by volume is looked up first and by weight only as a fallback; an assay with
            // neither property counts as qualified.
            if (currentMCPropertyInst == null) return true;

            IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> values = myTable.ValuesForProperty(currentMCPropertyInst);

            IValvariaUnitTable unitTable = Container.Resolve<IValvariaUnitTable>();

            int count = 0;

            // Counts cuts that are not whole crude and hold a value of some type other than eNone;
            // at least one such cut is required.
            foreach (KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> val in values)
            {
                if (val.Key == null) continue;
                if (VALVARIAUtility.IsWholeCrudeCut(val.Key, unitTable)) continue;
                if (val.Value == null) continue;
                if (val.Value.VType == EValvariaPropValueType.eNone) continue;
                count++;
            }

            return count > 0;
        }
    }
}
