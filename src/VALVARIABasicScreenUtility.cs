/*
 * Builds assay tables in the Valvaria model from plain info objects: a whole-crude distillation
 * table from a yield map, and a GC cuts table from a VALVARIAPropertiesForCutsTableInfo grid. For
 * the GC table, cuts are created first and linked back to their infos. Property instances are then
 * built on the case, copied into the table and linked back. Only then are grid values written
 * through those links. Units are always resolved by dimension and unit name through the unit
 * table. The file also maps an assay's status to display text.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIABasicScreenUtility
    {
        /// <summary>
        /// Returns a list of error messages, where an empty list means every yield was written. A
        /// bad curve type, temperature unit or basis stops at once with one message. A missing
        /// yield value only skips that entry and adds a message, so the table can be left partly
        /// filled.
        /// </summary>
        public static List<string> SetAssayDistillationTable(VALVARIAPropertiesForDistillationTableInfo distillationInfo, IValvariaPropertiesForCutsTable DistillationData, IValvariaUnitTable valvariaUnitTable)
        {
            List<string> errorStrings = new List<string>();
            // The whole-crude cut is created before any check, so it stays in DistillationData
            // even when an error list is returned early.
            IValvariaCutDescription wholeCrude = DistillationData.Cuts.CreateCut();
            wholeCrude.Name = "Whole crude";

            IValvariaUnitValue unit = valvariaUnitTable.FindDimension("Temperature").FindValue(distillationInfo.TemperatureUnits);

            // Curve type is compared case-sensitively against four names, while Basis below
            // ignores case. For example, "tbp" is rejected but "mass" is accepted.
            if (!string.Equals(distillationInfo.CurveType, "TBP") && !string.Equals(distillationInfo.CurveType, "D86")
                && !string.Equals(distillationInfo.CurveType, "D2887") && !string.Equals(distillationInfo.CurveType, "D1160"))
            {
                errorStrings.Add(string.Format("Distillation Table's Curve type {0} is not supported.", distillationInfo.CurveType));
                return errorStrings;
            }
            if (unit == null)
            {
                errorStrings.Add(string.Format("Distillation Table's Temperature Units {0} is not supported.", distillationInfo.TemperatureUnits));
                return errorStrings;
            }
            if (!string.Equals(distillationInfo.Basis, "Mass", StringComparison.OrdinalIgnoreCase)
                && !string.Equals(distillationInfo.Basis, "Volume", StringComparison.OrdinalIgnoreCase))
            {
                errorStrings.Add(string.Format("Distillation Table's Basis {0} is not supported. Please use Mass or Volume", distillationInfo.Basis));
                return errorStrings;
            }

            // The cut's bounds are the predefined IBP and FBP values, set in the table's
            // temperature unit.
            wholeCrude.LowerTemperature.SetValueInUnits(UI.Infrastructure.VALVARIAPreDefineValue.IBP, unit);
            wholeCrude.UpperTemperature.SetValueInUnits(UI.Infrastructure.VALVARIAPreDefineValue.FBP, unit);

            // Each key becomes the percent parameter of the property instance, and each value is
            // written in the temperature unit found above.
            foreach (KeyValuePair<double, double?> yield in distillationInfo.YieldValues)
            {
                // A mass instance and a volume instance are created on every pass, each with the
                // curve type as method and the key as parameter, though only the one matching
                // Basis gets a cell.
                IValvariaPropertyInstance massYield = DistillationData.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                IValvariaPropertyInstance volYield = DistillationData.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                massYield.Method = distillationInfo.CurveType;
                massYield.Parameter.ValueInCurrentUnits = yield.Key;
                volYield.Method = distillationInfo.CurveType;
                volYield.Parameter.ValueInCurrentUnits = yield.Key;
                // Basis has already been checked, so exactly one of these two branches runs.
                if (string.Equals(distillationInfo.Basis, "Mass", StringComparison.OrdinalIgnoreCase))
                {
                    // The cell is created before the null check, so a missing yield still leaves
                    // an empty cell for that percent.
                    IValvariaPropertyValue at = DistillationData.CreateAt(wholeCrude, massYield);
                    if (!yield.Value.HasValue)
                    {
                        errorStrings.Add(string.Format("Distillation Table's yeilds {0} is not supported.", yield.Key));
                        // continue skips only this percent; later yields are still written.
                        continue;
                    }
                    at.SetValueInUnits(yield.Value.Value, unit);
                }
                else if (string.Equals(distillationInfo.Basis, "Volume", StringComparison.OrdinalIgnoreCase))
                {
                    IValvariaPropertyValue at = DistillationData.CreateAt(wholeCrude, volYield);
                    if (!yield.Value.HasValue)
                    {
                        errorStrings.Add("Distillation Table's yeilds value is not supported.");
                        continue;
                    }
                    at.SetValueInUnits(yield.Value.Value, unit);
                }
            }

            return errorStrings;
        }

        /// <summary>
        /// Itis used to transst a VALVARIAPropertiesForCutsTableInfo class to IValvariaPropertiesForCutsTable;
        /// </summary>
        /// <param name="assayTableInfo"></param>
        /// <returns></returns>
        public static void SetAssayGCTable(VALVARIAPropertiesForCutsTableInfo assayTableInfo, IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable,
            IValvariaPropertiesForCutsTable assayTable, IValvariaComponentList compList)
        {
            // Does nothing when the info object is null.
            if (assayTableInfo == null || assayTableInfo.CutInfos == null || assayTableInfo.PropertyInfos == null) return;

            //base on the cut description infors to create cuts
            foreach (VALVARIACutDescInfo cutDescInfo in assayTableInfo.CutInfos)
            {
                // Each call stores the new cut on its info object; the value loop below depends on
                // that link.
                AddCutDescriptionToAssayTable(valvariaUnitTable, cutDescInfo, assayTable);
            }

            //base on the property instance informatiion to create property instances
            foreach (VALVARIAPropInsInfo propInfo in assayTableInfo.PropertyInfos)
            {
                AddPropertyInstanceToAssayGCTable(propInfo, valvariaCase, valvariaUnitTable, assayTable, compList);
            }

            //copy the derived values in assayTableInfo to the assourate property current assay table
            foreach (VALVARIACutDescInfo cutDescInfo in assayTableInfo.CutInfos)
            {
                // This must run after both loops above. Values are placed through the
                // ValvariaCutDesc and ValvariaPropIns links those loops set. A property whose
                // component label matched nothing gets no link, so its values are skipped.
                foreach (VALVARIAPropInsInfo valvariaProp in assayTableInfo.PropertyInfos)
                {
                    double? d = assayTableInfo[cutDescInfo, valvariaProp];
                    // Columns not flagged as current for their component are skipped even when
                    // they hold a value.
                    if (!valvariaProp.IsCurrentForComponent) continue;
                    // A null cell means no value was set, so nothing is written for that pair.
                    if (d.HasValue)
                    {
                        // NaN is written as the predefined FEMPTY value rather than as a number.
                        if(Double.IsNaN(d.Value))
                            SetPropertyValueToAssayTable(assayTable, cutDescInfo, valvariaProp, UI.Infrastructure.VALVARIAPreDefineValue.FEMPTY, valvariaUnitTable); 
                        else
                            SetPropertyValueToAssayTable(assayTable, cutDescInfo, valvariaProp, d.Value, valvariaUnitTable); 
                    }
                }
            }
        }

        /// <summary>
        /// Creates exactly one table cut per non-null info and stores it on the info's
        /// ValvariaCutDesc, whichever branch runs.
        /// </summary>
        private static void AddCutDescriptionToAssayTable(IValvariaUnitTable valvariaUnitTable, VALVARIACutDescInfo cutInfo, IValvariaPropertiesForCutsTable assayTable)
        {
            if (cutInfo != null)
            {
                string strName = cutInfo.CutName;

                IValvariaCutDescription cutDesc = assayTable.Cuts.CreateCut();
                cutDesc.Name = strName;

                // A hypothetical cut gets lower and upper bounds, both in the info's single Unit.
                if (cutInfo.IsHypo)  // Is a Hypo
                {
                    double lowerTemperatureValue = cutInfo.LowerTemperature;
                    double upperTemperatureValue = cutInfo.UpperTemperature;
                    string unit = cutInfo.Unit;

                    IValvariaUnitValue lTemUnit = Utility.VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, "Temperature", unit);

                    cutDesc.LowerTemperature.SetValueInUnits(lowerTemperatureValue, lTemUnit);
                    cutDesc.UpperTemperature.SetValueInUnits(upperTemperatureValue, lTemUnit);
                }
                else // Might be a pure component
                {
                    // A non-hypothetical cut with an empty component name is left with only its
                    // name.
                    if(!string.IsNullOrEmpty(cutInfo.ComponentName))
                        cutDesc.ComponentName = cutInfo.ComponentName;
                }
                cutInfo.ValvariaCutDesc = cutDesc;
            }
        }

        /// <summary>
        /// Builds a template instance on the case, creates a same-named instance in the table,
        /// copies the template onto it, and links it back to the info.
        /// </summary>
        private static void AddPropertyInstanceToAssayGCTable(VALVARIAPropInsInfo propInfo, IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable,
            IValvariaPropertiesForCutsTable assayTable, IValvariaComponentList compList)
        {
            if (propInfo != null)
            {
                // ParameterValue serves as the component label. If no component matches, no
                // instance is made and ValvariaPropIns keeps whatever it held.
                IValvariaComponent comp = UI.Infrastructure.VALVARIAComponentmapUtility.FindComponentByLabel(compList, propInfo.ParameterValue);

                if (comp == null) return;

                string strName = propInfo.PropertyName;
                // This can return null when a unit check fails. CopyPropertyInstance then returns
                // early, so the table instance keeps its defaults but is still linked on the info
                // below.
                IValvariaPropertyInstance instTemp = GetGCPropertyInstance(valvariaCase, valvariaUnitTable, propInfo, comp);
                IValvariaPropertyInstance newClassInst = assayTable.Properties.CreatePropertyInstance(strName);
                CopyPropertyInstance(valvariaUnitTable, instTemp, newClassInst);

                propInfo.ValvariaPropIns = newClassInst;
            }
        }

        /// <summary>
        /// It is used to base on the PropertyInstanceInformation to create initial the propertyInstance, and then set the proper value;
        /// </summary>
        /// <param name="insInfo"></param>
        /// <returns></returns>
        public static IValvariaPropertyInstance GetGCPropertyInstance(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable, VALVARIAPropInsInfo propInsInfo, IValvariaComponent comp)
        {
            IValvariaPropertyInstance ins = null;

            if (propInsInfo == null) return ins;
            
            ins = valvariaCase.CreatePropertyInstance(propInsInfo.PropertyName);
            if (ins == null) return ins;

            // The tag is written on ins.Property, and an empty tag leaves the existing one.
            SetPropertyInstancePropertyPIMSTag(propInsInfo, ins);
            if (!SetPropertyInstanceUnitValue(valvariaUnitTable, ins, propInsInfo)) return null;

            if (!SetPropertyInstanceParameterUnitValue(valvariaUnitTable, ins, propInsInfo)) return null;

            SetPropertyInstanceMethod(ins, propInsInfo);

            // Set value of the Parameter, For GC it is the component, or cut description
            SetGCPropertyInstanceParameter(ins, propInsInfo, comp);

            return ins;
        }

        private static void SetPropertyInstancePropertyPIMSTag(VALVARIAPropInsInfo propInsInfo, IValvariaPropertyInstance ins)
        {
            if (!String.IsNullOrEmpty(propInsInfo.PimsTag)) ins.Property.PIMSTag = propInsInfo.PimsTag;
        }

        /// <summary>
        /// Returns false only when the instance has a dimension other than Unitless and the info
        /// gives no unit name. For example, a Temperature dimension with an empty PropertyUnit
        /// gives false, and GetGCPropertyInstance then returns null. With no dimension or a
        /// Unitless one, the unit is left as it was.
        /// </summary>
        private static bool SetPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo)
        {
            if (ins.UnitDimension != null)
            {
                string unitDimensionName = ins.UnitDimensionName;
                // Unitless is skiped
                if (string.Equals(unitDimensionName, "Unitless")) return true;

                string unitName = propInsInfo.PropertyUnit;
                if (String.IsNullOrEmpty(unitName))
                    return false;

                ins.UnitValue = Utility.VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unitName);
            }
            return true;
        }

        /// <summary>
        /// Applies the same rule to the parameter. A type of None, an empty parameter dimension, or
        /// a Unitless one passes; a named dimension with an empty ParameterUnit fails.
        /// </summary>
        private static bool SetPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo)
        {
            if (ins.Property.ParameterType != ValvariaValueType.ValvariaValueNone)
            {
                if (!String.IsNullOrEmpty(ins.Property.ParameterUnitDimensionName))
                {
                    string unitDimensionName = ins.Property.ParameterUnitDimensionName;
                    // Unitless is skiped
                    if (string.Equals(unitDimensionName, "Unitless")) return true;

                    string unitName = propInsInfo.ParameterUnit;
                    if (String.IsNullOrEmpty(unitName))
                        return false;

                    ins.ParameterUnitValue = Utility.VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unitName);
                }
            }
            return true;
        }

        private static void SetPropertyInstanceMethod(IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo)
        {
            if (!String.IsNullOrEmpty(propInsInfo.Method)) ins.Method = propInsInfo.Method;

        }

        /// <summary>
        /// Writes ParameterValue by the parameter's type and marks the parameter as data only when
        /// parsing succeeds. A failed parse leaves both the value and its state as they were.
        /// Strings are the exception: they take the matched component's name, not ParameterValue,
        /// and are always marked as data.
        /// </summary>
        private static void SetGCPropertyInstanceParameter(IValvariaPropertyInstance ins, VALVARIAPropInsInfo propInsInfo, IValvariaComponent component)
        {
            switch (ins.Property.ParameterType)
            {
                case ValvariaValueType.ValvariaValueNone:
                    break;
                case ValvariaValueType.ValvariaValueInt:
                    int iValue = Int32.MinValue;
                    if (Int32.TryParse(propInsInfo.ParameterValue, out iValue))
                    {
                        ins.Parameter.IntegerValue = iValue;
                        ins.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    }
                    break;
                case ValvariaValueType.ValvariaValueCubic:
                    // Assay GC does not support cuic spline.
                    break;
                case ValvariaValueType.ValvariaValueReal:
                    double dValue = double.NaN;
                    // The overload without a format provider parses with the current culture, so
                    // text such as "1,5" can read differently by locale.
                    if (Double.TryParse(propInsInfo.ParameterValue, out dValue))
                    {
                        // With a resolved parameter unit the number is read in that unit;
                        // otherwise it is stored as SI.
                        if (ins.Property.ParameterUnitDimensionName != null && ins.ParameterUnitValue != null)
                        {
                            ins.Parameter.SetValueInUnits(dValue, ins.ParameterUnitValue);
                        }
                        else
                        {
                            ins.Parameter.ValueSI = dValue;
                        }
                        ins.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    }

                    break;
                case ValvariaValueType.ValvariaValueString:
                    ins.Parameter.StringValue = component.Name;
                    ins.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    break;

                case ValvariaValueType.ValvariaValueBoolean:

                    bool bValue = false;
                    if (Boolean.TryParse(propInsInfo.ParameterValue, out bValue))
                    {
                        ins.Parameter.BooleanValue = bValue;
                        ins.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    }
                    break;
                case ValvariaValueType.ValvariaValueDate:

                    DateTime dtValue = DateTime.Now;
                    // Uses the current culture; on failure the parameter keeps its earlier value
                    // and state.
                    if (DateTime.TryParse(propInsInfo.ParameterValue, out dtValue))
                    {
                        ins.Parameter.DateTimeValue = dtValue;
                        ins.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This can be used in More informative table, when users double click the cell it can copy value to the more information table.
        /// </summary>
        /// <param name="insSource"></param>
        /// <param name="insDestination"></param>
        public static void CopyPropertyInstance(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if (insSource == null || insDestination == null) return;

            CopyPropertyInstanceUnitValue(valvariaUnitTable, insSource, insDestination);

            CopyPropertyInstanceParameterUnitValue(valvariaUnitTable, insSource, insDestination);

            CopyPropertyInstanceMethod(insSource, insDestination);

            CopyPropertyInstanceParameter(insSource, insDestination);
        }

        private static void CopyPropertyInstancePropertyPIMSTag(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            insDestination.Property.PIMSTag = insSource.Property.PIMSTag;
        }

        /// <summary>
        /// The destination's unit is found by the source's dimension and unit name in the unit
        /// table, so it gets that table's entry for the name.
        /// </summary>
        private static void CopyPropertyInstanceUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if (insSource.UnitDimension != null)
            {
                string unitDimensionName = insSource.UnitDimensionName;
                string unitName = insSource.UnitValue.Name;
                insDestination.UnitValue = Utility.VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unitName);
            }
        }

        private static void CopyPropertyInstanceParameterUnitValue(IValvariaUnitTable valvariaUnitTable, IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            // A parameter type of None or an empty parameter dimension leaves the destination's
            // parameter unit as it was.
            if (insSource.Property.ParameterType != ValvariaValueType.ValvariaValueNone)
            {
                if (!String.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
                {
                    string unitDimensionName = insSource.Property.ParameterUnitDimensionName;
                    string unitName = insSource.ParameterUnitValue.Name;
                    insDestination.ParameterUnitValue = Utility.VALVARIAUtility.GetUnitValueFromDimensionAndUnit(valvariaUnitTable, unitDimensionName, unitName);
                }
            }
        }

        private static void CopyPropertyInstanceMethod(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            if(!String.IsNullOrEmpty(insSource.Method))
                insDestination.Method = insSource.Method;
        }

        /// <summary>
        /// Every handled type except None and Cubic marks the destination as data, whatever state
        /// the source parameter was in.
        /// </summary>
        private static void CopyPropertyInstanceParameter(IValvariaPropertyInstance insSource, IValvariaPropertyInstance insDestination)
        {
            switch (insSource.Property.ParameterType)
            {
                case ValvariaValueType.ValvariaValueNone:
                    break;
                case ValvariaValueType.ValvariaValueInt:
                    insDestination.Parameter.IntegerValue = insSource.Parameter.IntegerValue;
                    insDestination.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    break;
                case ValvariaValueType.ValvariaValueCubic:
                    // Assay GC does not support cuic spline.
                    break;
                // A real value passes through one number: it is read in the source's parameter
                // unit, or in SI when there is no dimension, and then written in the destination's
                // unit, or in SI when that is missing. With no units on either side, the SI value
                // passes straight across.
                case ValvariaValueType.ValvariaValueReal:
                    double dValue = double.NaN;
                    if (!string.IsNullOrEmpty(insSource.Property.ParameterUnitDimensionName))
                    {
                        dValue = insSource.Parameter.GetValueInUnits(insSource.ParameterUnitValue);
                    }
                    else
                    {
                        dValue = insSource.Parameter.ValueSI;
                    }
                    // check if dest diemension is empty
                    if (insDestination.Property.ParameterUnitDimensionName != null && insDestination.ParameterUnitValue != null)
                    {
                        insDestination.Parameter.SetValueInUnits(dValue, insDestination.ParameterUnitValue);
                    }
                    else
                    {
                        insDestination.Parameter.ValueSI = dValue;
                    }
                    insDestination.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    break;
                case ValvariaValueType.ValvariaValueString:
                    insDestination.Parameter.StringValue = insSource.Parameter.StringValue;
                    insDestination.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    break;

                case ValvariaValueType.ValvariaValueBoolean:
                    insDestination.Parameter.BooleanValue = insSource.Parameter.BooleanValue;
                    insDestination.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    break;
                case ValvariaValueType.ValvariaValueDate:
                    insDestination.Parameter.DateTimeValue = insSource.Parameter.DateTimeValue;
                    insDestination.Parameter.State = ValvariaValueState.ValvariaValueStateData;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Adds value to the cell for the info's linked cut and instance rather than overwriting
        /// it, so repeated writes accumulate. Returns without change if the table, either info or
        /// either link is null, or if the linked cut or instance is not in this table. A missing
        /// cell is created and counted as zero. Example: a cell holding 2.0 in PropertyUnit plus
        /// value 3.0 becomes 5.0 in PropertyUnit.
        /// </summary>
        private static void SetPropertyValueToAssayTable(
            IValvariaPropertiesForCutsTable table, VALVARIACutDescInfo cutInfo, VALVARIAPropInsInfo propInfo, double value, IValvariaUnitTable unitTable)
        {
            if (table == null) return;
            if(cutInfo == null || propInfo == null) return;

            IValvariaCutDescription cutDesc = cutInfo.ValvariaCutDesc;
            IValvariaPropertyInstance propertyInstance = propInfo.ValvariaPropIns;
            if (cutDesc == null || propertyInstance == null) return;

            if (table.Cuts.Cuts.Contains(cutDesc) && table.Properties.PropertyInstances.Contains(propertyInstance))
            {
                IValvariaPropertyValue at;
                double iv, sv;
                if (table[cutDesc, propertyInstance] != null)
                {
                    at = table[cutDesc, propertyInstance];
                    // iv is the existing value in PropertyUnit and is used when a dimension
                    // exists; sv is the SI value and is used when none does.
                    iv = string.IsNullOrEmpty(propertyInstance.Property.UnitDimensionName) ? 0.0 : at.GetValueInUnits(unitTable.FindDimension(propertyInstance.Property.UnitDimensionName).FindValue(propInfo.PropertyUnit));
                    sv = at.ValueSI;
                }
                else
                {
                    at = table.CreateAt(cutDesc, propertyInstance);
                    iv = 0.0;
                    sv = 0.0;
                }
                // With a dimension, the existing value is read and the sum written in PropertyUnit.
                // Without one, both are in SI.
                if (!string.IsNullOrEmpty(propertyInstance.Property.UnitDimensionName))
                {
                    IValvariaUnitValue compUnit = unitTable.FindDimension(propertyInstance.Property.UnitDimensionName).FindValue(propInfo.PropertyUnit);
                    at.SetValueInUnits(value + iv, compUnit);
                } 
                else 
                {
                    at.ValueSI = value + sv;
                }
            }
        }

        /// <summary>
        /// A characterized assay is split first by molecular characterization and then by bulk
        /// adjustment. Any status not listed returns an empty string.
        /// </summary>
        public static string GetAssayStatus(IValvariaAssay assay)
        {
            string dataStatus = string.Empty;
            switch (assay.Description.Status)
            {
                case ValvariaAssayStatus.ValvariaAssayCharacterized:
                    if (assay.MolecularCharacterization)
                    {
                        dataStatus = "Molecular Methods";
                    }
                    else
					{
						if(assay.AdjustBulk)
							dataStatus = "Whole Crude Properties";
						else
							dataStatus = "Cut Properties";
                    } 
                    break;
                case ValvariaAssayStatus.ValvariaAssayCharacterizationFailed:
                    dataStatus = "Characterization Failed";
                    break;
                case ValvariaAssayStatus.ValvariaAssayCharacterizationRecommended:
                    dataStatus = "Recharacterization recommended";
                    break;
                case ValvariaAssayStatus.ValvariaAssayInputOnly:
                    dataStatus = "Input Only";
                    break;
                case ValvariaAssayStatus.ValvariaAssayInputChanged:
                    dataStatus = "Input Changed";
                    break;
                case ValvariaAssayStatus.ValvariaAssayInvalidFluidPackage:
                    dataStatus = "Invalid FluidPackage";
                    break;
            }

            return dataStatus;
        }

        /// <summary>
        /// Passes the call straight to the shared utility.
        /// </summary>
        public static VALVARIAPropertyInstanceInformation GetPropertyInstanceInformation(IValvariaPropertyInstance ins)
        {
            return Utility.VALVARIAUtility.GetPropertyInstanceInformation(ins);
        }
    }
}
