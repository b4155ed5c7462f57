using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The core of the assays summary view model: its state, the columns and rows of the summary
    /// grid, the filters, the column editing, and the commands on the selected assays. The other
    /// pieces of the class hold the cell values, the command dispatch and the characterization
    /// runs.
    /// </summary>
    public partial class VALVARIAAssaysViewModel
    {
        #region Fields

        private IEventAggregator _eventAggregator;
        private IValvariaUnitTable _valvariaUnitTable;
        private DataTable _table;
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();
        private List<VALVARIACutPropertyVM> _addedCutProperty = new List<VALVARIACutPropertyVM>();
        // Made by the first backup: the settings hold a WPF visibility.
        private List<ColumnSettingInfo> _UserSettingOnColumns;
        private List<IValvariaAssay> _selectedAssays = new List<IValvariaAssay>();
        private Dictionary<string, List<IValvariaProperty>> _propertyGroups;
        private List<string> _compList;
        private IValvariaUnitSet _currentUnits;
        private string _regionFilterItem = VALVARIAShellResource.TextAllRegions;
        private string _countryFilterItem = VALVARIAShellResource.TextAllCountries;
        private bool _filterHeaderVisible = true;
        private bool _regionFilterVisible = true;
        private bool _countryFilterVisible = false;

        /// <summary>
        /// The countries of each region in the case's assays. The key of all regions lists every
        /// country, and each list starts with the entry for all countries.
        /// </summary>
        public Dictionary<string, List<string>> _RegionsAndCountries = new Dictionary<string, List<string>>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the VALVARIAAssaysViewModel class: the summary node of a
        /// case, looked up by its Type.
        /// </summary>
        public VALVARIAAssaysViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "VALVARIAAssaysViewModel";
            Name = VALVARIABasicScreensResource.TextAssaysSummary;
            InitializeCommands();
            SetRegionAndCountryInfo();
            _rawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised after the table is rebuilt, so the grid brings its column filters in line.
        /// </summary>
        public event EventHandler ResynchronizeGridFilterEvent;

        #endregion

        #region Properties

        /// <summary>
        /// The node shows the summary's name and opens the assays screen on this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAScreenFactoryKeys.AssaysScreenFactory,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = Name
                };
            }
            set
            {
            }
        }

        /// <summary>
        /// The case whose assays the summary shows: the data object of the parent case node.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                return Parent == null ? null : Parent.GetDataObject() as IValvariaCase;
            }
        }

        /// <summary>
        /// The case's summary table: the assays and the property columns the user added.
        /// </summary>
        public IValvariaAssaySummaryTable SummaryTable
        {
            get
            {
                return Case == null ? null : Case.SummaryTable;
            }
        }

        /// <summary>
        /// The shell, whose active window owns the dialogs.
        /// </summary>
        public IShellApplication shellApp
        {
            get
            {
                return UnityContainer.Resolve<IShellApplication>();
            }
        }

        /// <summary>
        /// The assays selected in the grid.
        /// </summary>
        public List<IValvariaAssay> SelectedAssays
        {
            get { return _selectedAssays; }
        }

        /// <summary>
        /// The selected assays handed to the plots: the selection without the reference
        /// simulation assays.
        /// </summary>
        public List<IValvariaAssay> SelectedPlotAssays
        {
            get { return _selectedAssays.Where(a => a != null && !a.IsRefSYSSimEnv).ToList(); }
        }

        /// <summary>
        /// The grid's table, built by BuildData.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return _table;
            }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// The rows of the table, one record per shown assay.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
        }

        /// <summary>
        /// The columns of the table: one per entry of AddedCutProperty, then the blank column.
        /// </summary>
        public List<VALVARIADataField> DataFields
        {
            get { return _dataFields; }
        }

        /// <summary>
        /// The columns' view models in column order; each one's BindColumnIndex is its position.
        /// </summary>
        public List<VALVARIACutPropertyVM> AddedCutProperty
        {
            get { return _addedCutProperty; }
        }

        /// <summary>
        /// The property column added or edited last; a new column starts from its cut.
        /// </summary>
        public VALVARIACutPropertyVM LastEditCutProperty { get; set; }

        /// <summary>
        /// The description items shown as columns.
        /// </summary>
        public VALVARIAAssayDescriptionVM DescriptionVM { get; set; }

        /// <summary>
        /// The properties a column can show, by group name.
        /// </summary>
        public Dictionary<string, List<IValvariaProperty>> PropertyGroups
        {
            get
            {
                InitializeProperties();
                return _propertyGroups;
            }
        }

        /// <summary>
        /// The case's unit set.
        /// </summary>
        public IValvariaUnitSet CurrentUnits
        {
            get
            {
                if (_currentUnits == null && Case != null)
                {
                    _currentUnits = Case.CurrentUnits;
                }
                return _currentUnits;
            }
        }

        /// <summary>
        /// The display names of the pure components, for component properties.
        /// </summary>
        public List<string> CompList
        {
            get
            {
                InitializeProperties();
                return _compList;
            }
        }

        /// <summary>
        /// The number of leading columns frozen in the grid; at least the assay name.
        /// </summary>
        public int FrozenColumnNumber
        {
            get
            {
                int count = 0;
                foreach (VALVARIADataField dataField in _dataFields)
                {
                    if (!dataField.IsFrozen)
                    {
                        break;
                    }
                    count++;
                }
                return Math.Max(count, 1);
            }
        }

        /// <summary>
        /// Whether the grid shows its filter row.
        /// </summary>
        public Visibility FilterHeaderVisibility
        {
            get { return _filterHeaderVisible ? Visibility.Visible : Visibility.Collapsed; }
            set
            {
                _filterHeaderVisible = value == Visibility.Visible;
                OnPropertyChanged("FilterHeaderVisibility");
            }
        }

        /// <summary>
        /// Whether the region filter is shown.
        /// </summary>
        public Visibility RegionFilterVisibility
        {
            get { return _regionFilterVisible ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Whether the country filter is shown: only once a region is chosen.
        /// </summary>
        public Visibility CountryFilterVisibility
        {
            get { return _countryFilterVisible ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// The regions offered by the region filter, the entry for all regions first.
        /// </summary>
        public List<string> Regions
        {
            get { return _RegionsAndCountries.Keys.ToList(); }
        }

        /// <summary>
        /// The countries offered by the country filter for the chosen region.
        /// </summary>
        public List<string> Countries
        {
            get
            {
                List<string> countries;
                if (_regionFilterItem != null && _RegionsAndCountries.TryGetValue(_regionFilterItem, out countries))
                {
                    return countries;
                }
                return new List<string> { VALVARIAShellResource.TextAllCountries };
            }
        }

        /// <summary>
        /// The chosen region. A new region resets the country to all countries when that region
        /// has no such country, and rebuilds the rows while the screen is open.
        /// </summary>
        public string RegionFilterItem
        {
            get { return _regionFilterItem; }
            set
            {
                if (string.Equals(_regionFilterItem, value))
                {
                    return;
                }
                _regionFilterItem = value;
                if (!Countries.Contains(_countryFilterItem))
                {
                    _countryFilterItem = VALVARIAShellResource.TextAllCountries;
                    OnPropertyChanged("CountryFilterItem");
                }
                _countryFilterVisible = !string.Equals(_regionFilterItem, VALVARIAShellResource.TextAllRegions);
                OnPropertyChanged("RegionFilterItem");
                OnPropertyChanged("Countries");
                OnPropertyChanged("CountryFilterVisibility");
                if (ScreenOpened)
                {
                    BuildData();
                }
            }
        }

        /// <summary>
        /// The chosen country; a change rebuilds the rows while the screen is open.
        /// </summary>
        public string CountryFilterItem
        {
            get { return _countryFilterItem; }
            set
            {
                if (string.Equals(_countryFilterItem, value))
                {
                    return;
                }
                _countryFilterItem = value;
                OnPropertyChanged("CountryFilterItem");
                if (ScreenOpened)
                {
                    BuildData();
                }
            }
        }

        /// <summary>
        /// The names of the case's fluid packages, for the fluid package selector.
        /// </summary>
        public List<string> FluidPackages
        {
            get
            {
                if (Case == null || Case.FluidPackages == null)
                {
                    return new List<string>();
                }
                return Case.FluidPackages.Select(p => p.FluidPackageName).ToList();
            }
        }

        /// <summary>
        /// The fluid package of the first selected assay. Setting it gives that package to every
        /// selected assay and publishes the change.
        /// </summary>
        public string SelectFluidPackage
        {
            get
            {
                IValvariaAssay assay = _selectedAssays.FirstOrDefault();
                if (assay == null || assay.RefsysFluidPkg == null)
                {
                    return string.Empty;
                }
                return assay.RefsysFluidPkg.FluidPackageName;
            }
            set
            {
                SetFluidPackage(_selectedAssays, value);
            }
        }

        /// <summary>
        /// Whether every selected assay uses molecular characterization. Setting it switches the
        /// method of every selected assay that is not a blend.
        /// </summary>
        public bool IsMolecularMethod
        {
            get { return _selectedAssays.Count > 0 && _selectedAssays.All(a => a.MolecularCharacterization); }
            set
            {
                foreach (IValvariaAssay assay in _selectedAssays)
                {
                    if (assay.AssayType != ValvariaAssayType.Blend)
                    {
                        assay.MolecularCharacterization = value;
                    }
                }
                OnPropertyChanged("IsMolecularMethod");
                OnPropertyChanged("MolecularMethodVisibility");
            }
        }

        /// <summary>
        /// Whether the method can be switched: some assay is selected and none is a blend.
        /// </summary>
        public bool IsMcEnable
        {
            get { return _selectedAssays.Count > 0 && _selectedAssays.All(a => a.AssayType != ValvariaAssayType.Blend); }
        }

        /// <summary>
        /// Whether molecular profile generation fine-tunes the selected assays.
        /// </summary>
        public bool IsFineTune
        {
            get { return _selectedAssays.Count > 0 && _selectedAssays.All(a => a.MCFineTune); }
            set
            {
                foreach (IValvariaAssay assay in _selectedAssays)
                {
                    assay.MCFineTune = value;
                }
                OnPropertyChanged("IsFineTune");
            }
        }

        /// <summary>
        /// The molecular library of the first selected assay; setting it sets it on every
        /// selected assay that has molecular data.
        /// </summary>
        public string SelectedMolecularLibrary
        {
            get
            {
                IValvariaAssay assay = _selectedAssays.FirstOrDefault(a => a.MolChar != null);
                return assay == null ? string.Empty : assay.MolChar.MCAssayVersion;
            }
            set
            {
                foreach (IValvariaAssay assay in _selectedAssays)
                {
                    if (assay.MolChar != null)
                    {
                        assay.MolChar.MCAssayVersion = value;
                    }
                }
                OnPropertyChanged("SelectedMolecularLibrary");
            }
        }

        /// <summary>
        /// Whether the library can be chosen: the selected assays use molecular characterization.
        /// </summary>
        public bool IsLibraryEnableEdit
        {
            get { return IsMolecularMethod; }
        }

        /// <summary>
        /// The molecular settings are shown only for molecular assays.
        /// </summary>
        public Visibility MolecularMethodVisibility
        {
            get { return IsMolecularMethod ? Visibility.Visible : Visibility.Collapsed; }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Generates the molecular profiles of the case's assays.
        /// </summary>
        public ICommand AutoGenerateMCProfileCommand { get; private set; }

        /// <summary>
        /// Runs the regression of the selected assays.
        /// </summary>
        public ICommand RunRegressCommand { get; private set; }

        /// <summary>
        /// Characterizes the selected assays by cut.
        /// </summary>
        public ICommand CharacterizeAllCommand { get; private set; }

        /// <summary>
        /// Characterizes the selected assays by whole crude.
        /// </summary>
        public ICommand CharacterizeAllAdjustBulkPropertyCommand { get; private set; }

        private void InitializeCommands()
        {
            GenerateNodeContextCommand = new DelegateCommand<object>(ExecuteGenerateNodeContextCommand);
            AutoGenerateMCProfileCommand = new DelegateCommand<object>(ExecuteAutoGenerateMCProfileCommand, CanExecuteAutoGenerateMCProfileCommand);
            RunRegressCommand = new DelegateCommand<object>(ExecuteRunRegressCommand, CanExecuteRunRegressCommand);
            CharacterizeAllCommand = new DelegateCommand<object>(ExecuteCharacterizeAllCommand, o => CanRunCommand("CharacterMatchCut", o));
            CharacterizeAllAdjustBulkPropertyCommand = new DelegateCommand<object>(ExecuteCharacterizeAllAdjustBulkPropertyCommand, o => CanRunCommand("CharacterMatchWholeCrude", o));
        }

        /// <summary>
        /// Whether the licence check grants the characterization; the refusal is reported.
        /// </summary>
        private bool CheckLicense()
        {
            VALVARIACheckLicenseEventArgs e = new VALVARIACheckLicenseEventArgs();
            EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(e);
            if (!e.Result)
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageWithoutRefsysLicense);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Characterizes the selected assays by cut, behind the licence check.
        /// </summary>
        public void ExecuteCharacterizeAllCommand(object args)
        {
            if (!CheckLicense() || SelectedAssays.Count == 0)
            {
                return;
            }
            if (!MCUtility.ConfirmCharacterizeLibraryAssayWithMC(SelectedAssays.ToList()))
            {
                return;
            }
            RunOnSelectedAssays(CharacterizeAssays, CharacterizeAssaysInParallel);
        }

        /// <summary>
        /// Characterizes the selected assays by whole crude (adjusting the bulk properties),
        /// behind the licence check. Molecular assays are left out.
        /// </summary>
        public void ExecuteCharacterizeAllAdjustBulkPropertyCommand(object args)
        {
            if (!CheckLicense())
            {
                return;
            }
            List<IValvariaAssay> assays = SelectedAssays.Where(a => !a.MolecularCharacterization && a.AssayType != ValvariaAssayType.Blend).ToList();
            if (assays.Count == 0)
            {
                return;
            }
            RunWithProgress(() => CharacterizeAllAdjustBulkPropertyInParallel(assays));
            PublishCharacterized(assays.Select(a => a.uuid).ToList());
        }

        /// <summary>
        /// Runs the regression of the selected assays: several in parallel batches, one on the
        /// work thread.
        /// </summary>
        private void ExecuteRunRegressCommand(object args)
        {
            if (SelectedAssays.Count == 0)
            {
                return;
            }
            IsRunningRegression = true;
            try
            {
                RunOnSelectedAssays(RegressAssays, RegressAssaysInParallel);
            }
            finally
            {
                IsRunningRegression = false;
            }
        }

        /// <summary>
        /// Runs the work on the selected assays, one on the work thread directly and several in
        /// parallel batches, then publishes them as characterized.
        /// </summary>
        private void RunOnSelectedAssays(System.Threading.ThreadStart single, System.Threading.ThreadStart parallel)
        {
            List<Guid> ids = SelectedAssays.Select(a => a.uuid).ToList();
            RunWithProgress(SelectedAssays.Count == 1 ? single : parallel);
            PublishCharacterized(ids);
        }

        /// <summary>
        /// Shows the progress window while the work runs on its thread.
        /// </summary>
        private void RunWithProgress(System.Threading.ThreadStart work)
        {
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(VALVARIABasicScreensResource.MessageRunCharacterization);
            VALVARIAProgressWindowHelp.StartWorkThread(work);
            VALVARIAProgressWindowHelp.ShowProgressWindow();
        }

        /// <summary>
        /// Tells the screens that the assays were characterized.
        /// </summary>
        private void PublishCharacterized(List<Guid> ids)
        {
            if (Case == null || ids.Count == 0)
            {
                return;
            }
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.CharactorizedAssay, ids, Case.uuid));
        }

        #endregion

        #region Columns

        /// <summary>
        /// Reads the property groups and the component names on first use.
        /// </summary>
        public void InitializeProperties()
        {
            if (_propertyGroups == null)
            {
                _propertyGroups = new Dictionary<string, List<IValvariaProperty>>();
                IValvariaPropertyList list = UnityContainer.Resolve<IValvariaPropertyList>();
                if (list != null && list.GroupList != null)
                {
                    foreach (IValvariaPropertyGroup group in list.GroupList.Groups)
                    {
                        _propertyGroups[group.Name] = group.Properties.ToList();
                    }
                }
            }
            if (_compList == null)
            {
                _compList = new List<string>();
                IValvariaComponentList components = UnityContainer.Resolve<IValvariaComponentList>();
                if (components != null)
                {
                    _compList.AddRange(components.Components.Select(c => c.DisplayName));
                }
            }
        }

        /// <summary>
        /// The default columns: the assay name, the method, the status, the fluid package and the
        /// source; then the description items chosen and the case's property columns.
        /// </summary>
        private void InitializeColumns()
        {
            _addedCutProperty.Clear();
            AddDefaultColumn(VALVARIABasicScreensResource.TextVALVARIAAssayNameColumn, vm => vm.IsAssayName = true);
            AddDefaultColumn(VALVARIABasicScreensResource.TextCharacterizationMethodColumn, vm => vm.IsCharacterizationMethod = true);
            AddDefaultColumn(VALVARIABasicScreensResource.TextStatus, vm => vm.IsAssayStatus = true);
            AddDefaultColumn(VALVARIABasicScreensResource.FluidPackageClmName, vm => vm.IsAssayFluidPackage = true);
            AddDefaultColumn(VALVARIABasicScreensResource.TextSourceColumn, vm => vm.IsAssayFromSource = true);

            if (DescriptionVM != null)
            {
                foreach (VALVARIAAssayDescriptionViewModel item in DescriptionVM.AssayDescriptions.Where(d => d.IsChecked))
                {
                    _addedCutProperty.Add(VALVARIACutPropertyVM.CreateDescription(item.DescriptionType, item.DisplayName, _addedCutProperty.Count));
                }
            }

            if (SummaryTable != null)
            {
                foreach (IValvariaCutProperty cut in SummaryTable.CutProperties)
                {
                    _addedCutProperty.Add(CreateCutPropertyVM(cut, _addedCutProperty.Count));
                }
            }
        }

        private void AddDefaultColumn(string header, Action<VALVARIACutPropertyVM> kind)
        {
            VALVARIACutPropertyVM vm = VALVARIACutPropertyVM.CreateDescription(ValvariaDescriptionItemType.Description, header, _addedCutProperty.Count);
            vm.DefaultProperty = true;
            kind(vm);
            _addedCutProperty.Add(vm);
        }

        /// <summary>
        /// A column's view model for a property column of the case's summary table.
        /// </summary>
        private VALVARIACutPropertyVM CreateCutPropertyVM(IValvariaCutProperty cut, int index)
        {
            if (cut.DescriptionItem != ValvariaDescriptionItemType.Property)
            {
                return VALVARIACutPropertyVM.CreateDescription(cut.DescriptionItem, cut.Description, index);
            }
            VALVARIACutPropertyVM vm = new VALVARIACutPropertyVM(PropertyGroups, CurrentUnits, CompList, false, index, new VALVARIAComponentMap(UnityContainer));
            if (cut.Property != null && cut.Property.Property != null)
            {
                vm.GroupSelectItem = cut.Property.Property.GroupName;
                vm.PropSelectItem = cut.Property.Property.Name;
                if (cut.Property.UnitValue != null)
                {
                    vm.PropUnitSelectItem = cut.Property.UnitValue.Name;
                }
            }
            vm.CutName = cut.CutName;
            vm.CutIBPString = cut.LowerBound;
            vm.CutFBPString = cut.UpperBound;
            vm.CutProperty = cut;
            return vm;
        }

        /// <summary>
        /// Sets each column's BindColumnIndex to its position.
        /// </summary>
        private void ReindexColumns()
        {
            for (int i = 0; i < _addedCutProperty.Count; i++)
            {
                _addedCutProperty[i].BindColumnIndex = i;
            }
        }

        /// <summary>
        /// The column's view model at that index, or null.
        /// </summary>
        public VALVARIACutPropertyVM GetCutPropVM(int index)
        {
            return _addedCutProperty.FirstOrDefault(p => p.BindColumnIndex == index);
        }

        /// <summary>
        /// The assay name column's view model.
        /// </summary>
        public VALVARIACutPropertyVM GetAssayNameCutPropVM()
        {
            if (_addedCutProperty.Count == 0)
            {
                RebuildRawData();
            }
            return _addedCutProperty.FirstOrDefault(p => p.IsAssayName);
        }

        /// <summary>
        /// The header of a column: the description's name, or the property with its cut.
        /// </summary>
        public string GetColumnHeaderDisplayName(VALVARIACutPropertyVM cutPropVM)
        {
            if (cutPropVM.IsAssayDescriptionProp || cutPropVM.CutProperty == null)
            {
                return cutPropVM.PropSelectItem;
            }
            return cutPropVM.CutProperty.Description;
        }

        /// <summary>
        /// Inserts a property column after the column at index (at the end when past the last
        /// column) and rebuilds the table.
        /// </summary>
        public void AddNewCutProperty(int index, VALVARIACutPropertyVM cutPropVM)
        {
            if (cutPropVM == null)
            {
                return;
            }
            if (_addedCutProperty.Count == 0)
            {
                RebuildRawData();
            }
            if (cutPropVM.CutProperty == null && !cutPropVM.IsAssayDescriptionProp)
            {
                cutPropVM.CutProperty = cutPropVM.BuildCutProperty();
            }
            int position = Math.Max(0, Math.Min(index + 1, _addedCutProperty.Count));
            _addedCutProperty.Insert(position, cutPropVM);
            if (!cutPropVM.IsAssayDescriptionProp && cutPropVM.CutProperty != null && SummaryTable != null)
            {
                SummaryTable.CutProperties.Add(cutPropVM.CutProperty);
            }
            ReindexColumns();
            BuildData();
        }

        /// <summary>
        /// Removes a property or description column and rebuilds the table.
        /// </summary>
        public void RemoveCutProperty(VALVARIACutPropertyVM cutPropVM)
        {
            if (cutPropVM == null || !_addedCutProperty.Remove(cutPropVM))
            {
                return;
            }
            if (cutPropVM.CutProperty != null && SummaryTable != null)
            {
                SummaryTable.CutProperties.Remove(cutPropVM.CutProperty);
            }
            if (LastEditCutProperty == cutPropVM)
            {
                LastEditCutProperty = null;
            }
            ReindexColumns();
            BuildData();
        }

        /// <summary>
        /// Replaces the column at index by the edited view model, whose CutProperty the dialog
        /// rebuilt, and rebuilds the table.
        /// </summary>
        public void UpdateCutProperty(int index, VALVARIACutPropertyVM cutPropVM)
        {
            VALVARIACutPropertyVM old = GetCutPropVM(index);
            int position = old == null ? _addedCutProperty.IndexOf(cutPropVM) : _addedCutProperty.IndexOf(old);
            if (position < 0)
            {
                return;
            }
            if (SummaryTable != null)
            {
                // The edited view model may be the column itself, whose old cut property the
                // table still holds under its description.
                IValvariaCutProperty stale = SummaryTable.CutProperties.FirstOrDefault(c => !_addedCutProperty.Any(p => p.CutProperty == c));
                if (old != null && old != cutPropVM && old.CutProperty != null)
                {
                    stale = old.CutProperty;
                }
                int tableIndex = stale == null ? -1 : SummaryTable.CutProperties.IndexOf(stale);
                if (tableIndex >= 0)
                {
                    SummaryTable.CutProperties[tableIndex] = cutPropVM.CutProperty;
                }
                else if (!SummaryTable.CutProperties.Contains(cutPropVM.CutProperty))
                {
                    SummaryTable.CutProperties.Add(cutPropVM.CutProperty);
                }
            }
            _addedCutProperty[position] = cutPropVM;
            ReindexColumns();
            BuildData();
        }

        /// <summary>
        /// Shows the checked description items of descVm as columns, inserted after the column
        /// at index, and removes the description columns whose item is unchecked.
        /// </summary>
        public void InsertAssayDescription(int index, VALVARIAAssayDescriptionVM descVm, bool backupUserSetting = true)
        {
            if (descVm == null)
            {
                return;
            }
            if (_addedCutProperty.Count == 0)
            {
                RebuildRawData();
            }
            List<ValvariaDescriptionItemType> checkedTypes = descVm.CheckedTypes;
            _addedCutProperty.RemoveAll(p => p.IsAssayDescriptionProp && !p.DefaultProperty && !checkedTypes.Contains(p.DescriptionType));
            int position = Math.Max(0, Math.Min(index + 1, _addedCutProperty.Count));
            foreach (VALVARIAAssayDescriptionViewModel item in descVm.AssayDescriptions.Where(d => d.IsChecked))
            {
                if (_addedCutProperty.Any(p => p.IsAssayDescriptionProp && !p.DefaultProperty && p.DescriptionType == item.DescriptionType))
                {
                    continue;
                }
                _addedCutProperty.Insert(position, VALVARIACutPropertyVM.CreateDescription(item.DescriptionType, item.DisplayName, position));
                position++;
            }
            DescriptionVM = descVm;
            ReindexColumns();
            BuildData();
            if (backupUserSetting)
            {
                BackupUserSettingOnOldColumns();
            }
        }

        /// <summary>
        /// Moves the column bound at bindColumnIndex to displayIndex after the user dragged, froze
        /// or unfroze it. A drag rebuilds the table here; freezing callers rebuild it themselves.
        /// </summary>
        public void UpdateColumnIndexForChangeLayout(int displayIndex, int bindColumnIndex, bool isFreeze)
        {
            VALVARIACutPropertyVM moved = GetCutPropVM(bindColumnIndex);
            if (moved == null)
            {
                return;
            }
            _addedCutProperty.Remove(moved);
            int position = Math.Max(0, Math.Min(displayIndex, _addedCutProperty.Count));
            _addedCutProperty.Insert(position, moved);
            ReindexColumns();
            if (!isFreeze)
            {
                BuildData();
            }
        }

        /// <summary>
        /// Keeps the grid's column layout (frozen, visibility, position) so the next rebuild and
        /// the saved layout keep it.
        /// </summary>
        public void BackupUserSettingOnOldColumns()
        {
            if (_table == null)
            {
                return;
            }
            List<ColumnSettingInfo> settings = new List<ColumnSettingInfo>();
            foreach (DataColumn column in _table.Columns)
            {
                VALVARIADataTag tag = column.Tag as VALVARIADataTag;
                VALVARIACutPropertyVM vm = tag == null ? null : tag.CustomizedObject as VALVARIACutPropertyVM;
                VALVARIADataColumnWithSetting withSetting = column as VALVARIADataColumnWithSetting;
                settings.Add(new ColumnSettingInfo
                {
                    Header = column.Header as string,
                    IsFrozen = column.IsFrozen,
                    Visibility = column.Visibility,
                    DisplayIndex = column.DisplayIndex,
                    BindingPath = withSetting == null ? string.Empty : withSetting.Field.BindingPath,
                    DescriptionItemType = vm == null ? ValvariaDescriptionItemType.Property : vm.DescriptionType
                });
            }
            _UserSettingOnColumns = settings;
        }

        #endregion

        #region Data

        /// <summary>
        /// Rebuilds the columns and rows, then the grid's table.
        /// </summary>
        public override void BuildData()
        {
            RebuildRawData();
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            foreach (VALVARIADataField dataField in _dataFields)
            {
                VALVARIADataColumnWithSetting column = new VALVARIADataColumnWithSetting(dataField);
                ColumnSettingInfo setting = _UserSettingOnColumns == null ? null : _UserSettingOnColumns.FirstOrDefault(s => string.Equals(s.Header, dataField.Header));
                if (setting != null)
                {
                    column.IsFrozen = setting.IsFrozen;
                    column.Visibility = setting.Visibility;
                }
                columns.Add(column);
            }
            BindingDataTable table = new BindingDataTable(columns);
            table.ItemsSource = _rawData.DataRecords;
            MakeFluidPackageClmSetting(table);
            Table = table;
            EventHandler handler = ResynchronizeGridFilterEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Rebuilds the column definitions and a row for each assay that passes the region and
        /// country filters; each row ends with the blank column's empty cell.
        /// </summary>
        public void RebuildRawData()
        {
            if (_addedCutProperty.Count == 0)
            {
                InitializeColumns();
            }
            ReindexColumns();

            _dataFields = new List<VALVARIADataField>();
            foreach (VALVARIACutPropertyVM vm in _addedCutProperty)
            {
                VALVARIADataField field = new VALVARIADataField("[" + vm.BindColumnIndex + "]")
                {
                    Header = GetColumnHeaderDisplayName(vm),
                    DefaultDataType = vm.IsAssayDescriptionProp ? typeof(string) : typeof(double),
                    Width = 120,
                    Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.CutProperty, CustomizedObject = vm, PropertyParameter = new VALVARIAPropertyParameter { PropertyName = vm.PropSelectItem } },
                    IsFrozen = vm.IsAssayName,
                    IsReadOnly = !(vm.IsAssayName || vm.IsAssayFluidPackage),
                    CanChangeVisibility = !vm.IsAssayName
                };
                _dataFields.Add(field);
            }
            _dataFields.Add(new VALVARIADataField("[" + _addedCutProperty.Count + "]")
            {
                Header = VALVARIABasicScreensResource.TextBlankColumn,
                DefaultDataType = typeof(string),
                Width = 40,
                Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.AssayDescription },
                IsReadOnly = true,
                CanChangeVisibility = false
            });

            _rawData.Clear();
            foreach (IValvariaViewModel child in Children)
            {
                IValvariaAssay assay = child.GetDataObject() as IValvariaAssay;
                if (assay == null || !PassesFilter(assay))
                {
                    continue;
                }
                _rawData.DataRecords.Add(CreateRecord(child, assay));
            }
        }

        /// <summary>
        /// A row of the table for one assay node.
        /// </summary>
        private VALVARIADataRecord CreateRecord(IValvariaViewModel child, IValvariaAssay assay)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.Data, CustomizedObject = child };
            FillRecord(record, assay);
            return record;
        }

        /// <summary>
        /// Fills a row's cells from the assay: numbers only when it is characterized.
        /// </summary>
        private void FillRecord(VALVARIADataRecord record, IValvariaAssay assay)
        {
            bool characterizedOK = IsCharacterized(assay);
            record.DataColumns.Clear();
            foreach (VALVARIACutPropertyVM vm in _addedCutProperty)
            {
                record.DataColumns.Add(CalcOriginalDataColumValue(assay, vm, characterizedOK));
            }
            record.DataColumns.Add(string.Empty);
        }

        /// <summary>
        /// Whether the assay's characterization succeeded.
        /// </summary>
        private static bool IsCharacterized(IValvariaAssay assay)
        {
            return IsCharacterizedStatus(assay.Description.Status);
        }

        /// <summary>
        /// The statuses of a characterized assay: the module's TBP and Succeeded, and the host's
        /// characterized status.
        /// </summary>
        internal static bool IsCharacterizedStatus(ValvariaAssayStatus status)
        {
            return status == ValvariaAssayStatus.TBP || status == ValvariaAssayStatus.Succeeded || status == ValvariaAssayStatus.ValvariaAssayCharacterized;
        }

        /// <summary>
        /// Whether the assay's region and country match the filters.
        /// </summary>
        private bool PassesFilter(IValvariaAssay assay)
        {
            if (!string.IsNullOrEmpty(_regionFilterItem) && !string.Equals(_regionFilterItem, VALVARIAShellResource.TextAllRegions)
                && !string.Equals(assay.Description.Region, _regionFilterItem))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(_countryFilterItem) && !string.Equals(_countryFilterItem, VALVARIAShellResource.TextAllCountries)
                && !string.Equals(assay.Description.Country, _countryFilterItem))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The row of the assay, or null when it is not shown.
        /// </summary>
        private VALVARIADataRecord FindRecord(Guid assayId)
        {
            foreach (VALVARIADataRecord record in _rawData.DataRecords)
            {
                VALVARIADataTag tag = record.Tag as VALVARIADataTag;
                IValvariaViewModel vm = tag == null ? null : tag.CustomizedObject as IValvariaViewModel;
                IValvariaAssay assay = vm == null ? null : vm.GetDataObject() as IValvariaAssay;
                if (assay != null && assay.uuid == assayId)
                {
                    return record;
                }
            }
            return null;
        }

        /// <summary>
        /// The assay node of that assay, or null.
        /// </summary>
        private IValvariaViewModel GetAssayVMByGuid(Guid assayId)
        {
            return Children.FirstOrDefault(c =>
            {
                IValvariaAssay assay = c.GetDataObject() as IValvariaAssay;
                return assay != null && assay.uuid == assayId;
            });
        }

        /// <summary>
        /// Sets a row's cell, raising the change for the grid.
        /// </summary>
        private static void SetCell(VALVARIADataRecord record, int index, object value)
        {
            if (index >= 0 && index < record.DataColumns.Count)
            {
                record[index] = value;
            }
        }

        /// <summary>
        /// The characterization method as the method column shows it.
        /// </summary>
        private string GetAssayMethod(IValvariaAssay assay)
        {
            if (assay.MolecularCharacterization)
            {
                return VALVARIABasicScreensResource.TextMolecularCharacterization;
            }
            if (assay.AdjustBulk)
            {
                return VALVARIABasicScreensResource.TextMethodWholeCrude;
            }
            return VALVARIABasicScreensResource.TextMethodByCut;
        }

        /// <summary>
        /// The status as the status column shows it: a characterized assay without a valid fluid
        /// package is reported as such.
        /// </summary>
        private string GetAssayStatusAsString(ValvariaAssayStatus status, IRefsysFluidPackage fluidPackage)
        {
            if (IsCharacterizedStatus(status) && fluidPackage != null && !fluidPackage.IsValid)
            {
                return VALVARIABasicScreensResource.StatusBarMsgValidFp;
            }
            if (IsCharacterizedStatus(status))
            {
                return VALVARIABasicScreensResource.TextStatusCharacterized;
            }
            switch (status)
            {
                case ValvariaAssayStatus.ValvariaAssayInvalidFluidPackage:
                    return VALVARIABasicScreensResource.StatusBarMsgValidFp;
                case ValvariaAssayStatus.ValvariaAssayCharacterizationFailed:
                case ValvariaAssayStatus.CharacterizationFailed:
                case ValvariaAssayStatus.CharacterizationFailedInValidInput:
                case ValvariaAssayStatus.CharacterizationFailedPlateRestore:
                    return VALVARIABasicScreensResource.TextStatusFailed;
                default:
                    return VALVARIABasicScreensResource.StatusBarMsgUnChara;
            }
        }

        /// <summary>
        /// The whole-crude value of the column's property: the assay's bulk value of the same
        /// property, in the column's unit.
        /// </summary>
        private double? GetWholeCutPropertyValue(IValvariaAssay assay, VALVARIACutPropertyVM cutPropVM)
        {
            IValvariaPropertyInstance column = cutPropVM.CutProperty.Property;
            if (column == null || column.Property == null || assay.Description.DetailProperties == null)
            {
                return null;
            }
            foreach (IValvariaPropertyInstance inst in assay.Description.DetailProperties.PropertyInstances)
            {
                if (!SameProperty(inst, column))
                {
                    continue;
                }
                return ValueInColumnUnit(assay.Description.DetailBulkValue(inst), column);
            }
            return null;
        }

        /// <summary>
        /// The value of the column's property over the column's cut, from the assay's
        /// characterized cuts; the cut is found by its name.
        /// </summary>
        private double? GetAssayAddedCutPropertyValue(IValvariaAssay assay, VALVARIACutPropertyVM cutPropVM)
        {
            IValvariaPropertyInstance column = cutPropVM.CutProperty.Property;
            IValvariaPropertiesForCutsTable table = assay.Characterization;
            if (column == null || column.Property == null || table == null || table.Cuts == null)
            {
                return null;
            }
            IValvariaCutDescription cut = table.Cuts.Cuts.FirstOrDefault(c => string.Equals(c.Name, cutPropVM.CutProperty.CutName));
            if (cut == null)
            {
                return null;
            }
            IValvariaPropertyInstance inst = table.Properties.PropertyInstances.FirstOrDefault(p => SameProperty(p, column));
            if (inst == null)
            {
                return null;
            }
            return ValueInColumnUnit(table[cut, inst], column);
        }

        private static bool SameProperty(IValvariaPropertyInstance inst, IValvariaPropertyInstance column)
        {
            if (inst == null || inst.Property == null || !string.Equals(inst.Property.Name, column.Property.Name))
            {
                return false;
            }
            if (column.Parameter != null && !string.IsNullOrEmpty(column.Parameter.StringValue))
            {
                return inst.Parameter != null && string.Equals(inst.Parameter.StringValue, column.Parameter.StringValue);
            }
            return true;
        }

        private static double? ValueInColumnUnit(IValvariaPropertyValue value, IValvariaPropertyInstance column)
        {
            if (value == null || value.VType == ValvariaValueType.Empty)
            {
                return null;
            }
            if (column.UnitValue != null)
            {
                return value.GetValueInUnits(column.UnitValue);
            }
            return value.ValueSI;
        }

        /// <summary>
        /// Gives the case's fluid package of that name to the assays, refreshes their rows and
        /// publishes the change; an unknown name changes nothing.
        /// </summary>
        private void SetFluidPackage(List<IValvariaAssay> assays, string name)
        {
            if (Case == null || string.IsNullOrEmpty(name))
            {
                return;
            }
            IValvariaAssayRefsys fp = Case.FindFluidPackage(name);
            if (fp == null)
            {
                return;
            }
            List<Guid> ids = new List<Guid>();
            foreach (IValvariaAssay assay in assays)
            {
                assay.RefsysFluidPkg = fp;
                ids.Add(assay.uuid);
                UpdateHYSYSFluidPackageChangedAssayData(assay);
            }
            OnPropertyChanged("SelectFluidPackage");
            if (ids.Count > 0)
            {
                EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.FluidPackageChanged, ids, Case.uuid));
            }
        }

        /// <summary>
        /// A value written into a row's cell: a name other than the assay's renames it through
        /// its node's "Rename" command, a fluid package name other than the assay's sets that
        /// package on it. Values the view model writes itself are the assay's and change nothing.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            VALVARIADataTag tag = record == null ? null : record.Tag as VALVARIADataTag;
            IValvariaViewModel node = tag == null ? null : tag.CustomizedObject as IValvariaViewModel;
            IValvariaAssay assay = node == null ? null : node.GetDataObject() as IValvariaAssay;
            VALVARIACutPropertyVM column = GetCutPropVM(VALVARIAUtility.GetDataIndexFromString(e.PropertyName));
            if (assay == null || column == null)
            {
                return;
            }
            string value = record[column.BindColumnIndex] as string;
            if (column.IsAssayName && !string.Equals(value, assay.Name))
            {
                node.RunCommand("Rename", value);
            }
            else if (column.IsAssayFluidPackage && (assay.RefsysFluidPkg == null || !string.Equals(value, assay.RefsysFluidPkg.FluidPackageName)))
            {
                SetFluidPackage(new List<IValvariaAssay> { assay }, value);
            }
        }

        /// <summary>
        /// Renames the assay of a blend or back-blend node as an assay's node renames its own: to
        /// the name typed, or to it with " - n" while another assay of the case has that name (the
        /// user is told); the node takes the name and the rename is announced. False without a
        /// name or an assay.
        /// </summary>
        public static bool RenameNodeAssay(IValvariaViewModel node, IValvariaAssay assay, string newName, IEventAggregator eventAggregator)
        {
            if (assay == null || string.IsNullOrEmpty(newName))
            {
                return false;
            }
            IValvariaCase valvariaCase = VALVARIAUtility.GetParentCase(node);
            string name = newName;
            for (int number = 1; valvariaCase != null && valvariaCase.Assays.Any(a => a != assay && string.Equals(a.Name, name)); number++)
            {
                name = newName + " - " + number;
            }
            if (!string.Equals(name, newName))
            {
                VALVARIAMessageService.HandleMessage(string.Format(VALVARIABasicScreensResource.MessageAssayNameExist, newName));
            }
            string oldName = assay.Name;
            assay.Name = name;
            node.Name = name;
            eventAggregator.GetEvent<VALVARIAAddNodeEvent>().Publish(new VALVARIAAddNodeEventArgs { Updatenode = node, SubModels = new List<IValvariaViewModel>() });
            VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.Assay_Add, new List<Guid> { assay.uuid }, valvariaCase == null ? Guid.Empty : valvariaCase.uuid);
            args.NameItemList.AddItem(assay.uuid, name, oldName);
            eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
            return true;
        }

        /// <summary>
        /// Refreshes the status and fluid package cells of the assay after its fluid package
        /// changed.
        /// </summary>
        private void UpdateHYSYSFluidPackageChangedAssayData(IValvariaAssay assay)
        {
            VALVARIADataRecord record = FindRecord(assay.uuid);
            if (record == null)
            {
                return;
            }
            foreach (VALVARIACutPropertyVM vm in _addedCutProperty)
            {
                object value = CalcHYSYSFluidPackageChangedDataColumValue(assay, vm);
                if (value != null)
                {
                    SetCell(record, vm.BindColumnIndex, value);
                }
                else if (vm.IsAssayFluidPackage)
                {
                    SetCell(record, vm.BindColumnIndex, assay.RefsysFluidPkg == null ? string.Empty : assay.RefsysFluidPkg.FluidPackageName);
                }
            }
        }

        /// <summary>
        /// Sets up the fluid package column: editable only when the case has fluid packages.
        /// </summary>
        public void MakeFluidPackageClmSetting(BindingDataTable table)
        {
            if (table != null)
            {
                bool hasPackages = FluidPackages.Count > 0;
                foreach (DataColumn column in table.Columns)
                {
                    if (string.Equals(column.Header as string, VALVARIABasicScreensResource.FluidPackageClmName))
                    {
                        column.IsReadOnly = !hasPackages;
                    }
                }
            }
            OnPropertyChanged("FluidPackages");
        }

        /// <summary>
        /// Shows or hides the region and the country filter.
        /// </summary>
        public void SetUIElementsVisibility(Visibility regionVisibility, Visibility countryVisibility)
        {
            _regionFilterVisible = regionVisibility == Visibility.Visible;
            _countryFilterVisible = countryVisibility == Visibility.Visible;
            OnPropertyChanged("RegionFilterVisibility");
            OnPropertyChanged("CountryFilterVisibility");
        }

        /// <summary>
        /// Collects the regions of the case's assays and the countries of each region, sorted,
        /// under the entries for all regions and all countries.
        /// </summary>
        public void SetRegionAndCountryInfo()
        {
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            List<string> allCountries = new List<string>();
            SortedDictionary<string, SortedSet<string>> byRegion = new SortedDictionary<string, SortedSet<string>>();
            if (Case != null)
            {
                foreach (IValvariaAssay assay in Case.Assays)
                {
                    string region = assay.Description.Region;
                    string country = assay.Description.Country;
                    if (string.IsNullOrEmpty(region))
                    {
                        continue;
                    }
                    SortedSet<string> countries;
                    if (!byRegion.TryGetValue(region, out countries))
                    {
                        countries = new SortedSet<string>();
                        byRegion.Add(region, countries);
                    }
                    if (!string.IsNullOrEmpty(country))
                    {
                        countries.Add(country);
                    }
                }
            }
            List<string> all = new List<string> { VALVARIAShellResource.TextAllCountries };
            all.AddRange(byRegion.Values.SelectMany(c => c).Distinct().OrderBy(c => c));
            result.Add(VALVARIAShellResource.TextAllRegions, all);
            foreach (KeyValuePair<string, SortedSet<string>> pair in byRegion)
            {
                List<string> countries = new List<string> { VALVARIAShellResource.TextAllCountries };
                countries.AddRange(pair.Value);
                result.Add(pair.Key, countries);
            }
            _RegionsAndCountries = result;
            OnPropertyChanged("Regions");
            OnPropertyChanged("Countries");
        }

        #endregion

        #region Updates after changes

        /// <summary>
        /// Refreshes the rows of characterized assays.
        /// </summary>
        public void OnUpdateCharactorizedAssay(List<Guid> ids)
        {
            foreach (Guid id in ids)
            {
                VALVARIADataRecord record = FindRecord(id);
                IValvariaViewModel vm = GetAssayVMByGuid(id);
                IValvariaAssay assay = vm == null ? null : vm.GetDataObject() as IValvariaAssay;
                if (record == null || assay == null)
                {
                    continue;
                }
                bool ok = IsCharacterized(assay);
                foreach (VALVARIACutPropertyVM cp in _addedCutProperty)
                {
                    object value = ok ? CalcCharactorizeDataColumnValue(assay, cp) : CalcNonSuccessfulCharactorizedDataColumValue(assay, cp);
                    SetCell(record, cp.BindColumnIndex, value);
                }
            }
            OnPropertyChanged("Table");
        }

        /// <summary>
        /// Refreshes the rows of assays whose input changed: their values are no longer
        /// characterized.
        /// </summary>
        public void OnUpdateInputChangedAssay(List<Guid> ids)
        {
            foreach (Guid id in ids)
            {
                VALVARIADataRecord record = FindRecord(id);
                IValvariaViewModel vm = GetAssayVMByGuid(id);
                IValvariaAssay assay = vm == null ? null : vm.GetDataObject() as IValvariaAssay;
                if (record == null || assay == null)
                {
                    continue;
                }
                foreach (VALVARIACutPropertyVM cp in _addedCutProperty)
                {
                    SetCell(record, cp.BindColumnIndex, CalcNonSuccessfulCharactorizedDataColumValue(assay, cp));
                }
            }
        }

        /// <summary>
        /// Drops deleted assays from the selection and the rows.
        /// </summary>
        public void OnUpdateDeleteAssays(List<Guid> ids)
        {
            _selectedAssays.RemoveAll(a => ids.Contains(a.uuid));
            SetRegionAndCountryInfo();
            BuildData();
        }

        /// <summary>
        /// Refreshes the name cells of renamed assays.
        /// </summary>
        public void OnUpdateAssaysName(List<Guid> ids)
        {
            VALVARIACutPropertyVM nameColumn = _addedCutProperty.FirstOrDefault(p => p.IsAssayName);
            foreach (Guid id in ids)
            {
                VALVARIADataRecord record = FindRecord(id);
                IValvariaViewModel vm = GetAssayVMByGuid(id);
                IValvariaAssay assay = vm == null ? null : vm.GetDataObject() as IValvariaAssay;
                if (record == null || assay == null || nameColumn == null)
                {
                    continue;
                }
                vm.Name = assay.Name;
                SetCell(record, nameColumn.BindColumnIndex, assay.Name);
            }
        }

        /// <summary>
        /// Shows new assays: the regions are collected again and the rows rebuilt.
        /// </summary>
        public void OnUpdateAddNewAssays(List<Guid> ids)
        {
            SetRegionAndCountryInfo();
            BuildData();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Changes the screen does not handle: an assay characterized or renamed from its own
        /// node, or its input changed, refreshes its row.
        /// </summary>
        private void OnHandleAssayChangedEvent(VALVARIAAssayChangeEventArgs args)
        {
            if (Case == null || args == null || args.AssaysID == null || args.AssaysID.Count == 0 || args.CaseId != Case.uuid)
            {
                return;
            }
            switch (args.ChangedType)
            {
                case VALVARIAAssayChangedType.AssayCharacteried:
                    OnUpdateCharactorizedAssay(args.AssaysID);
                    break;
                case VALVARIAAssayChangedType.InputPropertyChanged:
                    OnUpdateInputChangedAssay(args.AssaysID);
                    break;
                case VALVARIAAssayChangedType.Assay_Add:
                    OnUpdateAssaysName(args.AssaysID);
                    break;
            }
        }

        /// <summary>
        /// A new unit set of this case: the values are shown in the new units.
        /// </summary>
        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            Guid caseId = Case == null ? Guid.Empty : Case.uuid;
            if (!Equals(args.CaseId, caseId))
            {
                return;
            }
            _currentUnits = null;
            if (ScreenOpened)
            {
                BuildData();
            }
        }

        /// <summary>
        /// A property's unit changed everywhere: the values are shown again.
        /// </summary>
        private void OnHandleGlobalPropertyUnitChangedEvent(VALVARIAGlobalPropertyUnitValueChangedEventArgs args)
        {
            if (ScreenOpened)
            {
                BuildData();
            }
        }

        /// <summary>
        /// An assay's method changed: the method and status cells are shown again.
        /// </summary>
        private void OnHandleCharacterizationMethodChangedEvent(VALVARIAAssayCharacterizationMethodChangedEventArgs args)
        {
            if (ScreenOpened)
            {
                BuildData();
            }
        }

        /// <summary>
        /// The property definitions changed: they are read again on next use.
        /// </summary>
        private void OnHandlePropertyCustomerizationEvent(VALVARIAPropertyCustomizationEventArgs args)
        {
            _propertyGroups = null;
            if (ScreenOpened)
            {
                BuildData();
            }
        }

        #endregion

        #region Assay commands

        /// <summary>
        /// Whether the list's commands are off: a view-only run.
        /// </summary>
        public bool DisableCommand()
        {
            IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
            return options != null && options.RunMode == VALVARIARunMode.View;
        }

        /// <summary>
        /// Whether the selected assays can be deleted: none is a reference simulation assay.
        /// </summary>
        public bool CanDeleteAssays()
        {
            return _selectedAssays.All(a => !a.IsRefSYSSimEnv);
        }

        /// <summary>
        /// Copies the selected assays into the case under names no assay uses, adds their nodes
        /// and publishes them as new assays.
        /// </summary>
        public void CopyAssays()
        {
            if (Case == null || _selectedAssays.Count == 0)
            {
                return;
            }
            List<Guid> ids = new List<Guid>();
            foreach (IValvariaAssay source in _selectedAssays.ToList())
            {
                IValvariaAssay copy = Case.CopyAssay(source, GetUnusedAssayName(source.Name));
                if (copy != null)
                {
                    ids.Add(copy.uuid);
                }
            }
            if (ids.Count == 0)
            {
                return;
            }
            if (Parent != null)
            {
                Parent.UpdateChildren();
            }
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.AddNewAssays, ids, Case.uuid));
        }

        /// <summary>
        /// "name - n" with the smallest n no assay of the case uses.
        /// </summary>
        private string GetUnusedAssayName(string name)
        {
            int number = 1;
            string candidate = name + " - " + number;
            while (Case.FindAssay(candidate) != null)
            {
                number++;
                candidate = name + " - " + number;
            }
            return candidate;
        }

        /// <summary>
        /// Deletes the selected assays after the user confirms.
        /// </summary>
        public void DeleteAssays()
        {
            if (_selectedAssays.Count == 0 || !ConfirmDeleteAssays())
            {
                return;
            }
            RemoveSelectedAssays();
        }

        private bool ConfirmDeleteAssays()
        {
            VALVARIAMessageBoxResult answer = VALVARIAMessageService.HandleMessageWithVALVARIAStyle(
                VALVARIABasicScreensResource.MessageConfirmDeleteAssays, VALVARIAMessageBoxWindowButton.YesNo, VALVARIAMessageBoxWindowImage.QuestionMark);
            return answer == MessageBoxResult.Yes;
        }

        /// <summary>
        /// Removes the selected assays from the case, drops their nodes and publishes the
        /// deletion.
        /// </summary>
        public void RemoveSelectedAssays()
        {
            if (Case == null || _selectedAssays.Count == 0)
            {
                return;
            }
            List<IValvariaAssay> assays = _selectedAssays.ToList();
            List<Guid> ids = assays.Select(a => a.uuid).ToList();
            foreach (IValvariaAssay assay in assays)
            {
                Case.RemoveAssay(assay);
            }
            _selectedAssays.Clear();
            if (Parent != null)
            {
                Parent.UpdateChildren();
            }
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.DeleteAssays, ids, Case.uuid));
        }

        /// <summary>
        /// Writes the selected assays to a case file the user names.
        /// </summary>
        public void ExportAssays()
        {
            if (Case == null || _selectedAssays.Count == 0)
            {
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = VALVARIABasicScreensResource.TextExportAssaysFilter,
                DefaultExt = ".valvaria"
            };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            ExportAssaysToFile(dialog.FileName);
        }

        /// <summary>
        /// Writes the selected assays, blends left out, to the case file.
        /// </summary>
        public void ExportAssaysToFile(string fileName)
        {
            List<string> names = _selectedAssays.Where(a => a.AssayType != ValvariaAssayType.Blend).Select(a => a.Name).ToList();
            if (names.Count == 0)
            {
                return;
            }
            IValvariaCaseManager caseManager = UnityContainer.Resolve<IValvariaCaseManager>();
            caseManager.ExportCase(Case, fileName, names, true, string.Empty);
        }

        /// <summary>
        /// Asks for a user library that can take assays and sends the selected characterized
        /// assays to it.
        /// </summary>
        public void SendAssayToLibrary()
        {
            if (!_selectedAssays.Any(a => IsCharacterizedStatus(a.Description.Status) && !a.IsRefSYSSimEnv))
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageNoCharacterizedAssayToSend);
                return;
            }
            List<string> targets = VALVARIALibraryConfiguration.Libraries.Where(l => l.CanChange() && l.IsLoaded && !l.IsFail).Select(l => l.Name).ToList();
            if (targets.Count == 0)
            {
                VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageNoUserAssayLibrary);
                return;
            }
            SelectLibrary select = new SelectLibrary();
            select.label1.Content = VALVARIABasicScreensResource.TextSelectLibrary;
            select.comboBoxLibrary.ItemsSource = targets;
            select.comboBoxLibrary.SelectedIndex = 0;
            GenericWindow window = new GenericWindow();
            window.Title = VALVARIAShellResource.Shell_ProductName;
            window.SetContent(select);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (window.ShowDialog() == true && select.comboBoxLibrary.SelectedItem != null)
            {
                SendAssayToLibrary(select.comboBoxLibrary.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// Sends the selected characterized assays to the named library and tells its screens to
        /// reload; returns how many were sent.
        /// </summary>
        public int SendAssayToLibrary(string libraryName)
        {
            List<IValvariaAssay> assays = _selectedAssays.Where(a => IsCharacterizedStatus(a.Description.Status) && !a.IsRefSYSSimEnv).ToList();
            IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(UnityContainer.Resolve<IValvariaAssayLibraryManager>(), libraryName);
            if (library == null || assays.Count == 0)
            {
                return 0;
            }
            foreach (IValvariaAssay assay in assays)
            {
                library.AddToLibrary(assay);
            }
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Publish(new VALVARIACustomLibraryReloadEventArgs() { LibraryName = libraryName });
            }
            return assays.Count;
        }

        #endregion
    }
}
