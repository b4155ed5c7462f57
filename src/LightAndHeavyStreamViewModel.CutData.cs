/*
 * Keeps the cut grid and the light and heavy stream tables in step. Grid edits are written into
 * heavy stream property values, a cut's grid column is refilled from stored values, a record's
 * numbers are converted when its unit changes, and properties are removed from both tables and
 * from the raw records. Columns are matched to cuts by the uuid of their tag's CutDescription, and
 * records to property instances by the uuid of their tag's PropertyInstance. Setting
 * EventAggregator subscribes to unit-set changes, which refresh the unit table and can rebuild the
 * grid; distillation cuts are synced from merged raw-data cuts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics.Windows.Ribbon;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens {
    /// <summary>
    /// View model for the screen that shows light and heavy stream properties per cut. Table
    /// columns are tagged with VALVARIADataTag to link them to cuts. The stream tables, the case,
    /// the assay, the header row offsets and the property filter are declared in
    /// LightAndHeavyStreamViewModel.cs.
    /// </summary>
    public partial class LightAndHeavyStreamViewModel: VALVARIABasicViewModel, IValvariaPlotData, IItemFilter, INotifyPropertyChanged {
        /// <summary>
        /// Backing field for EventAggregator; the setter moves the unit-set subscription whenever
        /// this changes.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Gets the display index for cutDescription
        /// </summary>
        /// <param name="cut"></param>
        /// <returns></returns>
        public int GetCutDisplayIndex(IValvariaCutDescription cut)
        {
            // The index counts every column, including ones that are not BindingDataColumn, so it
            // is a position in Table.Columns; if the third column matches, 2 is returned.
            var index = 0;
            foreach (var column in Table.Columns)
            {
                var bdc = column as BindingDataColumn;
                if (bdc != null)
                {
                    // A column whose tag has no CutDescription is not tied to a cut and is passed
                    // over.
                    var tag = bdc.Tag as VALVARIADataTag;
                    if (tag.CutDescription != null && tag.CutDescription.uuid.Equals(cut.uuid))
                        return index;
                }
                index++;
            }

            // Returned when no column's cut uuid matches the requested cut.
            return -1;
        }

        /// <summary>
        /// Get property group and property with filter.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            // A group is kept when at least one of its properties has a PropertyClass in
            // PropFilter; kept groups are added whole, in GroupList order, without dropping their
            // unmatched properties.
            var list = new List<IValvariaPropertyGroup>();

            // The property list is resolved from the container on every call.
            var propertyList = _container.Resolve<IValvariaPropertyList>();

            var groupList = propertyList.GroupList;

            foreach (var group in groupList.Groups)
            {
                var prop = group.Properties.FirstOrDefault(p => PropFilter.Contains(p.PropertyClass));

                if (prop == null)
                {
                    continue;
                }

                    list.Add(group);
            }

            return list;
        }

        /// <summary>
        /// Update the distillation curve type parameter value.
        /// </summary>
        /// <param name="currentRowIndex"></param>
        /// <param name="currentColumnIndex"></param>
        public void UpdateDistillationData(int currentRowIndex, int currentColumnIndex)
        {
            // The edited column's tag names the cut; edits in columns without a tag or a cut are
            // ignored.
            var tag = Table.Columns[currentColumnIndex].Tag as VALVARIADataTag;

            if (tag == null) return;

            var cut = tag.CutDescription;

            if (cut == null) return;

            // Curve type and basis come from the fixed header rows of the same column, while the
            // percent comes from the first column of the edited row with "%" stripped, so "50 %"
            // becomes "50".
            var curveType = CurveType.DisplayTextToCurveType(Table.Rows[_curveTypeRowOffset][currentColumnIndex].ValueAsString);
            var basisType = Table.Rows[_basisTypeRowOffset][currentColumnIndex].ValueAsString;
            var percentValue = Table.Rows[currentRowIndex][0].ValueAsString.Replace("%", "").Trim();

            // An existing instance with the same basis, curve type and percent is reused, so
            // editing an existing point does not add a second instance.
            var pi = GetExistingPropertyInstance(Basis.DisplayTextToBasis(basisType), curveType, percentValue);

            if (pi == null)
            {
                // A percent label that is not a number writes nothing.
                if (!double.TryParse(percentValue, out double curveTypePercentValue))
                {
                    return;
                }

                // An empty basis is treated as mass.
                if (string.IsNullOrEmpty(basisType) || basisType.Equals(VALVARIABasicScreensResource.TextMassBasis))
                {
                    pi = HeavyStreamTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                }
                else if (basisType.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                {
                    pi = HeavyStreamTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                }

                // The new instance takes the curve type as its method and the percent as its
                // parameter; for a row labelled "50 %" the parameter is 50 in current units.
                pi.Method = curveType;
                pi.Parameter.ValueInCurrentUnits = curveTypePercentValue;
            }

            // A point without a value at this cut (a new percent) gets one, so the typed value
            // lands.
            var pv = HeavyStreamTable?[cut, pi] ?? HeavyStreamTable?.CreateAt(cut, pi);
            if (pv == null) return;

            // Default when the cell cannot be parsed; the branch below then stores this empty
            // marker.
            var doubleValue = VALVARIAPreDefineValue.FEMPTY;
            var unitValue = VALVARIAUtility.GetDisplayUnitValue(pi, GetCurrentUnitSet());
            // A null or non-numeric cell stores the empty marker and marks the value invalid, so
            // clearing a cell clears the point instead of leaving the old number.
            if (Table.Rows[currentRowIndex][currentColumnIndex].Value == null ||
                !double.TryParse(Table.Rows[currentRowIndex][currentColumnIndex].Value.ToString(), out doubleValue))
            {
                pv.SetValueInUnits(VALVARIAPreDefineValue.FEMPTY, unitValue);
                pv.VType = ValvariaValueType.valvariaValInValid;
            }
            else
            {
                // Numbers are taken as typed in the display unit of the current unit set.
                pv.SetValueInUnits(doubleValue, unitValue);
            }
        }

        /// <summary>
        /// Update the instance.
        /// </summary>
        /// <param name="record"></param>
        public void UpdatePropertyInstance(VALVARIADataRecord record)
        {
            // The record's tag links the grid row to a property instance and to the parameter and
            // unit settings chosen for it.
            var tag = record.Tag as VALVARIADataTag;

            if (tag != null && HeavyStreamTable != null)
            {
                // Only the instance whose uuid equals the tag's instance is changed; the loop
                // breaks once it has been handled.
                foreach (var instance in HeavyStreamTable.Properties.PropertyInstances)
                {
                    // Captured before any change, so the unit handling below uses this instance's
                    // original property.
                    var property = instance.Property;

                    if (tag.PropertyInstance != null && instance.uuid.Equals(tag.PropertyInstance.uuid))
                    {
                        // The property is looked up again by the name held in the tag; if it is
                        // not found, the instance loses its property and parameter unit and
                        // nothing else is updated.
                        var propList = _container.Resolve<IValvariaPropertyList>();
                        var prop = propList.Find(tag.PropertyParameter.PropertyName);
                        if (prop == null)
                        {
                            instance.Property = null;
                            instance.ParameterUnitValue = null;
                            break;
                        }

                        //update parameter and unit value.
                        if (!string.IsNullOrEmpty(prop.ParameterName))
                        {
                            if (tag.PropertyParameter.ParameterValue.HasValue)
                            {
                                // When the tag carries a unit name and the property has parameter
                                // units, a customized unit replaces the instance's parameter unit
                                // and the value is then set in that unit.
                                if (!string.IsNullOrEmpty(tag.PropertyParameter.ParameterUnitValue) && prop.ParameterUnits != null && prop.ParameterUnits.Values.Count() > 0)
                                {
                                    if (tag.PropertyParameter.IsCustomizedParameterUnitValue)
                                        instance.ParameterUnitValue = prop.ParameterUnits.FindValue(tag.PropertyParameter.ParameterUnitValue);

                                    if (instance.ParameterUnitValue != null && tag.PropertyParameter.ParameterValue.HasValue)
                                    {
                                        instance.Parameter?.SetValueInUnits(tag.PropertyParameter.ParameterValue.Value,
                                            instance.ParameterUnitValue);
                                    }
                                }
                                else
                                {
                                    // Without a unit name, the value is taken as default units
                                    // when the property has parameter units, and as SI otherwise.
                                    if (prop.ParameterUnits != null && prop.ParameterUnits.Values.Count() > 0)
                                        instance.Parameter.ValueInDefaultUnits = tag.PropertyParameter.ParameterValue.Value;
                                    else
                                        instance.Parameter.ValueSI = tag.PropertyParameter.ParameterValue.Value;
                                }
                            }
                            else
                            {
                                // No parameter value clears the instance's unit dimension and
                                // parameter unit.
                                instance.UnitDimension = null;
                                instance.ParameterUnitValue = null;
                            }
                        }

                        //update property value, attached to its parent node.
                        if (property.Units != null)
                        {
                            // The target unit is matched by name against the tag's UnitValue; no
                            // match means no conversion.
                            var newunit = property.Units.Values.FirstOrDefault(uv => uv.Name.Equals(tag.PropertyParameter.UnitValue));

                            // The case's current unit for the dimension is the reference when the
                            // instance has no unit of its own.
                            var currentunit = VALVARIAUtility.GetCurrentUnitFromCase(Case, tag.PropertyParameter.DimensionName);

                            if (newunit != null)
                            {
                                // An instance without a unit holds values in the case's current
                                // unit; they are converted only when the new unit's name differs
                                // from it.
                                if (tag.PropertyInstance.UnitValue == null && !newunit.Name.Equals(currentunit.Name))
                                {
                                    var oldunit = tag.PropertyInstance.UnitValue;
                                    tag.PropertyInstance.UnitValue = newunit;

                                    if (oldunit == null)
                                    {
                                        // The record's numbers are converted from the case's
                                        // current unit into the new unit.
                                        UpdatePropertyValue(record, newunit, currentunit);
                                    }
                                        
                                    else
                                    {
                                        UpdatePropertyValue(record, newunit, oldunit);
                                    }
                                        
                                }
                                else if (tag.PropertyInstance.UnitValue != null && !newunit.Name.Equals(tag.PropertyInstance.UnitValue.Name))
                                {
                                    var oldunit = tag.PropertyInstance.UnitValue;
                                    tag.PropertyInstance.UnitValue = newunit;
                                    UpdatePropertyValue(record, newunit, oldunit);
                                }
                            }
                        }

                        break;
                    }
                }

                // For the Yields group, the first light stream instance of the same property also
                // takes the new unit, and the record's light columns are converted from its
                // previous unit.
                if (string.Equals(tag.PropertyInstance.Property.GroupName, "Yields"))
                {
                    var propInstances = LightStreamTable.Properties.PropertyInstancesForProperty(tag.PropertyInstance.Property.Name);
                    if (propInstances.Count() > 0)
                    {
                        var propInstance = propInstances.First();
                        var newunit = propInstance.Property.Units.Values.FirstOrDefault(uv => uv.Name.Equals(tag.PropertyParameter.UnitValue));
                        if (newunit != null)
                        {
                            var oldunit = propInstance.UnitValue;
                            propInstance.UnitValue = newunit;

                            // Passing false converts the light cut columns instead of the heavy
                            // ones.
                            UpdatePropertyValue(record, newunit, oldunit, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Update property value after convert between units.
        /// </summary>
        /// <param name="targetunit"></param>
        /// <param name="originunit"></param>
        public virtual void UpdatePropertyValue(VALVARIADataRecord record, IValvariaUnitValue targetunit, IValvariaUnitValue originunit, bool isHeavyCut = true)
        {
            // Record columns are laid out as a label column, then one column per light cut, then
            // the heavy cuts; with 3 light cuts, light values sit in columns 1 to 3 and heavy
            // values start at column 4.
            int lightStreamCutCount = 0;
            foreach (var cutDesc in LightStreamTable.Cuts.Cuts)
            {
                if (cutDesc.StreamType == ValvariaStreamType.valvariaStreamType_Light)
                {
                    lightStreamCutCount++;
                }
            }

            if (isHeavyCut)
            {
                for (int i = 1 + lightStreamCutCount; i < record.DataColumns.Count(); i++)
                {
                    if (record.DataColumns[i] != null)
                    {
                        double originvalue;

                        // Cells that are not numbers are left as they are; converted numbers are
                        // written back as strings.
                        if (double.TryParse(record.DataColumns[i].ToString(), out originvalue))
                        {
                            var newvalue = VALVARIAUtility.ConvertValueBetweenUnits(originunit, targetunit, originvalue);

                            record[i] = newvalue.ToString();
                        }
                    }
                }
            }
            else
            {
                for (int i = 1; i <= lightStreamCutCount; i++)
                {
                    if (record.DataColumns[i] != null)
                    {
                        double originvalue;

                        // Same conversion as the heavy branch, over columns 1 up to the light cut
                        // count.
                        if (double.TryParse(record.DataColumns[i].ToString(), out originvalue))
                        {
                            var newvalue = VALVARIAUtility.ConvertValueBetweenUnits(originunit, targetunit, originvalue);

                            record[i] = newvalue.ToString();
                        }
                    }
                }
            }            
        }

        /// <summary>
        /// Update table after the PropertyValue instance updated
        /// </summary>
        /// <param name="cut"></param>
        public virtual void UpdateCutData(IValvariaCutDescription cut)
        {
            // The matching column's position is also used as the cell index in each record.
            var index = 0;
            foreach (var column in Table.Columns)
            {
                if ((column.Tag as VALVARIADataTag).CutDescription != null && cut.uuid.Equals((column.Tag as VALVARIADataTag).CutDescription.uuid))
                {
                    var records = (((BindingDataTable)Table).ItemsSource as ObservableCollection<VALVARIADataRecord>);
                    // Records 0 to 3 are left untouched; only records from index 4 are refilled.
                    for (int i = 4; i < records.Count; i++)
                    {
                        var record = records[i];
                        var tag = record.Tag as VALVARIADataTag;

                        if (tag != null && tag.PropertyInstance != null)
                        {
                            double? doubleValue = null;
                            var pv = HeavyStreamTable?[cut, tag.PropertyInstance];
                            
                            //if property value exists, set empty ""or doubleValue.
                            if (pv != null)
                            {
                                // A stored invalid value shows as an empty cell.
                                if (pv.VType == ValvariaValueType.valvariaValInValid)
                                {
                                    record[index] = null;
                                    continue;
                                }
                                else
                                {
                                    // The value is read through the engine in the instance's unit.
                                    doubleValue = GetDoubleValue(HeavyStreamTable, tag.PropertyInstance, cut);
                                }
                            }
                            else
                            {
                                // With no stored value, one is created for this cut; numeric text
                                // already in the cell is kept, and text that is not a number marks
                                // the new value invalid and leaves the cell empty.
                                pv = HeavyStreamTable?.CreateAt(cut, tag.PropertyInstance);

                                if (record[index] != null && !string.IsNullOrEmpty(record[index].ToString()))
                                {
                                    var doublevalue = VALVARIAPreDefineValue.FEMPTY;
                                    if (double.TryParse(record[index].ToString(), out doublevalue))
                                    {
                                        doubleValue = doublevalue;
                                    }
                                    else
                                    {
                                        if (pv != null) pv.VType = ValvariaValueType.valvariaValInValid;
                                    }
                                }
                            }

                            if (doubleValue.HasValue)
                            {
                                // A value whose magnitude lies within TOL of the empty marker's
                                // magnitude counts as empty: the cell is cleared and the stored
                                // value marked invalid.
                                if (Math.Abs(Math.Abs(doubleValue.Value) - Math.Abs(VALVARIAPreDefineValue.FEMPTY)) <= VALVARIAPreDefineValue.TOL)
                                {
                                    doubleValue = null;
                                    pv.VType = ValvariaValueType.valvariaValInValid;
                                }
                            }

                            record[index] = doubleValue;
                        }
                        else
                        {
                            // Rows without a property instance are blanked in this cut's column.
                            record[index] = null;
                        }
                    }

                    // Only the first column tied to the cut is refilled.
                    break;
                }
                index++;
            }
        }

        /// <summary>
        /// Returns the first heavy cut's temperature unit, falling back to the case's current
        /// Temperature unit; returns null when there is no heavy table or it has no cuts.
        /// </summary>
        public IValvariaUnitValue GetLUTempUnit()
        {
            if (HeavyStreamTable != null)
            {
                if (HeavyStreamTable.Cuts.Length > 0)
                {
                    if (HeavyStreamTable.Cuts[0].TemperatureUnit != null)
                        return HeavyStreamTable.Cuts[0].TemperatureUnit;
                    else
                    {
                        return Case.CurrentUnits.GetUnitValueForDimension("Temperature");
                    }
                        
                }
                else
                    return null;
            }
            else
                return null;
        }

        public IValvariaProperty GetTemperatureProperty()
        {
            // The property list is resolved from the container and searched by the name
            // "Temperature".
            var propList = _container.Resolve<IValvariaPropertyList>();
            return propList.Find("Temperature");
        }

        /// <summary>
        /// Update cut temperature unit.
        /// </summary>
        /// <param name="unit"></param>
        public void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            // A null unit is ignored; otherwise every heavy cut gets the same unit, which
            // GetLUTempUnit then reports through the first cut.
            if (unit == null) return;

            if (HeavyStreamTable != null && HeavyStreamTable.Cuts.Length > 0)
            {
                foreach (var cut in HeavyStreamTable.Cuts.Cuts)
                {
                    cut.TemperatureUnit = unit;
                }
            } 
        }

        /// <summary>
        /// Gets double value of pi for input cut
        /// </summary>
        /// <param name="table"></param>
        /// <param name="pi"></param>
        /// <param name="cut"></param>
        /// <returns></returns>
        protected double? GetDoubleValue(IValvariaPropertiesForCutsTable table, IValvariaPropertyInstance pi, IValvariaCutDescription cut)
        {
            double? doubleValue = null;
            // Any exception from the lookup or the engine read is swallowed, and null is returned;
            // null also results when the engine value is not a double.
            try
            {
                var pv = table[cut, pi];
                if (pv != null)
                {
                    doubleValue = VALVARIAGetValueUtility.GetPropertyValueFromEngineByInstanceUnit(Case, pi, pv) as double?;
                }

            }
            catch (Exception)
            {
            }

            return doubleValue;
        }

        /// <summary>
        /// Update global values.
        /// </summary>
        /// <param name="args"></param>
        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            // With no case, Guid.Empty is compared, so only events carrying that id apply; events
            // for other cases are ignored.
            var caseId = Case == null ? Guid.Empty : Case.uuid;
            if (!Guid.Equals(args.CaseId, caseId)) return;
            // The unit table is refreshed for every matching event, but the grid is rebuilt only
            // when the change came from the case and the screen is open.
            UnitTable = _container.Resolve<IValvariaUnitTable>();

            if (args.ChangeFromCase && ScreenOpened)
            {
                BuildData();
            }
        }

        /// <summary>
        /// Injected by the Unity container; assigning it subscribes to unit-set changes.
        /// </summary>
        [Dependency]
        public virtual IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }

            set
            {
                // Reassigning the same instance does nothing; a new one first unsubscribes the old
                // aggregator so the handler is not registered twice, and null just unsubscribes.
                if (!ReferenceEquals(_eventAggregator, value))
                {
                    if (_eventAggregator != null)
                        UnregisterEvents(_eventAggregator);

                    _eventAggregator = value;

                    if (_eventAggregator != null)
                        RegisterEvents(_eventAggregator);
                }
            }
        }

        protected virtual void UnregisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Unsubscribe(OnHandleGlobalUnitSetChangedEvent);
        }

        protected virtual void RegisterEvents(IEventAggregator aggregator)
        {
            aggregator.GetEvent<VALVARIAGlobalUnitSetChangedEvent>().Subscribe(OnHandleGlobalUnitSetChangedEvent);
        }

        public void DistillationSyncCut()
        {
            // Each merged raw-data cut with both temperature boundaries valid is compared with
            // every distillation cut that also has valid boundaries.
            foreach (var mergedRawDataCut in Assay.MergedRawData.Cuts.Cuts)
            {
                var sameCut = false;
                var rawMergedRawDataCutBoundary = mergedRawDataCut.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid ||
                                                      mergedRawDataCut.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid;
                if(rawMergedRawDataCutBoundary)
                    continue;
                foreach (var adistillationDataCut in Assay.DistillationData.Cuts.Cuts)
                {
                    var distillationDataCutBoundary = adistillationDataCut.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid ||
                                                          adistillationDataCut.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid;
                    if (distillationDataCutBoundary)
                        continue;
                    // Cuts count as the same when both lower and upper SI temperatures differ by
                    // less than TOL.
                    if (Math.Abs(mergedRawDataCut.LowerTemperature.ValueSI - adistillationDataCut.LowerTemperature.ValueSI) < VALVARIAPreDefineValue.TOL &&
                        Math.Abs(mergedRawDataCut.UpperTemperature.ValueSI - adistillationDataCut.UpperTemperature.ValueSI) < VALVARIAPreDefineValue.TOL)
                    {
                        sameCut = true;
                        break;
                    }
                }

                //add cut.
                if (!sameCut)
                {
                    // An unmatched merged cut is copied into the distillation data with the same
                    // boundaries and name.
                    var distillationCut = Assay.DistillationData.Cuts.CreateCut();
                    distillationCut.LowerTemperature.ValueSI = mergedRawDataCut.LowerTemperature.ValueSI;
                    distillationCut.UpperTemperature.ValueSI = mergedRawDataCut.UpperTemperature.ValueSI;
                    distillationCut.Name = mergedRawDataCut.Name;
                }
            }

            if (Assay != null)
            {
                // The change event is published only when Type equals this string, and carries the
                // assay and case uuids.
                if (Type == "LightAndHeavyStreamViewModel")
                {
                    EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.CutDescriptionChanged, new List<Guid> { Assay.uuid }, Case.uuid));
                }
            }
        }

        public void RemoveProperty(IValvariaPropertyInstance prop)
        {
            // The instance is removed from each stream table that exists, then its raw-data record
            // is dropped and a property-changed event is published.
            if (prop == null)
                return;

            if (LightStreamTable != null)
            {
                RemovePropertyInTable(prop, LightStreamTable);
            }
                
            if (HeavyStreamTable != null)
            {
                RemovePropertyInTable(prop, HeavyStreamTable);
            }

            VALVARIADataRecord foundRecord = null;
            foreach (var record in RawData.DataRecords)
            {
                // The loop does not stop at a match, so if several records carry the same instance
                // uuid, the last one is removed.
                if (record.Tag != null && (record.Tag as VALVARIADataTag).PropertyInstance != null
                    && (record.Tag as VALVARIADataTag).PropertyInstance.uuid.Equals(prop.uuid))
                    foundRecord = record;
            }

            if (foundRecord != null)
                RawData.DataRecords.Remove(foundRecord);

            PublishPropertyChangedEvent(false);
        }

        private void RemovePropertyInTable(IValvariaPropertyInstance prop, IValvariaPropertiesForCutsTable table)
        {
            IValvariaPropertyInstance foundPropInstance = null;
            // Candidates are the table's instances of the same property name; the first one that
            // ComparePropertyInstance accepts is removed.
            var groupPropertyInstances = table.Properties.PropertyInstancesForProperty(prop.Property.Name);
            foreach (var tmpPropInstance in groupPropertyInstances)
            {
                if (VALVARIAUtility.ComparePropertyInstance(prop, tmpPropInstance))
                {
                    foundPropInstance = tmpPropInstance;
                    break;
                }
            }

            if (foundPropInstance != null)
            {
                // The removal goes by index, looked up from the found instance's uuid; with no
                // match the table is unchanged.
                var foundIndex = table.Properties.PropertyInstanceIndexForUUID(foundPropInstance.uuid);
                table.Properties.RemovePropertyInstanceAt(foundIndex);
            }
        }

        #region Implement IPlotData
        /// <summary>
        /// Gets data object used for plotting.
        /// </summary>
        /// <returns></returns>
        public object GetPlotDataObject()
        {
            // GetPlotAttachedData reads this as a List of VALVARIADataTag and gets null if it
            // holds another type.
            return _SelectedProperties;
        }

        /// <summary>
        /// Gets plot items.
        /// </summary>
        /// <returns></returns>
        public ObservableCollection<GalleryItem> GetPlotItems()
        {
            // Plot items are offered only when the parent's data object is an assay in Prediction
            // status; otherwise null is returned.
            var assay = Parent.GetDataObject() as IValvariaAssay;

            if (assay == null)
                return null;

            if (assay.Description.Status != ValvariaAssayStatus.valvariaAssayStatus_Prediction)
                return null;

            bool hasVacuumCurve = false;
            // The vacuum curve flag is passed as false.
            return VALVARIAUtility.ConventionalCharacterizationForAssayNodeOrItsSubNodeGroup(false, hasVacuumCurve);
        }

        public IEnumerable<object> GetPlotAttachedData()
        {
            // Returns two entries: a list with the parent assay's uuid, which is empty unless the
            // assay is in Prediction status, followed by the selected properties.
            var attachedDataList = new List<object>();
            var assayIdList = new List<Guid>();
            var assay = Parent.GetDataObject() as IValvariaAssay;

            if (assay != null && assay.Description.Status == ValvariaAssayStatus.valvariaAssayStatus_Prediction)
                assayIdList.Add(assay.uuid);

            var listSelectedProp = GetPlotDataObject() as List<VALVARIADataTag>;

            attachedDataList.Add(assayIdList);
            attachedDataList.Add(listSelectedProp);
            return attachedDataList;
        }
        #endregion
    }
}
