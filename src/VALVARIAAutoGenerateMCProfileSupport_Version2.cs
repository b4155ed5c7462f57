/*
 * Checks an assay's "Input" cut table for consistency, then drives a staged regression on the
 * assay's MolChar data, writing findings to the profile-generation log. AnalyzeInputCuts must run
 * first. It stores the input table, the whole-crude cut and an ordered chain of adjacent cuts
 * starting at the lightest cut, and every later check reads these. The nickel, vanadium, nitrogen
 * and TAN checks leave flags that decide which trace properties and classes
 * RunRegressionToGenerateProfile enables. That method regresses trace components, saves their
 * flagged parameters, regresses PONA, sulfur and viscosity, re-flags the saved parameters, runs a
 * final regression and logs error statistics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;


using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Support heavy crude oil
    /// </summary>
    public class VALVARIAAutoGenerateMCProfileSupport_Version2
    {
        /// <summary>
        /// Filled by Unity property injection. It must be set before
        /// RunRegressionToGenerateProfile, because its PONA step calls Container.BuildUp.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Collaborators are passed to the constructor and used as given: the assay whose data is
        /// checked and regressed, the options object that receives log messages and the evaluation
        /// SSR, the regression runner, and the unit table used for conversions.
        /// </summary>
        IValvariaAssay _assay = null;
        IValvariaOptions _option = null;
        IValvariaCalculateAssay _calculateAssay = null;
        IValvariaUnitTable _unitTable = null;
        /// <summary>
        /// Results of the per-property bulk checks. They start true, so a check that never ran does
        /// not block its regression step. Of these, the regression methods read only the nickel,
        /// vanadium, basic nitrogen, total nitrogen and TAN flags.
        /// </summary>
        bool _MercaptaneSulfurInputOK = true;
        bool _SulfideInputOK = true;
        bool _SulfurInputOK = true;
        bool _ThiopheneInputOK = true;
        bool _TotalNitrogenInputOK = true;
        bool _BasicNitrogenInputOK = true;
        bool _NaphthenicAcidInputOK = true;
        bool _TANInputOK = true;
        bool _ViscosityInputOK = true;
        bool _VanadiumInputOK = true;
        bool _NickelInputOK = true;

        /// <summary>
        /// The "Input" table found by AnalyzeInputCuts. Every check dereferences it, so the checks
        /// throw a NullReferenceException if they are called before AnalyzeInputCuts has succeeded.
        /// </summary>
        IValvariaPropertiesForCutsTable _InputCutsTable = null;
        /// <summary>
        /// Cuts that start at IBP but do not reach FBP; one of them becomes the first link of the
        /// chain.
        /// </summary>
        List<IValvariaCutDescription> _IBPCutLst = new List<IValvariaCutDescription>();
        /// <summary>
        /// The cut spanning IBP to FBP, which holds the bulk values. It is null when there is no
        /// such cut; if several match, the last one in table order is kept.
        /// </summary>
        IValvariaCutDescription _WholeCrudeCut = null;
        /// <summary>
        /// Non-IBP cuts grouped by lower temperature. SortedDictionary keeps the keys ascending,
        /// and the chain walk relies on that. Keys are exact doubles, so a cut's upper temperature
        /// links to a group only when it equals that group's lower temperature exactly.
        /// </summary>
        SortedDictionary<double, List<IValvariaCutDescription>> _CutDic = new SortedDictionary<double, List<IValvariaCutDescription>>();
        /// <summary>
        /// The chain of adjacent cuts chosen from the input table, keyed by "IBP" or by the lower
        /// temperature's ToString(). The checks treat enumeration order as insertion order, light
        /// to heavy, and take the last value as the heaviest chain cut.
        /// </summary>
        Dictionary<string, IValvariaCutDescription> _FullCutsWithoutDeferredCutDic = new Dictionary<string, IValvariaCutDescription>();
        /// <summary>
        /// Trace-component parameters that were flagged for regression after the first stage, keyed
        /// by class name, so they can be flagged again after the PONA setup.
        /// </summary>
        Dictionary<string, List<IValvariaAssayMCParamBase>> _RegressedTraceComponentsParametersDic = new Dictionary<string, List<IValvariaAssayMCParamBase>>();

        /// <summary>
        /// Only stores the collaborators; nothing is analysed until InputDataCheck or
        /// AnalyzeInputCuts is called.
        /// </summary>
        public VALVARIAAutoGenerateMCProfileSupport_Version2(IValvariaAssay assay, IValvariaOptions option, IValvariaCalculateAssay calAssay, IValvariaUnitTable unitTable)
        {
            _assay = assay;
            _option = option;
            _calculateAssay = calAssay;
            _unitTable = unitTable;
        }
        #region	"Input data quality check"
        /// <summary>
        /// Returns false if the input table is missing or has no cuts. Otherwise it returns true
        /// only when the yield, density and PNA checks all pass. The other checks log problems and
        /// set the flags the regression reads, but they do not affect the result.
        /// </summary>
        public bool InputDataCheck()
        {
            // Must come first, because it fills the table, whole-crude and chain fields that every
            // other check reads.
            if (!AnalyzeInputCuts()) return false;
            // Each check runs even after an earlier one fails, so a single pass logs every
            // problem.
            bool returnValue = true;
            if (!CheckYieldData()) returnValue = false;
            if (!CheckAPIData()) returnValue = false;
            if (!CheckPNAData()) returnValue = false;
            // Return values are ignored here; these calls matter for their log messages and the
            // input flags they set.
            CheckSulfurData();
            CheckViscosityData();
            CheckNitrogenData();
            CheckOXygenData();
            CheckMetalData();
            return returnValue;
        }
        /// <summary>
        /// Logs and returns false when there is no "Input" table or it has no cuts. Otherwise it
        /// sorts the cuts into the whole-crude cut, the IBP cuts and groups keyed by lower
        /// temperature, then walks the groups in ascending order to build the chain. The
        /// collections are only ever added to, so a second call on the same instance re-adds the
        /// "IBP" chain key and Dictionary.Add throws.
        /// </summary>
        public bool AnalyzeInputCuts()
        {
            if (!_assay.namedRawDataCuts.ContainsKey("Input"))
            {
                _option.AddMessageToProfileGenerateLogFile("This assay does not have an input table, so profile can't be generated for it.");
                return false;
            }
            else
            {
                _InputCutsTable = _assay.namedRawDataCuts["Input"];
                // A null Cuts object, a null inner list or an empty list all count as having no
                // cuts.
                if (_InputCutsTable.Cuts == null || _InputCutsTable.Cuts.Cuts == null || (_InputCutsTable.Cuts.Cuts.Count() == 0))
                {
                    _option.AddMessageToProfileGenerateLogFile("This assay does not have any cuts in its input table, so profile can't be generated for it.");
                    return false;
                }

                foreach (IValvariaCutDescription c in _InputCutsTable.Cuts.Cuts)
                {
                    double LowerTemperature = c.LowerTemperature.ValueInCurrentUnits;
                    // IBP and FBP are fixed marker temperatures, compared within tolerance TOL
                    // against the cut's value in current units.
                    if (Math.Abs(LowerTemperature - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
                    {
                        // An IBP cut that also ends at FBP is the whole crude, not a candidate for
                        // the chain.
                        if (Math.Abs(c.UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) < VALVARIAPreDefineValue.TOL)
                        {
                            //find whole crude cut
                            _WholeCrudeCut = c;
                        }
                        else
                        {
                            _IBPCutLst.Add(c);
                        }
                        
                    }
                    else
                    {
                        // Several cuts can share a lower temperature, such as 200–300 and 200–400.
                        // They are grouped so FindCorrectCutForFullCutLst can choose one of them.
                        if (_CutDic.ContainsKey(LowerTemperature))
                        {
                            _CutDic[LowerTemperature].Add(c);
                        }
                        else
                        {
                            List<IValvariaCutDescription> lst = new List<IValvariaCutDescription>();
                            lst.Add(c);
                            _CutDic.Add(LowerTemperature, lst);
                        }
                    }
                }
                // With no IBP cuts, the chain starts at the lowest lower temperature, so the first
                // group is processed. The value is zero when there are no groups, and the loop
                // below then does nothing.
                double nextCutTemperature = _CutDic.Count > 0 ? _CutDic.Keys.ToList()[0] : 0.0;
                if(_IBPCutLst.Count>0)
                {
                    // With IBP cuts, the chain starts at IBP, and the next group used is the first
                    // one at or above the chosen IBP cut's upper temperature.
                    nextCutTemperature = FindCorrectCutForFullCutLst(_IBPCutLst);
                }
                // Groups that start below the current chain end overlap a chosen cut and are
                // skipped. The first group at or above the end extends the chain. For example,
                // with the chain ending at 250 and groups at 200 and 300, 200 is skipped and 300
                // is used, which bridges the gap.
                foreach (double d in _CutDic.Keys)
                {
                    if (d < nextCutTemperature)
                    {
                        continue;
                    }
                    // The returned upper temperature becomes the new chain end.
                    nextCutTemperature = FindCorrectCutForFullCutLst(_CutDic[d]);
                }
                return true;
            }
        }

        /// <summary>
        /// Picks one cut from a non-empty group that shares a lower temperature, adds it to the
        /// chain and returns its upper temperature. It prefers a cut whose upper temperature
        /// exactly matches the start of another group, so the chain can continue; otherwise the
        /// first cut in the list is kept.
        /// </summary>
        public double FindCorrectCutForFullCutLst(List<IValvariaCutDescription> CutList)
        {
            double nextCutTemperature = CutList[0].UpperTemperature.ValueInCurrentUnits;
            IValvariaCutDescription nextCorrectCut = CutList[0];
            foreach (IValvariaCutDescription c in CutList)
            {
                // A cut replaces the current choice only if it ends lower and a group starts
                // exactly at its end. For example, the list [IBP–350, IBP–200, IBP–100] with
                // groups {200, 350} starts at 350 and moves to 200. It stays at 200, because no
                // group starts at 100.
                if (c.UpperTemperature.ValueInCurrentUnits < nextCutTemperature && _CutDic.ContainsKey(c.UpperTemperature.ValueInCurrentUnits))
                {
                    nextCutTemperature = c.UpperTemperature.ValueInCurrentUnits;
                    nextCorrectCut = c;
                }
            }

            // The IBP cut is stored under "IBP", which CheckYieldData looks for to tell whether
            // the chain begins at IBP.
            if (Math.Abs(nextCorrectCut.LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
            {
                _FullCutsWithoutDeferredCutDic.Add("IBP", nextCorrectCut);
            }
            else
            {
                // Other cuts are keyed by their lower temperature as text, such as "200", and
                // CheckYieldData prints these keys in its message.
                _FullCutsWithoutDeferredCutDic.Add(nextCorrectCut.LowerTemperature.ValueInCurrentUnits.ToString(), nextCorrectCut);
            }
            return nextCutTemperature;
        }
        /// <summary>
        /// Checks volume yield, then weight yield. It logs and returns false when the whole-crude
        /// yield is not 100% within TOL, or when a chain running from IBP to FBP has all-numeric
        /// yields that do not sum to 100% within TOL. Values are converted to "%" first, and an
        /// absent property is skipped.
        /// </summary>
        public bool CheckYieldData()
        {
            bool CheckYieldDataSucceed = true;
            // Only the first instance of the property is used.
            IEnumerable<IValvariaPropertyInstance> yieldList = _InputCutsTable.Properties.PropertyInstancesForProperty("CutYieldByVol");
            IValvariaUnitValue percentUnitValue = _unitTable.FindDimension("Percent").FindValue("%");
            IValvariaPropertyInstance cutYieldProperty = null;
            IValvariaPropertyValue PropertyCellValue = null;
            if (yieldList != null && yieldList.Count() > 0)
            {
                cutYieldProperty = yieldList.ToList()[0];
                // Skipped when there is no whole-crude cut or its cell is not a numeric value.
                if (_WholeCrudeCut != null)
                {
                    PropertyCellValue = _InputCutsTable[_WholeCrudeCut, cutYieldProperty];
                    if (PropertyCellValue != null && PropertyCellValue.VType == ValvariaValueType.Value)
                    {
                        if (Math.Abs(PropertyCellValue.GetValueInUnits(percentUnitValue) - 100.0) > VALVARIAPreDefineValue.TOL)
                        {
                            _option.AddMessageToProfileGenerateLogFile("Bulk value of CutYieldByVol is not 100.0%");
                            CheckYieldDataSucceed = false;
                        }
                    }
                }

                // The sum is checked only when the chain starts at IBP and its last cut ends at
                // FBP, since only then should the yields total 100%.
                if (_FullCutsWithoutDeferredCutDic.ContainsKey("IBP"))
                {
                    if (Math.Abs(_FullCutsWithoutDeferredCutDic.Values.ToList().Last<IValvariaCutDescription>().UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) < VALVARIAPreDefineValue.TOL)
                    {
                        double totalCutYield = 0.0;
                        bool allCutYieldsNumeric = true;
                        foreach (IValvariaCutDescription c in _FullCutsWithoutDeferredCutDic.Values)
                        {
                            PropertyCellValue = _InputCutsTable[c, cutYieldProperty];
                            if (PropertyCellValue != null && PropertyCellValue.VType == ValvariaValueType.Value)
                            {
                                totalCutYield += PropertyCellValue.GetValueInUnits(percentUnitValue);
                            }
                            else
                            {
                                // One missing or non-numeric yield abandons the sum check without
                                // logging anything.
                                allCutYieldsNumeric = false;
                                break;
                            }
                        }
                        // For example, yields of 30, 45 and 20 total 95, and the chain is logged
                        // if 5 exceeds TOL.
                        if (allCutYieldsNumeric && Math.Abs(totalCutYield - 100.0) > VALVARIAPreDefineValue.TOL)
                        {
                            string wrongCutStr = string.Empty;
                            foreach (string lowTemp in _FullCutsWithoutDeferredCutDic.Keys)
                            {
                                // Builds "Name(lower to upper)," for each chain cut and closes the
                                // last one with "FBP)", for example "A(IBP to 200),B(200 to FBP)".
                                // The lower value is the dictionary key, so the IBP cut shows as
                                // "IBP".
                                string upTemp = _FullCutsWithoutDeferredCutDic.Keys.Last() == lowTemp ? "FBP)" : _FullCutsWithoutDeferredCutDic[lowTemp].UpperTemperature.ValueInCurrentUnits.ToString() + "),";
                                wrongCutStr += _FullCutsWithoutDeferredCutDic[lowTemp].Name + "(" + lowTemp + " to " + upTemp;
                            }
                            _option.AddMessageToProfileGenerateLogFile("Value of CutYieldByVol of a series cuts from IBP to FBP are not added up to 100.0%, those cuts are "+wrongCutStr);
                            CheckYieldDataSucceed = false;
                        }
                    }
                }
            }

            // The same two checks are repeated for weight yield, reusing the percent unit found
            // above.
            yieldList = _InputCutsTable.Properties.PropertyInstancesForProperty("CutYieldByWt");
            if (yieldList != null && yieldList.Count() > 0)
            {
                cutYieldProperty = yieldList.ToList()[0];
                if (_WholeCrudeCut != null)
                {
                    PropertyCellValue = _InputCutsTable[_WholeCrudeCut, cutYieldProperty];
                    if (PropertyCellValue != null && PropertyCellValue.VType == ValvariaValueType.Value)
                    {
                        if (Math.Abs(PropertyCellValue.GetValueInUnits(percentUnitValue) - 100.0) > VALVARIAPreDefineValue.TOL)
                        {
                            _option.AddMessageToProfileGenerateLogFile("Bulk value of CutYieldByWt is not 100.0%");
                            CheckYieldDataSucceed = false;
                        }
                    }
                }
                if (_FullCutsWithoutDeferredCutDic.ContainsKey("IBP"))
                {
                    if (Math.Abs(_FullCutsWithoutDeferredCutDic.Values.ToList().Last<IValvariaCutDescription>().UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) < VALVARIAPreDefineValue.TOL)
                    {
                        double totalCutYield = 0.0;
                        bool allCutYieldsNumeric = true;
                        foreach (IValvariaCutDescription c in _FullCutsWithoutDeferredCutDic.Values)
                        {
                            PropertyCellValue = _InputCutsTable[c, cutYieldProperty];
                            if (PropertyCellValue != null && PropertyCellValue.VType == ValvariaValueType.Value)
                            {
                                totalCutYield += PropertyCellValue.GetValueInUnits(percentUnitValue);
                            }
                            else
                            {
                                allCutYieldsNumeric = false;
                                break;
                            }
                        }
                        if (allCutYieldsNumeric && Math.Abs(totalCutYield - 100.0) > VALVARIAPreDefineValue.TOL)
                        {
                            string wrongCutStr = string.Empty;
                            foreach (string lowTemp in _FullCutsWithoutDeferredCutDic.Keys)
                            {
                                string upTemp = _FullCutsWithoutDeferredCutDic.Keys.Last() == lowTemp ? "FBP)" : _FullCutsWithoutDeferredCutDic[lowTemp].UpperTemperature.ValueInCurrentUnits.ToString() + "),";
                                wrongCutStr += _FullCutsWithoutDeferredCutDic[lowTemp].Name + "(" + lowTemp + " to " + upTemp;
                            }
                            _option.AddMessageToProfileGenerateLogFile("Value of CutYieldByWt of a series cuts from IBP to FBP are not added up to 100.0%, those cuts are " + wrongCutStr);
                            CheckYieldDataSucceed = false;
                        }
                    }
                }
            }
            return CheckYieldDataSucceed;
        }
        /// <summary>
        /// Compares standard liquid density along the chain. Returns true when the property is
        /// absent; otherwise it returns false if any comparison fails, logging each failure.
        /// </summary>
        public bool CheckAPIData()
        {
            IEnumerable<IValvariaPropertyInstance> densityList = _InputCutsTable.Properties.PropertyInstancesForProperty("StdLiquidDensity");
            if (densityList == null || densityList.Count() == 0)
            {
                return true;
            }
            bool CheckAPIDataSucceed = true;

            IValvariaPropertyInstance StdLiquidDensityProperty = densityList.ToList().First();
            // API gravity falls as density rises, so every comparison below is mirrored when this
            // flag is true.
            bool isDensityAPIFlag = StdLiquidDensityProperty.UnitValue.Name == "API";
            // The bulk comparison needs a whole-crude cut and at least two chain cuts.
            if (_WholeCrudeCut != null && _FullCutsWithoutDeferredCutDic.Count > 1)
            {
                IValvariaCutDescription lightCut = _FullCutsWithoutDeferredCutDic.Values.ToList().First();
                IValvariaCutDescription heavyCut = _FullCutsWithoutDeferredCutDic.Values.ToList().Last();

                IValvariaPropertyValue WholeCrudeValue = _InputCutsTable[_WholeCrudeCut, StdLiquidDensityProperty];
                IValvariaPropertyValue LightCrudeValue = _InputCutsTable[lightCut, StdLiquidDensityProperty];
                IValvariaPropertyValue HeavyCrudeValue = _InputCutsTable[heavyCut, StdLiquidDensityProperty];
                // The bulk value is compared with the lightest chain cut when that cut has a
                // number. Only when it does not is the heaviest cut used instead.
                if (WholeCrudeValue != null && WholeCrudeValue.VType == ValvariaValueType.Value)
                {
                    if (LightCrudeValue != null && LightCrudeValue.VType == ValvariaValueType.Value)
                    {
                        // In API units, a whole crude of 30 against a lightest cut of 60 is
                        // consistent, while a whole crude of 65 would be logged.
                        if (isDensityAPIFlag)
                        {
                            if (WholeCrudeValue.ValueInCurrentUnits > LightCrudeValue.ValueInCurrentUnits)
                            {
                                _option.AddMessageToProfileGenerateLogFile("Bulk value of StdLiquidDensity is questionable because it is greater than that of the lightest cut " + lightCut.Name);
                                CheckAPIDataSucceed = false;
                            }
                        }
                        else
                        {
                            if (WholeCrudeValue.ValueInCurrentUnits < LightCrudeValue.ValueInCurrentUnits)
                            {
                                _option.AddMessageToProfileGenerateLogFile("Bulk value of StdLiquidDensity is questionable because it is less than that of the lightest cut " + lightCut.Name);
                                CheckAPIDataSucceed = false;
                            }
                        }
                    }
                    else if (HeavyCrudeValue != null && HeavyCrudeValue.VType == ValvariaValueType.Value)
                    {
                        // In API units, a bulk value below the heaviest cut's value is logged, for
                        // example a whole crude of 10 against a heaviest cut of 15.
                        if (isDensityAPIFlag)
                        {
                            if (WholeCrudeValue.ValueInCurrentUnits < HeavyCrudeValue.ValueInCurrentUnits)
                            {
                                _option.AddMessageToProfileGenerateLogFile("Bulk value of StdLiquidDensity is questionable because it is less than that of the heaviest cut " + heavyCut.Name);
                                CheckAPIDataSucceed = false;
                            }
                        }
                        else
                        {
                            if (WholeCrudeValue.ValueInCurrentUnits > HeavyCrudeValue.ValueInCurrentUnits)
                            {
                                _option.AddMessageToProfileGenerateLogFile("Bulk value of StdLiquidDensity is questionable because it is greater than that of the heaviest cut " + heavyCut.Name);
                                CheckAPIDataSucceed = false;
                            }
                        }
                    }
                }
            }
            // Finds the first chain cut with a numeric density, then compares each later numeric
            // cut with the previous numeric one. Non-numeric cells are skipped without breaking
            // the sequence. The -1000 start value is never compared, because the second loop only
            // compares once a numeric value has been found.
            if(_FullCutsWithoutDeferredCutDic.Count>=2)
            {
                //to make sure every cuts were covered
                double previousValue = -1000;
                double currentValue = -1000;
                int lightCutIdx = 0;
                for (int cIdx = 0; cIdx < _FullCutsWithoutDeferredCutDic.Count; cIdx++)
                {
                    IValvariaCutDescription cut = _FullCutsWithoutDeferredCutDic.Values.ToList()[cIdx];
                    IValvariaPropertyValue PropertyCellValue = _InputCutsTable[cut, StdLiquidDensityProperty];
                    if (PropertyCellValue != null && PropertyCellValue.VType == ValvariaValueType.Value)
                    {
                        previousValue = PropertyCellValue.ValueInCurrentUnits;
                        lightCutIdx = cIdx;
                        break;
                    }
                }
                
                // Starts after the first numeric cut, which seeded previousValue.
                for (int cIdx = lightCutIdx + 1; cIdx < _FullCutsWithoutDeferredCutDic.Count; cIdx++)
                {
                    IValvariaCutDescription cut = _FullCutsWithoutDeferredCutDic.Values.ToList()[cIdx];
                    IValvariaPropertyValue PropertyCellValue = _InputCutsTable[cut, StdLiquidDensityProperty];
                    if (PropertyCellValue != null && PropertyCellValue.VType == ValvariaValueType.Value)
                    {
                        currentValue = PropertyCellValue.ValueInCurrentUnits;
                    }
                    else
                    {
                        continue;
                    }
                    // In API units, the values 50, 40, 42 log a message at 42. Each violating pair
                    // logs its own message.
                    if (isDensityAPIFlag)
                    {
                        if (previousValue < currentValue)
                        {
                            _option.AddMessageToProfileGenerateLogFile("StdLiquidDensity cut values are questionable because they are not decreased from light end to heavy end");
                            CheckAPIDataSucceed = false;
                        }
                    }
                    else
                    {
                        if (previousValue > currentValue)
                        {
                            _option.AddMessageToProfileGenerateLogFile("StdLiquidDensity cut values are questionable because they are not increased from light end to heavy end");
                            CheckAPIDataSucceed = false;
                        }
                    }
                    previousValue = currentValue;
                }
            }
            return CheckAPIDataSucceed;
            
        }
        /// <summary>
        /// Makes two passes over KinematicViscosity, which may appear once per reference
        /// temperature. The first pass checks that, at each temperature, values do not fall from
        /// light to heavy along the chain. The second checks that, within each cut, viscosity does
        /// not rise with reference temperature. The first failure ends the first pass; a failure in
        /// the second pass returns false at once. The result is _ViscosityInputOK, which is only
        /// ever cleared here.
        /// </summary>
        public bool CheckViscosityData()
        {
            IEnumerable<IValvariaPropertyInstance> viscosityList = _InputCutsTable.Properties.PropertyInstancesForProperty("KinematicViscosity");
            if (viscosityList != null && viscosityList.Count() > 0)
            {
                //check property against temperature
                foreach (IValvariaPropertyInstance ViscosityProperty in viscosityList)
                {
                    // -1 means no numeric value has been seen yet at this temperature; the first
                    // numeric cell becomes the baseline.
                    double CurrentValue = -1.0;
                    foreach (IValvariaCutDescription c in _FullCutsWithoutDeferredCutDic.Values.ToList())
                    {
                        IValvariaPropertyValue PropertyCellValue = _InputCutsTable[c, ViscosityProperty];
                        if (PropertyCellValue == null || PropertyCellValue.VType != ValvariaValueType.Value)
                        {
                            continue;
                        }
                        if (CurrentValue < 0.0)
                        {
                            CurrentValue = PropertyCellValue.ValueInCurrentUnits; 
                        }
                        else
                        {
                            // For example, 5, 12 and 9 cSt along the chain fail at 9.
                            if (PropertyCellValue.ValueInCurrentUnits < CurrentValue)
                            {
                                _option.AddMessageToProfileGenerateLogFile("cut values of " + ViscosityProperty.Description + " are questionable because they are not increased from light end to heavy end.");
                                _ViscosityInputOK = false;
                                break;
                            }
                            CurrentValue = PropertyCellValue.ValueInCurrentUnits;
                        }
                    }
                    // After a failure the remaining reference temperatures are not checked, but
                    // the per-cut pass below still runs.
                    if (!_ViscosityInputOK)
                    {
                        break;
                    }

                }
                //check property against itself
                foreach (IValvariaCutDescription c in _FullCutsWithoutDeferredCutDic.Values.ToList())
                {
                    // Maps reference temperature to viscosity for the instances already read in
                    // this cut.
                    Dictionary<double, double> valueInC = new Dictionary<double, double>();
                    foreach (IValvariaPropertyInstance ViscosityProperty in viscosityList)
                    {
                        IValvariaPropertyValue PropertyCellValue = _InputCutsTable[c, ViscosityProperty];
                        if (PropertyCellValue == null || PropertyCellValue.VType != ValvariaValueType.Value)
                        {
                            continue;
                        }
                        //lower temperature has larger value
                        foreach (double temperature in valueInC.Keys)
                        {
                            // Each new value is compared with all earlier ones. It must not exceed
                            // values at lower temperatures or fall below values at higher ones.
                            // For example, 100 at 40 and 10 at 100 pass in either order, while 10
                            // at 40 and 20 at 100 fail.
                            if (temperature < ViscosityProperty.Parameter.ValueInCurrentUnits)
                            {
                                if (PropertyCellValue.ValueInCurrentUnits > valueInC[temperature])
                                {
                                    _option.AddMessageToProfileGenerateLogFile("Values of KinematicViscosity are questionable for cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") because value of higher reference temperature is greater than that of lower reference temperature.");
                                    _ViscosityInputOK = false;
                                    return false;
                                }
                            }
                            else
                            {
                                if (PropertyCellValue.ValueInCurrentUnits < valueInC[temperature])
                                {
                                    _option.AddMessageToProfileGenerateLogFile("Values of KinematicViscosity are questionable for cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") because value of higher reference temperature is greater than that of lower reference temperature.");
                                    _ViscosityInputOK = false;
                                    return false;
                                }
                            }
                        }
                        valueInC.Add(ViscosityProperty.Parameter.ValueInCurrentUnits, PropertyCellValue.ValueInCurrentUnits);
                    }
                }

            }
            return _ViscosityInputOK;
        }
        /// <summary>
        /// For each chain cut, checks paraffin, naphthene and aromatic percentages, once by weight
        /// and once by volume. Each mismatch logs a message naming the cut and makes the result
        /// false, and every cut is checked. A property absent from the table leaves its value null,
        /// which skips the related checks.
        /// </summary>
        public bool CheckPNAData()
        {
            bool returnValue = true;
            IEnumerable<IValvariaPropertyInstance> ParaffinsByWtList = _InputCutsTable.Properties.PropertyInstancesForProperty("ParaffinsByWt");
            IEnumerable<IValvariaPropertyInstance> ParaffinsByVolList = _InputCutsTable.Properties.PropertyInstancesForProperty("ParaffinsByVol");
            IEnumerable<IValvariaPropertyInstance> NaphthenesByVolList = _InputCutsTable.Properties.PropertyInstancesForProperty("NaphthenesByVol");
            IEnumerable<IValvariaPropertyInstance> NaphthenesByWtList = _InputCutsTable.Properties.PropertyInstancesForProperty("NaphthenesByWt");
            IEnumerable<IValvariaPropertyInstance> AromByVolList = _InputCutsTable.Properties.PropertyInstancesForProperty("AromByVol");
            IEnumerable<IValvariaPropertyInstance> AromByWtList = _InputCutsTable.Properties.PropertyInstancesForProperty("AromByWt");
            IEnumerable<IValvariaPropertyInstance> isoParaffinsByVolList = _InputCutsTable.Properties.PropertyInstancesForProperty("isoParaffinsByVol");
            IEnumerable<IValvariaPropertyInstance> nParaffinsByVolList = _InputCutsTable.Properties.PropertyInstancesForProperty("nParaffinsByVol");
            IEnumerable<IValvariaPropertyInstance> isoParaffinsByWtList = _InputCutsTable.Properties.PropertyInstancesForProperty("isoParaffinsByWt");
            IEnumerable<IValvariaPropertyInstance> nParaffinsByWtList = _InputCutsTable.Properties.PropertyInstancesForProperty("nParaffinsByWt");
            foreach (IValvariaCutDescription c in _FullCutsWithoutDeferredCutDic.Values.ToList())
            {
                IValvariaPropertyValue ParaffinsByWtValue = null;
                IValvariaPropertyValue ParaffinsByVolValue = null;
                IValvariaPropertyValue NaphthenesByWtValue = null;
                IValvariaPropertyValue NaphthenesByVolValue = null;
                IValvariaPropertyValue AromByWtValue = null;
                IValvariaPropertyValue AromByVolValue = null;
                IValvariaPropertyValue isoParaffinsByWtValue = null;
                IValvariaPropertyValue isoParaffinsByVolValue = null;
                IValvariaPropertyValue nParaffinsByWtValue = null;
                IValvariaPropertyValue nParaffinsByVolValue = null;
                // Only the first instance of each property is read.
                if (ParaffinsByWtList != null && ParaffinsByWtList.Count() > 0)
                {
                    ParaffinsByWtValue = _InputCutsTable[c, ParaffinsByWtList.First()];
                }
                if (ParaffinsByVolList != null && ParaffinsByVolList.Count() > 0)
                {
                    ParaffinsByVolValue = _InputCutsTable[c, ParaffinsByVolList.First()];
                }
                if (NaphthenesByWtList != null && NaphthenesByWtList.Count() > 0)
                {
                    NaphthenesByWtValue = _InputCutsTable[c, NaphthenesByWtList.First()];
                }
                if (NaphthenesByVolList != null && NaphthenesByVolList.Count() > 0)
                {
                    NaphthenesByVolValue = _InputCutsTable[c, NaphthenesByVolList.First()];
                }
                if (AromByWtList != null && AromByWtList.Count() > 0)
                {
                    AromByWtValue = _InputCutsTable[c, AromByWtList.First()];
                }
                if (AromByVolList != null && AromByVolList.Count() > 0)
                {
                    AromByVolValue = _InputCutsTable[c, AromByVolList.First()];
                }
                if (isoParaffinsByWtList != null && isoParaffinsByWtList.Count() > 0)
                {
                    isoParaffinsByWtValue = _InputCutsTable[c, isoParaffinsByWtList.First()];
                }
                if (isoParaffinsByVolList != null && isoParaffinsByVolList.Count() > 0)
                {
                    isoParaffinsByVolValue = _InputCutsTable[c, isoParaffinsByVolList.First()];
                }
                if (nParaffinsByWtList != null && nParaffinsByWtList.Count() > 0)
                {
                    nParaffinsByWtValue = _InputCutsTable[c, nParaffinsByWtList.First()];
                }
                if (nParaffinsByVolList != null && nParaffinsByVolList.Count() > 0)
                {
                    nParaffinsByVolValue = _InputCutsTable[c, nParaffinsByVolList.First()];
                }
                // All percentages are converted to "%" before they are added.
                IValvariaUnitValue percentUnitValue = _unitTable.FindDimension("Percent").FindValue("%");
                //add parafins weight must equal to the total weight
                if (ParaffinsByWtValue != null && ParaffinsByWtValue.VType == ValvariaValueType.Value)
                {
                    // Iso- plus n-paraffins must match total paraffins within 0.1. For example,
                    // 25.0 + 15.05 against 40.0 passes, while 25 + 16 against 40 fails.
                    if(isoParaffinsByWtValue != null && isoParaffinsByWtValue.VType == ValvariaValueType.Value && 
                        nParaffinsByWtValue != null && nParaffinsByWtValue.VType == ValvariaValueType.Value)
                    {
                        if (Math.Abs(isoParaffinsByWtValue.GetValueInUnits(percentUnitValue) + nParaffinsByWtValue.GetValueInUnits(percentUnitValue) - ParaffinsByWtValue.GetValueInUnits(percentUnitValue)) > 0.1)
                        {
                            _option.AddMessageToProfileGenerateLogFile("Values of PNA data of cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") is questionable because isoParaffinByWt and nParaffinByWt are not added up to ParaffinByWt.");
                            returnValue = false;
                        }
                    }
                    if (NaphthenesByWtValue != null && NaphthenesByWtValue.VType == ValvariaValueType.Value &&
                        AromByWtValue != null && AromByWtValue.VType == ValvariaValueType.Value)
                    {
                        // Paraffins, naphthenes and aromatics must total between 95 and 105. For
                        // example, 40 + 30 + 27 = 97 passes, while 40 + 30 + 20 = 90 fails.
                        if (Math.Abs(NaphthenesByWtValue.GetValueInUnits(percentUnitValue) + AromByWtValue.GetValueInUnits(percentUnitValue) + ParaffinsByWtValue.GetValueInUnits(percentUnitValue) - 100.0) > 5.0)
                        {
                            _option.AddMessageToProfileGenerateLogFile("Values of PNA data of cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") is questionable because the sum of ParaffinByWt, NaphthenesByWt and AromaticByWt is out of range of 95 to 105.");
                            returnValue = false;
                        }
                    }
                }
                else if(isoParaffinsByWtValue != null && isoParaffinsByWtValue.VType == ValvariaValueType.Value &&
                        nParaffinsByWtValue != null && nParaffinsByWtValue.VType == ValvariaValueType.Value &&
                        NaphthenesByWtValue != null && NaphthenesByWtValue.VType == ValvariaValueType.Value &&
                        AromByWtValue != null && AromByWtValue.VType == ValvariaValueType.Value)
                {
                    // Without a total paraffin value, iso- and n-paraffins take its place in the
                    // same 95 to 105 check.
                    if (Math.Abs(NaphthenesByWtValue.GetValueInUnits(percentUnitValue) + AromByWtValue.GetValueInUnits(percentUnitValue) + isoParaffinsByWtValue.GetValueInUnits(percentUnitValue) + nParaffinsByWtValue.GetValueInUnits(percentUnitValue) - 100.0) > 5.0)
                    {
                        _option.AddMessageToProfileGenerateLogFile("Values of PNA data of cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") is questionable because the sum of isoParaffinByWt, nParaffinByWt, NaphthenesByWt and AromaticByWt is out of range of 95 to 105.");
                        returnValue = false;
                    }
                }


                //add vol parafins weight must equal to the total volume
                if (ParaffinsByVolValue != null && ParaffinsByVolValue.VType == ValvariaValueType.Value)
                {
                    // The volume checks mirror the weight checks, with the same 0.1 and 5.0
                    // tolerances.
                    if (isoParaffinsByVolValue != null && isoParaffinsByVolValue.VType == ValvariaValueType.Value &&
                        nParaffinsByVolValue != null && nParaffinsByVolValue.VType == ValvariaValueType.Value)
                    {
                        if (Math.Abs(isoParaffinsByVolValue.GetValueInUnits(percentUnitValue) + nParaffinsByVolValue.GetValueInUnits(percentUnitValue) - ParaffinsByVolValue.GetValueInUnits(percentUnitValue)) > 0.1)
                        {
                            _option.AddMessageToProfileGenerateLogFile("Values of PNA data of cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") is questionable because isoParaffinByVol and nParaffinByVol are not added up to ParaffinByVol.");
                            returnValue = false;
                        }
                    }
                    if (NaphthenesByVolValue != null && NaphthenesByVolValue.VType == ValvariaValueType.Value &&
                        AromByVolValue != null && AromByVolValue.VType == ValvariaValueType.Value)
                    {
                        if (Math.Abs(NaphthenesByVolValue.GetValueInUnits(percentUnitValue) + AromByVolValue.GetValueInUnits(percentUnitValue) + ParaffinsByVolValue.GetValueInUnits(percentUnitValue) - 100.0) > 5.0)
                        {
                            _option.AddMessageToProfileGenerateLogFile("Values of PNA data of cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") is questionable because the sum of ParaffinByVol, NaphthenesByVol and AromaticByVol is out of range of 95 to 105.");
                            returnValue = false;
                        }
                    }
                }
                else if (isoParaffinsByVolValue != null && isoParaffinsByVolValue.VType == ValvariaValueType.Value &&
                        nParaffinsByVolValue != null && nParaffinsByVolValue.VType == ValvariaValueType.Value &&
                        NaphthenesByVolValue != null && NaphthenesByVolValue.VType == ValvariaValueType.Value &&
                        AromByVolValue != null && AromByVolValue.VType == ValvariaValueType.Value)
                {
                    if (Math.Abs(NaphthenesByVolValue.GetValueInUnits(percentUnitValue) + AromByVolValue.GetValueInUnits(percentUnitValue) + isoParaffinsByVolValue.GetValueInUnits(percentUnitValue) + nParaffinsByVolValue.GetValueInUnits(percentUnitValue) - 100.0) > 5.0)
                    {
                        _option.AddMessageToProfileGenerateLogFile("Values of PNA data of cut " + c.Name + "(" + c.LowerTemperature.ValueInCurrentUnits.ToString() + " to " + c.UpperTemperature.ValueInCurrentUnits.ToString() + ") is questionable because the sum of isoParaffinByVol, nParaffinByVol, NaphthenesByVol and AromaticByVol is out of range of 95 to 105.");
                        returnValue = false;
                    }
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Runs the bulk-against-cut range check on each sulfur property, stores each result in its
        /// flag and returns the combined result.
        /// </summary>
        public bool CheckSulfurData()
        {
            _SulfideInputOK = CheckSpecificPropertyData("SulfideByWt");
            _SulfurInputOK = CheckSpecificPropertyData("SulfurByWt");
            _MercaptaneSulfurInputOK = CheckSpecificPropertyData("MercaptanSulfurByWt");
            // && short-circuits, so ThiophenesByWt is neither checked nor logged when
            // ThiophenesByVol fails.
            _ThiopheneInputOK = CheckSpecificPropertyData("ThiophenesByVol") && CheckSpecificPropertyData("ThiophenesByWt");
            return _SulfideInputOK && _SulfurInputOK && _MercaptaneSulfurInputOK && _ThiopheneInputOK;
        }
        /// <summary>
        /// Fills the two nitrogen flags, which decide whether the basic and neutral nitrogen
        /// regression steps run.
        /// </summary>
        public bool CheckNitrogenData()
        {
            _BasicNitrogenInputOK = CheckSpecificPropertyData("BasicNitrogenByWt");
            _TotalNitrogenInputOK = CheckSpecificPropertyData("NitrogenByWt");
            return _BasicNitrogenInputOK && _TotalNitrogenInputOK;
        }
        /// <summary>
        /// Of the two flags set here, only the TAN flag gates a regression step, RegressOxygen.
        /// Naphthenic acid by weight is checked only if the by-volume check passes.
        /// </summary>
        public bool CheckOXygenData()
        {
            _NaphthenicAcidInputOK = CheckSpecificPropertyData("NaphthenicAcidByVol") && CheckSpecificPropertyData("NaphthenicAcidByWt");
            _TANInputOK = CheckSpecificPropertyData("TotalAcidNumber");
            return _NaphthenicAcidInputOK && _TANInputOK;
        }
        /// <summary>
        /// Fills the vanadium and nickel flags, which gate the two porphyrin regression steps.
        /// </summary>
        public bool CheckMetalData()
        {
            _VanadiumInputOK = CheckSpecificPropertyData("VanadiumByWt");
            _NickelInputOK = CheckSpecificPropertyData("NickelByWt");
            return _VanadiumInputOK && _NickelInputOK;
        }
        /// <summary>
        /// Checks that the whole-crude value of one property, using its first instance, lies within
        /// the range of its chain-cut values. Returns true without checking when the property is
        /// absent, there is no whole-crude cut, or the whole-crude cell is not numeric.
        /// </summary>
        private bool CheckSpecificPropertyData(string propName)
        {
            IEnumerable<IValvariaPropertyInstance> propertyList = _InputCutsTable.Properties.PropertyInstancesForProperty(propName);
            if (propertyList != null && propertyList.Count() > 0)
            {
                IValvariaPropertyInstance CurrentProperty = propertyList.First();
                if (_WholeCrudeCut == null)
                    return true;
                IValvariaPropertyValue WholeCrudeValue = _InputCutsTable[_WholeCrudeCut, CurrentProperty];
                double? WholeCrudePropertyValue = null;
                if (WholeCrudeValue != null && WholeCrudeValue.VType == ValvariaValueType.Value)
                {
                    WholeCrudePropertyValue = WholeCrudeValue.ValueInCurrentUnits; 
                }
                else
                {
                    return true;
                }
                // Tracks the minimum and maximum over the numeric chain cells; any missing or
                // non-numeric cell clears the flag.
                bool CutValueNumericFlag = true;
                double? MinCutValue = null;
                double? MaxCutValue = null;
                foreach (IValvariaCutDescription cut in _FullCutsWithoutDeferredCutDic.Values)
                {
                    IValvariaPropertyValue CellValue = _InputCutsTable[cut, CurrentProperty];
                    if (CellValue != null && CellValue.VType == ValvariaValueType.Value)
                    {
                        if (!MinCutValue.HasValue)
                            MinCutValue = CellValue.ValueInCurrentUnits;
                        if (!MaxCutValue.HasValue)
                            MaxCutValue = CellValue.ValueInCurrentUnits;
                        if (MinCutValue > CellValue.ValueInCurrentUnits)
                            MinCutValue = CellValue.ValueInCurrentUnits;
                        if (MaxCutValue < CellValue.ValueInCurrentUnits)
                            MaxCutValue = CellValue.ValueInCurrentUnits;
                    }
                    else
                    {
                        CutValueNumericFlag = false;
                    }
                }
                // When every cut is numeric, the bulk value must lie within [min, max]; for
                // example, cuts from 0.5 to 2.0 with a bulk of 2.3 fail. An empty chain leaves min
                // and max null, comparisons with null are false, and the method returns true.
                if (CutValueNumericFlag)
                {
                    if (WholeCrudePropertyValue < MinCutValue)
                    {
                        _option.AddMessageToProfileGenerateLogFile("Bulk value of " + propName + " is questionable because it is less than the minimum value of cuts");
                        return false;
                    }
                    if (WholeCrudePropertyValue > MaxCutValue)
                    {
                        _option.AddMessageToProfileGenerateLogFile("Bulk value of " + propName + " is questionable because it is greater than the maximum value of cuts");
                        return false;
                    }
                }
                else
                {
                    // When some cells are missing, the range is widened fifty-fold each way. For
                    // example, cuts from 0.5 to 2.0 accept a bulk value from 0.01 to 100.
                    if(MinCutValue.HasValue && (WholeCrudePropertyValue < MinCutValue / 50))
                    {
                        _option.AddMessageToProfileGenerateLogFile("Bulk value of " + propName + " is questionable because it is much less than the minimum value of cuts");
                        return false;
                    }
                    if (MaxCutValue.HasValue && (WholeCrudePropertyValue > MaxCutValue * 50))
                    {
                        _option.AddMessageToProfileGenerateLogFile("Bulk value of " + propName + " is questionable because it is much greater than the maximum value of cuts");
                        return false;
                    }
                }
                return true;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Runs a regression and checks whether the resulting residual is within the evaluation limit.
        /// </summary>
        /// <returns>true if the residual is acceptable</returns>
        public bool isCurrentProfileOK()
        {
            // An assay that already has regression enabled is rejected without running anything.
            if (_assay.MolChar.EnableRegression)
                return false;
            _calculateAssay.RunRegression(_assay);
            // A residual exactly equal to the limit counts as acceptable.
            if (_assay.MolChar.Residual <= _option.evaluationSSR)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Call after InputDataCheck so the input flags reflect the data; with their default true
        /// values every trace step runs. Trace components are regressed and their flagged
        /// parameters saved before the PONA setup, then flagged again afterwards for the final
        /// regression.
        /// </summary>
        public void RunRegressionToGenerateProfile()
        {
            // Fine-tuning is switched off and regression switched on for the whole sequence.
            _assay.MCFineTune = false;
            _assay.MolChar.EnableRegression = true;
            RegressTraceComponentsParameters();
            BackupTraceComponentsParameters();
            RegressPONA_SulfurComponentsAndViscosityParameters();
            RestoreTraceComponentsproperty();
            RestoreTraceComponentsParameters();
            // Enabled again before the final regression, whatever the steps in between left set.
            _assay.MolChar.EnableRegression = true;
            _calculateAssay.RunRegression(_assay);
            // Logs the minimum, maximum and average error for each regressed property.
            ReportRegressionError();
        }
        #region regression
        /// <summary>
        /// Flags each trace property and its class for regression, skipping any whose bulk check
        /// failed or which is absent from the merged data.
        /// </summary>
        private void RegressTraceComponentsParameters()
        {
            RegressNickelPorphyrin();
            RegressVanadiumPorphyrin();
            RegressBasicNitrogen();
            RegressNeutralNitrogen();
            RegressOxygen();
            // A regression runs only when the MolChar input is complete; otherwise the flags set
            // above are left for the later regressions.
            if (!_assay.MolChar.InputComplete)
                return;
            _calculateAssay.RunRegression(_assay);
        }
        /// <summary>
        /// Records each trace-class parameter, from both class weights and molecular distributions,
        /// that is currently flagged for regression, grouped by class name. Must run after
        /// RegressTraceComponentsParameters, whose flags it captures, and before the PONA setup.
        /// </summary>
        private void BackupTraceComponentsParameters()
        {
            // Only parameters already flagged by the steps above are saved.
            foreach (IValvariaAssayMCParamBase param in _assay.MolChar.ListClassWeight)
            {
                if (!param.MCToBeRegressed)
                {
                    continue;
                }
                if (!isTraceComponentsClass(param.MCParamName))
                {
                    continue;
                }
                if (_RegressedTraceComponentsParametersDic.ContainsKey(param.MCParamName))
                {
                    _RegressedTraceComponentsParametersDic[param.MCParamName].Add(param);
                }
                else
                {
                    List<IValvariaAssayMCParamBase> lst = new List<IValvariaAssayMCParamBase>();
                    lst.Add(param);
                    _RegressedTraceComponentsParametersDic.Add(param.MCParamName, lst);
                }
            }
            // For distributions, Parameter1 and Parameter2 are checked separately, and a class can
            // collect entries from both lists.
            foreach (IValvariaAssayMCMolDist param in _assay.MolChar.ListMolDistribution)
            {
                if (!isTraceComponentsClass(param.BelongToClass))
                {
                    continue;
                }
                if (param.Parameter1.MCToBeRegressed)
                {
                    if (_RegressedTraceComponentsParametersDic.ContainsKey(param.BelongToClass))
                    {
                        _RegressedTraceComponentsParametersDic[param.BelongToClass].Add(param.Parameter1);
                    }
                    else
                    {
                        List<IValvariaAssayMCParamBase> lst = new List<IValvariaAssayMCParamBase>();
                        lst.Add(param.Parameter1);
                        _RegressedTraceComponentsParametersDic.Add(param.BelongToClass, lst);
                    }
                }
                if (param.Parameter2.MCToBeRegressed)
                {
                    if (_RegressedTraceComponentsParametersDic.ContainsKey(param.BelongToClass))
                    {
                        _RegressedTraceComponentsParametersDic[param.BelongToClass].Add(param.Parameter2);
                    }
                    else
                    {
                        List<IValvariaAssayMCParamBase> lst = new List<IValvariaAssayMCParamBase>();
                        lst.Add(param.Parameter2);
                        _RegressedTraceComponentsParametersDic.Add(param.BelongToClass, lst);
                    }
                }
            }
        }
        /// <summary>
        /// The ten molecular classes treated as trace components. Names must match exactly,
        /// including the bracketed part.
        /// </summary>
        private bool isTraceComponentsClass(string className)
        {
            switch (className)
            {
                default:
                    return false;
                case "Basic Nitrogen [N1]":
                case "Basic Nitrogen [N2]":
                case "Basic Nitrogen/Oxygen [N1Ox]":
                case "Basic Nitrogen/Sulfur [N1S1]":
                case "Neutral Nitrogen [N1]":
                case "Phenols [O1]":
                case "Aromatic Acids [O2]":
                case "Paraffinic Acids [O2]":
                case "Nickel Porphyrins [Ni]":
                case "Vanadium Porphyrins [VO]":
                    return true;
            }      
        }
        /// <summary>
        /// Sets MCToBeRegressed back to true on every saved parameter, and does nothing if nothing
        /// was saved.
        /// </summary>
        private void RestoreTraceComponentsParameters()
        {
            if (_RegressedTraceComponentsParametersDic.Count == 0)
                return;
            foreach (string key in _RegressedTraceComponentsParametersDic.Keys)
            {
                List<IValvariaAssayMCParamBase> paramLst = _RegressedTraceComponentsParametersDic[key];
                if (paramLst == null || paramLst.Count == 0)
                    continue;
                foreach (IValvariaAssayMCParamBase param in paramLst)
                {
                    param.MCToBeRegressed = true;
                }
            }
        }
        /// <summary>
        /// Passes the nickel, vanadium, nitrogen and TAN properties found in the merged data to
        /// CheckPropertyRegression again. It does not consult the input flags and does not repeat
        /// the class step.
        /// </summary>
        private void RestoreTraceComponentsproperty()
        {
            IValvariaPropertyInstance NickelByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "NickelByWt");
            if(NickelByWtProperty!=null)
            {
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, NickelByWtProperty);
            }
            IValvariaPropertyInstance VanadiumByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "VanadiumByWt");
            if(VanadiumByWtProperty!=null)
            {
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, VanadiumByWtProperty);
            }
            IValvariaPropertyInstance BasicNitrogenByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(x => x.Property.Name == "BasicNitrogenByWt");
            if (BasicNitrogenByWtProperty != null)
            {
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, BasicNitrogenByWtProperty);
            }
            IValvariaPropertyInstance NitrogenByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "NitrogenByWt");
            if(NitrogenByWtProperty!=null)
            {
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, NitrogenByWtProperty);
            }
            IValvariaPropertyInstance TotalAcidNumberProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "TotalAcidNumber");
            if(TotalAcidNumberProperty!=null)
            {
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, TotalAcidNumberProperty);
            }
        }
        /// <summary>
        /// Runs the automatic setup, adds extra PONA-related regression data, optionally turns on
        /// viscosity parameters k2 and k3, then regresses.
        /// </summary>
        private void RegressPONA_SulfurComponentsAndViscosityParameters()
        {
            _assay.MolChar.EnableRegression = true;
            // AutoSetupClass gets its dependencies from the injected container, so Container must
            // not be null here.
            AutoSetupClass auto = new AutoSetupClass(_assay);
            Container.BuildUp(auto);
            auto.Setup(true);
            AddMorePropertyForPONARegress();
            // Data points beyond two are spare, and each spare point lets one more viscosity
            // parameter be regressed. Four points give two spare, so k2 and k3 are both turned on.
            // Three points give one, so only k2 is turned on, or k3 if k2 was already flagged.
            int spareViscosityDataPoints = AFAMMCDataPointsAndRegresseParameterCheck.GetViscosityPropertyDataPoints(_assay, _unitTable) - 2;
            if (spareViscosityDataPoints > 0 && K2K3ShouldBeRegressed())
            {
                IValvariaAssayMCParamBase target = _assay.MolChar.ListViscosity.FirstOrDefault<IValvariaAssayMCParamBase>(p => p.MCParamName.Equals("k2"));
                if(spareViscosityDataPoints>0)
                if (target!=null&&!target.MCToBeRegressed)
                {
                    target.MCToBeRegressed = true;
                    spareViscosityDataPoints--;
                }
                if (spareViscosityDataPoints > 0)
                {
                    target = _assay.MolChar.ListViscosity.FirstOrDefault<IValvariaAssayMCParamBase>(p => p.MCParamName.Equals("k3"));
                    if (target != null && !target.MCToBeRegressed)
                    {
                        target.MCToBeRegressed = true;
                        spareViscosityDataPoints--;
                    }
                }
            }
            _calculateAssay.RunRegression(_assay);
            // Re-runs the regression for as long as a run ends with its iteration count at
            // RegMaxIter and a status flag other than 1. The loop has no other limit.
            while (_assay.MolChar.RegStatusFlag != 1 && _assay.MolChar.NumberOfIteration == _assay.MolChar.RegMaxIter)
            {
                _calculateAssay.RunRegression(_assay);
            }
        }
        /// <summary>
        /// The five trace steps share one shape: skip when the matching input check failed, look up
        /// the property by name in the merged data, then call CheckPropertyRegression followed by
        /// CheckClassRegression.
        /// </summary>
        private void RegressOxygen()
        {
            if (!_TANInputOK)
                return;
            {
                IValvariaPropertyInstance TotalAcidNumberProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "TotalAcidNumber");
                if (TotalAcidNumberProperty != null)
                {
                    VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, TotalAcidNumberProperty);
                    VALVARIAMcProfileGeneratorHelper.CheckClassRegression(_assay, TotalAcidNumberProperty);
                }
            }
        }
        private void RegressBasicNitrogen()
        {
            if (!_BasicNitrogenInputOK)
                return;
            IValvariaPropertyInstance BasicNitrogenByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(x => x.Property.Name == "BasicNitrogenByWt");
            if (BasicNitrogenByWtProperty != null)
            {
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, BasicNitrogenByWtProperty);
                VALVARIAMcProfileGeneratorHelper.CheckClassRegression(_assay, BasicNitrogenByWtProperty);
            }
        }
        /// <summary>
        /// Driven by NitrogenByWt and gated by _TotalNitrogenInputOK.
        /// </summary>
        private void RegressNeutralNitrogen()
        {
            if (!_TotalNitrogenInputOK)
                return;
            IValvariaPropertyInstance NitrogenByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "NitrogenByWt");
            if (NitrogenByWtProperty != null)
            {
                VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, NitrogenByWtProperty);
                VALVARIAMcProfileGeneratorHelper.CheckClassRegression(_assay, NitrogenByWtProperty);
            }
        }
        /// <summary>
        /// Runs first in the trace sequence, and returns early when the nickel check failed or
        /// NickelByWt is absent.
        /// </summary>
        private void RegressNickelPorphyrin()
        {
            if (!_NickelInputOK)
                return;
            IValvariaPropertyInstance NickelByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "NickelByWt");
            if (NickelByWtProperty == null)
                return;
            VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, NickelByWtProperty);
            VALVARIAMcProfileGeneratorHelper.CheckClassRegression(_assay, NickelByWtProperty);
        }
        private void RegressVanadiumPorphyrin()
        {
            if (!_VanadiumInputOK)
                return;
            IValvariaPropertyInstance VanadiumByWtProperty = _assay.MergedRawData.Properties.PropertyInstances.FirstOrDefault(p => p.Property.Name == "VanadiumByWt");
            if (VanadiumByWtProperty == null)
                return;
            VALVARIAMcProfileGeneratorHelper.CheckPropertyRegression(_assay, VanadiumByWtProperty);
            VALVARIAMcProfileGeneratorHelper.CheckClassRegression(_assay, VanadiumByWtProperty);
        }
        /// <summary>
        /// Adds regression data, with the default standard deviation, for each input-table property
        /// in the extra PONA list that has none yet. Properties already in ListRegData keep their
        /// settings.
        /// </summary>
        public void AddMorePropertyForPONARegress()
        {
            foreach(IValvariaPropertyInstance ld in _InputCutsTable.Properties.PropertyInstances)
            {
                string propName = ld.Property.Name;
                if (_assay.MolChar.ListRegData.ContainsKey(propName))
                    continue;
                if(!IsAdditonPropertyForPONARegress(propName))
                {
                    continue;
                }
                _assay.MolChar.SetRegressionData(propName, RegressProperty.DefaultStdDevValue(propName));
            }
        }
        /// <summary>
        /// True only when KinematicViscosity is already regression data and some input cut has a
        /// viscosity of at least 100,000 cSt at any reference temperature.
        /// </summary>
        public bool K2K3ShouldBeRegressed()
        {
            if (!_assay.MolChar.ListRegData.ContainsKey("KinematicViscosity"))
                return false;
            IEnumerable<IValvariaPropertyInstance> viscosityList = _InputCutsTable.Properties.PropertyInstancesForProperty("KinematicViscosity");
            if (viscosityList != null && viscosityList.Count() > 0)
            {
                //check property against temperature
                foreach (IValvariaPropertyInstance ViscosityProperty in viscosityList)
                {
                    // Reads every input cut, not only the chain. Null cells are skipped, and the
                    // value type is not checked.
                    IEnumerable<KeyValuePair<IValvariaCutDescription,IValvariaPropertyValue>> cutPropValueLst = _InputCutsTable.ValuesForProperty(ViscosityProperty);
                    foreach (KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> c in cutPropValueLst)
                    {
                        if (c.Value == null)
                        {
                            continue;
                        }
                        double tempV = c.Value.ValueInCurrentUnits;
                        // Values in another unit are converted to cSt, and the unit name
                        // comparison ignores case.
                        if (ViscosityProperty.UnitValue.Name.ToUpperInvariant() != "CST")
                        {
                            IValvariaUnitValue cStUnitValue = _unitTable.FindDimension("Kinematic Visc.").FindValue("cSt");
                            tempV = c.Value.GetValueInUnits(cStUnitValue);
                        }
                        // For example, 150,000 cSt returns true at once, while 99,000 does not.
                        if (tempV >= 100000.0)
                            return true;
                    }
                }

            }
            return false;
        }
        /// <summary>
        /// Classifies a cut by its temperatures in °F. A cut starting below 600, or lying within
        /// 600 to 900, is not heavy; one starting at 600 or above and ending above 900 is. For
        /// example, 650–1000 is heavy and 650–850 is not.
        /// </summary>
        public bool isHeavyCut(IValvariaCutDescription cut)
        {
            //判断重油
            IValvariaUnitValue fUnitValue = _unitTable.FindDimension("Temperature").FindValue("F");
            double lowerTem = cut.LowerTemperature.GetValueInUnits(fUnitValue);
            double upTem = cut.UpperTemperature.GetValueInUnits(fUnitValue);
            if (lowerTem < 600) return false;
            else if (lowerTem >= 600 && upTem <= 900) return false;
            else return true;
        }
        /// <summary>
        /// The fixed set of property names that AddMorePropertyForPONARegress may add to the
        /// regression data.
        /// </summary>
        public static bool IsAdditonPropertyForPONARegress(string propName)
        {
            switch (propName)
            {
                default:
                    return false;
                case "WaxContent":
                case "NaphthalenesByVol":
                case "NaphthalenesByWt":
                case "nParaffinsByVol":
                case "nParaffinsByWt":
                case "isoParaffinsByVol":
                case "isoParaffinsByWt":
                case "GrossHeatingValue":
                case "NetHeatingValue":
                    return true;
            }
        }
        /// <summary>
        /// For each property in RegressionExp, logs one line with the minimum, maximum and average
        /// absolute error across cuts. Parts without a value are left out, so a property with no
        /// errors logs only its description and a colon.
        /// </summary>
        private void ReportRegressionError()
        {
            // The cut count comes from RegressionExp but indexes RegressionErr.Cuts, so the two
            // are expected to have the same length.
            int lenProp = _assay.RegressionExp.Properties.Length;
            int lenCut = _assay.RegressionExp.Cuts.Length;
            double? minError = null, maxError = null, averageError = null;
            for (int i = 0; i < lenProp; i++)
            {
                IValvariaPropertyInstance ld = _assay.RegressionExp.Properties[i];
                if (ld == null)
                {
                    continue;
                }
                string propName = _assay.RegressionExp.Properties[i].Description;
                // Resets and refills the three ref values for this property.
                GetPropertyRegressedError(ref minError, ref maxError, ref averageError, lenCut, ld);
                string output = propName + ":";
                if (minError.HasValue)
                    output += "Minimum Error(" + minError.Value.ToString() + "), ";
                if (maxError.HasValue)
                    output += "Maximum Error(" + maxError.Value.ToString() + "), ";
                if (averageError.HasValue)
                    output += "Average Error(" + averageError.Value.ToString() + ") ";
                _option.AddMessageToProfileGenerateLogFile(output + Environment.NewLine);
            }
        }
        /// <summary>
        /// Takes absolute errors from RegressionErr cells whose type is a value and ignores other
        /// cuts. averageError holds the running sum until the end. For example, errors of 0.2, -0.5
        /// and 0.3 give a minimum of 0.2, a maximum of 0.5 and an average of 0.333.
        /// </summary>
        private void GetPropertyRegressedError(ref double? minError, ref double? maxError, ref double? averageError, int lenCut, IValvariaPropertyInstance ld)
        {
            minError = null;
            maxError = null;
            averageError = null;
            int validCutNum = 0;
            for (int j = 0; j < lenCut; j++)
            {
                double? currentError = null;
                IValvariaCutDescription cut = _assay.RegressionErr.Cuts[j];
                IValvariaPropertyValue value = _assay.RegressionErr[cut, ld];
                if(value!=null)
                {
                    if (value.VType == ValvariaValueType.Value)
                        currentError = Math.Abs(value.ValueSI); // not value at a temperature, so don't need to convert
                }
                if (!currentError.HasValue)
                    continue;
                validCutNum++;
                if (!minError.HasValue)
                {
                    minError = currentError.Value;
                }
                else if (minError.Value > currentError.Value)
                {
                    minError = currentError.Value;
                }
                if (!maxError.HasValue)
                {
                    maxError = currentError.Value;
                }
                else if (maxError.Value < currentError.Value)
                {
                    maxError = currentError.Value;
                }
                if (!averageError.HasValue)
                {
                    averageError = currentError.Value;
                }
                else
                {
                    averageError = averageError.Value + currentError.Value;
                }
            }
            // averageError has a value only if some cut was counted, so validCutNum is at least 1
            // here.
            if (averageError.HasValue)
                averageError = averageError.Value / validCutNum;
        }
        #endregion
    }
}
