/*
 * Backs the editing grid of a cut table: one row per property or component and one column per cut.
 * SetCutFields builds the field list (a name column, a column per cut, an add-cut column).
 * AddTemperatureRows, AddCutValues and CreateBlankRecord fill RawData with two temperature rows,
 * the value rows and a blank row for new entries. CreateTableFromRawData then binds both into
 * Table. Row loops elsewhere rely on this layout: they skip the first two records and stop before
 * the last one. The same records and fields also feed XML, JSON and TableModel export, and changes
 * are announced through PropertyChanged.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.GridControls.Events;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Unity;
using System.Text.RegularExpressions;
using System.Json;
using BelneLia.TorroRex.Localization;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// It's base class of the Property and component cut view model like property cut view,component cut view
    /// </summary>
    public class VALVARIABasicPureComponentViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Private and Protected members
        /// <summary>
        /// Maps each group name to the upper-cased component names found in the value rows.
        /// RebuildAddedComponentsDic fills it; RollbackPropertyParamByAddedComponentsDic and
        /// GetGroupByComponentName read it. Keys use the default case-sensitive string comparer.
        /// </summary>
        protected Dictionary<string, List<string>> _addedComponentsDic = new Dictionary<string, List<string>>();
        /// <summary>
        /// Records behind the grid, in layout order: lower-temperature row, upper-temperature row,
        /// value rows, then the blank entry row. Column 0 of each record is the label and column k
        /// is cut k-1.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        /// <summary>
        /// Field descriptions whose BindingPath "[i]" must equal their position, since record
        /// column i supplies the cell; RemoveCutFromRawData renumbers them to keep that true.
        /// </summary>
        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();
        private DataTable _table = null;

        /// <summary>
        /// Case object
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                // Looked up from the view model's parent chain on every read; the setter has no
                // effect.
                return VALVARIAUtility.GetParentCase(this);
            }
            set
            {

            }
        }

        /// <summary>
        /// The table included cuts and properties
        /// </summary>
        public virtual IValvariaPropertiesForCutsTable ComponentsTable
        {
            get
            {
                // The base has no table, so GetLUTempUnit returns null and UpdateLUTempUnit does
                // nothing unless a derived screen overrides this.
                return null;
            }
        }

        /// <summary>
        /// Build-In component list object
        /// </summary>
        public IValvariaComponentList ComponentList
        {
            get
            {
                // Resolved from the Unity container on each access rather than cached.
                return _container.Resolve<IValvariaComponentList>();
            }
        }

        /// <summary>
        /// Data for the table
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            private set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Data fields of the table
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected List<VALVARIADataField> DataFields
        {
            get
            {
                return _dataFields;
            }
            set
            {
                _dataFields = value;
                OnPropertyChanged("DataFields");
            }
        }

        /// <summary>
        /// Table model
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            protected set
            {
                // Assigning the same table skips the teardown but still raises the notification
                // below.
                if (_table != value)
                {
                    // Detaches the outgoing grid from its source before switching, so the old grid
                    // no longer shows or edits those records. Its collection is emptied when it is
                    // a VALVARIADataCollection.
                    BindingDataTable grid = _table as BindingDataTable;
                    if (grid != null)
                    {
                        VALVARIADataCollection c = grid.ItemsSource as VALVARIADataCollection;
                        grid.ItemsSource = null;
                        if (c != null) c.Clear();
                    }

                    _table = value;
                }
                OnPropertyChanged("Table");
            }
        }
        #endregion
        #region functions
        /// <summary>
        /// It's only used for add new cut
        /// </summary>
        /// <param name="cutname"></param>
        public virtual void AddNewCut(string cutname)
        {
        }

        /// <summary>
        /// It's only used for set the method for component
        /// </summary>
        public virtual void SetMethodToCell()
        {
        }

        /// <summary>
        /// Rollback all component setting after the parameters have changed
        /// </summary>
        /// <param name="rd"></param>
        /// <param name="tag"></param>
        public void RollBackComponentSetting(VALVARIADataRecord rd, VALVARIADataTag tag)
        {
            //update roll back
            if (RawData.DataRecords.IndexOf(rd) == RawData.DataRecords.Count - 1)
            {
                // The last record is the blank entry row, so rolling it back clears every setting
                // on its tag, leaving nothing that marks it as a property or component.
                tag.DataType = VALVARIADataColumnType.Empty;
                tag.PropertyParameter.DimensionName = null;
                tag.PropertyParameter.Group = null;
                tag.PropertyParameter.ParameterUnit = null;
                tag.PropertyParameter.ParameterUnitValue = null;
                tag.PropertyParameter.ParameterValue = null;
                tag.PropertyParameter.PropertyName = null;
                tag.PropertyInstance = null;
            }
            else
            {
                // For a composition property the component name is read from the instance
                // parameter. It is upper-cased to match the names stored in _addedComponentsDic,
                // and the group is then found by looking that name up.
                if (tag.PropertyInstance != null && (tag.PropertyInstance.Description.Contains("MassComposition") ||
                                                     tag.PropertyInstance.Description.Contains("VolumeComposition") ||
                                                     tag.PropertyInstance.Description.Contains("MoleComposition")
                    )
                )
                {
                    var componentName = tag.PropertyInstance.Parameter.StringValue.ToUpperInvariant();
                    tag.PropertyParameter.Group = GetGroupByComponentName(componentName);
                    tag.PropertyParameter.PropertyName = componentName;
                    tag.PropertyParameter.Record = rd;
                }
                else
                {
                    // For any other row, the first added component that no other row uses is
                    // handed back to the parameter.
                    RollbackPropertyParamByAddedComponentsDic(tag.PropertyParameter);
                    tag.PropertyParameter.Record = rd;
                }
            }
        }

        /// <summary>
        /// Rollback the <see cref="VALVARIADataTag.PropertyParameter"/> by a component dictionary, 
        /// which store all components and corresponding group added by user.
        /// </summary>
        /// <remarks>
        /// It's called when user removed the component row.
        /// </remarks>
        /// <param name="param"></param>
        public void RollbackPropertyParamByAddedComponentsDic(VALVARIAPropertyParameter param)
        {
            // Scans groups, and components within each group, in dictionary and list order. The
            // first pair matching no value row, ignoring case, is written into param and the
            // method returns. If every pair is already used, param is left unchanged.
            foreach (var pair in _addedComponentsDic)
            {
                var group = pair.Key;
                foreach (var component in pair.Value)
                {
                    int i = 0;
                    bool isBreak = false;
                    foreach (VALVARIADataRecord rd in RawData.DataRecords)
                    {
                        // Stops before the last record, the blank entry row.
                        if (i == RawData.DataRecords.Count - 1)
                        {
                            break;
                        }

                        // The first two records are the lower and upper temperature rows, which
                        // carry no component.
                        if (i < 2)
                        {
                            i++;
                        }
                        else
                        {
                            i++;
                            string propertyName = (rd.Tag as VALVARIADataTag).PropertyParameter.PropertyName;
                            string pGroup = (rd.Tag as VALVARIADataTag).PropertyParameter.Group;
                            // Ignores case on both group and name. For example, group "A" with
                            // component "C1" counts as used by a row tagged "a"/"c1".
                            if (group.Equals(pGroup, StringComparison.OrdinalIgnoreCase) && component.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
                            {
                                isBreak = true;
                                break;
                            }
                        }
                    }
                    if (!isBreak)
                    {
                        param.PropertyName = component;
                        param.Group = group;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Get group for wich component dose not belong to any group.
        /// </summary>
        /// <remarks>
        /// It's used when inits a new row and add the new component to table.
        /// </remarks>
        /// <param name="compName"></param>
        /// <returns>The group specified by default.</returns>
        public string GetGroupByComponentName(string compName)
        {
            // Returns the first group in key order whose list holds compName, matched with case.
            // For example, {"A":["C1"],"B":["C2"]} with "C2" gives "B"; "c2" gives string.Empty.
            string group = string.Empty;
            foreach (var key in _addedComponentsDic.Keys)
            {
                if (!_addedComponentsDic[key].Contains(compName))
                {
                    continue;
                }
                else
                {
                    group = key;
                    break;
                }
            }
            return group;
        }

        /// <summary>
        /// Get the temperature unit from component table
        /// </summary>
        /// <returns> unit value of temperature</returns>
        public IValvariaUnitValue GetLUTempUnit()
        {
            // Null when there is no table or it has no cuts. Otherwise this is the first cut's
            // unit, falling back to the case's current unit for the "Temperature" dimension.
            if (ComponentsTable != null)
            {
                if (ComponentsTable.Cuts.Length > 0)
                {
                    if (ComponentsTable.Cuts[0].TemperatureUnit != null) return ComponentsTable.Cuts[0].TemperatureUnit;
                    else
                    {
                        return Case.CurrentUnits.GetUnitValueForDimension("Temperature");
                    }
                }
                else return null;
            }
            else return null;
        }

        /// <summary>
        /// Get all groups for combox selecting
        /// </summary>
        /// <returns>all group names</returns>
        public IEnumerable<string> GetComponentGroup()
        {
            IValvariaComponentList list = _container.Resolve<IValvariaComponentList>();
            // Returns the group names ordered by CompareStringAndDigital rather than by plain
            // string order.
            return list.Groups.OrderBy(s => s, new CompareStringAndDigital());
        }

        /// <summary>
        /// Update the cut high temperature or low temperature
        /// </summary>
        /// <param name="index"></param>
        /// <param name="record"></param>
        /// <param name="isLowTemp">true：low temperature false: high temperature</param>
        public void UpdateCutTemperature(int index, VALVARIADataRecord record, bool isLowTemp)
        {
            // index is the zero-based cut position; grid column index+1 holds that cut because
            // column 0 is the name column. For example, cut 0 is edited in column 1.
            var tag = (Table.Columns[index + 1].Tag as VALVARIADataTag);
            var cut = tag.CutDescription;
            IValvariaPropertyValue prop = isLowTemp ? cut.LowerTemperature : cut.UpperTemperature;
            double value;
            ValvariaValueType type;
            ValvariaRelative r;
            // The text is tried three ways. A plain number is stored in default units. Text that
            // the first utility accepts sets a value type, a relationship and a relative value in
            // current units. Text accepted by the second utility is stored in default units. If
            // none succeeds, the bound keeps its old value.
            if (double.TryParse(record.DataColumns[index + 1].ToString(), out value))
            {
                prop.VType = ValvariaValueType.Default;
                prop.ValueInDefaultUnits = value;
            }
            else if (VALVARIAGetValueUtility.GetPropertyValueFromsValue(record.DataColumns[index + 1].ToString(), out type, out r, out value))
            {
                prop.VType = type;
                prop.Relationship = r;
                prop.RelativeValueInCurrentUnits = value;
            }
            else if (VALVARIAGetValueUtility.getPropertyValueFromsValue(record.DataColumns[index + 1].ToString(), out value))
            {
                prop.VType = ValvariaValueType.Default;
                prop.ValueInDefaultUnits = value;
            }
        }

        /// <summary>
        /// Get all property groups for combox to select
        /// </summary>
        /// <returns></returns>
        public virtual IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            return null;
        }

        /// <summary>
        /// Get the temperature property object for combox to select
        /// </summary>
        /// <returns></returns>
        public IValvariaProperty GetTemperatureProperty()
        {
            IValvariaPropertyList list = _container.Resolve<IValvariaPropertyList>();
            return list.Find("Temperature");
        }

        /// <summary>
        /// Update the temperature of cut table
        /// </summary>
        /// <param name="unit"></param>
        public void UpdateLUTempUnit(IValvariaUnitValue unit)
        {
            // A null unit is ignored, so the cuts keep their current units.
            if (unit == null) return;
            if (ComponentsTable != null && ComponentsTable.Cuts.Length > 0)
            {
                // Applies the one unit to every cut, keeping all cuts on the same temperature unit
                // that GetLUTempUnit reads from the first.
                foreach (var pc in ComponentsTable.Cuts.Cuts)
                {
                    pc.TemperatureUnit = unit;
                }
            }
        }

        /// <summary>
        /// Whether have the same cut with another one
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="lt">low temperature</param>
        /// <param name="ut">upper temperature</param>
        /// <returns></returns>
        public bool HasSameCut(VALVARIADataTag tag, string lt, string ut)
        {
            UnityContainer.Resolve<IValvariaPropertyList>().Find("Temperature");
            IValvariaUnitValue unit = null;
            // Picks the unit the same way GetLUTempUnit does, but indexes Cuts[0] without first
            // checking that a cut exists.
            if (ComponentsTable.Cuts[0].TemperatureUnit != null)
            {
                unit = ComponentsTable.Cuts[0].TemperatureUnit;
            }
            else
            {
                unit = Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }

            foreach (var pcCut in ComponentsTable.Cuts.Cuts)
            {
                // Don't compare itself.
                if (tag.CutDescription.uuid.Equals(pcCut.uuid))
                {
                    continue;
                }
                // Each other cut's bounds are converted to the chosen unit and also turned into
                // their special-value text. EqualsCutTemp compares the entered strings with both
                // forms; a match on both bounds means a duplicate cut.
                double lowTemperature = pcCut.LowerTemperature.GetValueInUnits(unit);
                string lowTemperatureString = VALVARIAUtility.ConvertSpecialValueToString(lowTemperature);
                double upTemperature = pcCut.UpperTemperature.GetValueInUnits(unit);
                string upTemperatureString = VALVARIAUtility.ConvertSpecialValueToString(upTemperature);
                bool l = VALVARIAUtility.EqualsCutTemp(lt, lowTemperature, lowTemperatureString);
                bool u = VALVARIAUtility.EqualsCutTemp(ut, upTemperature, upTemperatureString);
                if (l & u)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Update cut data when table or rawdata changed
        /// </summary>
        /// <param name="cut"></param>
        public virtual void UpdateCutData(IValvariaCutDescription cut)
        {

        }

        /// <summary>
        /// Whether the component is duplicate with the others
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="rd"></param>
        /// <returns>true：duplicate false：not duplicate</returns>
        public virtual bool IsDuplicateProperty(VALVARIADataTag tag, VALVARIADataRecord rd)
        {
            // Walks only the value rows: skips both temperature rows, the row being checked (found
            // by its record index) and the last, blank row. A match of group and name, ignoring
            // case, is a duplicate.
            int i = 0;
            int index = RawData.DataRecords.IndexOf(rd);
            foreach (VALVARIADataRecord r in RawData.DataRecords)
            {
                if (i == RawData.DataRecords.Count - 1)
                {
                    break;
                }

                if (i < 2 || i == index)
                {
                    i++;
                }
                else
                {
                    i++;
                    string propertyName = (r.Tag as VALVARIADataTag).PropertyParameter.PropertyName;
                    string pGroup = (r.Tag as VALVARIADataTag).PropertyParameter.Group;
                    // Every value row's tag is expected to carry a non-null group and property
                    // name here.
                    if (pGroup.Equals(tag.PropertyParameter.Group, StringComparison.OrdinalIgnoreCase) && propertyName.Equals(tag.PropertyParameter.PropertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///  Remove the cut specially for LUG assay input editor
        /// </summary>
        public virtual void RemoveCut(IValvariaCutDescription cut)
        {
        }

        /// <summary>
        /// Remove the cut
        /// </summary>
        /// <param name="colindex">column index for remove</param>
        protected void RemoveCutFromRawData(int colindex)
        {
            // colindex is a grid column, so the cut removed from the table is colindex-1. For
            // example, grid column 2 removes cut 1. Out-of-range indexes skip both removals.
            if (DataFields.Count > colindex)
            {
                ComponentsTable.Cuts.RemoveCutAt(colindex - 1);
                DataFields.RemoveAt(colindex);
            }
            int i = 0;
            // Renumbers binding paths so they match the shifted positions. For example, after
            // removing field 2 of [0]..[4], the remaining four become [0]..[3] and line up with
            // the shortened records.
            foreach (var d in DataFields)
            {
                d.BindingPath = "[" + i + "]";
                i++;
            }
            foreach (var rd in RawData.DataRecords)
            {
                // Each record loses the same column, keeping its cells in step with the renumbered
                // fields before BuildData rebuilds the grid.
                if (rd.DataColumns.Count > colindex) rd.DataColumns.RemoveAt(colindex);
            }
            BuildData();
        }

        /// <summary>
        /// Remove the property
        /// </summary>
        /// <param name="rowindex">row index will be removed</param>
        public void RemoveProperty(int rowindex)
        {
            // Out-of-range rows are ignored. Rows with no tag or property instance, such as the
            // blank row, are ignored as well.
            if (RawData.DataRecords.Count > rowindex)
            {
                VALVARIADataRecord record = RawData.DataRecords[rowindex];
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                if (tag != null && tag.PropertyInstance != null) RemoveComponent(tag.PropertyInstance);
            }
        }

        /// <summary>
        /// Remove component
        /// </summary>
        public virtual void RemoveComponent(IValvariaPropertyInstance prop)
        {

        }

        /// <summary>
        /// Get Default basis by cut value
        /// </summary>
        /// <returns>return Default basis</returns>
        public string GetDefaultBasisByCutValue()
        {
            string basis=string.Empty;
            // Cuts are scanned in order, and within each cut its property values. The first
            // composition instance decides the basis, checked as mass, then volume, then mole.
            // Empty if no cut holds any composition.
            foreach ( IValvariaCutDescription element in ComponentsTable.Cuts.Cuts)
            {
                IEnumerable < KeyValuePair <IValvariaPropertyInstance, IValvariaPropertyValue > > cutPropertyPairs= ComponentsTable.ValuesForCut(element);
                if (cutPropertyPairs.Count()>0)
                {
                    foreach (KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue> cutPropertyPair in cutPropertyPairs)
                    {
                        if (!cutPropertyPair.Key.Description.Contains("MassComposition") && !cutPropertyPair.Key.Description.Contains("VolumeComposition") && !cutPropertyPair.Key.Description.Contains("MoleComposition"))
                        {
                            continue;
                        }
                        else
                        {
                            if (cutPropertyPair.Key.Description.Contains("MassComposition"))
                                basis = VALVARIABasicScreensResource.TextMassBasis;
                            else if (cutPropertyPair.Key.Description.Contains("VolumeComposition"))
                                basis = VALVARIABasicScreensResource.TextVolumeBasis;
                            else if (cutPropertyPair.Key.Description.Contains("MoleComposition"))
                                basis = VALVARIABasicScreensResource.TextMoleBasis;

                            return basis;
                        }
                    }
                }
            }
            return basis;
        }

        /// <summary>
        /// Get Default basis by Input value
        /// </summary>
        /// <returns>return Default basis</returns>
        public string GetDefaultBasisByInputTable()
        {
            string basis = string.Empty;
            // Only a non-cutwise assay with an "Input" table can give a basis. Every other case
            // returns an empty string.
            var assay = Parent.GetDataObject() as IValvariaAssay;
            if (assay == null) return basis;
            if (assay.AssayType == ValvariaAssayType.Cutwise)
                return string.Empty;
            if (!assay.namedRawDataCuts.ContainsKey("Input"))
                return string.Empty;
            IValvariaPropertiesForCutsTable inputTable=assay.namedRawDataCuts["Input"];
            if (inputTable == null || inputTable.Properties == null)
                return basis;
            bool hasWeightYields = false, hasVolumeYields = false;
            // Stops early once both yield kinds are seen. A basis is set only when exactly one
            // kind is present; with both or neither the result is empty.
            foreach (var input in inputTable.Properties.PropertyInstances)
            {
                if (input.Property.Name.Equals("CutYieldByVol")) hasVolumeYields = true;
                if (input.Property.Name.Equals("CutYieldByWt")) hasWeightYields = true;
                if (hasWeightYields && hasVolumeYields) break;
            }
            if (!hasWeightYields && hasVolumeYields)
            {
                basis = VALVARIABasicScreensResource.TextVolumeBasis;
            }
            else if(hasWeightYields && !hasVolumeYields)
            {
                basis = VALVARIABasicScreensResource.TextMassBasis;
            }

            return basis;

        }

        /// <summary>
        /// Get Default basis:  1. if cut has volumn yields, set volumn yields basis 2. if cut does not have any yields, set Input default basis 
        /// </summary>
        /// <returns>return Default basis</returns>
        public string GetDefaultBasis()
        {
            // Mass is kept only if a lookup throws before basis is assigned. When the cut value
            // gives nothing, the input-table result is used even if that result is empty.
            string basis = VALVARIABasicScreensResource.TextMassBasis;
            try
            {                
                string temp = GetDefaultBasisByCutValue();
                if (string.IsNullOrEmpty(temp))
                    basis = GetDefaultBasisByInputTable();
                else
                    basis = temp;
            }
            catch(Exception)
            {

            }

            return basis;
        }

		/// <summary>
        /// Check component DisplayName & Name
        /// </summary>
        /// <returns>exists:true other:false</returns>
        public virtual bool IsComponentExist(string sName)
		{
			// A name counts as existing when it matches a component name or a component display
			// name.
			if (string.IsNullOrEmpty(sName)) return false;
			var component = ComponentList.FindComponent(sName);
			if(component!=null) return true;
			var displayName=ComponentList.GetComponentNameByDisplayName(sName);
			if (string.IsNullOrEmpty(displayName)) return false;
			else return true;
		}  
		 #endregion

        #region PropertyChanged Member

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler check and raise from the single event field; raised by the RawData,
        /// DataFields and Table setters.
        /// </summary>
        protected void OnPropertyChanged(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion

        #region Import and Export

        /// <summary>
        /// Export data from table to xml string
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public String ExportTableToXml(BindingDataTable table)
        {

            var xd = new System.Xml.XmlDocument();

            // The root element is named after the screen's Type, with Columns and Rows children.
            System.Xml.XmlElement ele = xd.CreateElement(Type);
            xd.AppendChild(ele);
            var cols = xd.CreateElement("Columns");
            ele.AppendChild(cols);
            // Columns come from the passed table, but the rows below come from RawData, so both
            // must describe the same grid.
            foreach (DataColumn col in table.Columns)
            {
                var elecol = xd.CreateElement("Column");
                elecol.SetAttribute("Header", col.Header as string);
                elecol.SetAttribute("Type", col.DefaultDataType.ToString());
                cols.AppendChild(elecol);

                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                if (tag == null) continue;
                else if (tag.DataType == VALVARIADataColumnType.PropertyTemperature)
                {
                    if (tag.CutDescription != null)
                    {
                        // Each bound is written in the cut's own temperature unit; a bound whose
                        // type is Invalid is written as an empty string.
                        var upper = tag.CutDescription.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
                        var lower = tag.CutDescription.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();

                        var elenode = xd.CreateElement("Tag");
                        var ele1 = xd.CreateElement("TagData");
                        ele1.SetAttribute("DataName", "Upper");
                        ele1.SetAttribute("DataValue", upper);
                        elenode.AppendChild(ele1);
                        ele1 = xd.CreateElement("TagData");
                        ele1.SetAttribute("DataName", "Lower");
                        ele1.SetAttribute("DataValue", lower);
                        elenode.AppendChild(ele1);
                        elecol.AppendChild(elenode);
                    }
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyNormal)
                {
                    // The name column gets fixed Lower/Upper labels instead of values.
                    System.Xml.XmlElement node = xd.CreateElement("Tag");
                    node.SetAttribute("Type", tag.DataType.ToString());
                    System.Xml.XmlElement ele1 = xd.CreateElement("TagData");
                    ele1.SetAttribute("DataName", "Lower");
                    ele1.SetAttribute("DataValue", "Initial Temperature");
                    node.AppendChild(ele1);
                    ele1 = xd.CreateElement("TagData");
                    ele1.SetAttribute("DataName", "Upper");
                    ele1.SetAttribute("DataValue", "Final Temperature");
                    node.AppendChild(ele1);
                    elecol.AppendChild(node);
                }

            }

            var rows = xd.CreateElement("Rows");
            ele.AppendChild(rows);
            // Every record is exported, including the temperature rows and the blank last row.
            // Null cells become empty strings.
            foreach (VALVARIADataRecord row in RawData.DataRecords)
            {
                System.Xml.XmlElement elerow = xd.CreateElement("Row");
                foreach (var item in row.DataColumns)
                {
                    System.Xml.XmlElement eledv = xd.CreateElement("RowData");
                    if (item != null) eledv.SetAttribute("DataValue", item.ToString());
                    else eledv.SetAttribute("DataValue", string.Empty);
                    elerow.AppendChild(eledv);
                }

                var elerowtag = xd.CreateElement("RowTag");
                var tag = row.Tag as VALVARIADataTag;
                if (tag != null && tag.PropertyParameter != null)
                {
                    // The row tag holds the property parameter's own export string; rows without a
                    // parameter get an empty RowTag.
                    string value = tag.PropertyParameter.ExportDataString();
                    elerowtag.SetAttribute("DataValue", value);
                }
                elerow.AppendChild(elerowtag);
                rows.AppendChild(elerow);

            }
            return xd.InnerXml;
        }

        /// <summary>
        /// Export data from table to table model
        /// </summary>
        /// <param name="table"></param>
        /// <param name="model"></param>
        public void ExportTableModel(BindingDataTable table, TableModel model)
        {
            // Read once so every temperature column and the name column labels use the same unit.
            IValvariaUnitValue tempunit = GetLUTempUnit();

            model.Type = Type;
            // Walks DataFields rather than the table argument. A field with no VALVARIADataTag is
            // skipped before it is added, so the model has no column for it.
            foreach (VALVARIADataField col in DataFields)
            {
                Column colmodel = new Column();
                colmodel.Header = col.Header;
                colmodel.Type = col.DefaultDataType.ToString();
                colmodel.IsKey = false;
                colmodel.IsVisible = true;

                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                if (tag == null) continue;

                colmodel.Tag = new Tag();
                colmodel.Tag.Name = "ColTag";
                if (tag.DataType == VALVARIADataColumnType.AddNewPropertyColumn)
                {
                    // The add-cut column is marked with its column type name under the "Cut"
                    // entry.
                    colmodel.Tag.TagDatas.Add(new TagData() { DataName = "Cut", DataValue = tag.DataType.ToString(), Name = "Cut" });
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyTemperature)
                {
                    if (tag.CutDescription != null)
                    {
                        // Falls back to the case's current temperature unit when no cut unit is
                        // found, so values are always converted to some unit here.
                        IValvariaUnitValue unit = tempunit == null ? Case.CurrentUnits.GetUnitValueForDimension("Temperature") : tempunit;
                        var upper = tag.CutDescription.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(unit).ToString();
                        var lower = tag.CutDescription.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(unit).ToString();

                        // The bounds are packed into a JSON string shaped like the Tag/TagDatas
                        // layout, stored as one "Cut" tag value.
                        JsonObject tagdatas = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));

                        JsonArray tagarray = new JsonArray();
                        tagdatas.Add("TagDatas", tagarray);

                        JsonObject tagdata = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                        tagdata.Add("DataName", new JsonPrimitive("Upper"));
                        tagdata.Add("DataValue", new JsonPrimitive(upper));
                        tagarray.Add(tagdata);

                        JsonObject tagdata1 = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                        tagdata1.Add("DataName", new JsonPrimitive("Lower"));
                        tagdata1.Add("DataValue", new JsonPrimitive(lower));
                        tagarray.Add(tagdata1);

                        // Replaces the tag made above, so the column ends up with only this one
                        // "Cut" entry.
                        colmodel.Tag = new Tag();
                        colmodel.Tag.Name = "ColTag";
                        colmodel.Tag.TagDatas.Add(new TagData() { DataName = "Cut", DataValue = tagdatas.ToString(), Name = "Cut" });
                    }
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyNormal)
                {
                    string upperdes = "Final Temperature";
                    string lowerdes = "Initial Temperature";
                    // Appends the unit name in parentheses when known. For example, a unit named
                    // "K" gives "Final Temperature(K)".
                    if (tempunit != null)
                    {
                        upperdes = upperdes + "(" + tempunit.Name + ")";
                        lowerdes = lowerdes + "(" + tempunit.Name + ")";
                    }

                    // The name column is marked as the key column with field None, unlike the cut
                    // columns.
                    colmodel.Field = VALVARIADataColumnType.None.ToString();
                    colmodel.IsKey = true;
                    JsonObject tagdatas = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));

                    JsonArray tagarray = new JsonArray();
                    tagdatas.Add("TagDatas", tagarray);

                    JsonObject tagdata = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    tagdata.Add("DataName", new JsonPrimitive("Upper"));
                    tagdata.Add("DataValue", new JsonPrimitive(upperdes));
                    tagarray.Add(tagdata);

                    JsonObject tagdata1 = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    tagdata1.Add("DataName", new JsonPrimitive("Lower"));
                    tagdata1.Add("DataValue", new JsonPrimitive(lowerdes));
                    tagarray.Add(tagdata1);

                    colmodel.Tag = new Tag();
                    colmodel.Tag.Name = "ColTag";
                    colmodel.Tag.TagDatas.Add(new TagData() { DataName = "Description", DataValue = tagdatas.ToString(), Name = "Description" });
                }

                model.Columns.Add(colmodel);
            }

            foreach (VALVARIADataRecord row in RawData.DataRecords)
            {
                Row rowmodel = new Row();
                foreach (var item in row.DataColumns)
                {
                    if (item != null)
                        rowmodel.RowData.Add(item.ToString());
                    else
                        rowmodel.RowData.Add(string.Empty);
                }
                Tag rowtag = new Tag();
                rowtag.Name = "RowTag";
                // Each row tag can carry the parameter as JSON and, when the property defines an
                // output format, that format converted by VALVARIAUtility.ConvertFormat.
                var tag = row.Tag as VALVARIADataTag;
                if (tag != null)
                {
                    if (tag.PropertyParameter != null)
                    {
                        string value = tag.PropertyParameter.ExportJsonDataString();
                        rowtag.TagDatas.Add(new TagData() { Name = "PropertyParameter", DataName = "PropertyParameter", DataValue = value });
                    }
                    if (tag.PropertyInstance != null && tag.PropertyInstance.Property != null && !string.IsNullOrEmpty(tag.PropertyInstance.Property.OutputFormat))
                    {
                        string format = VALVARIAUtility.ConvertFormat(tag.PropertyInstance.Property.OutputFormat);
                        rowtag.TagDatas.Add(new TagData() { Name = "Format", DataName = "Format", DataValue = format });
                    }
                }
                rowmodel.RowTag = rowtag;
                model.Rows.Add(rowmodel);
            }
        }

        /// <summary>
        /// export data from table to json string
        /// </summary>        
        /// <param name="table"></param>
        /// <returns></returns>
        public String ExportTableToJson(BindingDataTable table)
        {
            // Builds the same shape as ExportTableModel as a JSON string: a Type, a Columns array
            // and a Rows array, each entry named by a "Name" member.
            JsonObject root = new JsonObject(new KeyValuePair<string, JsonValue>("Type", new JsonPrimitive(Type)));

            //columns
            JsonArray cols = new JsonArray();
            root.Add("Columns", cols);

            foreach (DataColumn col in table.Columns)
            {
                JsonObject colj = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Column")));
                colj.Add("Header", new JsonPrimitive(col.Header));
                colj.Add("Type", new JsonPrimitive(col.DefaultDataType.ToString()));
                colj.Add("IsKey", new JsonPrimitive(false));
                colj.Add("IsVisible", new JsonPrimitive(true));
                cols.Add(colj);

                VALVARIADataTag tag = col.Tag as VALVARIADataTag;
                if (tag == null) continue;
                // Temperature columns without a cut description get no Tag at all.
                if (tag.DataType == VALVARIADataColumnType.PropertyTemperature && tag.CutDescription != null)
                {
                    // Like the XML export, bounds are converted with the cut's own unit, with no
                    // fallback to the case units.
                    var upper = tag.CutDescription.UpperTemperature.VType == VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.UpperTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();
                    var lower = tag.CutDescription.LowerTemperature.VType == VALVARIATemperature.ValueType.Invalid ? string.Empty : tag.CutDescription.LowerTemperature.GetValueInUnits(tag.CutDescription.TemperatureUnit).ToString();

                    JsonObject tagdatas = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));

                    JsonArray tagarray = new JsonArray();
                    tagdatas.Add("TagDatas", tagarray);

                    JsonObject tagdata = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    tagdata.Add("DataName", new JsonPrimitive("Upper"));
                    tagdata.Add("DataValue", new JsonPrimitive(upper));
                    tagarray.Add(tagdata);

                    JsonObject tagdata1 = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    tagdata1.Add("DataName", new JsonPrimitive("Lower"));
                    tagdata1.Add("DataValue", new JsonPrimitive(lower));
                    tagarray.Add(tagdata1);


                    colj.Add("Tag", tagdatas);
                }
                else if (tag.DataType == VALVARIADataColumnType.PropertyNormal)
                {
                    // Overwrites the "IsKey" value added above, making the name column the key.
                    colj.Add("field", new JsonPrimitive(VALVARIADataColumnType.None.ToString()));
                    colj["IsKey"] = new JsonPrimitive(true);

                    JsonObject tagdatas = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Tag")));

                    JsonArray tagarray = new JsonArray();
                    tagdatas.Add("TagDatas", tagarray);

                    JsonObject tagdata = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    tagdata.Add("DataName", new JsonPrimitive("Upper"));
                    tagdata.Add("DataValue", new JsonPrimitive("Final Temperature"));
                    tagarray.Add(tagdata);

                    JsonObject tagdata1 = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("TagData")));
                    tagdata1.Add("DataName", new JsonPrimitive("Lower"));
                    tagdata1.Add("DataValue", new JsonPrimitive("Initial Temperature"));
                    tagarray.Add(tagdata1);

                    colj.Add("Tag", tagdatas);
                }


            }

            //rows
            JsonArray rows = new JsonArray();
            root.Add("Rows", rows);
            foreach (VALVARIADataRecord row in RawData.DataRecords)
            {
                JsonObject erowr = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("Row")));

                JsonArray datarows = new JsonArray();
                erowr.Add("RowData", datarows);
                foreach (var item in row.DataColumns)
                {
                    // Null cells become empty strings so every row array has one entry per record
                    // column.
                    if (item != null) datarows.Add(new JsonPrimitive(item.ToString()));
                    else datarows.Add(new JsonPrimitive(string.Empty));
                }

                JsonObject erowtag = new JsonObject(new KeyValuePair<string, JsonValue>("Name", new JsonPrimitive("RowTag")));
                var tag = row.Tag as VALVARIADataTag;
                if (tag != null && tag.PropertyParameter != null)
                {
                    string value = tag.PropertyParameter.ExportJsonDataString();
                    erowtag.Add("DataValue", new JsonPrimitive(value));
                    // The format is only added inside the parameter check, so a row without a
                    // parameter gets no format even if its property has one.
                    if (tag.PropertyInstance != null && tag.PropertyInstance.Property != null && !string.IsNullOrEmpty(tag.PropertyInstance.Property.OutputFormat))
                    {
                        string format = VALVARIAUtility.ConvertFormat(tag.PropertyInstance.Property.OutputFormat);
                        erowtag.Add("Format", new JsonPrimitive(format));
                    }
                }
                erowr.Add("RowTag", erowtag);
                rows.Add(erowr);
            }

            return root.ToString();
        }

        /// <summary>
        /// update the raw data for cut table
        /// </summary>
        public void UpdateDataWhenNeed()
        {
            // Rebuilds when changes are pending, or when no fields exist yet, as on first display.
            if (this.IsDirty || DataFields.Count <= 0)
                this.BuildData();
        }

        /// <summary>
        /// rebuild the component dictionary in current raw data
        /// this is an required function for loading the view because of some components might be added by the group unexpectly.
        /// </summary>
        protected void RebuildAddedComponentsDic()
        {
            // Clears the map first so removed rows leave no stale entries. It is then refilled
            // from the value rows only: the first two and the last record are skipped.
            _addedComponentsDic.Clear();
            int i = 0;
            foreach (VALVARIADataRecord rd in RawData.DataRecords)
            {
                if (i == RawData.DataRecords.Count - 1)
                {
                    break;
                }

                if (i < 2)
                {
                    i++;
                }
                else
                {
                    i++;
                    // Names are upper-cased to match RollBackComponentSetting and
                    // GetGroupByComponentName. Groups are stored as written, and a name is added
                    // at most once per group.
                    string propertyName = (rd.Tag as VALVARIADataTag).PropertyParameter.PropertyName.ToUpperInvariant();
                    string pGroup = (rd.Tag as VALVARIADataTag).PropertyParameter.Group;
                    if (_addedComponentsDic.ContainsKey(pGroup))
                    {
                        if (!_addedComponentsDic[pGroup].Contains(propertyName))
                            _addedComponentsDic[pGroup].Add(propertyName);
                    }
                    else
                    {
                        List<string> l = new List<string>();
                        l.Add(propertyName);
                        _addedComponentsDic.Add(pGroup, l);
                    }
                }
            }
        }
        #endregion

        #region Cut table grid

        /// <summary>
        /// Hook for derived screens to lock cells after the table is built; here the temperature
        /// labels and the add-cut column are locked.
        /// </summary>
        public virtual void SetGridReadOnlyProperty()
        {
            // Needs both temperature rows. Their label cells in column 0 are locked, and the last
            // column, the add-cut column, is locked in every row.
            if (Table == null || Table.Rows.Count < 2) return;
            Table.Rows[0][0].IsReadOnly = true;
            Table.Rows[1][0].IsReadOnly = true;
            foreach (DataRow row in Table.Rows)
            {
                row[Table.Columns.Count - 1].IsReadOnly = true;
            }
        }

        /// <summary>
        /// Makes the table over the fields and records, marks the view model clean and locks the
        /// cells (SetGridReadOnlyProperty).
        /// </summary>
        protected void CreateTableFromRawData()
        {
            // One grid column is made per field, in order, so grid column i binds to record column
            // i via the "[i]" path.
            BindingDataTable table = new BindingDataTable(DataFields.Select(f => (BindingDataColumn)new VALVARIADataColumnWithSetting(f)).ToList());
            table.ItemsSource = RawData.DataRecords;
            // Assigned through the setter, which detaches the previous table and raises the
            // notification.
            Table = table;
            // Marked clean before locking cells, so UpdateDataWhenNeed will not rebuild again
            // until something sets IsDirty.
            IsDirty = false;
            SetGridReadOnlyProperty();
        }

        /// <summary>
        /// Sets the fields: the name column with that header and default width, a column per cut
        /// and the add-cut column.
        /// </summary>
        protected void SetCutFields(string nameHeader, double nameWidth, List<IValvariaCutDescription> cuts)
        {
            // Builds the field list in grid order. With two cuts, the paths are [0] for the name,
            // [1] and [2] for the cuts, and [3] for the add-cut column.
            List<VALVARIADataField> fields = new List<VALVARIADataField>();
            fields.Add(new VALVARIADataField("[0]")
            {
                Header = nameHeader,
                DefaultDataType = DataRow.StringType,
                Width = GetColumnWidth(0, nameWidth),
                Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.PropertyNormal },
                IsFrozen = true,
                CanSorting = false
            });
            for (int i = 0; i < cuts.Count; i++)
            {
                fields.Add(new VALVARIADataField("[" + (i + 1) + "]")
                {
                    Header = cuts[i].Name,
                    DefaultDataType = DataRow.DoubleType,
                    Width = GetColumnWidth(i + 1, 100),
                    Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.PropertyTemperature, CutDescription = cuts[i] },
                    CanSorting = false
                });
            }
            fields.Add(new VALVARIADataField("[" + (cuts.Count + 1) + "]")
            {
                Header = VALVARIABasicScreensResource.TextNewCut,
                DefaultDataType = DataRow.StringType,
                Width = GetColumnWidth(cuts.Count + 1, 80),
                Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.AddNewPropertyColumn },
                IsReadOnly = true,
                CanSorting = false,
                CanChangeVisibility = false
            });
            DataFields = fields;
        }

        /// <summary>
        /// The saved width of that column, else the default.
        /// </summary>
        protected double GetColumnWidth(int index, double defaultWidth)
        {
            // Saved widths are keyed by column position, so after a cut is removed they follow the
            // new positions.
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(index)) return ColumnWidthSetting[index];
            return defaultWidth;
        }

        /// <summary>
        /// Adds the rows of the cuts' lower and upper temperatures in the cuts' unit.
        /// </summary>
        protected void AddTemperatureRows(List<IValvariaCutDescription> cuts)
        {
            IValvariaUnitValue unit = GetLUTempUnit();
            // The unit name goes into both row labels in parentheses; there is no suffix when no
            // unit is found.
            string unitName = (unit == null) ? string.Empty : " (" + unit.Name + ")";
            // These become records 0 and 1, the two rows that row loops skip with i < 2 and
            // SetGridReadOnlyProperty locks.
            RawData.DataRecords.Add(CreateTemperatureRow(cuts, unit, VALVARIABasicScreensResource.TextLTHeader + unitName, true));
            RawData.DataRecords.Add(CreateTemperatureRow(cuts, unit, VALVARIABasicScreensResource.TextUTHeader + unitName, false));
        }

        /// <summary>
        /// A row of the cuts' lower or upper temperatures in that unit; an unset bound is empty.
        /// </summary>
        private VALVARIADataRecord CreateTemperatureRow(List<IValvariaCutDescription> cuts, IValvariaUnitValue unit, string label, bool isLower)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            // Column 0 holds the label, followed by one cell per cut in the same order as the cut
            // fields.
            record.DataColumns.Add(label);
            foreach (IValvariaCutDescription cut in cuts)
            {
                record.DataColumns.Add(GetTemperatureText(isLower ? cut.LowerTemperature : cut.UpperTemperature, unit));
            }
            record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.TemperatureEditRow, PropertyParameter = new VALVARIAPropertyParameter() { Record = record } };
            return record;
        }

        /// <summary>
        /// A cut bound as the temperature rows show it in that unit; null when it is not set.
        /// </summary>
        protected static string GetTemperatureText(VALVARIATemperature bound, IValvariaUnitValue unit)
        {
            // Converted to the given unit and passed through ConvertSpecialValueToString; an
            // Invalid bound gives null, so the cell shows empty.
            return bound.VType == VALVARIATemperature.ValueType.Invalid ? null : VALVARIAUtility.ConvertSpecialValueToString(bound.GetValueInUnits(unit));
        }

        /// <summary>
        /// The value of the instance at each cut in current units, added to the record; an unknown
        /// value is empty.
        /// </summary>
        protected static void AddCutValues(VALVARIADataRecord record, IValvariaPropertiesForCutsTable table, List<IValvariaCutDescription> cuts, IValvariaPropertyInstance instance)
        {
            foreach (IValvariaCutDescription cut in cuts)
            {
                IValvariaPropertyValue value = table[cut, instance];
                // Appends one cell per cut in order. A missing value or one of unknown type stays
                // null; any other value is stored as its number in current units.
                record.DataColumns.Add((value == null || value.VType == ValvariaValueType.vaf_UNKNOWN) ? null : (object)value.ValueInCurrentUnits);
            }
        }

        /// <summary>
        /// The last row, which takes a new property or component.
        /// </summary>
        protected static VALVARIADataRecord CreateBlankRecord(int cutCount)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            // Adds cutCount+1 nulls, for the name column and the cut columns; no cell is added for
            // the add-cut column. For example, 3 cuts give 4 cells.
            for (int i = 0; i <= cutCount; i++) record.DataColumns.Add(null);
            record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Empty, PropertyParameter = new VALVARIAPropertyParameter() { Record = record } };
            return record;
        }

        /// <summary>
        /// The grid column showing the cut; -1 when no column shows it.
        /// </summary>
        protected int GetCutDisplayIndex(IValvariaCutDescription cut)
        {
            if (cut == null) return -1;
            for (int i = 0; i < DataFields.Count; i++)
            {
                VALVARIADataTag tag = DataFields[i].Tag as VALVARIADataTag;
                // Matches cuts by uuid, not by reference. With the fields from SetCutFields, the
                // result is the cut's position plus one.
                if (tag != null && tag.CutDescription != null && tag.CutDescription.uuid.Equals(cut.uuid)) return i;
            }
            return -1;
        }

        /// <summary>
        /// Adds a cut with that name and no temperatures, in the cuts' temperature unit, to the
        /// table; null without a table or when the table makes no cut.
        /// </summary>
        protected IValvariaCutDescription CreateNamedCut(IValvariaPropertiesForCutsTable table, string cutname)
        {
            if (table == null) return null;
            // The new cut is given the shared temperature unit when one is found, so it matches
            // the other cuts; its bounds are left unset.
            IValvariaCutDescription cut = table.Cuts.CreateCut();
            if (cut == null) return null;
            cut.Name = cutname;
            IValvariaUnitValue unit = GetLUTempUnit();
            if (unit != null) cut.TemperatureUnit = unit;
            return cut;
        }

        /// <summary>
        /// Publishes that the assay changed on the screen.
        /// </summary>
        protected void PublishAssayChanged(IValvariaAssay assay)
        {
            if (EventAggregator == null || assay == null) return;
            IValvariaCase valvariaCase = Case;
            // Sends an assay-modified event naming this assay, with Guid.Empty as the case id when
            // no case is found, and marks the screen as the source.
            VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.VALVARIAAssayModified,
                new List<Guid>() { assay.uuid }, (valvariaCase == null) ? Guid.Empty : valvariaCase.uuid);
            args.InputChangeSource = VALVARIAAssayInputChangeSource.VALVARIAAssayChangeSourceScreen;
            args.Sender = this;
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
        }

        #endregion
    }
}
