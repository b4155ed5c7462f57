namespace BelneLia.TorroRex.BasicScreens
{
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

    /// <summary>
    /// View model of a built-in assay library node: a grid with one row per library assay and a
    /// column per assay description item or whole-crude property chosen. The assays can be sent
    /// to the current case or copied to a user library. The column choice is shared by all library
    /// nodes: it is kept on the parent (the assay library summary) and each node reloads it when a
    /// sibling saves it.
    /// </summary>
    public class VALVARIABuiltInAssayLibraryViewModel : VALVARIABasicViewModel
    {
        #region Fields

        private readonly List<string> _selectedAssays = new List<string>();
        private readonly List<VALVARIALimitedCutPropertyVM> _addedCutProperty = new List<VALVARIALimitedCutPropertyVM>();
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the VALVARIABuiltInAssayLibraryViewModel class.
        /// </summary>
        /// <param name="container">The <see cref="IUnityContainer"/>.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator"/>.</param>
        public VALVARIABuiltInAssayLibraryViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this._container = container;
            this.EventAggregator = eventAggregator;
            this.Type = "VALVARIABuiltInAssayLibraryViewModel";
            this.Name = VALVARIABasicScreensResource.TextBuiltInLibrary;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the node configuration; each read builds it from this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIABuiltInAssayLibraryScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = this.Name
                };
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets the library's configuration (the data object).
        /// </summary>
        public LibraryConfig LibraryConfig
        {
            get { return this.GetDataObject() as LibraryConfig; }
        }

        /// <summary>
        /// Gets the grid's table.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return this._table;
            }

            private set
            {
                BindingDataTable oldTable = this._table as BindingDataTable;
                if (oldTable != null && !ReferenceEquals(oldTable, value))
                {
                    oldTable.ItemsSource = null;
                    oldTable.Reset();
                }

                this._table = value;
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Gets the grid's records, one per library assay.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return this._rawData; }
        }

        /// <summary>
        /// Gets the names of the assays selected in the grid.
        /// </summary>
        public List<string> SelectedAssays
        {
            get { return this._selectedAssays; }
        }

        /// <summary>
        /// Gets the grid's columns (assay name, descriptions and properties), by BindColumnIndex.
        /// </summary>
        public List<VALVARIALimitedCutPropertyVM> AddedCutProperty
        {
            get { return this._addedCutProperty; }
        }

        /// <summary>
        /// Gets the description items always shown by this kind of library (not offered in the
        /// description list and not removable).
        /// </summary>
        public virtual List<ValvariaDescriptionItemType> DefaultDescriptionTypes
        {
            get { return new List<ValvariaDescriptionItemType>() { ValvariaDescriptionItemType.ConversionResult, ValvariaDescriptionItemType.ValueBasis }; }
        }

        /// <summary>
        /// Gets the column kind of description columns (it chooses their header template).
        /// </summary>
        protected virtual VALVARIADataColumnType DescriptionColumnType
        {
            get { return VALVARIADataColumnType.Description; }
        }

        /// <summary>
        /// Gets the column kind of property columns (it chooses their header template).
        /// </summary>
        protected virtual VALVARIADataColumnType PropertyColumnType
        {
            get { return VALVARIADataColumnType.CutProperty; }
        }

        /// <summary>
        /// Gets the library manager's object of this node's library, or null.
        /// </summary>
        protected IValvariaAssayLibrary Library
        {
            get
            {
                LibraryConfig config = this.LibraryConfig;
                if (config == null || !this.UnityContainer.IsRegistered<IValvariaAssayLibraryManager>())
                {
                    return null;
                }

                return VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(this.UnityContainer.Resolve<IValvariaAssayLibraryManager>(), config.Name);
            }
        }

        /// <summary>
        /// Gets the parent summary's shared column options, or null without such a parent.
        /// </summary>
        protected VALVARIAAssayLibrarySummaryViewModel Summary
        {
            get { return this.Parent as VALVARIAAssayLibrarySummaryViewModel; }
        }

        #endregion

        #region Data

        /// <summary>
        /// Rebuilds the grid: the columns (from the shared options the first time) and a record
        /// per library assay.
        /// </summary>
        public override void BuildData()
        {
            if (this._addedCutProperty.Count == 0)
            {
                this.LoadCutPropertyOptions();
            }

            this.BuildRawData();
            BindingDataTable table = new BindingDataTable(this.CreateBindingFields());
            table.ItemsSource = this.RawData.DataRecords;
            this.Table = table;
            this.IsDirty = false;
        }

        /// <summary>
        /// Fills RawData with a record per library assay: its value for each column, in column
        /// order.
        /// </summary>
        public void BuildRawData()
        {
            this.RawData.Clear();
            IValvariaAssayLibrary library = this.Library;
            if (library == null)
            {
                return;
            }

            List<VALVARIALimitedCutPropertyVM> columns = this._addedCutProperty.OrderBy(c => c.BindColumnIndex).ToList();
            foreach (string name in library.AssayNames)
            {
                IValvariaAssay assay = library[name];
                VALVARIADataRecord record = new VALVARIADataRecord();
                foreach (VALVARIALimitedCutPropertyVM column in columns)
                {
                    record.DataColumns.Add(this.GetCellValue(name, assay, column));
                }

                record.Tag = name;
                this.RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// The value of a library assay in a column: its name, a description item's text, or the
        /// whole-crude value of the property in the column's unit (null when it has none).
        /// </summary>
        /// <param name="name">The assay's name in the library.</param>
        /// <param name="assay">The assay.</param>
        /// <param name="column">The column.</param>
        /// <returns>The value.</returns>
        public object GetCellValue(string name, IValvariaAssay assay, VALVARIALimitedCutPropertyVM column)
        {
            if (column.IsAssayName)
            {
                return name;
            }

            if (assay == null)
            {
                return null;
            }

            if (column.IsAssayDescriptionProp)
            {
                return assay.Description.GetDescriptionItemText(column.DescriptionType);
            }

            IValvariaPropertyValue value = GetWholeCrudeValue(assay, column);
            if (value == null || value.VType == ValvariaValueType.Empty)
            {
                return null;
            }

            IValvariaUnitValue unit = column.CutProperty == null || column.CutProperty.Property == null ? null : column.CutProperty.Property.UnitValue;
            return value.GetValueInUnits(unit);
        }

        /// <summary>
        /// The whole-crude value of a column's property in an assay (its merged data first, then
        /// its micro-cuts), or null.
        /// </summary>
        /// <param name="assay">The assay.</param>
        /// <param name="column">The column.</param>
        /// <returns>The value, or null.</returns>
        private static IValvariaPropertyValue GetWholeCrudeValue(IValvariaAssay assay, VALVARIALimitedCutPropertyVM column)
        {
            foreach (IValvariaPropertiesForCutsTable table in new[] { assay.MergedRawData, assay.MicroCuts })
            {
                foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
                {
                    if (instance.Property == null || !string.Equals(instance.Property.Name, column.PropSelectItem))
                    {
                        continue;
                    }

                    if (column.IsComponentProperty && !string.Equals(instance.Parameter.StringValue, column.CompNameSelectItem))
                    {
                        continue;
                    }

                    foreach (KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue> pair in table.ValuesForProperty(instance))
                    {
                        if (VALVARIAUtility.IsWholeCrudeCut(pair.Key) && pair.Value != null)
                        {
                            return pair.Value;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// The grid's columns: one per entry of AddedCutProperty, bound to the record position.
        /// </summary>
        /// <returns>The columns.</returns>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> result = new List<BindingDataColumn>();
            int position = 0;
            foreach (VALVARIALimitedCutPropertyVM column in this._addedCutProperty.OrderBy(c => c.BindColumnIndex))
            {
                double width = column.IsAssayName ? 150 : VALVARIAPreDefineValue.DataColumnWidth;
                if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(position))
                {
                    width = this.ColumnWidthSetting[position];
                }

                BindingDataColumn dataColumn = new BindingDataColumn(string.Format("[{0}]", position))
                {
                    Header = this.GetColumnHeaderDisplayName(column),
                    DefaultDataType = column.IsAssayDescriptionProp ? DataRow.StringType : DataRow.DoubleType,
                    Width = width,
                    IsFrozen = column.IsAssayName,
                    IsReadOnly = true,
                    Tag = new VALVARIADataTag()
                    {
                        DataType = column.IsAssayDescriptionProp ? this.DescriptionColumnType : this.PropertyColumnType,
                        CustomizedObject = column,
                        // The header's unit selector sends this name, by which SetUnitOfCutUnit
                        // finds the column.
                        PropertyParameter = new VALVARIAPropertyParameter() { PropertyName = this.GetColumnHeaderDisplayName(column) }
                    }
                };
                result.Add(dataColumn);
                position++;
            }

            return result;
        }

        /// <summary>
        /// The header of a column: the description item's name, or the property (with its
        /// component) and its unit.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <returns>The header.</returns>
        public string GetColumnHeaderDisplayName(VALVARIACutPropertyVM column)
        {
            if (column.IsAssayDescriptionProp)
            {
                return column.PropSelectItem;
            }

            string header = column.PropSelectItem;
            if (column.IsComponentProperty && !string.IsNullOrEmpty(column.CompNameSelectItem))
            {
                header = header + " " + column.CompNameSelectItem;
            }

            return string.IsNullOrEmpty(column.PropUnitSelectItem) ? header : header + " (" + column.PropUnitSelectItem + ")";
        }

        /// <summary>
        /// The column bound to that data column, or null.
        /// </summary>
        /// <param name="columnIndex">The data column.</param>
        /// <returns>The column's view model.</returns>
        public VALVARIALimitedCutPropertyVM GetCutPropVM(int columnIndex)
        {
            return this._addedCutProperty.FirstOrDefault(c => c.BindColumnIndex == columnIndex);
        }

        #endregion

        #region Columns

        /// <summary>
        /// Makes the default columns: the assay name and the library's fixed description items.
        /// </summary>
        public void CreateDefaultColumns()
        {
            this._addedCutProperty.Clear();
            VALVARIALimitedCutPropertyVM assay = VALVARIALimitedCutPropertyVM.CreateLimitedDescription(ValvariaDescriptionItemType.Description, VALVARIABasicScreensResource.TextAssay, 0);
            assay.IsAssayName = true;
            assay.DefaultProperty = true;
            this._addedCutProperty.Add(assay);
            foreach (ValvariaDescriptionItemType type in this.DefaultDescriptionTypes)
            {
                this._addedCutProperty.Add(VALVARIALimitedCutPropertyVM.CreateLimitedDescription(type, VALVARIAAssayDescriptionVM.GetDisplayName(type), this._addedCutProperty.Count));
            }
        }

        /// <summary>
        /// A new property column's view model: the case's property groups and units, placed after
        /// the last column.
        /// </summary>
        /// <returns>The view model.</returns>
        public VALVARIALimitedCutPropertyVM CreateNewCutPropertyVM()
        {
            Dictionary<string, List<IValvariaProperty>> groups = new Dictionary<string, List<IValvariaProperty>>();
            if (this.UnityContainer.IsRegistered<IValvariaPropertyList>())
            {
                IValvariaPropertyList list = this.UnityContainer.Resolve<IValvariaPropertyList>();
                if (list.GroupList != null)
                {
                    foreach (IValvariaPropertyGroup group in list.GroupList.Groups)
                    {
                        groups[group.Name] = group.Properties.ToList();
                    }
                }
            }

            IValvariaCase currentCase = this.GetCurrentCase();
            List<string> components = new List<string>();
            if (this.UnityContainer.IsRegistered<IValvariaComponentList>())
            {
                components = this.UnityContainer.Resolve<IValvariaComponentList>().Components.Select(c => c.Name).ToList();
            }

            int index = this._addedCutProperty.Count == 0 ? 0 : this._addedCutProperty.Max(c => c.BindColumnIndex) + 1;
            VALVARIALimitedCutPropertyVM vm = new VALVARIALimitedCutPropertyVM(groups, currentCase == null ? null : currentCase.CurrentUnits, components, index);
            vm.GroupSelectItem = groups.Keys.FirstOrDefault();
            return vm;
        }

        /// <summary>
        /// Whether another property column shows the same property (and component).
        /// </summary>
        /// <param name="vm">The column being added or edited.</param>
        /// <returns>True for a repeat.</returns>
        public bool IsPropertyRepeated(VALVARIALimitedCutPropertyVM vm)
        {
            return this._addedCutProperty.Any(c => !ReferenceEquals(c, vm)
                && !c.IsAssayDescriptionProp
                && string.Equals(c.PropSelectItem, vm.PropSelectItem)
                && (!vm.IsComponentProperty || string.Equals(c.CompNameSelectItem, vm.CompNameSelectItem)));
        }

        /// <summary>
        /// Adds a property column after the column it was asked at (BindColumnIndex); the
        /// columns after it move one on.
        /// </summary>
        /// <param name="vm">The new column.</param>
        public void AddNewCutProperty(VALVARIALimitedCutPropertyVM vm)
        {
            int index = Math.Min(Math.Max(vm.BindColumnIndex + 1, 1), this._addedCutProperty.Count);
            this.InsertColumn(index, vm);
            this.BuildData();
        }

        /// <summary>
        /// Ticks in the description list the items shown as columns.
        /// </summary>
        /// <param name="descriptionVM">The description list.</param>
        public void InitializeDescriptionItem(VALVARIAAssayDescriptionVM descriptionVM)
        {
            descriptionVM.SetCheckedTypes(this._addedCutProperty.Where(c => c.IsAssayDescriptionProp && !c.IsAssayName).Select(c => c.DescriptionType));
        }

        /// <summary>
        /// Makes the description columns follow the description list: unticked items are removed,
        /// newly ticked items are inserted after the given column.
        /// </summary>
        /// <param name="descriptionVM">The description list.</param>
        /// <param name="columnIndex">The column the menu was opened at (-1: at the end).</param>
        public void InsertAssayDescription(VALVARIAAssayDescriptionVM descriptionVM, int columnIndex)
        {
            foreach (VALVARIAAssayDescriptionViewModel row in descriptionVM.AssayDescriptions)
            {
                VALVARIALimitedCutPropertyVM existing = this._addedCutProperty.FirstOrDefault(c => c.IsAssayDescriptionProp && !c.IsAssayName && c.DescriptionType == row.DescriptionType);
                if (!row.IsChecked && existing != null)
                {
                    this.RemoveColumn(existing);
                }
            }

            int index = columnIndex < 0 ? this._addedCutProperty.Count : Math.Min(columnIndex + 1, this._addedCutProperty.Count);
            foreach (VALVARIAAssayDescriptionViewModel row in descriptionVM.AssayDescriptions)
            {
                bool shown = this._addedCutProperty.Any(c => c.IsAssayDescriptionProp && !c.IsAssayName && c.DescriptionType == row.DescriptionType);
                if (row.IsChecked && !shown)
                {
                    this.InsertColumn(index, VALVARIALimitedCutPropertyVM.CreateLimitedDescription(row.DescriptionType, row.DisplayName, index));
                    index++;
                }
            }

            this.BuildData();
        }

        /// <summary>
        /// Replaces the column at that data column with the edited one.
        /// </summary>
        /// <param name="columnIndex">The data column.</param>
        /// <param name="vm">The edited column.</param>
        public void UpdateCutProperty(int columnIndex, VALVARIALimitedCutPropertyVM vm)
        {
            VALVARIALimitedCutPropertyVM old = this.GetCutPropVM(columnIndex);
            if (old == null)
            {
                return;
            }

            int position = this._addedCutProperty.IndexOf(old);
            vm.BindColumnIndex = old.BindColumnIndex;
            this._addedCutProperty[position] = vm;
            this.BuildData();
        }

        /// <summary>
        /// Removes the column at that data column (the assay name column stays).
        /// </summary>
        /// <param name="columnIndex">The data column.</param>
        public void RemoveColumnInAssayLibrary(int columnIndex)
        {
            VALVARIALimitedCutPropertyVM column = this.GetCutPropVM(columnIndex);
            if (column == null || column.IsAssayName)
            {
                return;
            }

            this.RemoveColumn(column);
            this.BuildData();
        }

        /// <summary>
        /// Shows a property column in another unit: every property column whose header is the
        /// given one takes the unit.
        /// </summary>
        /// <param name="header">The column header.</param>
        /// <param name="unitName">The unit.</param>
        public void SetUnitOfCutUnit(string header, string unitName)
        {
            foreach (VALVARIALimitedCutPropertyVM column in this._addedCutProperty)
            {
                if (column.IsAssayDescriptionProp || !string.Equals(this.GetColumnHeaderDisplayName(column), header))
                {
                    continue;
                }

                column.PropUnitSelectItem = unitName;
                column.PropUnitValueByUser = unitName;
                column.CutProperty = column.BuildCutProperty();
            }

            this.BuildData();
        }

        /// <summary>
        /// Writes the columns and widths to the options shared by the library nodes.
        /// </summary>
        public void SaveCutPropertyOptions()
        {
            VALVARIAAssayLibrarySummaryViewModel summary = this.Summary;
            if (summary == null)
            {
                return;
            }

            summary.ColumnOptions = this._addedCutProperty.OrderBy(c => c.BindColumnIndex).Select(c => c.IsAssayDescriptionProp
                ? "Description:" + c.DescriptionType.ToString() + ":" + (c.IsAssayName ? "Name" : c.PropSelectItem)
                : "Property:" + c.ToJsonString()).ToList();
            if (this.ColumnWidthSetting != null)
            {
                summary.ColumnWidthSetting = new Dictionary<int, double>(this.ColumnWidthSetting);
            }
        }

        /// <summary>
        /// Takes the columns and widths from the shared options (the default columns when none
        /// are saved).
        /// </summary>
        public void LoadCutPropertyOptions()
        {
            VALVARIAAssayLibrarySummaryViewModel summary = this.Summary;
            if (summary == null || summary.ColumnOptions == null || summary.ColumnOptions.Count == 0)
            {
                this.CreateDefaultColumns();
                return;
            }

            this._addedCutProperty.Clear();
            foreach (string option in summary.ColumnOptions)
            {
                int index = this._addedCutProperty.Count;
                if (option.StartsWith("Property:", StringComparison.Ordinal))
                {
                    VALVARIALimitedCutPropertyVM vm = this.CreateNewCutPropertyVM();
                    vm.BindColumnIndex = index;
                    if (vm.ParseJsonString(option.Substring("Property:".Length)))
                    {
                        this._addedCutProperty.Add(vm);
                    }

                    continue;
                }

                string[] parts = option.Split(new[] { ':' }, 3);
                ValvariaDescriptionItemType type;
                if (parts.Length == 3 && Enum.TryParse(parts[1], out type))
                {
                    VALVARIALimitedCutPropertyVM vm = VALVARIALimitedCutPropertyVM.CreateLimitedDescription(type, parts[2] == "Name" ? VALVARIABasicScreensResource.TextAssay : parts[2], index);
                    if (parts[2] == "Name")
                    {
                        vm.IsAssayName = true;
                        vm.DefaultProperty = true;
                    }

                    this._addedCutProperty.Add(vm);
                }
            }

            if (summary.ColumnWidthSetting != null)
            {
                this.ColumnWidthSetting = new Dictionary<int, double>(summary.ColumnWidthSetting);
            }
        }

        /// <summary>
        /// Inserts a column at a position and renumbers the data columns.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="vm">The column.</param>
        private void InsertColumn(int position, VALVARIALimitedCutPropertyVM vm)
        {
            List<VALVARIALimitedCutPropertyVM> ordered = this._addedCutProperty.OrderBy(c => c.BindColumnIndex).ToList();
            ordered.Insert(Math.Min(Math.Max(position, 0), ordered.Count), vm);
            this.Renumber(ordered);
        }

        /// <summary>
        /// Removes a column and renumbers the data columns.
        /// </summary>
        /// <param name="vm">The column.</param>
        private void RemoveColumn(VALVARIALimitedCutPropertyVM vm)
        {
            List<VALVARIALimitedCutPropertyVM> ordered = this._addedCutProperty.OrderBy(c => c.BindColumnIndex).ToList();
            ordered.Remove(vm);
            this.Renumber(ordered);
        }

        /// <summary>
        /// Numbers the columns 0, 1, ... in the given order.
        /// </summary>
        /// <param name="ordered">The columns.</param>
        private void Renumber(List<VALVARIALimitedCutPropertyVM> ordered)
        {
            this._addedCutProperty.Clear();
            for (int i = 0; i < ordered.Count; i++)
            {
                ordered[i].BindColumnIndex = i;
                this._addedCutProperty.Add(ordered[i]);
            }
        }

        #endregion

        #region Assays

        /// <summary>
        /// Whether assays can be sent or copied: a case is open and the library is loaded.
        /// </summary>
        /// <returns>True when they can.</returns>
        public bool enableSendAssayToCase()
        {
            LibraryConfig config = this.LibraryConfig;
            return this.GetCurrentCase() != null && config != null && config.IsLoaded && !config.IsFail;
        }

        /// <summary>
        /// Copies the selected library assays into the current case, each under a name the case
        /// does not use yet, and tells the program which assays were added.
        /// </summary>
        /// <returns>The case assays made.</returns>
        public List<IValvariaAssay> SendLibraryAssaysToCase()
        {
            List<IValvariaAssay> added = new List<IValvariaAssay>();
            IValvariaCase currentCase = this.GetCurrentCase();
            IValvariaAssayLibrary library = this.Library;
            if (currentCase == null || library == null)
            {
                return added;
            }

            foreach (string name in this._selectedAssays)
            {
                string caseName = VALVARIAUtility.GetUnrepeatedAssayName(currentCase, name);
                IValvariaAssay assay = library.CopyAssayToCase(name, currentCase, caseName);
                if (assay != null)
                {
                    added.Add(assay);
                }
            }

            if (added.Count > 0 && this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(
                    new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.AddAssay, added.Select(a => a.uuid).ToList(), currentCase.uuid));
            }

            return added;
        }

        /// <summary>
        /// Asks for a user library (other than this one) that can take assays and copies the
        /// selected assays into it.
        /// </summary>
        public void CopytoOtherLibrary()
        {
            List<string> targets = VALVARIALibraryConfiguration.Libraries
                .Where(l => l.CanChange() && l.IsLoaded && !l.IsFail && (this.LibraryConfig == null || !string.Equals(l.Name, this.LibraryConfig.Name)))
                .Select(l => l.Name).ToList();
            if (targets.Count == 0)
            {
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIABasicScreensResource.MessageNoLibraryToCopyTo, VALVARIAMessageBoxWindowButton.OKButton, VALVARIAMessageBoxWindowImage.Information);
                return;
            }

            SelectLibrary select = new SelectLibrary();
            select.label1.Content = VALVARIABasicScreensResource.TextSelectLibrary;
            select.comboBoxLibrary.ItemsSource = targets;
            select.comboBoxLibrary.SelectedIndex = 0;
            GenericWindow window = new GenericWindow();
            window.Title = VALVARIAShellResource.Shell_ProductName;
            window.SetContent(select);
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            bool? result = window.ShowDialog();
            if (result == true && select.comboBoxLibrary.SelectedItem != null)
            {
                this.CopyAssaysToLibrary(select.comboBoxLibrary.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Copies the selected assays into the named library, each under a name that library does
        /// not use yet.
        /// </summary>
        /// <param name="libraryName">The target library.</param>
        /// <returns>How many assays were copied.</returns>
        public int CopyAssaysToLibrary(string libraryName)
        {
            IValvariaAssayLibrary source = this.Library;
            IValvariaAssayLibrary target = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(this.UnityContainer.Resolve<IValvariaAssayLibraryManager>(), libraryName);
            if (source == null || target == null)
            {
                return 0;
            }

            int copied = 0;
            foreach (string name in this._selectedAssays)
            {
                string newName = name;
                int count = 1;
                while (target.ContainsAssayName(newName))
                {
                    newName = string.Format("{0} ({1})", name, count);
                    count++;
                }

                source.CopyAssayToLibrary(name, target, newName);
                copied++;
            }

            if (copied > 0 && this.EventAggregator != null)
            {
                this.EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Publish(new VALVARIACustomLibraryReloadEventArgs() { LibraryName = libraryName });
            }

            return copied;
        }

        /// <summary>
        /// The current case, or null.
        /// </summary>
        /// <returns>The case.</returns>
        protected IValvariaCase GetCurrentCase()
        {
            if (this.UnityContainer == null || !this.UnityContainer.IsRegistered<IValvariaDocument>())
            {
                return null;
            }

            return this.UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Runs the commands the library grids send.
        /// </summary>
        /// <param name="commandname">The command.</param>
        /// <param name="args">Its argument.</param>
        public override void RunCommand(string commandname, object args)
        {
            VALVARIACommandGeneralResult general = args as VALVARIACommandGeneralResult;
            VALVARIACommandComplexResult complex = args as VALVARIACommandComplexResult;
            switch (commandname)
            {
                case "BuildDataForGlobalUnitSetChanged":
                    IValvariaCase currentCase = this.GetCurrentCase();
                    foreach (VALVARIALimitedCutPropertyVM column in this._addedCutProperty.Where(c => !c.IsAssayDescriptionProp))
                    {
                        column.RefreshUnit(currentCase == null ? null : currentCase.CurrentUnits);
                    }

                    this.BuildData();
                    break;
                case "CreateNewCutPropertyVM":
                    if (general != null)
                    {
                        general.Result = this.CreateNewCutPropertyVM();
                    }

                    break;
                case "InitializeDescriptionItem":
                    if (args is VALVARIAAssayDescriptionVM)
                    {
                        this.InitializeDescriptionItem((VALVARIAAssayDescriptionVM)args);
                    }

                    break;
                case "IsPropertyRepeated":
                    if (general != null && general.Parameter is VALVARIALimitedCutPropertyVM)
                    {
                        general.Result = this.IsPropertyRepeated((VALVARIALimitedCutPropertyVM)general.Parameter);
                    }

                    break;
                case "AddNewCutProperty":
                    if (general != null && general.Parameter is VALVARIALimitedCutPropertyVM)
                    {
                        this.AddNewCutProperty((VALVARIALimitedCutPropertyVM)general.Parameter);
                    }

                    break;
                case "SaveCutPropertyOptions":
                    this.SaveCutPropertyOptions();
                    break;
                case "InsertAssayDescription":
                    if (complex != null && complex.Parameters.Count > 1 && complex.Parameters[0] is VALVARIAAssayDescriptionVM && complex.Parameters[1] is int)
                    {
                        this.InsertAssayDescription((VALVARIAAssayDescriptionVM)complex.Parameters[0], (int)complex.Parameters[1]);
                    }

                    break;
                case "GetCutPropVM":
                case "GetVALVARIACutPropertyVM":
                    if (general != null && general.Parameter is int)
                    {
                        general.Result = this.GetCutPropVM((int)general.Parameter);
                    }

                    break;
                case "UpdateCutProperty":
                    if (complex != null && complex.Parameters.Count > 1 && complex.Parameters[0] is int && complex.Parameters[1] is VALVARIALimitedCutPropertyVM)
                    {
                        this.UpdateCutProperty((int)complex.Parameters[0], (VALVARIALimitedCutPropertyVM)complex.Parameters[1]);
                    }

                    break;
                case "RemoveColumnInAssayLibrary":
                    if (args is int)
                    {
                        this.RemoveColumnInAssayLibrary((int)args);
                    }

                    break;
                case "LoadCutPropertyOptionsAndBuildData":
                    this.LoadCutPropertyOptions();
                    this.BuildData();
                    break;
                case "SetUnitOfCutUnit":
                    if (complex != null && complex.Parameters.Count > 1)
                    {
                        this.SetUnitOfCutUnit(complex.Parameters[0] as string, complex.Parameters[1] as string);
                    }

                    break;
            }
        }

        #endregion
    }
}
