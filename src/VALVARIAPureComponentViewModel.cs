using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Pure-component input of an assay: the composition of each component (a row) in each cut
    /// (a column) of the assay's component data. Rows 0 and 1 hold the cuts' lower and upper
    /// temperatures, the last row takes a new component; column 0 holds the component names and
    /// the last column adds a cut.
    /// </summary>
    public class VALVARIAPureComponentViewModel : VALVARIABasicPureComponentViewModel, IItemFilter
    {
        #region Private members

        /// <summary>
        /// The composition properties, by basis text.
        /// </summary>
        private static readonly Dictionary<string, string> _compositionByBasis = new Dictionary<string, string>()
        {
            { VALVARIABasicScreensResource.TextMassBasis, "MassComposition" },
            { VALVARIABasicScreensResource.TextVolumeBasis, "VolumeComposition" },
            { VALVARIABasicScreensResource.TextMoleBasis, "MoleComposition" }
        };

        private IValvariaAssay _assay = null;
        private bool _isSuppressAssayChangeEvent = false;

        #endregion

        #region Constructor

        /// <summary>
        /// A pure-component view model of the container, publishing through the aggregator.
        /// </summary>
        public VALVARIAPureComponentViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "VALVARIAPureComponentViewModel";
            // Every cell edit reaches RawData_PropertyChanged, which writes it to the assay.
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The assay: the one set, else the parent's data object.
        /// </summary>
        public IValvariaAssay Assay
        {
            get
            {
                if (_assay != null) return _assay;
                return (Parent == null) ? null : Parent.GetDataObject() as IValvariaAssay;
            }
            set
            {
                _assay = value;
            }
        }

        /// <summary>
        /// The assay's component data.
        /// </summary>
        public override IValvariaPropertiesForCutsTable ComponentsTable
        {
            get
            {
                IValvariaAssay assay = Assay;
                return (assay == null) ? null : assay.ComponentData;
            }
        }

        /// <summary>
        /// Whether edits publish no assay change event.
        /// </summary>
        public bool IsSuppressAssayChangeEvent
        {
            get { return _isSuppressAssayChangeEvent; }
        }

        #endregion

        #region Building the table

        /// <summary>
        /// Builds the fields, records and table from the component data.
        /// </summary>
        public override void BuildData()
        {
            BuildRawData();
            CreateTableFromRawData();
        }

        /// <summary>
        /// Makes the fields and records from the component data: the temperature rows, a row per
        /// component and the blank row; the component column, a column per cut and the add-cut
        /// column.
        /// </summary>
        public void BuildRawData()
        {
            RawData.Clear();
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            List<IValvariaCutDescription> cuts = (table == null) ? new List<IValvariaCutDescription>() : table.Cuts.Cuts.ToList();
            SetCutFields(VALVARIABasicScreensResource.TextComponent, 180, cuts);
            AddTemperatureRows(cuts);

            if (table != null)
            {
                foreach (IValvariaPropertyInstance instance in GetCompositionInstances(table))
                {
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    string name = instance.Parameter.StringValue;
                    IValvariaComponent component = ComponentList == null ? null : ComponentList.FindComponent(name);
                    record.DataColumns.Add((component != null && !string.IsNullOrEmpty(component.DisplayName)) ? component.DisplayName : name);
                    AddCutValues(record, table, cuts, instance);
                    VALVARIAPropertyParameter parameter = VALVARIAUtility.GetPropertyParameterFromInstance(instance, GetCurrentUnitSet()) ?? new VALVARIAPropertyParameter();
                    parameter.PropertyName = name.ToUpperInvariant();
                    parameter.Group = (component == null) ? string.Empty : component.GroupName;
                    parameter.Record = record;
                    record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.PropertyNormal, PropertyInstance = instance, PropertyParameter = parameter };
                    RawData.DataRecords.Add(record);
                }
            }

            RawData.DataRecords.Add(CreateBlankRecord(cuts.Count));
            RebuildAddedComponentsDic();
        }

        /// <summary>
        /// The composition instances of the table, one per component, in table order.
        /// </summary>
        private static List<IValvariaPropertyInstance> GetCompositionInstances(IValvariaPropertiesForCutsTable table)
        {
            List<IValvariaPropertyInstance> instances = new List<IValvariaPropertyInstance>();
            List<string> names = new List<string>();
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
            {
                if (instance == null || instance.Description == null || !IsComposition(instance)) continue;
                string name = instance.Parameter.StringValue;
                if (string.IsNullOrEmpty(name) || names.Contains(name.ToUpperInvariant())) continue;
                names.Add(name.ToUpperInvariant());
                instances.Add(instance);
            }
            return instances;
        }

        /// <summary>
        /// Whether the instance is a composition (mass, volume or mole).
        /// </summary>
        private static bool IsComposition(IValvariaPropertyInstance instance)
        {
            return instance.Description.Contains("MassComposition") || instance.Description.Contains("VolumeComposition") || instance.Description.Contains("MoleComposition");
        }

        #endregion

        #region Editing

        /// <summary>
        /// Writes a cell edit to the component data: a cut temperature (rows 0 and 1), a new
        /// component (the last row's name), a component's new name, or a composition value.
        /// </summary>
        public void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            int column = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            int row = RawData.DataRecords.IndexOf(record);
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            if (record == null || column < 0 || row < 0 || table == null) return;
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            int cutCount = table.Cuts.Length;

            if (row < 2)
            {
                if (column < 1 || column > cutCount) return;
                UpdateCutTemperature(column - 1, record, row == 0);
            }
            else if (row == RawData.DataRecords.Count - 1)
            {
                if (column != 0 || record.DataColumns[0] == null) return;
                if (!AddComponent(record.DataColumns[0].ToString())) return;
                if (!IsPasting) BuildData();
            }
            else if (tag != null && tag.PropertyInstance != null)
            {
                if (column == 0)
                {
                    string name = GetComponentName(record.DataColumns[0] == null ? null : record.DataColumns[0].ToString());
                    if (string.IsNullOrEmpty(name)) return;
                    foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances.Where(p => IsComposition(p) && string.Equals(p.Parameter.StringValue, tag.PropertyInstance.Parameter.StringValue, StringComparison.OrdinalIgnoreCase)).ToList())
                    {
                        instance.Parameter.StringValue = name;
                    }
                    tag.PropertyParameter.PropertyName = name.ToUpperInvariant();
                }
                else if (column <= cutCount)
                {
                    SetCompositionValue(table, table.Cuts[column - 1], tag.PropertyInstance, record.DataColumns[column]);
                }
                else return;
            }
            else return;

            if (Parent != null) Parent.IsDirty = true;
            if (!IsSuppressAssayChangeEvent) PublishAssayChangedEvent();
        }

        /// <summary>
        /// Whether the grid is pasting, so that the table is rebuilt once after the paste.
        /// </summary>
        public bool IsPasting { get; set; }

        /// <summary>
        /// Writes a cell's text as the composition at that cut; an empty or unparsable text makes
        /// the value unknown.
        /// </summary>
        private static void SetCompositionValue(IValvariaPropertiesForCutsTable table, IValvariaCutDescription cut, IValvariaPropertyInstance instance, object cellValue)
        {
            IValvariaPropertyValue value = table[cut, instance] ?? table.CreateAt(cut, instance);
            double number;
            if (cellValue != null && double.TryParse(cellValue.ToString(), out number))
            {
                value.ValueInCurrentUnits = number;
            }
            else
            {
                value.VType = ValvariaValueType.vaf_UNKNOWN;
            }
        }

        /// <summary>
        /// The component's name for a name or display name; null when the list has neither.
        /// </summary>
        private string GetComponentName(string text)
        {
            if (string.IsNullOrEmpty(text) || ComponentList == null) return null;
            IValvariaComponent component = ComponentList.FindComponent(text);
            if (component != null) return component.Name;
            string name = ComponentList.GetComponentNameByDisplayName(text);
            return string.IsNullOrEmpty(name) ? null : name;
        }

        /// <summary>
        /// Adds a component to the component data, on the table's default basis, with a value at
        /// every cut; false when the name is no component or the table has it already.
        /// </summary>
        public bool AddComponent(string text)
        {
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            string name = GetComponentName(text);
            if (table == null || string.IsNullOrEmpty(name)) return false;
            if (GetCompositionInstances(table).Any(p => string.Equals(p.Parameter.StringValue, name, StringComparison.OrdinalIgnoreCase))) return false;

            string basis = GetDefaultBasis();
            string propertyName = _compositionByBasis.ContainsKey(basis) ? _compositionByBasis[basis] : "MassComposition";
            IValvariaPropertyInstance instance = table.Properties.CreatePropertyInstance(propertyName);
            instance.Parameter.StringValue = name;
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
            {
                table.CreateAt(cut, instance).VType = ValvariaValueType.vaf_UNKNOWN;
            }
            return true;
        }

        /// <summary>
        /// Adds a cut with that name and no temperatures to the component data.
        /// </summary>
        public override void AddNewCut(string cutname)
        {
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            IValvariaCutDescription cut = CreateNamedCut(table, cutname);
            if (cut == null) return;
            foreach (IValvariaPropertyInstance instance in GetCompositionInstances(table))
            {
                table.CreateAt(cut, instance).VType = ValvariaValueType.vaf_UNKNOWN;
            }
            BuildData();
            PublishAssayChangedEvent();
        }

        /// <summary>
        /// Removes the cut and its column.
        /// </summary>
        public override void RemoveCut(IValvariaCutDescription cut)
        {
            int index = GetCutDisplayIndex(cut);
            if (index < 0) return;
            RemoveCutFromRawData(index);
            PublishAssayChangedEvent();
        }

        /// <summary>
        /// Removes the component: every composition instance of its name.
        /// </summary>
        public override void RemoveComponent(IValvariaPropertyInstance prop)
        {
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            if (table == null || prop == null) return;
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances.Where(p => IsComposition(p) && string.Equals(p.Parameter.StringValue, prop.Parameter.StringValue, StringComparison.OrdinalIgnoreCase)).ToList())
            {
                foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
                {
                    if (table[cut, instance] != null) table[cut, instance] = null;
                }
                table.Properties.Remove(instance);
            }
            BuildData();
            PublishAssayChangedEvent();
        }

        /// <summary>
        /// Shows the cut's new name and temperatures in its column.
        /// </summary>
        public override void UpdateCutData(IValvariaCutDescription cut)
        {
            int i = GetCutDisplayIndex(cut);
            if (i < 0) return;
            IValvariaUnitValue unit = GetLUTempUnit();
            DataFields[i].Header = cut.Name;
            if (Table != null && Table.Columns.Count > i) Table.Columns[i].Header = cut.Name;
            if (RawData.DataRecords.Count > 1)
            {
                RawData.DataRecords[0].DataColumns[i] = GetTemperatureText(cut.LowerTemperature, unit);
                RawData.DataRecords[1].DataColumns[i] = GetTemperatureText(cut.UpperTemperature, unit);
            }
            PublishAssayChangedEvent();
        }

        #endregion

        #region Groups

        /// <summary>
        /// The property groups of the property list.
        /// </summary>
        public override IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            IValvariaPropertyList list = UnityContainer.Resolve<IValvariaPropertyList>();
            return (list == null || list.GroupList == null) ? null : list.GroupList.Groups;
        }

        /// <summary>
        /// The component groups all of whose components are in the table.
        /// </summary>
        public List<object> GetDisplayGroup()
        {
            List<object> result = new List<object>();
            if (ComponentList == null) return result;
            List<string> names = GetDisplayItems().Select(o => o.ToString().ToUpperInvariant()).ToList();
            foreach (string group in GetComponentGroup())
            {
                List<string> members = ComponentList.ComponentNamesByGroup(group).ToList();
                if (members.Count > 0 && members.All(m => names.Contains(m.ToUpperInvariant()))) result.Add(group);
            }
            return result;
        }

        /// <summary>
        /// The names of the components in the table.
        /// </summary>
        public List<object> GetDisplayItems()
        {
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            if (table == null) return new List<object>();
            return GetCompositionInstances(table).Select(p => (object)p.Parameter.StringValue).ToList();
        }

        /// <summary>
        /// The view model keeps no items of its own.
        /// </summary>
        public List<object> GetCustomerizedItems(VALVARIAFilterItemType itemType)
        {
            return null;
        }

        /// <summary>
        /// The group of a component given by name or display name; null for an unknown name.
        /// </summary>
        public string GetGroup(string text)
        {
            string name = GetComponentName(text);
            if (name == null) return null;
            IValvariaComponent component = ComponentList.FindComponent(name);
            return (component == null) ? null : (component.GroupName ?? string.Empty);
        }

        /// <summary>
        /// Points a record's tag at the component of that name: its upper-case name and group;
        /// false for an unknown name.
        /// </summary>
        public bool MatchTag(VALVARIADataRecord record, string text)
        {
            VALVARIADataTag tag = (record == null) ? null : record.Tag as VALVARIADataTag;
            string name = GetComponentName(text);
            if (tag == null || name == null) return false;
            if (tag.PropertyParameter == null) tag.PropertyParameter = new VALVARIAPropertyParameter();
            tag.PropertyParameter.PropertyName = name.ToUpperInvariant();
            tag.PropertyParameter.Group = GetGroup(name);
            tag.PropertyParameter.Record = record;
            return true;
        }

        #endregion

        #region Events and commands

        /// <summary>
        /// Stops or resumes publishing assay change events on edits.
        /// </summary>
        public void SuppressAssayChangeEvent(bool suppress)
        {
            _isSuppressAssayChangeEvent = suppress;
        }

        /// <summary>
        /// Publishes that the assay changed.
        /// </summary>
        public void PublishAssayChangedEvent()
        {
            PublishAssayChanged(Assay);
        }

        /// <summary>
        /// Empties the table, fields and records.
        /// </summary>
        public override void ClearData()
        {
            Table = null;
            DataFields.Clear();
            RawData.Clear();
        }

        /// <summary>
        /// Whether the command can run; a single stream assay keeps its only cut, and the reason
        /// is returned in the argument.
        /// </summary>
        public override bool CanRunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "RemoveCut"))
            {
                VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                IValvariaAssay assay = Assay;
                IValvariaPropertiesForCutsTable table = ComponentsTable;
                if (assay != null && assay.IsSingleStream && table != null && table.Cuts.Length <= 1)
                {
                    if (result != null) result.Result = VALVARIABasicScreensResource.MessageSingleStreamAssayRemoveOnlyCut;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs a named command.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SetAssay":
                    Assay = args as IValvariaAssay;
                    return;
                case "SuppressAssayChangeEvent":
                    {
                        bool? suppress = args as bool?;
                        if (suppress.HasValue) SuppressAssayChangeEvent(suppress.Value);
                        return;
                    }
                case "PublishAssayChangedEvent":
                    PublishAssayChangedEvent();
                    return;
                case "SetPasteStatus":
                    {
                        bool? isPasting = args as bool?;
                        IsPasting = isPasting.HasValue && isPasting.Value;
                        if (!IsPasting) BuildData();
                        return;
                    }
                case "GetGroup":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        if (result != null && result.Parameter != null) result.Result = GetGroup(result.Parameter.ToString());
                        return;
                    }
                case "MatchTag":
                    {
                        VALVARIACommandComplexResult result = args as VALVARIACommandComplexResult;
                        if (result == null || result.Parameters.Count < 2) return;
                        bool matched = MatchTag(result.Parameters[0] as VALVARIADataRecord, result.Parameters[1] as string);
                        if (result.Results.Count > 0) result.Results[0] = matched;
                        else result.Results.Add(matched);
                        return;
                    }
                case "ExportTableModel":
                    {
                        VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                        if (result == null) return;
                        BuildData();
                        TableModel model = new TableModel();
                        ExportTableModel(Table as BindingDataTable, model);
                        result.Result = model;
                        return;
                    }
                case "RemoveCut":
                    {
                        IValvariaCutDescription cut = args as IValvariaCutDescription;
                        if (cut != null)
                        {
                            UpdateDataWhenNeed();
                            RemoveCut(cut);
                        }
                        return;
                    }
                case "RemoveProperty":
                    {
                        int? rowIndex = args as int?;
                        if (rowIndex.HasValue)
                        {
                            UpdateDataWhenNeed();
                            RemoveProperty(rowIndex.Value);
                        }
                        return;
                    }
                default:
                    base.RunCommand(commandname, args);
                    return;
            }
        }

        #endregion
    }
}
