/*
 * Backs a one-column editable grid that lists the cut properties of the template in
 * TemplateContainer.CutProperties, with separator rows and one trailing blank row used to add a
 * new property. BuildData turns CutProperties into RawData records and binds them to Table. Cell
 * edits raise PropertyChanged on a record; the handler resolves a property instance for the row,
 * syncs CutProperties and template relations, and asks sibling view models to refresh their
 * cut-property maps. RunCommand dispatches the grid's actions (add separator, move up or down,
 * remove, duplicate check, control setup), which edit RawData and CutProperties side by side so
 * that row i and CutProperties[i] keep referring to the same entry.
 */
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using Microsoft.Practices.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.BasicScreens;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// View model for the cut-property definition grid; RawData records and
    /// TemplateContainer.CutProperties are kept index-aligned, with RawData holding one extra blank
    /// row at the end.
    /// </summary>
    public class VALVARIAPropertyDefineViewModel : VALVARIAAssayReportBaseViewModel
    {
        /// <summary>
        /// Column index of the single cut-property column; it is used both as the binding path
        /// "[0]" and as the DataColumns index read in RemoveProperty.
        /// </summary>
        private int _propertyIndex = 0;

        public VALVARIAPropertyDefineViewModel()
            : base()
        {
            this.Type = "VALVARIAPropertyDefineViewModel";
            // The handler is attached to the RawData instance created by the field initializer; a
            // collection later assigned through the RawData setter would not have it attached.
            this.RawData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(RawData_PropertyChanged);


        }

        /// <summary>
        /// Runs after a grid edit, which writes into a record column. An edit on the trailing blank
        /// row adds a new property and a fresh blank row; an edit on an existing row whose value
        /// changed replaces that property in the template. Both paths re-resolve the row's property
        /// instance, rebuild CutProperties from the rows and notify sibling views.
        /// </summary>
        void RawData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // "Item[]" is the indexer-wide notification name, which carries no column index, so it
            // is ignored.
            if (e.PropertyName == "Item[]") return;

            var record = sender as VALVARIADataRecord;
            // The property name carries the edited column index; a negative result means the name
            // did not name a column.
            var index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record == null || index < 0) return;
            var value = record[index] as string;
            // Cleared or non-string cells are not treated as a property choice, so nothing changes
            // in the template.
            if (string.IsNullOrEmpty(value)) return;

            // Null when the event did not come with old and new values; in that case only the
            // last-row branch can run.
            PropertyChangedWithValueEventArgs newArgs = e as PropertyChangedWithValueEventArgs;
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            int rowIndex = RawData.DataRecords.IndexOf(record);
            // A row whose tag has no parameter is not resolved. Instead the trailing row is
            // dropped and replaced with a fresh blank row, and the method ends without touching
            // CutProperties.
            if (tag.PropertyParameter == null) //If is a separator
            {
                RawData.DataRecords.RemoveAt(RawData.DataRecords.Count - 1);
                AddBlankRow();
                return;
            }
            // Snapshot of the row's current parameter, passed to the template as the new property
            // so later changes to the tag's parameter do not reach it.
            VALVARIAPropertyParameter param = new VALVARIAPropertyParameter();
            param.Copy(tag.PropertyParameter);
            

            // Editing the blank last row means a new property was chosen for it.
            if (record == RawData.DataRecords.Last())
            {
                // A new blank row is appended first, so the edited row stops being the last one
                // and is included by UpdateCutProperties below.
                AddBlankRow();

                TemplateContainer.AddRelation(param);

                // GC properties are looked up through a component. The stored value is tried as a
                // component name first, then as a display name mapped to an internal name.
                if (string.Equals(tag.PropertyParameter.Group, "GC Properties"))
                {
                    IValvariaComponentList compList = UnityContainer.Resolve<IValvariaComponentList>();
                    IValvariaComponent component = compList.FindComponent(tag.PropertyParameter.ParameterObjectValue as string);
                    if (component == null)
                    {
                        string internalName = compList.GetComponentNameByDisplayName(tag.PropertyParameter.ParameterObjectValue as string);
                        component = compList.FindComponent(internalName);
                    }
                    VALVARIAPropInsInfo pair = new VALVARIAPropInsInfo();
                    pair.PropertyName = tag.PropertyParameter.PropertyName;
                    pair.PropertyUnit = tag.PropertyParameter.UnitValue;
                    pair.ParameterUnit = tag.PropertyParameter.ParameterUnit;
                    pair.ParameterValue = tag.PropertyParameter.ParameterObjectValue as string;
                    tag.PropertyInstance = VALVARIABasicScreenUtility.GetGCPropertyInstance(ValvariaCase, UnitTable, pair, component);
                }
                else
                {
                    // User-defined properties are built from the assays held by the template;
                    // every other group goes through the general parameter-to-instance conversion.
                    if (string.Equals(tag.PropertyParameter.Group, "User Defined"))
                    {
                        tag.PropertyInstance = TemplateContainer.GetPropertyInstanceFromAssays(ValvariaCase, tag.PropertyParameter);
                    }
                    else
                    {
                        tag.PropertyInstance = VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, UnitTable, tag.PropertyParameter);
                    }
                }
                // Order matters: the tag's instance is replaced before CutProperties is rebuilt
                // from the row tags, and siblings are notified only after the rebuilt list is in
                // place.
                UpdateCutProperties();

                RebuildDefineCutPropertyMapVM();
            }
            else if (newArgs != null && newArgs.NewValue != newArgs.OldValue)
            {

                // Built from the instance the row held before this edit, since
                // tag.PropertyInstance is only replaced further down; it stands for the property
                // being replaced.
                var pa = VALVARIAUtility.GetPropertyParameterFromInstance(tag.PropertyInstance, ValvariaCase.CurrentUnits);

                // For a GC property the component value is taken from CutProperties at this row,
                // which still holds the pre-edit entry because the list is rebuilt only
                // afterwards. The parameter name is cleared on this old-side parameter.
                if (string.Equals(tag.PropertyInstance.Property.GroupName, "GC Properties"))
                {
                    VALVARIAPropertyParameter tmp = new VALVARIAPropertyParameter();
                    tmp.Copy(TemplateContainer.CutProperties[rowIndex]);
                    pa.ParameterObjectValue = tmp.ParameterObjectValue as string;
                    pa.ParameterName = null;

                    

                }


                // Replaces the old property (pa) with the edited copy (param) in the template
                // before the row's instance is re-resolved.
                TemplateContainer.UpdateProperty(pa, param);

                if (string.Equals(tag.PropertyParameter.Group, "GC Properties"))
                {
                    IValvariaComponentList compList = UnityContainer.Resolve<IValvariaComponentList>();
                    IValvariaComponent component = compList.FindComponent(tag.PropertyParameter.ParameterObjectValue as string);
                    if (component == null)
                    {
                        string internalName = compList.GetComponentNameByDisplayName(tag.PropertyParameter.ParameterObjectValue as string);
                        component = compList.FindComponent(internalName);
                    }
                    VALVARIAPropInsInfo pair = new VALVARIAPropInsInfo();
                    pair.PropertyName = tag.PropertyParameter.PropertyName;
                    pair.PropertyUnit = tag.PropertyParameter.UnitValue;
                    pair.ParameterUnit = tag.PropertyParameter.ParameterUnit;
                    pair.ParameterValue = tag.PropertyParameter.ParameterObjectValue as string;
                    tag.PropertyInstance = VALVARIABasicScreenUtility.GetGCPropertyInstance(ValvariaCase, UnitTable, pair, component);
                }
                else
                {
                    if (string.Equals(tag.PropertyParameter.Group, "User Defined"))
                    {
                        tag.PropertyInstance = TemplateContainer.GetPropertyInstanceFromAssays(ValvariaCase, tag.PropertyParameter);
                    }
                    else
                    {
                        tag.PropertyInstance = VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, UnitTable, tag.PropertyParameter);
                    }
                }
                UpdateCutProperties();
                RebuildDefineCutPropertyMapVM();
            }


        }

        /// <summary>
        /// Rebuilds CutProperties from the row tags, skipping the trailing blank row, so entry i
        /// matches row i. Each entry is a copy, so the list does not share parameter objects with
        /// the row tags. With no rows the list is left as it was.
        /// </summary>
        private void UpdateCutProperties()
        {
            if (RawData == null || RawData.DataRecords.Count == 0) return;
            List<VALVARIAPropertyParameter> parameters = new List<VALVARIAPropertyParameter>();
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                if (record == RawData.DataRecords.Last()) continue;
                var tag = record.Tag as VALVARIADataTag;
                var paramIn = tag.PropertyParameter;
                VALVARIAPropertyParameter paramOut = new VALVARIAPropertyParameter();
                paramOut.Copy(tag.PropertyParameter);
                parameters.Add(paramOut);
            }

            TemplateContainer.CutProperties = parameters;
        }

        /// <summary>
        /// Sends "RefreshCutPropertyMap" to every child of this view model's grandparent, which
        /// includes this view model's own parent and its siblings. Nothing is sent when there is no
        /// grandparent.
        /// </summary>
        private void RebuildDefineCutPropertyMapVM()
        {
            if (this.Parent.Parent == null) return;

            foreach (IValvariaViewModel childVM in this.Parent.Parent.Children)
            {
                childVM.RunCommand("RefreshCutPropertyMap", null);                
            }
        }

        /// <summary>
        /// Property classes used by GetPropertyGroup and handed to the parameter control; by
        /// default only NA is accepted.
        /// </summary>
        private List<ValvariaPropertyClass> _propFilter = new List<ValvariaPropertyClass> { ValvariaPropertyClass.NA };

        public List<ValvariaPropertyClass> PropFilter
        {
            get { return _propFilter; }
            set { _propFilter = value; }
        }

        /// <summary>
        /// Returns the groups offered in the unit control, in the order of the registered group
        /// list. "GC Properties" is always included; any other group is included only if at least
        /// one of its properties has a class listed in PropFilter, so a group with no matching
        /// property is left out.
        /// </summary>
        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            List<IValvariaPropertyGroup> retVal = new List<IValvariaPropertyGroup>();
            var proplist = _container.Resolve<IValvariaPropertyList>();
            var groupList = proplist.GroupList;
            foreach (var group in groupList.Groups)
            {
                if (string.Equals(group.Name, "GC Properties"))
                {
                    retVal.Add(group);
                    continue;
                }
                var prop = group.Properties.FirstOrDefault(p => PropFilter.Contains(p.PropertyClass));
                if (prop == null) continue;
                retVal.Add(group);
            }
            return retVal;
        }

        /// <summary>
        /// Builds the group-to-properties map offered by the parameter control. The name lists come
        /// from the advanced-template source plus only the "GC Properties" entry of the second
        /// source. Groups are then kept if they are "User Defined" or named in those lists.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            var singleProps = VALVARIAPropertyFilter.GetCorrectProperties(VALVARIAPropertyDisplaySource.AdvTmplPropertySpec);
            var GCProps = VALVARIAPropertyFilter.GetCorrectProperties(VALVARIAPropertyDisplaySource.SpSpPropertyCharacter);

            foreach (var group in GCProps)
            {
                if (string.Equals(group.Key, "GC Properties"))
                {
                    singleProps.Add(group.Key, group.Value);
                    break;
                }
            }

            var retVal = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();

            var list = _container.Resolve<IValvariaPropertyList>();
            var groupList = list.GroupList;

            foreach (var group in groupList.Groups)
            {
                // Example: with lists for "A" and "GC Properties", a group "B" is skipped here
                // unless it is named "User Defined".
                if (!group.Name.Equals("User Defined") && !singleProps.ContainsKey(group.Name)) continue;
                foreach (var prop in group.Properties)
                {
                    // Formula properties pass regardless of the name list. Others must be named in
                    // their group's list, when the group has one.
                    if (!prop.IsFormula && singleProps.ContainsKey(group.Name) && !singleProps[group.Name].Contains(prop.Name)) continue;
                    // Groups enter the result only when a first property passes, so a kept group
                    // whose properties are all filtered out does not appear.
                    if (retVal.ContainsKey(group))
                    {
                        retVal[group].Add(prop);
                    }
                    else
                    {
                        List<IValvariaProperty> newList = new List<IValvariaProperty>();
                        newList.Add(prop);
                        retVal.Add(group, newList);
                    }
                }
            }
            return retVal;

        }

        /// <summary>
        /// Appends the trailing blank row that acts as the entry point for a new property. Its
        /// single empty column matches the one grid column, and its parameter links back to the
        /// record.
        /// </summary>
        private void AddBlankRow()
        {
            var row = new VALVARIADataRecord();
            row.DataColumns.Add(string.Empty);

            row.Tag = new VALVARIADataTag()
            {
                DataType = VALVARIADataColumnType.Blank, PropertyInstance = null, PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, ValvariaCase.CurrentUnits),
                Case = ValvariaCase
            };
            (row.Tag as VALVARIADataTag).PropertyParameter.Record = row;
            RawData.DataRecords.Add(row);
        }

        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            set { _rawData = value; OnPropertyChanged("RawData"); }
        }

        private DataTable _table = null;
        public DataTable Table
        {
            get { return _table; }
            set { _table = value; OnPropertyChanged("Table"); }
        }


        /// <summary>
        /// Initialize does nothing, so building data amounts to creating the columns and filling
        /// RawData from CutProperties.
        /// </summary>
        public override void BuildData()
        {
            Initialize();
            Table = BuildBindingData();
        }

        private void Initialize()
        {

        }

        /// <summary>
        /// Columns are created before the rows because CreateBindingFields also resolves UnitTable,
        /// which BuildTable passes to the instance lookups and row tags.
        /// </summary>
        private DataTable BuildBindingData()
        {
            BindingDataTable retVal = new BindingDataTable(CreateBindingFields());
            BuildTable(retVal);
            if (retVal != null)
            {
                FormatTableFontStyle(retVal);
            }
            return retVal;
        }

              

        /// <summary>
        /// Defines the only grid column. It is two-way and editable, so edits flow back into the
        /// record, whose change event is handled by RawData_PropertyChanged. Its binding name uses
        /// the same bracketed index form that the handler turns back into a column index.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            UnitTable = _container.Resolve<IValvariaUnitTable>();

            var tag = new VALVARIADataTag
                          {
                              DataType = VALVARIADataColumnType.Text,
                              UnitTable = UnitTable, Case = ValvariaCase
                          };
            List<BindingDataColumn> fields = new List<BindingDataColumn>();
            
            var CutPropertiesColumn = new VALVARIADataColumnWithSetting(("[" + _propertyIndex + "]"))
            {
                Header = VALVARIABasicScreensResource.Text_ColumnHeaderCutProperties,
                DefaultDataType = DataRow.StringType,
                Width = 240,
                Tag = tag,
                CanSorting = false,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = false
            };
            fields.Add(CutPropertiesColumn);

            return fields;
        }

        public BelneLia.TorroRex.Infrastructure.IValvariaUnitTable UnitTable
        {
            get;
            set;
        }

        /// <summary>
        /// Rebuilds RawData from CutProperties: one row per entry, in order, and then the blank
        /// row. When CutProperties is null or empty it returns at once, so RawData is not cleared,
        /// no blank row is added and ItemsSource is not set.
        /// </summary>
        private void BuildTable(BindingDataTable table)
        {
            #region Build Properties
            if (this.TemplateContainer.CutProperties == null || this.TemplateContainer.CutProperties.Count == 0) return;
            RawData.Clear();
            foreach (VALVARIAPropertyParameter param in this.TemplateContainer.CutProperties)
            {
                // Entries with no property name become separator rows showing the separator text;
                // they get a blank-type tag and no instance.
                if (param.PropertyName == null) // This is separator
                {
                    var newRecord = new VALVARIADataRecord();
                    newRecord.DataColumns.Add(VALVARIABasicScreensResource.TextSeparator);
                    newRecord.Tag = new VALVARIADataTag()
                    {
                        DataType = VALVARIADataColumnType.Blank,
                        PropertyInstance = null,
                        PropertyParameter =
                            VALVARIAUtility.GetPropertyParameterFromInstance(null, ValvariaCase.CurrentUnits),
                        Case = ValvariaCase
                    };
                    (newRecord.Tag as VALVARIADataTag).PropertyParameter.Record = newRecord;
                    RawData.DataRecords.Add(newRecord);
                    continue;
                }
                // Same group-based instance resolution as in the edit handler: GC components by
                // name or display name, user-defined properties from assays, and all others
                // through the general conversion.
                IValvariaPropertyInstance ins = null;
                if (string.Equals(param.Group, "GC Properties"))
                {
                    IValvariaComponentList compList = UnityContainer.Resolve<IValvariaComponentList>();
                    IValvariaComponent component = compList.FindComponent(param.ParameterObjectValue as string);
                    if (component == null)
                    {
                        string internalName = compList.GetComponentNameByDisplayName(param.ParameterObjectValue as string);
                        component = compList.FindComponent(internalName);
                    }
                    VALVARIAPropInsInfo pair = new VALVARIAPropInsInfo();
                    pair.PropertyName = param.PropertyName;
                    pair.PropertyUnit = param.UnitValue;
                    pair.ParameterUnit = param.ParameterUnit;
                    pair.ParameterValue = param.ParameterObjectValue as string;
                    ins = VALVARIABasicScreenUtility.GetGCPropertyInstance(ValvariaCase, UnitTable, pair, component);
                }
                else
                {
                    if (string.Equals(param.Group, "User Defined"))
                    {
                        ins = TemplateContainer.GetPropertyInstanceFromAssays(ValvariaCase, param);
                    }
                    else
                    {
                        ins = VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, UnitTable, param);
                    }
                }

                // The row tag gets its own copy of the parameter, so CutProperties and the row do
                // not share it.
                VALVARIAPropertyParameter para = new VALVARIAPropertyParameter();
                para.Copy(param);
                var row = new VALVARIADataRecord();
                row.Tag = new VALVARIADataTag()
                {
                    UnitTable = this.UnitTable,
                    DataType = VALVARIADataColumnType.PropertyToSet,
                    PropertyInstance = ins,
                    PropertyParameter = para,
                    Case = ValvariaCase
                };
                (row.Tag as VALVARIADataTag).PropertyParameter.Record = row;
                string displayName = "";
                // When the description cannot be built for this parameter and units, the plain
                // property name is shown instead.
                try
                {
                    displayName = VALVARIAUtility.GetDescriptionStringFromParameter(param, ValvariaCase.CurrentUnits);
                }
                catch (Exception)
                {
                    displayName = param.PropertyName;
                }
                row.DataColumns.Add(displayName);

                RawData.DataRecords.Add(row);

            }

            // The blank row goes last so that every index below Count - 1 maps to a CutProperties
            // entry.
            AddBlankRow();

            #endregion
            table.ItemsSource = RawData.DataRecords;
        }

        /// <summary>
        /// Marks every cell whose text equals the separator text as read-only. Foreground and
        /// background get the same color, so the separator text does not stand out from the fill.
        /// Other cells are left unchanged rather than reset.
        /// </summary>
        private void FormatTableFontStyle(BindingDataTable table)
        {
            if (table.Rows.Count > 0 && table.Columns.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    for (int j = 0; j < table.Columns.Count; j++)
                    {
                        if (String.Equals(table.Rows[i][j].ValueAsString, VALVARIABasicScreensResource.TextSeparator))
                        {
                            table.Rows[i][j].Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(112, 146, 190));
                            table.Rows[i][j].Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(112, 146, 190));
                            table.Rows[i][j].IsReadOnly = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches grid commands by name; unknown or empty names do nothing. Commands that need
        /// input or return a result use a VALVARIACommandGeneralResult in args, while the
        /// row-editing commands expect a List&lt;int&gt; of row indices.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname)) return;
            VALVARIACommandGeneralResult tmpArgs = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                case "BuildDataWithAllProperties":
                    BuildData();
                    break;
                case "IsDuplicateProperty":
                    // The duplicate check result is passed back to the caller through
                    // tmpArgs.Result; when the parameter is not a data tag, Result is left
                    // unchanged.
                    VALVARIADataTag tag = (tmpArgs.Parameter) as VALVARIADataTag;
                    if (tag != null)
                    {
                        tmpArgs.Result = TemplateContainer.IsDuplicateProperty(tag, ValvariaCase, UnityContainer, TemplateContainer.CutProperties);
                    }
                    break;
                case "AddSeparator":
                    AddSeparator(args);
                    break;
                case "PropertyUp":
                    SetPropertyUp(args);
                    break;
                case "PropertyDown":
                    SetPropertyDown(args);
                    break;
                case "RemoveProperty":
                    RemoveProperty(args);
                    break;
                case "GetPropertyGroup":
                    if (tmpArgs != null)
                    {
                        if (tmpArgs.Parameter is VALVARIAUnitControl)
                        {
                            (tmpArgs.Parameter as VALVARIAUnitControl).GroupList = GetPropertyGroup();
                        }
                    }
                    break;
                // Gives the parameter control the component map, case, class filter, available
                // properties and component list it needs before it is shown.
                case "Configuration ParameterControl":
                    if (tmpArgs != null)
                    {
                        if (tmpArgs.Parameter is VALVARIAPropertyParameterControl)
                        {
                            (tmpArgs.Parameter as VALVARIAPropertyParameterControl).ComponentMap = new VALVARIAComponentMap(UnityContainer);
                            (tmpArgs.Parameter as VALVARIAPropertyParameterControl).CurrentCase = ValvariaCase;
                            (tmpArgs.Parameter as VALVARIAPropertyParameterControl).PropertyFilter = PropFilter;
                            (tmpArgs.Parameter as VALVARIAPropertyParameterControl).AvailableProperties = GetAvailableProperties();
                            (tmpArgs.Parameter as VALVARIAPropertyParameterControl).ComponentList = GetComponentList();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Removes the selected rows and their CutProperties entries, along with the template
        /// relations that use those properties. The blank last row is dropped from the selection
        /// first.
        /// </summary>
        private void RemoveProperty(object args)
        {
            List<int> rows = args as List<int>;
            if (rows == null || rows.Count == 0) return;
            if (rows.Contains(RawData.DataRecords.Count - 1))
            {
                rows.Remove(RawData.DataRecords.Count - 1);
            }
            // i counts the rows already removed, so each later index is shifted down by i. This
            // assumes rows is sorted ascending: for rows {1, 3}, row 1 is removed first, then the
            // original row 3 is found at index 2.
            int i = 0;
            foreach (int index in rows)
            {
                if (index - i < 0 || index - i > RawData.DataRecords.Count - 1) continue;
                var tmp = RawData.DataRecords[index - i].DataColumns[_propertyIndex] as string;

                var temRecord = RawData.DataRecords[index - i];
                // Relations are removed while the CutProperties entry is still at this index,
                // before both lists shrink.
                this.TemplateContainer.RemoveRelationsByProperty(this.TemplateContainer.CutProperties[index - i]);
                RawData.DataRecords.RemoveAt(index - i);
                this.TemplateContainer.CutProperties.RemoveAt(index - i);
                i++;
            }

            FormatTableFontStyle((BindingDataTable)this.Table);
            RebuildDefineCutPropertyMapVM();
        }

        // Adds a separator below the last selected row
        private void AddSeparator(object args)
        {
            List<int> rows = args as List<int>;
            if (rows == null || rows.Count == 0 || rows.Last() == RawData.DataRecords.Count - 1) return;

            int index = rows.Last();
            var newRecord = new VALVARIADataRecord();
            newRecord.DataColumns.Add(VALVARIABasicScreensResource.TextSeparator);
            newRecord.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.Blank, PropertyInstance = null, PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, ValvariaCase.CurrentUnits), Case = ValvariaCase };
            (newRecord.Tag as VALVARIADataTag).PropertyParameter.Record = newRecord;
            RawData.DataRecords.Insert(index + 1, newRecord);
            this.TemplateContainer.CutProperties.Insert(index + 1, VALVARIAUtility.GetPropertyParameterFromInstance(null, ValvariaCase.CurrentUnits));
            FormatTableFontStyle((BindingDataTable)this.Table);
        }

        // This method sets the selected rows in the grid table to an upper row
        private void SetPropertyUp(object args)
        {
            List<int> rows = args as List<int>;
            if (rows == null || rows.Count == 0) return;
            if (rows.Contains(0)) return;
            for (int i = 0; i < rows.Count; i++)
            {
                // The blank last row has no CutProperties entry, so it is never moved.
                if (rows[i] == RawData.DataRecords.Count - 1) continue;
                var param = this.TemplateContainer.CutProperties[rows[i]];
                this.TemplateContainer.CutProperties[rows[i]] = this.TemplateContainer.CutProperties[rows[i] - 1];
                this.TemplateContainer.CutProperties[rows[i] - 1] = param;


                // The row above is rebuilt as a new record sharing the old tag and columns, then
                // placed below the selected row; the tag's parameter still refers to the old
                // record.
                var newRow = new VALVARIADataRecord();
                newRow.Tag = RawData.DataRecords[rows[i] - 1].Tag;
                newRow.DataColumns = RawData.DataRecords[rows[i] - 1].DataColumns;
                RawData.DataRecords.RemoveAt(rows[i] - 1);
                RawData.DataRecords.Insert(rows[i], newRow);
            }

            FormatTableFontStyle((BindingDataTable)this.Table);
            RebuildDefineCutPropertyMapVM();
        }

        // This method sets the selected rows in the grid table to a lower row
        private void SetPropertyDown(object args)
        {
            List<int> rows = args as List<int>;
            if (rows == null || rows.Count == 0) return;
            if (rows.Contains(RawData.DataRecords.Count - 2)) return;
            for (int i = rows.Count - 1; i >= 0; i--)
            {
                if (rows[i] == RawData.DataRecords.Count - 1) continue;
                var param = this.TemplateContainer.CutProperties[rows[i]];
                this.TemplateContainer.CutProperties[rows[i]] = this.TemplateContainer.CutProperties[rows[i] + 1];
                this.TemplateContainer.CutProperties[rows[i] + 1] = param;


                // The row below is recreated and inserted above the selected row, which swaps the
                // pair in the grid in the same way as the CutProperties swap above.
                var newRow = new VALVARIADataRecord();
                newRow.Tag = RawData.DataRecords[rows[i] + 1].Tag;
                newRow.DataColumns = RawData.DataRecords[rows[i] + 1].DataColumns;
                RawData.DataRecords.RemoveAt(rows[i] + 1);
                RawData.DataRecords.Insert(rows[i], newRow);
            }
            FormatTableFontStyle((BindingDataTable)this.Table);
            RebuildDefineCutPropertyMapVM();
        }

       
    }
}
