/*
 * Edits made in the light and heavy cut grid are pushed into the stream property tables here. Each
 * method reads a cell of Table and the VALVARIADataTag on its row or column to find the property
 * instance or cut description it refers to. It then changes LightStreamTable or HeavyStreamTable:
 * renaming or removing a component, writing a typed value for one cut, rebuilding distillation
 * point instances after a basis or curve type change, or moving a distillation yield. The two
 * rebuild methods share one per-row loop that clears the value under the old instance and writes
 * the cell under an instance for the new basis and curve type. Of these methods, only
 * RemoveComponent calls PublishChangeEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using System.Windows;
using System.ComponentModel;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// View Model for the Light And Heavy Cut Screen
    /// </summary>
    public partial class LightAndHeavyStreamViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaPlotData, IItemFilter
    {
        #region Public Methods

        /// <summary>
        /// Update the component name on the blend series.
        /// </summary>
        /// <param name="currentRowIndex">row to get the Component name</param>
        public virtual void UpdateCompName(int currentRowIndex)
        {
            // The new display name sits in the first column of the edited row and is mapped to the
            // internal component name that the stream properties store.
            string NewComName = Table.Rows[currentRowIndex][0].ValueAsString;
            VALVARIAComponentMap cm = new VALVARIAComponentMap(UnityContainer);
            string afamcompname = cm.GetValvariaComponentNameByDisplayName(NewComName);

            List<Guid> oldcompuuidlist = new List<Guid>();
            List<string> oldcompnamelist = new List<string>();

            // Only a grid row bound to a VALVARIADataRecord carries the old component; for any
            // other row the name list stays empty and the loop below renames nothing.
            if (Table.Rows[currentRowIndex] is BindingDataRow && (Table.Rows[currentRowIndex] as BindingDataRow).DataItem is VALVARIADataRecord)
            {
                VALVARIADataRecord record = (Table.Rows[currentRowIndex] as BindingDataRow).DataItem as VALVARIADataRecord;
                VALVARIADataTag rowtag = record.Tag as VALVARIADataTag;

                if (rowtag != null)
                {
                    IValvariaPropertyInstance propinst = rowtag.PropertyInstance;

                    if (propinst != null)
                    {
                        // At most one old name is gathered here, taken from the row's own property
                        // instance.
                        oldcompuuidlist.Add(propinst.uuid);
                        oldcompnamelist.Add(propinst.Parameter.StringValue);
                    }
                }
            }

            // Only the light stream table is searched. Every instance whose parameter text equals
            // the old name gets the mapped name, so several instances sharing one component are
            // all renamed.
            if (LightStreamTable != null)
            {
                foreach (IValvariaPropertyInstance prop in LightStreamTable.Properties.PropertyInstances)
                {
                    if (prop.Parameter != null)
                    {
                        if (oldcompnamelist.Contains(prop.Parameter.StringValue))
                        {
                            prop.Parameter.StringValue = afamcompname;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Remove a component from the library entry/blend
        /// </summary>
        /// <param name="prop">IValvariaPropertyInstance</param>
        public void RemoveComponent(IValvariaPropertyInstance prop)
        {
            if (LightStreamTable == null)
                return;

            // Matches are gathered first and removed in a second pass, so that PropertyInstances
            // is not changed while the foreach is still enumerating it.
            List<IValvariaPropertyInstance> proplist = new List<IValvariaPropertyInstance>();

            foreach (IValvariaPropertyInstance inst in LightStreamTable.Properties.PropertyInstances)
            {
                if (inst.Parameter != null && inst.Parameter.StringValue != null)
                {
                    // Matching is by component text, not uuid, so every instance for the same
                    // component is removed. prop.Parameter is read without a null check, so the
                    // argument needs a parameter.
                    if (inst.Parameter.StringValue.Equals(prop.Parameter.StringValue))
                    {
                        proplist.Add(inst);
                    }
                }
            }

            if (proplist.Count > 0)
            {
                foreach (IValvariaPropertyInstance pi in proplist)
                {
                    // Each index is looked up again by uuid, because earlier removals shift the
                    // positions of later instances.
                    int i = LightStreamTable.Properties.PropertyInstanceIndexForUUID(pi.uuid);
                    LightStreamTable.Properties.RemovePropertyInstanceAt(i);
                }
            }

            VALVARIADataRecord dr = null;
            // The loop does not break, so if several records point at the same uuid, only the last
            // one found is removed from RawData.
            foreach (VALVARIADataRecord r in RawData.DataRecords)
            {
                VALVARIADataTag tag = r.Tag as VALVARIADataTag;
                if (tag != null && tag.PropertyInstance != null && tag.PropertyInstance.uuid.Equals(prop.uuid))
                    dr = r;
            }

            if (dr != null)
                RawData.DataRecords.Remove(dr);

            // Listeners are notified even when nothing matched in either collection.
            PublishChangeEvent();
        }

        /// <summary>
        /// Update the property values on both the LightStream and HeavyStream tables.
        /// </summary>
        /// <param name="index">Column index</param>
        /// <param name="record">Data record</param>
        public void UpdatePropertyData(int index, VALVARIADataRecord record)
        {
            // The record's tag names the property being edited; a record with no tag or no
            // property instance is left unchanged.
            VALVARIADataTag recordTag = record.Tag as VALVARIADataTag;
            if (recordTag == null)
                return;

            IValvariaPropertyInstance prop = recordTag.PropertyInstance;
            if (prop == null)
                return;

            // The column tag supplies the cut, and IsLightStream on that cut decides whether the
            // light or the heavy table receives the value.
            VALVARIADataTag tag = Table.Columns[index].Tag as VALVARIADataTag;
            IValvariaCutDescription cutDescription = tag.CutDescription;
            if (cutDescription == null)
                return;

            IValvariaPropertiesForCutsTable stream = IsLightStream(cutDescription) ? LightStreamTable : HeavyStreamTable;
            if (stream == null)
                return;

            // If the chosen stream already holds an instance of the same property, its first such
            // instance replaces the row's instance, so the value is keyed by the stream's own
            // instance. Otherwise the row's instance is used.
            IEnumerable<IValvariaPropertyInstance> proplist = stream.Properties.PropertyInstancesForProperty(prop.Property.Name);
            if (proplist.Count() > 0)
                prop = proplist.First();

            // The existing value, possibly null, is read before parsing so that an existing value
            // object is updated rather than recreated.
            IValvariaPropertyValue val = stream[cutDescription, prop];

            // A null or blank cell clears the stored value for this cut and property instead of
            // writing zero.
            if (record.DataColumns[index] == null || string.IsNullOrEmpty(record.DataColumns[index].ToString()))
            {
                stream[cutDescription, prop] = null;
                return;
            }

            double dblinputval;

            // Three parses are tried in order: a plain number, then a typed value with a
            // relationship, then a second numeric form. Text that none of them accept changes
            // nothing.
            if (double.TryParse(record.DataColumns[index].ToString(), out dblinputval))
            {
                if (val == null)
                    val = stream.CreateAt(cutDescription, prop);

                val.VType = ValvariaValueType.Float;

                // Unit choice for a plain number: the instance's own unit wins, then the property
                // default unit, then the case's current unit for the property dimension if the
                // property has units; failing all of these the number is taken as SI. For example,
                // 12.5 with no instance unit but a default unit is stored as 12.5 in that default
                // unit.
                if (prop.UnitValue == null)
                {
                    IValvariaUnitValue unitvalue = null;

                    if (prop.Property.DefaultUnit == null)
                    {
                        if (prop.Property.Units != null)
                            unitvalue = Case.CurrentUnits.GetUnitValueForDimension(prop.Property.UnitDimensionName);
                    }
                    else
                        unitvalue = prop.Property.DefaultUnit;

                    if (unitvalue != null)
                        val.SetValueInUnits(dblinputval, unitvalue);
                    else
                        val.ValueSI = dblinputval;
                }
                else
                    val.SetValueInUnits(dblinputval, prop.UnitValue);
            }
            else
            {
                ValvariaValueType pvtype;
                ValvariaRelative relationship;
                // This parse yields a value type and a relationship as well as the number, and
                // both are copied onto the value before the number is stored.
                if (VALVARIAGetValueUtility.GetPropertyValueFromsValue(record.DataColumns[index].ToString(), out pvtype, out relationship, out dblinputval))
                {
                    if (val == null)
                        val = stream.CreateAt(cutDescription, prop);

                    val.VType = pvtype;
                    val.Relationship = relationship;

                    // Without an instance unit the number is taken in current units. Unlike the
                    // plain path, this branch does not fall back to the property default unit.
                    if (prop.UnitValue == null)
                        val.RelativeValueInCurrentUnits = dblinputval;
                    else
                        val.RelativeSetValueInUnits(dblinputval, prop.UnitValue);

                    // Returning here keeps the last parse from overwriting the typed value and
                    // relationship just set.
                    return;
                }

                // The last attempt uses the lower-case overload, which yields only a number. That
                // number is stored as a float under the same unit rules as the plain path.
                if (VALVARIAGetValueUtility.getPropertyValueFromsValue(record.DataColumns[index].ToString(), out dblinputval))
                {
                    if (val == null)
                        val = stream.CreateAt(cutDescription, prop);

                    val.VType = ValvariaValueType.Float;

                    if (prop.UnitValue == null)
                    {
                        IValvariaUnitValue unitvalue = null;

                        if (prop.Property.DefaultUnit == null)
                        {
                            if (prop.Property.Units != null)
                                unitvalue = Case.CurrentUnits.GetUnitValueForDimension(prop.Property.UnitDimensionName);
                        }
                        else
                            unitvalue = prop.Property.DefaultUnit;

                        if (unitvalue != null)
                            val.SetValueInUnits(dblinputval, unitvalue);
                        else
                            val.ValueSI = dblinputval;
                    }
                    else
                        val.SetValueInUnits(dblinputval, prop.UnitValue);
                }
            }
        }

        /// <summary>
        /// This method is used to update the properties of the material stream (e.g, from the name
        /// "PROPINA/%WT46.4/MOLE/D-86/Distillation Mass @ X Pct/0/ASPEN 12/ASPEN/1.0/Light Cut")
        /// to "PROPINA/%WT46.4/MOLE/D-2887/Distillation Vol @ X Pct/0/ASPEN 12/ASPEN/1.0/Light Cut").
        /// Be sure you know what this method does when you decide to implement "GetEnabledState" or 
        /// "GetProperties" in SubClasses.
        /// </summary>
        /// <param name="currentRowIndex">row to set Basis type</param>
        /// <param name="currentColumnIndex">column to set Basis type</param>
        /// <param name="olduibasis">the old UI basis</param>
        public virtual void UpdatePropertyInstForBasisChange(int currentRowIndex, int currentColumnIndex,
            string olduibasis)
        {
            // The edited column must carry a cut description; without one the basis change is not
            // pushed to the model.
            VALVARIADataTag coltag = Table.Columns[currentColumnIndex].Tag as VALVARIADataTag;
            if (coltag == null)
                return;
            IValvariaCutDescription cutDescription = coltag.CutDescription;
            if (cutDescription == null)
                return;
            #region Get the ui display text values from the Basis row

            //get the Basis from the Basis row
            string basisText = Table.Rows[currentRowIndex][currentColumnIndex].ValueAsString;

            //set up the AssayCut LightBasis
            if (string.Equals(basisText, VALVARIABasicScreensResource.TextMoleBasis))
                cutDescription.LightBasis = "mole";
            else if (string.Equals(basisText, VALVARIABasicScreensResource.TextMassBasis))
                cutDescription.LightBasis = "mass";
            else
                cutDescription.LightBasis = "volume";
            #endregion

            // The curve type for this column comes from the curve type row. It is used both to
            // find the old instances and to match or stamp the new ones.
            string curveType =
                CurveType.DisplayTextToCurveType(Table.Rows[_curveTypeRowOffset][currentColumnIndex].ValueAsString);
            // Both instance lists are read once from the heavy stream table before the loop.
            // HeavyStreamTable is used here without a null check, so it must be set.
            IEnumerable<IValvariaPropertyInstance> massproplist =
                 HeavyStreamTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            IEnumerable<IValvariaPropertyInstance> volproplist =
                 HeavyStreamTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            // A row is rebuilt only if it has a numeric value in this column and a non-empty label
            // in column zero, and its record is tagged as a distillation percent row.
            foreach (DataRow row in Table.Rows)
            {
                if ((row[currentColumnIndex] == null) || (row[0] == null) || string.IsNullOrEmpty(row[0].ToString()) ||
                    (row[currentColumnIndex].ValueType != DataRow.DoubleType))
                    continue;
                // The row is taken as a BindingDataRow over a VALVARIADataRecord, and the cast
                // result is used directly.
                VALVARIADataRecord ardr = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                VALVARIADataTag rowtag = ardr.Tag as VALVARIADataTag;

                if (rowtag == null || rowtag.DataType != VALVARIADataColumnType.DistilationPctValue)
                {
                    continue;
                }

                //this is an exisiting prop instance
                IValvariaPropertyInstance userprop = GetExistingPropertyInstance(Basis.DisplayTextToBasis(olduibasis),
                            curveType, row[0].ToString().Replace("%", "").Trim());
                // Column zero is parsed as written, while the lookup above strips the percent
                // sign. A label that does not parse is skipped, even when an old instance was
                // found for it.
                double percent;
                if (!double.TryParse(row[0].ToString(), out percent))
                    continue;
                if (userprop != null)
                {
                    // An old instance's own parameter overrides the parsed label. Its value for
                    // this cut is cleared so that the point is not stored under both the old and
                    // the new instance.
                    percent = userprop.Parameter.ValueInCurrentUnits;
                    if (HeavyStreamTable[cutDescription, userprop] != null)
                    {
                        HeavyStreamTable[cutDescription, userprop] = null;
                    }
                }
                IValvariaPropertyInstance propinst = null;
                IEnumerable<IValvariaPropertyInstance> proplist = null;

                // An empty or mole basis cell selects the mass distillation property, whose
                // points the grid shows for a mole basis column.
                if (string.IsNullOrEmpty(basisText) || basisText.Equals(VALVARIABasicScreensResource.TextMassBasis) || basisText.Equals(VALVARIABasicScreensResource.TextMoleBasis))
                {
                    proplist = massproplist;
                }
                else if (basisText.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                {
                    proplist = volproplist;
                }

                // An instance is reused when its percent text equals the label and its Method
                // equals the column curve type. The comparison is on text, so a label of 50
                // matches a parameter string of 50 but not 50.0.
                foreach (IValvariaPropertyInstance prop in proplist)
                {
                    if (prop.Parameter.ValueInCurrentUnitsString.CompareTo(row[0].ToString().Replace("%", "").Trim()) == 0 &&
                                                  prop.Method.CompareTo(curveType) == 0)
                    {
                        propinst = prop;
                        break;
                    }
                }
                // With no match, a new instance of the property for this basis is created and
                // tagged with the curve type.
                if (propinst == null)
                {
                    if (string.IsNullOrEmpty(basisText) || basisText.Equals(VALVARIABasicScreensResource.TextMassBasis) || basisText.Equals(VALVARIABasicScreensResource.TextMoleBasis))
                    {
                        propinst = HeavyStreamTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                    }
                    else if (basisText.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        propinst = HeavyStreamTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                    }
                    propinst.Method = curveType;
                }
                // The percent is written even onto a reused instance, and CreateAt then supplies
                // the value for this cut and instance.
                propinst.Parameter.ValueInCurrentUnits = percent;
                IValvariaPropertyValue val = HeavyStreamTable.CreateAt(cutDescription,propinst);
                // A cell that does not parse as a number marks the value Empty instead of storing
                // a number.
                double value = VALVARIAPreDefineValue.FEMPTY;
                if (row[currentColumnIndex].Value != null && double.TryParse(row[currentColumnIndex].Value.ToString(), out value))
                {
                    val.ValueInCurrentUnits = value;
                }
                else
                {
                    val.VType = ValvariaValueType.Empty;
                }
            }
        }

        /// <summary>
        /// This method is used to update the properties of the material stream (e.g, from the name
        /// "PROPINA/%WT46.4/MOLE/D-86/Distillation Mass @ X Pct/0/ASPEN 12/ASPEN/1.0/Light Cut")
        /// to "PROPINA/%WT46.4/MOLE/D-2887/Distillation Vol @ X Pct/0/ASPEN 12/ASPEN/1.0/Light Cut").
        /// Be sure you know what this method does when you decide to implement "GetEnabledState" or 
        /// "GetProperties" in SubClasses.
        /// </summary>
        /// <param name="currentRowIndex">row to set Curve Type</param>
        /// <param name="currentColumnIndex">column to set Curve Type</param>
        /// <param name="olduicurvetype">the old UI Curve Type</param>

        public virtual void UpdatePropertyInstForCurveTypeChange(int currentRowIndex, int currentColumnIndex,
            string olduicurvetype)
        {
            VALVARIADataTag coltag = Table.Columns[currentColumnIndex].Tag as VALVARIADataTag;
            if (coltag == null)
                return;
            IValvariaCutDescription cutDescription = coltag.CutDescription;
            if (cutDescription == null)
                return;

            /* Curve type determines the index to read basis and data values at array
             * index. Oil Manager supports multiple curve and basis types.
             * But for HYSYS it is always D2887. The arrays should be updated as
             * per HYSYS spec. If D2887/D1160 is selected then the users selection
             * for basis will not matter and only Mass/Vol basis will be applicable.
             * If User selects D86, the basis can be only volume basis.
             * So we are changing the curve type to one and updating the "cutDescription"
             * for D2887 we are changing the basis to Mass and for D86 we are changing
             * the basis to Volume. We are also changing the same in UI. Through below
             * Generation of new Prop Inst we are updating the Distillation Curves.
             * So the data grid needs to be updated now as Distillation property get
             * changed.
             */
            string uicurvetype = Table.Rows[currentRowIndex][currentColumnIndex].ValueAsString;
            // The new curve type is stored on the cut before the basis is checked, so it is set
            // even when no row is rebuilt.
            cutDescription.CurveType = CurveType.DisplayTextToCurveType(uicurvetype);

            //get the Basis from the Basis row
            string basisText = Table.Rows[_basisTypeRowOffset][currentColumnIndex].ValueAsString;
            // The basis is converted before any adjustment below, so old instances are looked up
            // under the basis that was in force before this edit.
            string basis = Basis.DisplayTextToBasis(basisText);

            //Also update the cutDescription.
            bool basisChangeReq = false;
            // D2887 turns an empty or volume basis into mass, and D86 or D1160 turn an empty or
            // mass basis into volume; a mole basis is kept for any of them. For example, choosing
            // D86 on a mass column switches it to volume, and its rows then go to the volume list.
            if (uicurvetype.Equals(VALVARIABasicScreensResource.TextD2887))
            {
                if (string.IsNullOrEmpty(basisText) || basisText.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                {
                    basisText = VALVARIABasicScreensResource.TextMassBasis;
                    basisChangeReq = true;
                }
            }
            else if (uicurvetype.Equals(VALVARIABasicScreensResource.TextD86) ||
                uicurvetype.Equals(VALVARIABasicScreensResource.TextD1160))
            {
                if (string.IsNullOrEmpty(basisText) || basisText.Equals(VALVARIABasicScreensResource.TextMassBasis))
                {
                    basisText = VALVARIABasicScreensResource.TextVolumeBasis;
                    basisChangeReq = true;
                }
            }

            if (basisChangeReq)
            {
                // The adjusted basis text is written into the bound record of the basis row, and
                // the cut's LightBasis is set from the same text so the two agree.
                VALVARIADataRecord ar = ((Table.Rows[_basisTypeRowOffset] as BindingDataRow).DataItem as VALVARIADataRecord);
                ar.DataColumns[currentColumnIndex] = basisText;
                cutDescription.LightBasis = Basis.DisplayTextToBasis(basisText);
            }

            IEnumerable<IValvariaPropertyInstance> massproplist =
                     HeavyStreamTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");
            IEnumerable<IValvariaPropertyInstance> volproplist =
                 HeavyStreamTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");

            // Old instances carry the previous curve type, so it is converted once, before the
            // loop, for the lookups.
            string oldCurveType = CurveType.DisplayTextToCurveType(olduicurvetype);
            foreach (DataRow row in Table.Rows)
            {
                if ((row[currentColumnIndex] == null) || (row[0] == null) || string.IsNullOrEmpty(row[0].ToString()) ||
                    (row[currentColumnIndex].ValueType != DataRow.DoubleType))
                    continue;
                VALVARIADataRecord ardr = (row as BindingDataRow).DataItem as VALVARIADataRecord;
                VALVARIADataTag rowtag = ardr.Tag as VALVARIADataTag;

                if (rowtag == null || rowtag.DataType != VALVARIADataColumnType.DistilationPctValue)
                {
                    continue;
                }

                //this is an exisiting prop instance
                IValvariaPropertyInstance userprop = GetExistingPropertyInstance(basis,
                            oldCurveType, row[0].ToString().Replace("%", "").Trim());
                double percent;
                if (!double.TryParse(row[0].ToString(), out percent))
                    continue;
                if (userprop != null)
                {
                    percent = userprop.Parameter.ValueInCurrentUnits;
                    if (HeavyStreamTable[cutDescription, userprop] != null)
                    {
                        HeavyStreamTable[cutDescription, userprop] = null;
                    }
                }
                IValvariaPropertyInstance propinst = null;
                IEnumerable<IValvariaPropertyInstance> proplist = null;

                if (string.IsNullOrEmpty(basisText) || basisText.Equals(VALVARIABasicScreensResource.TextMassBasis) || basisText.Equals(VALVARIABasicScreensResource.TextMoleBasis))
                {
                    proplist = massproplist;
                }
                else if (basisText.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                {
                    proplist = volproplist;
                }

                foreach (IValvariaPropertyInstance prop in proplist)
                {
                    // A reused instance must carry the new curve type, so an instance stamped with
                    // the old type is not reused unless the two types are equal.
                    if (prop.Parameter.ValueInCurrentUnitsString.CompareTo(row[0].ToString().Replace("%", "").Trim()) == 0 &&
                                                  prop.Method.CompareTo(CurveType.DisplayTextToCurveType(uicurvetype)) == 0)
                    {
                        propinst = prop;
                        break;
                    }
                }
                if (propinst == null)
                {
                    if (string.IsNullOrEmpty(basisText) || basisText.Equals(VALVARIABasicScreensResource.TextMassBasis) || basisText.Equals(VALVARIABasicScreensResource.TextMoleBasis))
                    {
                        propinst = HeavyStreamTable.Properties.CreatePropertyInstance("Distillation Mass @ X Pct");
                    }
                    else if (basisText.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                    {
                        propinst = HeavyStreamTable.Properties.CreatePropertyInstance("Distillation Vol @ X Pct");
                    }
                    propinst.Method = CurveType.DisplayTextToCurveType(uicurvetype);
                }
                propinst.Parameter.ValueInCurrentUnits = percent;
                IValvariaPropertyValue val = HeavyStreamTable.CreateAt(cutDescription, propinst);
                double value = VALVARIAPreDefineValue.FEMPTY;
                if (row[currentColumnIndex].Value != null && double.TryParse(row[currentColumnIndex].Value.ToString(), out value))
                {
                    val.ValueInCurrentUnits = value;
                }
                else
                {
                    val.VType = ValvariaValueType.Empty;
                }
            }
        }

        /// <summary>
        /// This method is used to update the DistillationYield on the model
        /// </summary>
        /// <param name="oldYield">The distillationYield for this Assay Cut</param>
        /// <param name="currentRowIndex">The current row</param>
        public virtual void UpdatePropertyInstanceDistillationYield(double oldYield, int currentRowIndex)
        {
            if (HeavyStreamTable == null)
            {
                return;
            }
            // The new yield is read from column zero of the edited row. Text that is not a number,
            // a value outside 0 to 100, or one already keyed in _AddedDistYieldDic ends the call
            // with no change.
            string newDistYieldVal = Table.Rows[currentRowIndex][0].ValueAsString;
            double dblNewDistYieldVal = 0;
            if (!double.TryParse(newDistYieldVal, out dblNewDistYieldVal)) return;

            if (dblNewDistYieldVal > 100 || dblNewDistYieldVal < 0)
                return;
            // Keys are the value's ToString, so 40 and 40.0 both give the key 40 and count as
            // duplicates.
            if (_AddedDistYieldDic.ContainsKey(dblNewDistYieldVal.ToString()))
                return;

            // Rows after the distillation header (offset 5 in this grid) line up with the
            // dictionary keys in order, so the entry at
            // the edited row's position is removed before the rebuild.
            int firstYieldRow = _distillationRowOffset + 1;
            // The bounds check leaves the dictionary untouched for rows above the first yield row
            // or past its last key.
            if (currentRowIndex - firstYieldRow >= 0 && currentRowIndex - firstYieldRow < _AddedDistYieldDic.Keys.Count)
                _AddedDistYieldDic.Remove(_AddedDistYieldDic.Keys.ToList()[currentRowIndex - firstYieldRow]);

            // insert stays true until the new yield has been placed among the rebuilt entries.
            bool insert = true;
            Dictionary<string, double> newDic = new Dictionary<string, double>();

            // keep visiting the double value in order 0 - 100
            foreach (string key in _AddedDistYieldDic.Keys)
            {
                // Keys that begin with ADD are copied through in place and never compared, so the
                // new yield is placed only relative to the numeric entries.
                if (key.StartsWith("ADD"))
                {
                    newDic.Add(key, _AddedDistYieldDic[key]);
                    continue;
                }
                // An entry within 0.0001 of the old yield is dropped, so the edited point is not
                // kept twice.
                if (Math.Abs(_AddedDistYieldDic[key] - oldYield) <= 0.0001)
                    continue;
                // The new yield goes just before the first larger value. For example, keys 10, 30
                // and 50 with old yield 30 and new yield 40 give 10, 40, 50.
                if (_AddedDistYieldDic[key] > dblNewDistYieldVal)
                {
                    if (insert)
                    {
                        if (!newDic.ContainsKey(dblNewDistYieldVal.ToString()))
                            newDic.Add(dblNewDistYieldVal.ToString(), dblNewDistYieldVal);
                        insert = false;
                    }
                }
                newDic.Add(key, _AddedDistYieldDic[key]);
            }
            // A yield above every remaining value goes last.
            if (insert && !newDic.ContainsKey(dblNewDistYieldVal.ToString()))
                newDic.Add(dblNewDistYieldVal.ToString(), dblNewDistYieldVal);

            // The old dictionary object is emptied before the field is pointed at the rebuilt one.
            _AddedDistYieldDic.Clear();
            _AddedDistYieldDic = newDic;

            IEnumerable<IValvariaPropertyInstance> massproplist =
                HeavyStreamTable.Properties.PropertyInstancesForProperty("Distillation Mass @ X Pct");

            IEnumerable<IValvariaPropertyInstance> volproplist =
                 HeavyStreamTable.Properties.PropertyInstancesForProperty("Distillation Vol @ X Pct");
            // The dictionary change stands even when the heavy stream has no mass distillation
            // instances and the model update stops here.
            if (massproplist.Count() == 0)
                return;

            // The unit dimension, and the unit the case currently uses for it, are taken from the
            // first mass instance's parameter.
            string currentUnitName = Case.CurrentUnits.GetUnitValueForDimension
                (massproplist.First().Property.ParameterUnitDimensionName).Name;

            // When the case shows the parameter in a unit other than percent, the new yield is
            // converted from that unit to percent through SI before it is written. The 0 to 100
            // check above applies to the number as entered.
            if (!currentUnitName.Equals("%"))
            {
                IValvariaUnitDimension percdimension = UnitTable.FindDimension(
                massproplist.First().Property.ParameterUnitDimensionName);
                IValvariaUnitValue currentUnitValue = percdimension.Values.FirstOrDefault(u => u.Name.Equals(currentUnitName));
                IValvariaUnitValue percentValue = percdimension.Values.FirstOrDefault(u => u.Name.Equals("%"));
                double newYieldSI = currentUnitValue.ConvertToSI(dblNewDistYieldVal);
                dblNewDistYieldVal = percentValue.ConvertSIToThis(newYieldSI);
            }

            //show the updated distillation yield on other task button
            foreach (IValvariaPropertyInstance prop in massproplist)
            {
                // Every mass and volume instance whose parameter is within 0.0001 of the old yield
                // receives the new value, so the point moves in both distillation lists.
                if (Math.Abs(prop.Parameter.ValueInCurrentUnits - oldYield) <= 0.0001)
                {
                    prop.Parameter.ValueInCurrentUnits = dblNewDistYieldVal;
                }
            }

            foreach (IValvariaPropertyInstance prop in volproplist)
            {
                if (Math.Abs(prop.Parameter.ValueInCurrentUnits - oldYield) <= 0.0001)
                {
                    prop.Parameter.ValueInCurrentUnits = dblNewDistYieldVal;
                }
            }
        }

        #endregion Public Methods

    }
}
