/*
 * Builds and edits the component rows of the light and heavy stream grid, reading and writing
 * composition values held in LightStreamTable per cut and per component property instance.
 * InitComponentsRows turns each component into a record in the raw data, with its display name
 * followed by one value per cut. UpdateComponentData writes an edited cell back to the table.
 * AddNewComponentPropertyOnRecord and InsertNewComponent create mass, volume and mole composition
 * instances and their cut entries for a new component row or a new cut. The remaining methods
 * detect duplicate component rows, map display names to components, and supply component and group
 * lists for filtering, all sharing LightStreamTable, RawData, Table, ComponentList,
 * DefaultComponentBasis and Case.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics.Controls.Editors;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// This is the class is a viewmodel used for the light and heavy stream screen
    /// </summary>
    public partial class LightAndHeavyStreamViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaPlotData, IItemFilter
    {
        #region Component Methods

        /// <summary>
        /// Initialize the Component data Rows
        /// </summary>
        /// <param name="compList"></param>
        /// <param name="compMap"></param>
        /// <param name="cuts"></param>
        /// <param name="rawdata"></param>
        private void InitComponentsRows(List<string> compList, VALVARIAComponentMap compMap,
            IEnumerable<IValvariaCutDescription> cuts, VALVARIADataCollection rawdata)
        {
            // Each component gives one record: the display name in column 0, then one value column
            // per cut. With 3 cuts a record gets 4 columns; with no cuts it gets 2, the name and
            // an empty placeholder.
            foreach (string c in compList)
            {
                VALVARIADataRecord datarecord = new VALVARIADataRecord();
                // The tag keeps the internal component name in PropertyName and its group in
                // Group; UpdateComponentData, AddNewComponentPropertyOnRecord and
                // IsDuplicateComponent later read them from here rather than from the displayed
                // text.
                datarecord.Tag = new VALVARIADataTag()
                {
                    DataType = VALVARIADataColumnType.ComponentName,
                    PropertyInstance = GetExistingComponentPropertyInstance(LightStreamTable, DefaultComponentBasis, c),
                    PropertyParameter = new VALVARIAPropertyParameter() { Group = GetGroupByComponentName(c), PropertyName = c },
                    Case = Case,
                    Source = VALVARIAGridDataSource.GCUtilities
                };
                datarecord.DataColumns.Add(compMap.GetComponentDisplayNameByName(c));
                // Without cuts an empty cell is added so the record still has a value column after
                // the name.
                if (cuts.Count() == 0)
                {
                    datarecord.DataColumns.Add(string.Empty);
                }

                foreach (IValvariaCutDescription cut in cuts)
                {
                    // The instance is looked up per cut from that cut's own light basis in display
                    // text, so cuts on different bases read different composition properties for
                    // the same component.
                    IValvariaPropertyInstance propinstance = GetExistingComponentPropertyInstance(LightStreamTable,
                        Basis.BasisToDisplayText(cut.LightBasis),
                        c);
                    IValvariaPropertyValue pValue = LightStreamTable[cut, propinstance];
                    // The stored value is validated and expressed in the case's current units; a
                    // null result is added to the row as it is.
                    double? value = VALVARIAUtility.GetValidateValue(pValue, propinstance, Case.CurrentUnits);
                    datarecord.DataColumns.Add(value);
                }

                rawdata.DataRecords.Add(datarecord);
            }
        }

        /// <summary>
        /// Get IValvariaGroup name
        /// </summary>
        /// <param name="compName"></param>
        /// <returns></returns>
        public string GetGroupByComponentName(string compName)
        {
            return ComponentList.FindComponent(compName).GroupName;
        }

        /// <summary>
        /// Generate a blank row for adding Component
        /// </summary>
        /// <returns></returns>
        private VALVARIADataRecord GenerateComponentBlankRow()
        {
            // A blank row has one empty column and a NewComponentName tag with no property
            // instance, so it stays apart from the ComponentName rows the other methods scan.
            VALVARIADataRecord dataRecord = new VALVARIADataRecord();

            dataRecord.DataColumns.Add(string.Empty);

            dataRecord.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.NewComponentName,
                PropertyInstance = null,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, Case.CurrentUnits),
                Source = VALVARIAGridDataSource.GCUtilities,
                Case = Case
            };

            return dataRecord;
        }

        /// <summary>
        /// Update component data
        /// </summary>
        /// <param name="valuestr"></param>
        /// <param name="cut"></param>
        /// <param name="rd"></param>
        private void UpdateComponentData(string valuestr, IValvariaCutDescription cut, VALVARIADataRecord rd)
        {
            // Records without a tag or without a component name in the tag are left untouched.
            VALVARIADataTag datatag = rd.Tag as VALVARIADataTag;
            if (datatag != null && datatag.PropertyParameter != null && !string.IsNullOrEmpty(datatag.PropertyParameter.PropertyName))
            {
                string comp = datatag.PropertyParameter.PropertyName;
                // The instance is chosen by the cut's light basis; if the component has no
                // instance on that basis nothing is written.
                IValvariaPropertyInstance propinstance = GetPureComponentPropertyInstanceByBasis(cut.LightBasis, comp);
                if (propinstance == null)
                    return;
                IValvariaPropertyValue pValue = LightStreamTable == null ? null : LightStreamTable[cut, propinstance];
                // When the table has no value yet at this cut and instance, one is created so the
                // edit can be stored.
                if (pValue == null)
                {
                    pValue = LightStreamTable.CreateAt(cut, propinstance);
                }

                double value;
                // The typed text is read in the display unit of the current unit set, so a number
                // is stored exactly as the user sees it.
                IValvariaUnitValue uv = VALVARIAUtility.GetDisplayUnitValue(propinstance, GetCurrentUnitSet());
                // Text that does not parse as a double, such as an empty cell, marks the value
                // Estimated and stores the predefined empty value; "12.5" is stored as 12.5 in the
                // display unit.
                if (!double.TryParse(valuestr, out value))
                {
                    pValue.VType = ValvariaValueType.Estimated;
                    pValue.SetValueInUnits(VALVARIAPreDefineValue.FEMPTY, uv);
                }
                else
                {
                    pValue.SetValueInUnits(value, uv);
                }
            }
        }

        /// <summary>
        ///Add new Component property on record
        /// </summary>
        /// <param name="record"></param>
        public virtual void AddNewComponentPropertyOnRecord(VALVARIADataRecord record)
        {
            // Assumes the tag is an VALVARIADataTag. Returns before creating any instance when group
            // or component name is empty.
            string group = (record.Tag as VALVARIADataTag).PropertyParameter.Group;
            string comp = (record.Tag as VALVARIADataTag).PropertyParameter.PropertyName;
            if (string.IsNullOrEmpty(group) || string.IsNullOrEmpty(comp))
                return;

            // One instance is created for each composition basis, each parameterised by the
            // internal component name, before any cut entries are made.
            IValvariaPropertyInstance propinstancemass = LightStreamTable.Properties.CreatePropertyInstance("MassComposition");
            propinstancemass.Parameter.StringValue = comp;

            IValvariaPropertyInstance propinstancevol = LightStreamTable.Properties.CreatePropertyInstance("VolumeComposition");
            propinstancevol.Parameter.StringValue = comp;

            IValvariaPropertyInstance propinstancemole = LightStreamTable.Properties.CreatePropertyInstance("MoleComposition");
            propinstancemole.Parameter.StringValue = comp;

            #region Add all props on exisiting cuts. Only one prop in basis to save memory for
            // The default basis is set up first because cuts whose basis cell is empty fall back
            // to it below.
            if (string.IsNullOrEmpty(DefaultComponentBasis))
            {
                InitializeDefaultComponentBasis();
            }

            if (LightStreamTable != null && LightStreamTable.Cuts.Cuts.Count() > 0)
            {
                // The loop runs r from 1 to the cut count and uses cut r-1, since grid column 0
                // holds the names; with 2 cuts, r is 1 and 2, cuts 0 and 1, and basis cells come
                // from columns 1 and 2.
                int cutcount = LightStreamTable.Cuts.Cuts.Count() + 1;
                for (int r = 1; r < cutcount; r++)
                {
                    IValvariaCutDescription cut = LightStreamTable.Cuts[r - 1];
                    string basis = string.Empty;
                    // The basis for this cut is read from the component basis row, tagged Basis. If
                    // there is no such row, or its cell is empty, DefaultComponentBasis is used
                    // instead.
                    foreach (DataRow datarow in Table.Rows)
                    {
                        BindingDataRow bindingDataRow;
                        VALVARIADataRecord datarecord;
                        VALVARIADataTag datatag;
                        if ((bindingDataRow = datarow as BindingDataRow) != null &&
                            (datarecord = bindingDataRow.DataItem as VALVARIADataRecord) != null &&
                            (datatag = (datarecord.Tag as VALVARIADataTag)) != null &&
                            datatag.DataType == VALVARIADataColumnType.Basis)
                        {
                            basis = datarow[r].ValueAsString;
                            break;
                        }

                    }

                    // Every branch creates entries for all three instances and then sets the two
                    // other bases to null, so only the selected basis holds a value for the cut. A
                    // basis text matching none of the three resource texts creates no entry for
                    // that cut.
                    if (string.IsNullOrEmpty(basis))
                    {
                        if (DefaultComponentBasis.Equals(VALVARIABasicScreensResource.TextMassBasis))
                        {
                            LightStreamTable.CreateAt(cut, propinstancemass);
                            LightStreamTable.CreateAt(cut, propinstancevol);
                            LightStreamTable.CreateAt(cut, propinstancemole);
                            LightStreamTable[cut, propinstancevol] = null;
                            LightStreamTable[cut, propinstancemole] = null;
                        }
                        else if (DefaultComponentBasis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                        {
                            LightStreamTable.CreateAt(cut, propinstancevol);
                            LightStreamTable.CreateAt(cut, propinstancemass);
                            LightStreamTable.CreateAt(cut, propinstancemole);
                            LightStreamTable[cut, propinstancemass] = null;
                            LightStreamTable[cut, propinstancemole] = null;
                        }
                        else if (DefaultComponentBasis.Equals(VALVARIABasicScreensResource.TextMoleBasis))
                        {
                            LightStreamTable.CreateAt(cut, propinstancemole);
                            LightStreamTable.CreateAt(cut, propinstancemass);
                            LightStreamTable.CreateAt(cut, propinstancevol);
                            LightStreamTable[cut, propinstancemass] = null;
                            LightStreamTable[cut, propinstancevol] = null;
                        }
                    }
                    else
                    {
                        // Same pattern as the fallback branch, but driven by the basis text read
                        // from the cut's column of the basis row.
                        if (basis.Equals(VALVARIABasicScreensResource.TextMassBasis))
                        {
                            LightStreamTable.CreateAt(cut, propinstancemass);
                            LightStreamTable.CreateAt(cut, propinstancevol);
                            LightStreamTable.CreateAt(cut, propinstancemole);
                            LightStreamTable[cut, propinstancevol] = null;
                            LightStreamTable[cut, propinstancemole] = null;
                        }
                        else if (basis.Equals(VALVARIABasicScreensResource.TextVolumeBasis))
                        {
                            LightStreamTable.CreateAt(cut, propinstancevol);
                            LightStreamTable.CreateAt(cut, propinstancemass);
                            LightStreamTable.CreateAt(cut, propinstancemole);
                            LightStreamTable[cut, propinstancemass] = null;
                            LightStreamTable[cut, propinstancemole] = null;
                        }
                        else if (basis.Equals(VALVARIABasicScreensResource.TextMoleBasis))
                        {
                            LightStreamTable.CreateAt(cut, propinstancemole);
                            LightStreamTable.CreateAt(cut, propinstancemass);
                            LightStreamTable.CreateAt(cut, propinstancevol);
                            LightStreamTable[cut, propinstancemass] = null;
                            LightStreamTable[cut, propinstancevol] = null;
                        }
                    }
                }
            }
            #endregion // Add all props on exisiting cuts
        }

        /// <summary>
        /// Get Cut YieldByVol PropertyInstance
        /// </summary>
        /// <returns></returns>
        private IValvariaPropertyInstance GetCutYieldPropertyInstance()
        {
            // No table or no property collection yields null.
            if (LightStreamTable == null || LightStreamTable.Properties == null)
                return null;

            // Preference order is yield by volume, then by mole, then by weight; the first
            // instance of the first kind found is returned. A table with only mole and weight
            // yields returns the mole one.
            IEnumerable<IValvariaPropertyInstance> list = LightStreamTable.Properties.PropertyInstancesForProperty("CutYieldByVol");
            if (list.Count() == 0)
            {
                list = LightStreamTable.Properties.PropertyInstancesForProperty("CutYieldByMol");
                if (list.Count() == 0)
                {
                    list = LightStreamTable.Properties.PropertyInstancesForProperty("CutYieldByWt");
                    if (list.Count() == 0)
                    {
                        return null;
                    }
                }
            }

            return list.FirstOrDefault();
        }

        /// <summary>
        /// Insert New Component
        /// </summary>
        /// <param name="cutname"></param>
        private void InsertNewComponent(string cutname)
        {
            // If the table creates no cut, nothing else happens.
            IValvariaCutDescription newcut = LightStreamTable.Cuts.CreateCut();
            if (newcut == null)
                return;

            newcut.Name = cutname;
            // The yield instance's unit value is reused as the unit for any composition instance
            // created for the new cut below.
            IValvariaUnitValue propUnitVal = GetCutYieldPropertyInstance().UnitValue;
            if (propUnitVal == null)// should not be the case.
                return;

            IEnumerable<IValvariaPropertyInstance> massProps = LightStreamTable.Properties.PropertyInstancesForProperty("MassComposition");
            IEnumerable<IValvariaPropertyInstance> volumeProps = LightStreamTable.Properties.PropertyInstancesForProperty("VolumeComposition");
            IEnumerable<IValvariaPropertyInstance> moleProps = LightStreamTable.Properties.PropertyInstancesForProperty("MoleComposition");

            // Column 0 of each component record holds the display name, which is mapped back to
            // the internal name used by the property instances.
            VALVARIAComponentMap compmap = new VALVARIAComponentMap(UnityContainer);
            foreach (VALVARIADataRecord datarecord in RawData.DataRecords)
            {
                VALVARIADataTag datatag = datarecord.Tag as VALVARIADataTag;
                if (datatag != null && datatag.DataType == VALVARIADataColumnType.ComponentName)
                {
                    string compname = compmap.GetValvariaComponentNameByDisplayName(datarecord[0].ToString());
                    UpdatePropertyForComponent(propUnitVal, massProps, volumeProps, moleProps, compname, newcut);
                }
            }

            // Add CutYield property for component
            IValvariaPropertyInstance propYield = GetCutYieldPropertyInstance();
            if (propYield != null)
            {
                LightStreamTable.CreateAt(newcut, propYield);
            }
        }

        /// <summary>
        /// UpdatePropertyForComponent
        /// in case mass/volume/molecompositon doesn't exist.
        /// cannot return but just update
        /// </summary>
        /// <param name="propUnitVal"></param>
        /// <param name="massProps"></param>
        /// <param name="volumeProps"></param>
        /// <param name="moleProps"></param>
        /// <param name="compname"></param>
        /// <param name="newcut"></param>
        private void UpdatePropertyForComponent(IValvariaUnitValue propUnitVal, IEnumerable<IValvariaPropertyInstance> massProps, IEnumerable<IValvariaPropertyInstance> volumeProps, IEnumerable<IValvariaPropertyInstance> moleProps,
            string compname, IValvariaCutDescription newcut)
        {
            // Each collection is searched for the first instance whose parameter equals the
            // component name; those not found stay null and are created below.
            IValvariaPropertyInstance massprop = null;
            IValvariaPropertyInstance volprop = null;
            IValvariaPropertyInstance moleprop = null;

            foreach (IValvariaPropertyInstance inst in massProps)
            {
                if (inst.Parameter.StringValue.CompareTo(compname) == 0)
                {
                    massprop = inst;
                    break;
                }
            }
            foreach (IValvariaPropertyInstance inst in volumeProps)
            {
                if (inst.Parameter.StringValue.CompareTo(compname) == 0)
                {
                    volprop = inst;
                    break;
                }
            }
            foreach (IValvariaPropertyInstance inst in moleProps)
            {
                if (inst.Parameter.StringValue.CompareTo(compname) == 0)
                {
                    moleprop = inst;
                    break;
                }
            }

            // A missing mass instance is created and kept, since the new cut entry below is made
            // for it.
            if (massprop == null)
            {
                IValvariaPropertyInstance propInstanceMass = LightStreamTable.Properties.CreatePropertyInstance("MassComposition");
                propInstanceMass.Parameter.StringValue = compname;
                if (propUnitVal != null)
                    propInstanceMass.UnitValue = propUnitVal;
                massprop = propInstanceMass;
            }
            // Missing volume and mole instances are created with the component name and the yield
            // unit, but get no entry at the new cut here.
            if (volprop == null)
            {
                IValvariaPropertyInstance propinstanceVol = LightStreamTable.Properties.CreatePropertyInstance("VolumeComposition");
                propinstanceVol.Parameter.StringValue = compname;
                if (propUnitVal != null)
                    propinstanceVol.UnitValue = propUnitVal;
            }
            if (moleprop == null)
            {
                IValvariaPropertyInstance propInstanceMole = LightStreamTable.Properties.CreatePropertyInstance("MoleComposition");
                propInstanceMole.Parameter.StringValue = compname;
                if (propUnitVal != null)
                    propInstanceMole.UnitValue = propUnitVal;
            }

            // Add new component property
            LightStreamTable.CreateAt(newcut, massprop);
        }

        /// <summary>
        /// Is Duplicate Component - Prop/Basis
        /// </summary>
        /// <param name="currentRecord"></param>
        /// <returns></returns>
        public virtual bool IsDuplicateComponent(VALVARIADataRecord currentRecord)
        {
            // The record under test is skipped by its position in RawData, so the check does not
            // match the record against itself.
            VALVARIADataTag tag = currentRecord.Tag as VALVARIADataTag;
            int currentIndex = RawData.DataRecords.IndexOf(currentRecord);
            int i = 0;
            foreach (VALVARIADataRecord dr in RawData.DataRecords)
            {
                if (i == currentIndex)
                {
                    i++;
                    continue;
                }

                i++;

                VALVARIADataTag tmpTag = dr.Tag as VALVARIADataTag;
                // Only ComponentName rows are compared; blank, basis and other rows never count as
                // duplicates.
                if (tmpTag != null && tmpTag.DataType == VALVARIADataColumnType.ComponentName)
                {
                    if (tmpTag.PropertyParameter != null)
                    {
                        string name = tmpTag.PropertyParameter.PropertyName;
                        string propGroup = tmpTag.PropertyParameter.Group;
                        // Group and name are compared ignoring case, so "Methane" in group "A"
                        // matches "methane" in group "a" and returns true.
                        if (propGroup.Equals(tag.PropertyParameter.Group, StringComparison.OrdinalIgnoreCase) &&
                            name.Equals(tag.PropertyParameter.PropertyName, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Get VALVARIA component by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private IValvariaComponent GetComponent(string name)
        {
            // Null is returned for an empty name or a display name that maps to no internal name.
            IValvariaComponent comp = null;
            if (!string.IsNullOrEmpty(name))
            {
                // from Display Name to VALVARIA Identifier
                VALVARIAComponentMap map = new VALVARIAComponentMap(UnityContainer);
                string stdname = map.GetValvariaComponentNameByDisplayName(name);
                if (!string.IsNullOrEmpty(stdname))
                {
                    comp = ComponentList.FindComponent(stdname);
                }
            }
            return comp;
        }

        /// <summary>
        /// Get Display Group
        /// </summary>
        /// <returns></returns>
        public List<object> GetDisplayGroup()
        {
            // A group is offered only when every component it contains appears in the GC component
            // list. With a group of 5 components and all 5 in the list the group is added; with 4
            // it is not.
            List<object> result = new List<object>();
            List<string> comps = GetGCComponentsList();
            Dictionary<string, List<string>> comDict = new Dictionary<string, List<string>>();
            foreach (string c in comps)
            {
                IValvariaComponent comp = ComponentList.FindComponent(c);
                if (comp != null)
                {
                    if (!comDict.ContainsKey(comp.GroupName))
                    {
                        comDict.Add(comp.GroupName, new List<string>());
                    }
                    // Repeated names in the GC list are counted once, so duplicates cannot push a
                    // group's count up to its full size.
                    if (!comDict[comp.GroupName].Contains(comp.Name))
                        comDict[comp.GroupName].Add(comp.Name);
                }
            }

            foreach (string g in comDict.Keys)
            {
                // The test is "not fewer than" the group's component count, so any count equal to
                // or above it adds the group.
                if (!(comDict[g].Count < ComponentList.ComponentNamesByGroup(g).Count()))
                {
                    result.Add(g);
                }
            }

            return result;
        }

        /// <summary>
        /// Get Display Items
        /// </summary>
        /// <returns></returns>
        public List<object> GetDisplayItems()
        {
            // Every GC component name is returned as an item, in list order and without filtering.
            List<object> result = new List<object>();
            List<string> comps = GetGCComponentsList();
            foreach (string c in comps)
            {
                result.Add(c);
            }
            return result;
        }

        /// <summary>
        /// GetCustomerizedItems
        /// </summary>
        /// <param name="itemFilter"></param>
        /// <returns></returns>
        public List<object> GetCustomerizedItems(VALVARIAFilterItemType itemFilter)
        {
            // Returns null whatever filter type is passed.
            return null;
        }

        #endregion // Component Methods

    }
}
