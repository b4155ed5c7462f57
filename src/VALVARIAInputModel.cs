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
    /// The input of an assay: the input summary (the value of each property, a row, in each cut,
    /// a column, of the assay's "Input" table) with the pure-component and distillation view
    /// models as its children. Rows 0 and 1 hold the cuts' lower and upper temperatures and the
    /// last row takes a new property; column 0 holds the property names and the last column adds
    /// a cut. Shown by the control registered as Type + "Control".
    /// </summary>
    public class VALVARIAInputModel : VALVARIABasicPureComponentViewModel
    {
        #region Private members

        /// <summary>
        /// The name of the assay's table shown here.
        /// </summary>
        private const string InputTableName = "Input";

        private IValvariaViewModel _pureComponent = null;
        private IValvariaViewModel _distillationData = null;
        private IValvariaViewModel _activeScreenViewModel = null;
        private string _statusMessage = null;
        private string _statusColor = null;
        private bool _isSuppressAssayChangeEvent = false;

        #endregion

        #region Constructor

        /// <summary>
        /// An input view model of the container, publishing through the aggregator.
        /// </summary>
        public VALVARIAInputModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            // Callers compare this string, and the control is registered under it plus "Control".
            Type = "VALVARIAInputViewModel";
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Children

        /// <summary>
        /// The pure-component view model, made on first read with this model's screen state,
        /// case, assay and parent.
        /// </summary>
        public virtual IValvariaViewModel PureComponent
        {
            get
            {
                if (_pureComponent == null)
                {
                    _pureComponent = _container.Resolve<IValvariaViewModel>("VALVARIAPureComponentViewModel");
                    VALVARIAPureComponentViewModel vm = _pureComponent as VALVARIAPureComponentViewModel;
                    vm.ScreenOpened = ScreenOpened;
                    vm.Case = Case;
                    vm.Assay = GetAssay();
                    vm.Parent = Parent;
                }
                return _pureComponent;
            }
            set
            {
                _pureComponent = value;
                OnPropertyChanged("PureComponent");
            }
        }

        /// <summary>
        /// The distillation view model, made on first read with this model's screen state, case,
        /// assay and parent.
        /// </summary>
        public virtual IValvariaViewModel DistillationData
        {
            get
            {
                if (_distillationData == null)
                {
                    _distillationData = _container.Resolve<IValvariaViewModel>("VALVARIADistillationViewModel");
                    VALVARIADistillationViewModel vm = _distillationData as VALVARIADistillationViewModel;
                    vm.ScreenOpened = ScreenOpened;
                    vm.Case = Case;
                    vm.Assay = GetAssay();
                    vm.Parent = Parent;
                }
                return _distillationData;
            }
            set
            {
                _distillationData = value;
                OnPropertyChanged("DistillationData");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The assay's "Input" table.
        /// </summary>
        public override IValvariaPropertiesForCutsTable ComponentsTable
        {
            get
            {
                IValvariaAssay assay = GetAssay();
                if (assay == null || assay.namedRawDataCuts == null || !assay.namedRawDataCuts.ContainsKey(InputTableName)) return null;
                return assay.namedRawDataCuts[InputTableName];
            }
        }

        /// <summary>
        /// Whether the input is shown in the simulator's pop-up, where the assay characterizes
        /// itself when AutoCalculate is on.
        /// </summary>
        public bool IsfromHysysPopUp { get; set; }

        /// <summary>
        /// The view model watching the assay for the screen (the assay view model), whose
        /// commands the characterize buttons run.
        /// </summary>
        public IValvariaViewModel ActiveScreenViewModel
        {
            get { return _activeScreenViewModel; }
            set
            {
                _activeScreenViewModel = value;
                OnPropertyChanged("ActiveScreenViewModel");
            }
        }

        /// <summary>
        /// Whether the assay characterizes itself after each change.
        /// </summary>
        public bool AutoCalculate
        {
            get
            {
                IValvariaAssay assay = GetAssay();
                return assay != null && assay.IsAutoCharacterize;
            }
            set
            {
                IValvariaAssay assay = GetAssay();
                if (assay != null && assay.IsAutoCharacterize != value)
                {
                    assay.IsAutoCharacterize = value;
                    OnPropertyChanged("AutoCalculate");
                }
            }
        }

        /// <summary>
        /// The assay's status as text, shown in the status bar.
        /// </summary>
        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        /// <summary>
        /// The colour of the status bar: "Green", "Red" or "Yellow".
        /// </summary>
        public string StatusColor
        {
            get { return _statusColor; }
            set
            {
                _statusColor = value;
                OnPropertyChanged("StatusColor");
            }
        }

        #endregion

        #region Screen

        /// <summary>
        /// The input's navigation node: it opens the input summary screen on this view model.
        /// Built on every read; the setter ignores values.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAScreenFactoryKeys.InputSummaryScreenFactory,
                    MainSubject = new InputSummaryScreenSubject() { ViewModel = this },
                    NodeDisplayText = VALVARIABasicScreensResource.TextInput
                };
            }
            set
            {
            }
        }

        /// <summary>
        /// The assay this input belongs to: the parent's data object.
        /// </summary>
        protected IValvariaAssay GetAssay()
        {
            return (Parent == null) ? null : Parent.GetDataObject() as IValvariaAssay;
        }

        /// <summary>
        /// Shows the assay's status: good, failed, or not characterized with the first error.
        /// </summary>
        public void UpdateAssayStatusBar()
        {
            IValvariaAssay assay = GetAssay();
            if (assay == null || assay.Description == null) return;
            switch (assay.Description.Status)
            {
                case ValvariaAssayStatus.Good:
                    StatusColor = "Green";
                    StatusMessage = VALVARIABasicScreensResource.ContentOKButton;
                    break;
                case ValvariaAssayStatus.Bad:
                    StatusColor = "Red";
                    StatusMessage = VALVARIABasicScreensResource.TextStatusFailed;
                    break;
                case ValvariaAssayStatus.DirtyCut:
                case ValvariaAssayStatus.DirtyWhole:
                    string error = (assay.Errors == null) ? null : assay.Errors.FirstOrDefault(x => x.StartsWith("Error@ "));
                    StatusColor = (error == null) ? "Yellow" : "Red";
                    StatusMessage = (error == null) ? VALVARIABasicScreensResource.StatusBarMsgUnChara : error.Replace("Error@ ", string.Empty);
                    break;
                default:
                    break;
            }
            // Bindings on the watching view model read its commands again.
            OnPropertyChanged("ActiveScreenViewModel");
        }

        /// <summary>
        /// Formats the table's cells: the temperature and value cells the user may edit in the
        /// user-modifiable style, the labels in the default style.
        /// </summary>
        public void FormatTableFontStyle(DataTable table)
        {
            if (table == null) return;
            for (int r = 0; r < table.Rows.Count; r++)
            {
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    IDataCell cell = table.Rows[r][c];
                    if (c == 0 || c == table.Columns.Count - 1)
                        VALVARIAUtility.SetApplicationDefaultFontStyle(cell);
                    else
                        VALVARIAUtility.SetUserModifiableFontStyle(cell);
                }
            }
        }

        /// <summary>
        /// Formats the cells, then locks the temperature labels and the add-cut column.
        /// </summary>
        public override void SetGridReadOnlyProperty()
        {
            FormatTableFontStyle(Table);
            base.SetGridReadOnlyProperty();
        }

        /// <summary>
        /// Whether the whole input is read-only; an assay's own input is editable.
        /// </summary>
        public virtual bool TableIsReadonly()
        {
            return false;
        }

        /// <summary>
        /// The control showing this view model: the one registered as Type + "Control".
        /// </summary>
        public virtual IValvariaCommonControl GetViewModelControl()
        {
            return UnityContainer.Resolve<IValvariaCommonControl>(Type + "Control");
        }

        /// <summary>
        /// Drops the table and the children's data, before the model is dropped.
        /// </summary>
        public override void Clear()
        {
            Table = null;
            DataFields.Clear();
            RawData.Clear();
            ClearChildren(_pureComponent, _distillationData);
        }

        /// <summary>
        /// Drops the children's data; the distillation view model also lets go of its events.
        /// </summary>
        protected static void ClearChildren(IValvariaViewModel pureComponent, IValvariaViewModel distillationData)
        {
            VALVARIAPureComponentViewModel pure = pureComponent as VALVARIAPureComponentViewModel;
            if (pure != null) pure.ClearData();
            VALVARIADistillationViewModel distillation = distillationData as VALVARIADistillationViewModel;
            if (distillation != null) distillation.Clear();
        }

        #endregion

        #region Building the table

        /// <summary>
        /// Builds the fields, records and table from the assay's "Input" table, made from the
        /// merged raw data when the assay has none.
        /// </summary>
        public override void BuildData()
        {
            IValvariaAssay assay = GetAssay();
            if (assay != null && assay.namedRawDataCuts != null && !assay.namedRawDataCuts.ContainsKey(InputTableName))
            {
                IValvariaPropertiesForCutsTable input = assay.CreateRawDataTable(InputTableName);
                if (input != null && assay.MergedRawData != null) input.MergeAndOverwrite(assay.MergedRawData);
            }
            BuildRawData();
            CreateTableFromRawData();
        }

        /// <summary>
        /// Makes the fields and records: the temperature rows, a row per property instance and
        /// the blank row; the property column, a column per cut and the add-cut column.
        /// </summary>
        public void BuildRawData()
        {
            RawData.Clear();
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            List<IValvariaCutDescription> cuts = (table == null) ? new List<IValvariaCutDescription>() : table.Cuts.Cuts.ToList();
            SetCutFields(VALVARIABasicScreensResource.TextPropertyName, 220, cuts);
            AddTemperatureRows(cuts);
            if (table != null)
            {
                IValvariaUnitSet unitSet = GetCurrentUnitSet();
                foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
                {
                    if (instance == null || instance.Property == null) continue;
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    record.DataColumns.Add(instance.Description);
                    AddCutValues(record, table, cuts, instance);
                    VALVARIAPropertyParameter parameter = VALVARIAUtility.GetPropertyParameterFromInstance(instance, unitSet) ?? new VALVARIAPropertyParameter();
                    parameter.Record = record;
                    record.Tag = new VALVARIADataTag() { DataType = VALVARIADataColumnType.PropertyNormal, PropertyInstance = instance, PropertyParameter = parameter };
                    RawData.DataRecords.Add(record);
                }
            }
            RawData.DataRecords.Add(CreateBlankRecord(cuts.Count));
        }

        #endregion

        #region Editing

        /// <summary>
        /// Writes a cell edit to the "Input" table: a cut temperature (rows 0 and 1), a new
        /// property (the last row's name) or a value.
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
                if (!AddProperty(record.DataColumns[0].ToString())) return;
                BuildData();
            }
            else if (tag != null && tag.PropertyInstance != null && column >= 1 && column <= cutCount)
            {
                IValvariaCutDescription cut = table.Cuts[column - 1];
                IValvariaPropertyValue value = table[cut, tag.PropertyInstance] ?? table.CreateAt(cut, tag.PropertyInstance);
                double number;
                object text = record.DataColumns[column];
                if (text != null && double.TryParse(text.ToString(), out number))
                    value.ValueInCurrentUnits = number;
                else
                    value.VType = ValvariaValueType.vaf_UNKNOWN;
            }
            else return;

            if (Parent != null) Parent.IsDirty = true;
            if (!_isSuppressAssayChangeEvent) PublishAssayChangedEvent();
        }

        /// <summary>
        /// Adds an instance of the named property to the "Input" table, with an unknown value at
        /// every cut; false when the property list has no such property.
        /// </summary>
        public bool AddProperty(string propertyName)
        {
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            if (table == null || string.IsNullOrEmpty(propertyName)) return false;
            IValvariaPropertyList list = UnityContainer.Resolve<IValvariaPropertyList>();
            IValvariaProperty property = (list == null) ? null : list.Find(propertyName);
            if (property == null) return false;
            IValvariaPropertyInstance instance = table.Properties.CreatePropertyInstance(property.Name);
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
            {
                table.CreateAt(cut, instance).VType = ValvariaValueType.vaf_UNKNOWN;
            }
            return true;
        }

        /// <summary>
        /// Adds a cut with that name and no temperatures to the "Input" table.
        /// </summary>
        public override void AddNewCut(string cutname)
        {
            if (CreateNamedCut(ComponentsTable, cutname) == null) return;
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
        /// Removes the property instance and its values from the "Input" table.
        /// </summary>
        public override void RemoveComponent(IValvariaPropertyInstance prop)
        {
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            if (table == null || prop == null) return;
            foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
            {
                if (table[cut, prop] != null) table[cut, prop] = null;
            }
            table.Properties.Remove(prop);
            BuildData();
            PublishAssayChangedEvent();
        }

        /// <summary>
        /// Removes every instance of a property removed from the library.
        /// </summary>
        private void RemoveLibraryProperty(string propertyName)
        {
            IValvariaPropertiesForCutsTable table = ComponentsTable;
            if (table == null || string.IsNullOrEmpty(propertyName)) return;
            foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstancesForProperty(propertyName).ToList())
            {
                foreach (IValvariaCutDescription cut in table.Cuts.Cuts)
                {
                    if (table[cut, instance] != null) table[cut, instance] = null;
                }
                table.Properties.Remove(instance);
            }
            if (ScreenOpened) BuildData();
        }

        /// <summary>
        /// Publishes that the assay changed.
        /// </summary>
        public void PublishAssayChangedEvent()
        {
            PublishAssayChanged(GetAssay());
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs a named command.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "UpdateCommandStatus":
                    UpdateAssayStatusBar();
                    return;
                case "SetAssay":
                    PureComponent.RunCommand("SetAssay", args);
                    DistillationData.RunCommand("SetAssay", args);
                    if (ScreenOpened) BuildData();
                    return;
                case "RemoveLibraryProperty":
                    {
                        VALVARIAPropertyCustomizationEventArgs customization = args as VALVARIAPropertyCustomizationEventArgs;
                        if (customization != null) RemoveLibraryProperty(customization.PropertyName);
                        return;
                    }
                case "SuppressAssayChangeEvent":
                    {
                        bool? suppress = args as bool?;
                        if (suppress.HasValue) _isSuppressAssayChangeEvent = suppress.Value;
                        return;
                    }
                case "PublishAssayChangedEvent":
                    PublishAssayChangedEvent();
                    return;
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
