/*
 * Keeps a flash assay's bulk property table and the grid rows that show it in step with each
 * other. Edits to a row's tag find the matching property instance and update its property,
 * parameter and units, converting the row's shown values when the unit changes. Edits to a value
 * cell are parsed as a plain or relative number and written into the bulk table at its first cut.
 * A property typed into the blank last row becomes a new instance unless it duplicates one, and a
 * fresh blank row then takes over the change handler. A row's old-value column comes from backup
 * data when that holds a value, else from the merged raw data's whole-crude cut.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAFlashAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Finds the bulk-table instance whose uuid matches the tag's instance and brings its
        /// property, parameter and units in line with the tag. Only that one match is handled
        /// because each path through the match ends in break. The row is rebuilt from stored values
        /// after the loop only when the property name resolved and no unit branch below already
        /// converted or rebuilt the row. A null tag does nothing.
        /// </summary>
        private void UpdateBulkPropertyInstance(VALVARIADataTag tag)
        {
            if (tag != null)
            {
                bool refreshRecord = false;

                foreach (IValvariaPropertyInstance inst in Assay.FlashAssay.BulkTable.Properties.PropertyInstances)
                {
                    IValvariaProperty p = inst.Property;
                    if (tag.PropertyInstance != null && inst.uuid.Equals(tag.PropertyInstance.uuid))
                    {
                        IValvariaPropertyList pList = _container.Resolve<IValvariaPropertyList>();
                        IValvariaProperty mapping_prop = pList.Find(tag.PropertyParameter.PropertyName);

                        // If the property name no longer resolves, the instance loses its property
                        // and parameter unit. No refresh happens because refreshRecord is still false.
                        if (mapping_prop == null)
                        {
                            inst.Property = null;
                            inst.ParameterUnitValue = null;
                            break;
                        }
                        else
                        {
                            refreshRecord = true;
                        }

                        // Parameter handling applies only when the resolved property takes a
                        // parameter. A value with a unit named on the row, where the property
                        // offers parameter units, is set in that unit. Otherwise the value goes in
                        // default units when the property has parameter units, or in SI when it
                        // has none. A row without a parameter value clears the instance's
                        // dimension and parameter unit.
                        if (!string.IsNullOrEmpty(mapping_prop.ParameterName))
                        {
                            if (tag.PropertyParameter.ParameterValue != null)
                            {
                                if (!string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue) && mapping_prop.ParameterUnits != null && mapping_prop.ParameterUnits.Values.Count() > 0)
                                {//Customized unit value for parameter
                                    // The instance's parameter unit is replaced only when the tag
                                    // marks it as customized; otherwise the unit already on the
                                    // instance is kept and used for the value below.
                                    if (tag.PropertyParameter.IsCustomizedParameterUnitValue)
                                        inst.ParameterUnitValue = mapping_prop.ParameterUnits.FindValue(tag.PropertyParameter.ParameterUnitValue);

                                    if (inst.ParameterUnitValue != null && tag.PropertyParameter.ParameterValue.HasValue)
                                    {
                                        if (inst.Parameter != null)
                                            inst.Parameter.SetValueInUnits(tag.PropertyParameter.ParameterValue.Value, inst.ParameterUnitValue);
                                    }
                                }
                                else
                                {//Use default parameter unit value
                                    if (mapping_prop.ParameterUnits != null && mapping_prop.ParameterUnits.Values.Count() > 0)
                                        inst.Parameter.ValueInDefaultUnits = tag.PropertyParameter.ParameterValue.Value;
                                    else
                                        inst.Parameter.ValueSI = tag.PropertyParameter.ParameterValue.Value;
                                }
                            }
                            else
                            {
                                inst.UnitDimension = null;
                                inst.ParameterUnitValue = null;
                            }
                        }

                        // upv is the tag's unit found by name in the property's own unit list, and
                        // matchedUv is the case's current unit for the tag's dimension.
                        if (p.Units != null)
                        {//Case of the property value having unit
                            IValvariaUnitValue upv = p.Units.Values.FirstOrDefault(uv => uv.Name.Equals(tag.PropertyParameter.UnitValue));
                            IValvariaUnitValue matchedUv = VALVARIAUtility.GetCurrentUnitFromCase(Case, tag.PropertyParameter.DimensionName);

                            // When the chosen unit is the one the values are already in, neither
                            // branch below runs and refreshRecord stays true, so the row is
                            // rebuilt after the loop.
                            if (upv != null)
                            {
                                // Kept before the tag's unit may be overwritten, so the conversion
                                // below starts from the unit the shown values were in.
                                IValvariaUnitValue OriginalPropertyUnitValue = tag.PropertyInstance.UnitValue;

                                // The instance has no unit of its own, so its values are shown in
                                // the case unit, and the chosen unit differs from it. Each numeric
                                // cell is converted from the case unit to the chosen one.
                                if (tag.PropertyInstance.UnitValue == null && !upv.Name.Equals(matchedUv.Name))
                                {//custom unit, no record on case unit, case 1
                                    if (tag.PropertyParameter.IsCustomizedPropertyUnitValue)
                                        tag.PropertyInstance.UnitValue = upv;//custom unit

                                    //convert property to custom unit
                                    if (OriginalPropertyUnitValue == null)
                                    {
                                        UpdateBulkPropertyValue(tag, upv, matchedUv);
                                        refreshRecord = false;
                                    }
                                    else
                                    {
                                        UpdateBulkPropertyValue(tag, upv, OriginalPropertyUnitValue);
                                        refreshRecord = false;
                                    }
                                }
                                else if (tag.PropertyInstance.UnitValue != null && !upv.Name.Equals(tag.PropertyInstance.UnitValue.Name))
                                {//custom unit, no record on case unit, case 2
                                    // Reached when the instance already has its own unit and the
                                    // chosen unit has another name; the cells are converted from
                                    // that earlier unit.
                                    if (tag.PropertyParameter.IsCustomizedPropertyUnitValue)
                                        tag.PropertyInstance.UnitValue = upv;//custom unit

                                    UpdateBulkPropertyValue(tag, upv, OriginalPropertyUnitValue);
                                    refreshRecord = false;
                                }
                            }
                            else
                            {//Case of unit type not for this property, refresh the bulk table row

                                // The tag's unit name is not among the property's units, so the
                                // row is rebuilt from stored values instead of being converted.
                                UpdateBulkDataRecord(tag.PropertyParameter.Record, tag.PropertyInstance);
                                refreshRecord = false;
                            }
                        }
                        break;
                    }
                }
                if (refreshRecord)
                {
                    UpdateBulkDataRecord(tag.PropertyParameter.Record, tag.PropertyInstance);
                }
            }
        }

        /// <summary>
        /// Converts each numeric cell after the label from originunit to targetunit in place. Null
        /// cells and text that does not parse as a double are left as they are. For example, if the
        /// conversion doubles values, a row of label, 10, 20 becomes label, 20, 40.
        /// </summary>
        private static void UpdateBulkPropertyValue(VALVARIADataTag tag, IValvariaUnitValue targetunit, IValvariaUnitValue originunit)
        {
            // Column 0 holds the property label, so conversion starts at column 1.
            int columnCount = tag.PropertyParameter.Record.DataColumns.Count(); // one or two columns.
            for (int c = 1; c < columnCount; c++)
            {
                if (tag.PropertyParameter.Record.DataColumns[c] == null)
                    continue;
                double val;
                if (double.TryParse(tag.PropertyParameter.Record.DataColumns[c].ToString(), out val))
                {
                    double convertedValue = VALVARIAUtility.ConvertValueBetweenUnits(originunit, targetunit, val);
                    tag.PropertyParameter.Record.DataColumns[c] = convertedValue;
                }
            }
        }

        /// <summary>
        /// Writes the cell at column index into the bulk table at the first cut, for the row's
        /// property instance. Rows without a tag or instance, and a table with no cuts, are
        /// ignored. An empty cell removes the stored value. Other text is tried as a plain double,
        /// then as a relative value such as *200, then by the second parser; text none of them
        /// accept changes nothing.
        /// </summary>
        public void UpdateBulkData(int index, VALVARIADataRecord record)
        {
            //Get datatag and model
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;

            if (tag == null)
                return;

            IValvariaPropertyInstance instance = tag.PropertyInstance;

            if (instance == null)
                return;

            IValvariaCutDescription cutDesc = null;
            if (Assay.FlashAssay.BulkTable.Cuts.Cuts != null && Assay.FlashAssay.BulkTable.Cuts.Cuts.Count() > 0)
                cutDesc = Assay.FlashAssay.BulkTable.Cuts.Cuts.First();

            if (cutDesc == null)
                return;

            IValvariaPropertyValue dataVal = Assay.FlashAssay.BulkTable[cutDesc, instance];

            if (record.DataColumns[index] == null || string.IsNullOrEmpty(record.DataColumns[index].ToString()))
            {//Empty cell
                Assay.FlashAssay.BulkTable[cutDesc, instance] = null;
            }
            else
            {
                //Try to parse the data from the column, see if it can be parsed to a number
                double sVal;
                ValvariaValueType sValueType;
                ValvariaRelative sRelationship;
                if (double.TryParse(record.DataColumns[index].ToString(), out sVal))
                {
                    // The value object is created only after the text parses, so text that fails
                    // every parser adds no entry.
                    if (dataVal == null)
                        dataVal = Assay.FlashAssay.BulkTable.CreateAt(cutDesc, instance);

                    dataVal.VType = ValvariaValueType.ValvariaValueType_Actual;
                    // The typed number is read in the instance's own unit if set. Otherwise it
                    // uses the property's default unit, then the case's current unit for the
                    // property's dimension when the property has units, and falls back to SI.
                    if (instance.UnitValue == null)
                    {
                        // Determine Units corresponding to the current value.
                        // Original Unit returned is nothing, property has no units so in this case Current Case Unit to be considered if property has dimension otherwise nothing
                        IValvariaUnitValue unit = null;
                        if (instance.Property.DefaultUnit == null)
                        {
                            if (instance.Property.Units != null)
                                unit = Case.CurrentUnits.GetUnitValueForDimension(instance.Property.UnitDimensionName);
                        }
                        else
                            unit = instance.Property.DefaultUnit;

                        // The value is written only when it differs from the stored one by more
                        // than TOL. A number equal to the stored value within that tolerance
                        // leaves it untouched.
                        if (unit != null && Math.Abs(sVal - dataVal.GetValueInUnits(unit)) > VALVARIAPreDefineValue.TOL)
                            dataVal.SetValueInUnits(sVal, unit);
                        else if (unit == null && Math.Abs(sVal - dataVal.ValueSI) > VALVARIAPreDefineValue.TOL)
                            dataVal.ValueSI = sVal;
                    }
                    else
                    {
                        if (Math.Abs(sVal - dataVal.GetValueInUnits(instance.UnitValue)) > VALVARIAPreDefineValue.TOL)
                        {
                            dataVal.SetValueInUnits(sVal, instance.UnitValue);
                        }
                    }
                }
                //Parse to *number, i.e. *200
                else if (VALVARIAGetValueUtility.GetPropertyValueFromsValue(record.DataColumns[index].ToString(), out sValueType, out sRelationship, out sVal))
                {
                    if (dataVal == null)
                        dataVal = Assay.FlashAssay.BulkTable.CreateAt(cutDesc, instance);

                    // A relative entry keeps the type and relationship the parser returned. Its
                    // number is stored in the instance's unit when it has one, else in current
                    // units.
                    dataVal.VType = sValueType;
                    dataVal.Relationship = sRelationship;
                    if (instance.UnitValue == null && Math.Abs(sVal - dataVal.RelativeValueInCurrentUnits) > VALVARIAPreDefineValue.TOL)
                        dataVal.RelativeValueInCurrentUnits = sVal;
                    else if (instance.UnitValue != null && Math.Abs(sVal - dataVal.GetValueInUnits(instance.UnitValue)) > VALVARIAPreDefineValue.TOL)
                        dataVal.RelativeSetValueInUnits(sVal, instance.UnitValue);
                }
                else if (VALVARIAGetValueUtility.getPropertyValueFromsValue(record.DataColumns[index].ToString(), out sVal))
                {
                    if (dataVal == null)
                        dataVal = Assay.FlashAssay.BulkTable.CreateAt(cutDesc, instance);

                    // Same unit choice and TOL check as the plain-number branch, for text that
                    // only the second parser accepts.
                    dataVal.VType = ValvariaValueType.ValvariaValueType_Actual;
                    if (instance.UnitValue == null)
                    {
                        // Determine Units corresponding to the current value.
                        // Original Unit returned is nothing, property has no units so in this case Current Case Unit to be considered if property has dimension otherwise nothing
                        IValvariaUnitValue unit = null;
                        if (instance.Property.DefaultUnit == null)
                        {
                            if (instance.Property.Units != null)
                                unit = Case.CurrentUnits.GetUnitValueForDimension(instance.Property.UnitDimensionName);
                        }
                        else
                            unit = instance.Property.DefaultUnit;

                        if (unit != null && Math.Abs(sVal - dataVal.GetValueInUnits(unit)) > VALVARIAPreDefineValue.TOL)
                            dataVal.SetValueInUnits(sVal, unit);
                        else if (unit == null && Math.Abs(sVal - dataVal.ValueSI) > VALVARIAPreDefineValue.TOL)
                            dataVal.ValueSI = sVal;
                    }
                    else
                    {
                        if (Math.Abs(sVal - dataVal.GetValueInUnits(instance.UnitValue)) > VALVARIAPreDefineValue.TOL)
                        {
                            dataVal.SetValueInUnits(sVal, instance.UnitValue);
                        }
                    }
                }
            }

            // Recomputed after every write that reaches this point, including an emptied cell and
            // text no parser accepted.
            CanRunRecharacterize = CanRecharacterizeWithFlashAssay();
        }

        /// <summary>
        /// Add new property on last row (blank row) if valid, or alert if dulplicate
        /// Index: last change row index (some column may be fake)
        /// </summary>
        public void BulkTableBlankrow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The raw-data change handler is detached while the blank row is turned into a
            // property, so the edits made here do not raise it, and it is reattached at the end.
            this.BulkPropertyRawData.PropertyChanged -= BulkPropertyRawData_PropertyChanged;
            VALVARIADataRecord rec = sender as VALVARIADataRecord;
            if (rec != null)
            {
                // The handler is taken off this row. It goes to the new blank row when one was
                // added, or back onto this row when none was, as for an empty label or a
                // duplicate.
                rec.PropertyChanged -= BulkTableBlankrow_PropertyChanged;
            }
            //change last record and add new blank row
            VALVARIADataRecord newrec = AddNewPropertyOnBulkPropertyRecord(rec);
            if (newrec == null)
                rec.PropertyChanged += BulkTableBlankrow_PropertyChanged;
            else
                newrec.PropertyChanged += BulkTableBlankrow_PropertyChanged;
            this.BulkPropertyRawData.PropertyChanged += BulkPropertyRawData_PropertyChanged;
        }

        /// <summary>
        /// Add new property on last row (blank row) if valid, or alert if dulplicate
        /// Retrun: new blank row
        /// </summary>
        public VALVARIADataRecord AddNewPropertyOnBulkPropertyRecord(VALVARIADataRecord record)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            // A row whose label cell is empty is left unchanged and no new row is added.
            if (record.DataColumns.Count > 0 && record[0] == null)
                return null;

            BindingDataTable bindingdata = BulkPropertyTable as BindingDataTable;
            ObservableCollection<VALVARIADataRecord> records = bindingdata.ItemsSource as ObservableCollection<VALVARIADataRecord>;
            // A duplicate is not added. The last row is cleared back to a blank row, while any
            // other row has its parameter rebuilt from its existing instance, undoing the edit.
            // Null tells the caller that no row was appended.
            if (IsDuplicateProperty(tag))
            {
                //make blank row
                if (BulkPropertyRawData.DataRecords.IndexOf(record) == BulkPropertyRawData.DataRecords.Count - 1)
                {
                    tag.DataType = VALVARIADataColumnType.Blank;
                    tag.PropertyParameter.DimensionName = null;
                    tag.PropertyParameter.Group = null;
                    tag.PropertyParameter.ParameterUnit = null;
                    tag.PropertyParameter.ParameterUnitValue = null;
                    tag.PropertyParameter.ParameterValue = null;
                    tag.PropertyParameter.PropertyName = null;
                }
                else
                {
                    tag.PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(tag.PropertyInstance, Case.CurrentUnits);
                    tag.PropertyParameter.Record = record;
                }
                return null;
            }

            if (!string.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
            {//property name only row checking

                // Only when the bulk table returns an instance are its parameter and method set
                // from the tag and the row's value columns filled; the tag is marked
                // Added_Property either way.
                IValvariaPropertyInstance pi = Assay.FlashAssay.BulkTable.Properties.CreatePropertyInstance(tag.PropertyParameter.PropertyName, tag.PropertyParameter.Method);
                if (pi != null)
                {//Update bulk table and record value
                    SetInstanceParameterByTag(tag, pi);
                    UpdateBulkDataRecord(record, pi);
                }

                tag.DataType = VALVARIADataColumnType.Added_Property;

                tag.PropertyInstance = pi;
            }


            // Each column after the label in the last grid row becomes read-only except the final
            // one. Blank rows get no mask, and property rows get one built from the property's
            // output format.
            for (int i = 1; i < BulkPropertyTable.Columns.Count; i++)
            {
                //data row set readonly, except the last column
                BulkPropertyTable.Rows.Last()[i].IsReadOnly = i == BulkPropertyTable.Columns.Count - 1 ? false : true;

                if (tag.DataType.Equals(VALVARIADataColumnType.Blank))
                    continue;

                //Assign mask for empty columns
                if (tag.PropertyInstance != null)
                    BulkPropertyTable.Rows.Last()[i].Mask = VALVARIAUtility.ConvertFormat(tag.PropertyInstance.Property.OutputFormat);
            }
            // The new blank row has only a label cell and a tag whose parameter is built from no
            // instance with the case's current units; that parameter points back at the row.
            VALVARIADataRecord bulkNewRecord = new VALVARIADataRecord();
            bulkNewRecord.DataColumns.Add(string.Empty);
            bulkNewRecord.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Blank,
                PropertyInstance = null,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits),
                Case = Case
            };
            (bulkNewRecord.Tag as VALVARIADataTag).PropertyParameter.Record = bulkNewRecord;
            // Added to the grid's ItemsSource collection, so the grid gains the new blank row.
            records.Add(bulkNewRecord);

            //prop/unit validation row readonly
            BulkPropertyTable.Rows.Last()[BulkPropertyTable.Columns.Count - 1].IsReadOnly = true;
            return bulkNewRecord;
        }

        //Get the last record from VALVARIADataCollection
        private VALVARIADataRecord GetLastRecord(VALVARIADataCollection records)
        {
            // An empty collection gives null.
            if (records.DataRecords.Count > 0)
            {
                return records.DataRecords.Last();
            }
            return null;
        }

        /// <summary>
        /// Reports whether another instance of the tag's property name matches the tag's parameter
        /// and method. There are two kinds of match: both sides have no parameter and use the same
        /// method, or both have parameter values within TOL and use the same method. Instances
        /// whose parameter is NotExist never match. For example, a tag value of 100 matches an
        /// instance whose parameter reads 100 in the tag's unit if their methods agree.
        /// </summary>
        public bool IsDuplicateProperty(VALVARIADataTag tag)
        {
            if (Assay.FlashAssay.BulkTable == null)
                return false;

            // Get the index of the selected property
            Int32 selectedIndex = 0;
            // With no instance the index is -1, so no listed instance is skipped as the tag's own.
            if ( tag.PropertyInstance != null )
                selectedIndex = Assay.FlashAssay.BulkTable.Properties.IndexOf(tag.PropertyInstance);
            else
                selectedIndex = -1;

            Int32 count = Assay.FlashAssay.BulkTable.Properties.Length;

            IEnumerable<IValvariaPropertyInstance> propInstList = Assay.FlashAssay.BulkTable.Properties.PropertyInstancesForProperty(tag.PropertyParameter.PropertyName);
            foreach (IValvariaPropertyInstance testInst in propInstList)
            {
                // Need to exclude the currently selected property because we want to see if there is 
                // another property elsewhere in the list that is the same.
                if (selectedIndex == Assay.FlashAssay.BulkTable.Properties.IndexOf(testInst))
                {
                    continue;
                }
                if (testInst.Parameter == null && tag.PropertyParameter.ParameterValue == null)
                {
                    if (VALVARIAGridCellHelp.IsSameMethod(tag, testInst))
                        return true;
                }
                else if (testInst.Parameter != null && tag.PropertyParameter.ParameterValue != null)
                {
                    //null parameter value will not occur parameter duplicate
                    if (testInst.Parameter.VType == ValvariaValueType.ValvariaValueType_NotExist)
                    {
                        continue;
                    }
                    //compare parameter unit values
                    if (string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue) )// no unit
                    {
                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - testInst.Parameter.ValueSI) < VALVARIAPreDefineValue.TOL &&
                            VALVARIAGridCellHelp.IsSameMethod(tag, testInst))
                            return true;
                    }
                    else
                    {
                        IValvariaUnitDimension dims = UnitTable.FindDimension(tag.PropertyParameter.ParameterUnit);
                        IValvariaUnitValue valUV = dims.FindValue(tag.PropertyParameter.ParameterUnitValue);
                        if (Math.Abs(tag.PropertyParameter.ParameterValue.Value - testInst.Parameter.GetValueInUnits(valUV)) < VALVARIAPreDefineValue.TOL &&
                            VALVARIAGridCellHelp.IsSameMethod(tag, testInst))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the tag's parameter value, parameter unit and method onto a newly created
        /// instance. The value is set in the instance's parameter unit if one was found. Failing
        /// that, it uses the case's current unit for the property's unit dimension, or SI when the
        /// property has no units. If the case has no unit for that dimension, the parameter is left
        /// unset. The tag then records the property's parameter-unit dimension name.
        /// </summary>
        private void SetInstanceParameterByTag(VALVARIADataTag tag, IValvariaPropertyInstance inst)
        {
            if (tag.PropertyParameter != null && !string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue) &&
                inst.Property.ParameterUnits != null && tag.PropertyParameter.IsCustomizedParameterUnitValue)
                inst.ParameterUnitValue = inst.Property.ParameterUnits.FindValue(tag.PropertyParameter.ParameterUnitValue);

            if (tag.PropertyParameter.ParameterValue.HasValue)
            {
                if (inst.ParameterUnitValue != null)
                    inst.Parameter.SetValueInUnits(tag.PropertyParameter.ParameterValue.Value, inst.ParameterUnitValue);
                else if (inst.Property.Units != null && inst.ParameterUnitValue == null)//assume use default property unit type
                {
                    IValvariaUnitValue defaultuv = Case.CurrentUnits.GetUnitValueForDimension(inst.Property.Units.Name);
                    if (defaultuv != null)
                        inst.Parameter.SetValueInUnits(tag.PropertyParameter.ParameterValue.Value, defaultuv);
                }
                else if (inst.Property.Units == null && inst.ParameterUnitValue == null)
                {
                    if (tag.PropertyParameter.ParameterValue.HasValue)
                        inst.Parameter.ValueSI = tag.PropertyParameter.ParameterValue.Value;
                }
            }


            if (!string.IsNullOrEmpty(tag.PropertyParameter.Method))
            {
                inst.Method = tag.PropertyParameter.Method;
            }

            if (inst.Property.ParameterUnits != null)
                tag.PropertyParameter.ParameterUnit = inst.Property.ParameterUnits.Name;
        }

        /// <summary>
        /// Puts the stored value for the instance in the row's old-value column and clears the
        /// new-value column. A row too short for those columns gets both appended. The value is
        /// looked up by the instance's Description, the key GetOldBulkValue uses.
        /// </summary>
        private void UpdateBulkDataRecord(VALVARIADataRecord record, IValvariaPropertyInstance inst)
        {
            Dictionary<string, double?> valueCol = GetOldBulkValue(new List<IValvariaPropertyInstance>() { inst });//get back the data

            if (record.DataColumns.Count >= (_newValueCol + 1))//has 1 or 2 columns then update
            {
                record.DataColumns[_oldValueCol] = valueCol[inst.Description];
                record.DataColumns[_newValueCol] = null;
            }
            else
            {
                record.DataColumns.Add(valueCol[inst.Description]);
                record.DataColumns.Add(null);
            }
        }

        private bool IsFilteredPropertyForFlash(string propertyName)
        {
            // Cut-yield properties are always excluded from the flash assay. Any other name is
            // left to the shared property filter for the flash assay source.
            if (string.Equals(propertyName, "CutYieldByVol") || string.Equals(propertyName, "CutYieldByWt") || string.Equals(propertyName, "CutYieldByMol"))
                return true;

            return VALVARIAPropertyFilter.excludePropertyFromSource(propertyName, VALVARIAPropertyDisplaySource.FlashAssaySource);
        }

        private Dictionary<string, double?> GetOldBulkValueFromBackupData(List<IValvariaPropertyInstance> propInstList)
        {
            Dictionary<string, double?> ret = new Dictionary<string, double?>();

            // Add throws if two backup instances share a Description. A value kept in SI (its
            // instance has no unit of its own) is given in the unit the new value is shown in.
            foreach (IValvariaPropertyInstance backupInst in _backupFlashBulkTableData.Keys)
            {
                double? value = _backupFlashBulkTableData[backupInst];
                // A null backup value stays null and is never converted.
                IValvariaUnitValue unit = backupInst.UnitValue == null && value.HasValue ? GetShownUnit(backupInst) : null;
                ret.Add(backupInst.Description, unit == null ? value : unit.ConvertSIToThis(value.Value));
            }

            return ret;
        }

        /// <summary>
        /// Builds each instance's old value, keyed by Description. Backup values come first. The
        /// merged raw data's whole-crude value is used for a name only when the backup has no entry
        /// for it or holds null. For example, backup {A: 5, B: null} with merged {A: 7, B: 3, C: 1}
        /// gives {A: 5, B: 3, C: 1}.
        /// </summary>
        private Dictionary<string, double?> GetOldBulkValue(List<IValvariaPropertyInstance> propInstList)
        {
            Dictionary<string, double?> curValueCol = GetOldBulkValueFromBackupData(propInstList);
            Dictionary<string, double?> valueCol = new Dictionary<string, double?>();
            double? val;
            foreach (IValvariaPropertyInstance inst in propInstList)
            {
                // Without merged properties or a whole-crude cut, each instance gets null.
                if (!(Assay.MergedRawData != null && Assay.MergedRawData.Properties != null) ||
                    Assay.MergedRawData.Properties.PropertyInstances == null)
                {
                    valueCol.Add(inst.Description, null);
                    continue;
                }

                IValvariaCutDescription cut = GetWholeCrudeCut(Assay.MergedRawData);
                if (cut == null)
                {
                    valueCol.Add(inst.Description, null);
                    continue;
                }

                val = null;
                // The first merged instance with the same property and method that holds an actual
                // value decides the result; values of any other type are skipped.
                foreach (IValvariaPropertyInstance instC in Assay.MergedRawData.Properties.PropertyInstances)
                {
                    if (!VALVARIAUtility.ComparePropertyInstance(instC, inst))// match method and property
                        continue;

                    IValvariaPropertyValue v = Assay.MergedRawData[cut, instC];

                    if (v == null || v.VType != ValvariaValueType.ValvariaValueType_Actual)
                        continue;

                    // An instance without its own unit takes the value in the case's unit, as the
                    // new value beside it is shown.
                    if (inst.UnitValue == null)
                    {
                        val = (double?)GetValueInShownUnit(v, inst);
                        break;
                    }

                    // With the same unit name the current-unit value is used directly. Otherwise,
                    // or when the merged instance has no unit of its own, it is converted to the
                    // instance's unit.
                    if (instC.UnitValue != null && string.Equals(instC.UnitValue.Name, inst.UnitValue.Name))
                    {
                        val = v.ValueInCurrentUnits;
                    }
                    else
                    {
                        val = v.GetValueInUnits(inst.UnitValue);
                    }
                    break;
                }
                valueCol.Add(inst.Description, val);
            }

            foreach (string name in valueCol.Keys)
            {
                if (!curValueCol.ContainsKey(name))
                    curValueCol.Add(name, valueCol[name]);
                else
                {
                    if (!curValueCol[name].HasValue)
                    {
                        curValueCol[name] = valueCol[name];
                    }
                }
            }

            return curValueCol;
        }

        /// <summary>
        /// Removes the instance by uuid from the bulk table, then removes the grid row whose tag
        /// holds an instance with that uuid. If several rows match, only the last one is removed.
        /// </summary>
        public void RemoveBulkProperty(IValvariaPropertyInstance prop)
        {
            int i = Assay.FlashAssay.BulkTable.Properties.PropertyInstanceIndexForUUID(prop.uuid);

            Assay.FlashAssay.BulkTable.Properties.RemovePropertyInstanceAt(i);

            VALVARIADataRecord recorddelete = null;
            foreach (VALVARIADataRecord rec in BulkPropertyRawData.DataRecords)
            {
                if ((rec.Tag as VALVARIADataTag).PropertyInstance != null && (rec.Tag as VALVARIADataTag).PropertyInstance.uuid.Equals(prop.uuid))
                    recorddelete = rec;
            }
            if (recorddelete != null)
                BulkPropertyRawData.DataRecords.Remove(recorddelete);

            // Removing a property can change whether recharacterization is possible. The removal
            // is an edit that Cancel undoes.
            _BulkTableChanged = true;
            CanRunRecharacterize = CanRecharacterizeWithFlashAssay();
        }
    }
}
