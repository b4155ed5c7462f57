using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.Visualisation.CommonShell;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// View model of a blend assay: its node in the case tree (with the characterization node
    /// below it) and its summary screen, which shows the blend's description, its whole crude
    /// properties (details) and its source assays with their fractions (blend information), where
    /// sources can be added, removed and normalized and the blend updated.
    /// </summary>
    public class VALVARIABlendAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        #region Fields

        private IEventAggregator _eventAggregator;
        private IValvariaAssay _blendAsAssay;
        private readonly Dictionary<string, double> _assaysListOnInfoGrid = new Dictionary<string, double>();
        private List<Guid> _assayGuidListInput = new List<Guid>();
        private readonly List<string> _selectedAssays = new List<string>();
        private readonly List<VALVARIADataTag> _selectedProperties = new List<VALVARIADataTag>();
        private readonly VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private readonly VALVARIADataCollection _totalRawData = new VALVARIADataCollection();
        private readonly VALVARIADataCollection _detailsRawData = new VALVARIADataCollection();
        private DataTable _table;
        private DataTable _totalTable;
        private DataTable _detailsTable;
        private bool _blendBasisIsWeight = true;
        private string _fractionTotal = string.Empty;
        private bool _canUpdate;
        private bool _isBlendOutOfDate;
        private List<ValvariaPropertyClass> _propFilter = new List<ValvariaPropertyClass> { ValvariaPropertyClass.OilProperty };

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the view model; it gets its blend through SetDataObject.
        /// </summary>
        public VALVARIABlendAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            _eventAggregator = eventAggregator;
            Type = "VALVARIABlendAssayViewModel";
            _rawData.PropertyChanged += RawData_PropertyChanged;
            _detailsRawData.PropertyChanged += DetailsRawData_PropertyChanged;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised after the blend information table has been rebuilt, for the grid to set its
        /// column templates again.
        /// </summary>
        public event EventHandler<EventArgs> RebuildDataTableEvent;

        #endregion

        #region Blend and case

        /// <summary>
        /// The blend as an assay.
        /// </summary>
        public IValvariaAssay BlendAsAssay
        {
            get { return _blendAsAssay; }
        }

        /// <summary>
        /// The blend; null when the data object is no blend.
        /// </summary>
        public IValvariaBlend Blend
        {
            get { return _blendAsAssay as IValvariaBlend; }
        }

        /// <summary>
        /// Takes the blend assay: its basis and its sources with their fractions, and puts the
        /// characterization node below this node when it has none yet.
        /// </summary>
        public override void SetDataObject(object data)
        {
            base.SetDataObject(data);
            _blendAsAssay = data as IValvariaAssay;
            if (Blend != null)
            {
                _blendBasisIsWeight = Blend.IsByWeight;
                CheckAssaysInBlendUpdateStatus();
            }

            IValvariaViewModel characterization = GetChildByType("ValvariaCharacterizationViewModel");
            if (characterization == null && _blendAsAssay != null)
            {
                characterization = UnityContainer.Resolve<IValvariaViewModel>("ValvariaCharacterizationViewModel");
                characterization.Parent = this;
                Children.Add(characterization);
            }
            if (characterization != null && _blendAsAssay != null)
            {
                characterization.RunCommand("SetAssay", _blendAsAssay);
                characterization.Name = _blendAsAssay.Name + " - " + VALVARIABasicScreensResource.TextCharacterizationModelName;
            }
        }

        /// <summary>
        /// "Rename" (a name typed on the blend's row of the assays list) renames the blend assay
        /// and retitles its characterization node from the new name.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "Rename"))
            {
                IValvariaViewModel characterization = GetChildByType("ValvariaCharacterizationViewModel");
                if (VALVARIAAssaysViewModel.RenameNodeAssay(this, _blendAsAssay, args as string, _eventAggregator) && characterization != null)
                {
                    characterization.Name = _blendAsAssay.Name + " - " + VALVARIABasicScreensResource.TextCharacterizationModelName;
                }
                return;
            }
            base.RunCommand(commandname, args);
        }

        /// <summary>
        /// The blend assay.
        /// </summary>
        public override object GetDataObject()
        {
            return _blendAsAssay;
        }

        /// <summary>
        /// The case of the node; the document's current case while the node hangs in no case.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                IValvariaCase parentCase = VALVARIAUtility.GetParentCase(this);
                if (parentCase != null)
                {
                    return parentCase;
                }
                IValvariaDocument document = UnityContainer.Resolve<IValvariaDocument>();
                return document == null ? null : document.GetCurrentCase();
            }
        }

        /// <summary>
        /// The node shows the blend's name and opens the blend assay's summary screen.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig
                {
                    MainFactoryKey = VALVARIAScreenFactoryKeys.BlendAssayScreenFactory,
                    MainSubject = new VALVARIAScreenSubject { ViewModel = this },
                    NodeDisplayText = Name
                };
            }
            set
            {
            }
        }

        #endregion

        #region Description

        /// <summary>
        /// The blend's PIMS tag, as the description tab edits it.
        /// </summary>
        public string PIMSTag
        {
            get { return _blendAsAssay == null ? string.Empty : _blendAsAssay.Description.PIMSTag; }
            set
            {
                if (_blendAsAssay == null || _blendAsAssay.Description.PIMSTag == value)
                {
                    return;
                }
                _blendAsAssay.Description.PIMSTag = value;
                OnPropertyChanged("PIMSTag");
            }
        }

        /// <summary>
        /// The notes on the blend's characterization, as the description tab edits them.
        /// </summary>
        public string CharacterizationNotes
        {
            get { return _blendAsAssay == null ? string.Empty : _blendAsAssay.Description.CharacterizationNotes; }
            set
            {
                if (_blendAsAssay == null || _blendAsAssay.Description.CharacterizationNotes == value)
                {
                    return;
                }
                _blendAsAssay.Description.CharacterizationNotes = value;
                OnPropertyChanged("CharacterizationNotes");
            }
        }

        #endregion

        #region Blend information

        /// <summary>
        /// The source assays on the blend information grid by name, with their fractions.
        /// </summary>
        public Dictionary<string, double> AssaysListOnInfoGrid
        {
            get { return _assaysListOnInfoGrid; }
        }

        /// <summary>
        /// The ids of the assays last offered in the select-assay dialog.
        /// </summary>
        public List<Guid> AssayGuidListInput
        {
            get { return _assayGuidListInput; }
            set { _assayGuidListInput = value; }
        }

        /// <summary>
        /// The names of the assays selected on the blend information grid.
        /// </summary>
        public List<string> SelectedAssays
        {
            get { return _selectedAssays; }
        }

        /// <summary>
        /// The properties selected on the details grid.
        /// </summary>
        public List<VALVARIADataTag> SelectedProperties
        {
            get { return _selectedProperties; }
        }

        /// <summary>
        /// Whether the fractions are weight fractions; setting it sets BlendBasisIsVolume to the
        /// opposite and rebuilds the blend information.
        /// </summary>
        public bool BlendBasisIsWeight
        {
            get { return _blendBasisIsWeight; }
            set
            {
                if (value == _blendBasisIsWeight)
                {
                    return;
                }
                _blendBasisIsWeight = value;
                OnPropertyChanged("BlendBasisIsWeight");
                OnPropertyChanged("BlendBasisIsVolume");
                if (_table != null)
                {
                    BuildData();
                    BuildDataSummary();
                }
            }
        }

        /// <summary>
        /// Whether the fractions are volume fractions: the opposite of BlendBasisIsWeight.
        /// </summary>
        public bool BlendBasisIsVolume
        {
            get { return !_blendBasisIsWeight; }
            set { BlendBasisIsWeight = !value; }
        }

        /// <summary>
        /// The sum of the fractions on the grid; reading it also sets CanUpdate (the sum is 1
        /// within 1e-6).
        /// </summary>
        public double SumFraction
        {
            get
            {
                double sum = _assaysListOnInfoGrid.Values.Sum();
                CanUpdate = Math.Abs(sum - 1.0) <= VALVARIAPreDefineValue.TOL;
                return sum;
            }
        }

        /// <summary>
        /// The sum of the fractions as shown: "1" within 1e-6 of one, else the sum.
        /// </summary>
        public string FractionTotal
        {
            get { return _fractionTotal; }
            private set
            {
                if (_fractionTotal != value)
                {
                    _fractionTotal = value;
                    OnPropertyChanged("FractionTotal");
                }
            }
        }

        /// <summary>
        /// Whether the blend can be updated: the fractions sum to one.
        /// </summary>
        public bool CanUpdate
        {
            get { return _canUpdate; }
            private set
            {
                if (_canUpdate != value)
                {
                    _canUpdate = value;
                    OnPropertyChanged("CanUpdate");
                }
            }
        }

        /// <summary>
        /// Whether a source assay of the blend has left the case or is no longer characterized,
        /// so that the blend needs updating.
        /// </summary>
        public bool IsBlendOutOfDate
        {
            get { return _isBlendOutOfDate; }
            private set
            {
                if (_isBlendOutOfDate != value)
                {
                    _isBlendOutOfDate = value;
                    OnPropertyChanged("IsBlendOutOfDate");
                }
            }
        }

        /// <summary>
        /// Loads the blend's sources onto the blend information list under their current names
        /// (sources no longer in the case are left out) and marks the blend out of date when a
        /// source has left the case or is not characterized.
        /// </summary>
        public void CheckAssaysInBlendUpdateStatus()
        {
            if (Blend == null)
            {
                return;
            }
            IValvariaCase valvariaCase = Case;
            bool outOfDate = false;
            _assaysListOnInfoGrid.Clear();
            foreach (KeyValuePair<IValvariaAssay, double> source in Blend.SourceAssays)
            {
                bool inCase = valvariaCase != null && valvariaCase.Assays.Any(a => a != null && a.uuid == source.Key.uuid);
                if (!inCase)
                {
                    outOfDate = true;
                    continue;
                }
                if (source.Key.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
                {
                    outOfDate = true;
                }
                _assaysListOnInfoGrid[source.Key.Name] = source.Value;
            }
            IsBlendOutOfDate = outOfDate;
        }

        /// <summary>
        /// Puts the named assays on the blend information list, in the given order. With
        /// keepFractionValue, assays already on the list keep their fractions and new ones start
        /// at 0; without it, every assay gets an equal share.
        /// </summary>
        public void AddNewSelectedAssayInBlend(List<string> names, bool keepFractionValue)
        {
            if (names == null || names.Count == 0)
            {
                return;
            }
            Dictionary<string, double> old = new Dictionary<string, double>(_assaysListOnInfoGrid);
            _assaysListOnInfoGrid.Clear();
            foreach (string name in names)
            {
                double fraction;
                if (keepFractionValue)
                {
                    fraction = old.ContainsKey(name) ? old[name] : 0.0;
                }
                else
                {
                    fraction = 1.0 / names.Count;
                }
                _assaysListOnInfoGrid[name] = fraction;
            }
        }

        /// <summary>
        /// Takes the selected assays off the blend information list and rebuilds its grids.
        /// </summary>
        public void RemoveAssayFromBlend()
        {
            if (_selectedAssays.Count == 0)
            {
                return;
            }
            foreach (string name in _selectedAssays)
            {
                _assaysListOnInfoGrid.Remove(name);
            }
            _selectedAssays.Clear();
            BuildData();
            BuildDataSummary();
        }

        /// <summary>
        /// Whether the assay would make the blend refer to itself or repeat a source: it is this
        /// blend, or it is a blend whose sources, followed down, include this blend or an assay on
        /// the blend information list.
        /// </summary>
        public bool CheckCrossReference(IValvariaAssay assay)
        {
            return RefersToBlendOrList(assay, new HashSet<Guid>());
        }

        private bool RefersToBlendOrList(IValvariaAssay assay, HashSet<Guid> visited)
        {
            if (assay == null || !visited.Add(assay.uuid))
            {
                return false;
            }
            if (_blendAsAssay != null && assay.uuid == _blendAsAssay.uuid)
            {
                return true;
            }
            IValvariaBlend blend = assay as IValvariaBlend;
            if (blend == null)
            {
                return false;
            }
            foreach (KeyValuePair<IValvariaAssay, double> source in blend.SourceAssays)
            {
                if (_assaysListOnInfoGrid.ContainsKey(source.Key.Name) || RefersToBlendOrList(source.Key, visited))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Blends the blend again from the sources and fractions on the blend information list, on
        /// the chosen basis: the fractions must sum to one and every source with a positive
        /// fraction must be in the case and characterized. Tells the other screens (assay change
        /// event), the status bar, and rebuilds the details. False when refused or not blended.
        /// </summary>
        public bool UpdateBlendAssay()
        {
            IValvariaBlend blend = Blend;
            IValvariaCase valvariaCase = Case;
            if (blend == null || valvariaCase == null || _assaysListOnInfoGrid.Count == 0)
            {
                return false;
            }

            double sum = SumFraction;
            if (!CanUpdate)
            {
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(
                    string.Format(VALVARIABasicScreensResource.Message_BlendFractionSumNotOne, sum.ToString(CultureInfo.CurrentCulture)),
                    VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Error);
                return false;
            }

            List<KeyValuePair<IValvariaAssay, double>> sources = new List<KeyValuePair<IValvariaAssay, double>>();
            foreach (KeyValuePair<string, double> entry in _assaysListOnInfoGrid)
            {
                IValvariaAssay source = valvariaCase.FindAssay(entry.Key);
                if (source == null)
                {
                    VALVARIAMessageService.HandleMessageWithVALVARIAStyle(
                        string.Format(VALVARIABasicScreensResource.Message_BlendSourceAssayNotFound, entry.Key),
                        VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Error);
                    return false;
                }
                if (entry.Value > 0 && source.Description.Status != ValvariaAssayStatus.ValvariaAssayCharacterized)
                {
                    VALVARIAMessageService.HandleMessageWithVALVARIAStyle(
                        string.Format(VALVARIAShellResource.Message_SourceAssayMustBeRecharacterized, source.Name),
                        VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Error);
                    return false;
                }
                sources.Add(new KeyValuePair<IValvariaAssay, double>(source, entry.Value));
            }

            // As in creating a blend: sources at 0 stay listed but out of the blend, and the
            // molecular blend is used only when every source has molecular characterization.
            blend.ClearAssays();
            blend.IsByWeight = _blendBasisIsWeight;
            bool molecular = true;
            foreach (KeyValuePair<IValvariaAssay, double> source in sources)
            {
                if (source.Value > 0)
                {
                    blend.AddAssay(source.Key, source.Value);
                }
                if (!source.Key.MolecularCharacterization)
                {
                    molecular = false;
                }
            }
            bool blended = molecular ? blend.BlendMC() : blend.Blend();
            if (!blended)
            {
                return false;
            }

            IsBlendOutOfDate = false;
            if (_eventAggregator != null)
            {
                List<Guid> ids = new List<Guid> { blend.uuid };
                _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.Charactered, ids, valvariaCase.uuid));
                _eventAggregator.GetEvent<UpdateStatusTextEvent>().Publish(new UpdateStatusTextEventArgs
                {
                    Text = string.Format(VALVARIABasicScreensResource.Status_UpdateBlendCompleted, blend.Name)
                });
            }
            if (_detailsTable != null)
            {
                BuildDetailsData();
            }
            return true;
        }

        /// <summary>
        /// Shows the blend information list again in its grid.
        /// </summary>
        public void DisplayBlendInfoTab()
        {
            BuildData();
        }

        /// <summary>
        /// The blend information table: a row per source assay with its fraction under the active
        /// basis; the other basis column stays empty and read-only.
        /// </summary>
        public DataTable Table
        {
            get { return _table; }
            private set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Builds the blend information table from the list.
        /// </summary>
        public override void BuildData()
        {
            Table = BuildBindingData();
            EventHandler<EventArgs> handler = RebuildDataTableEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private DataTable BuildBindingData()
        {
            List<BindingDataColumn> columns = CreateFractionColumns(VALVARIABasicScreensResource.TextAssay, this);
            BindingDataTable table = new BindingDataTable(columns);
            _rawData.Clear();
            foreach (KeyValuePair<string, double> entry in _assaysListOnInfoGrid)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(entry.Key);
                record.DataColumns.Add(_blendBasisIsWeight ? (object)entry.Value : null);
                record.DataColumns.Add(_blendBasisIsWeight ? null : (object)entry.Value);
                _rawData.DataRecords.Add(record);
            }
            table.ItemsSource = _rawData.DataRecords;
            foreach (DataRow row in table.Rows)
            {
                row[columns[1]].IsReadOnly = !_blendBasisIsWeight;
                row[columns[2]].IsReadOnly = _blendBasisIsWeight;
            }
            return table;
        }

        /// <summary>
        /// The columns of the fraction tables: the name, then the weight and the volume fraction,
        /// tagged with the tag given (this view model on the information table, for the basis
        /// header templates).
        /// </summary>
        private static List<BindingDataColumn> CreateFractionColumns(string firstHeader, object fractionTag)
        {
            return new List<BindingDataColumn>
            {
                new BindingDataColumn("[0]")
                {
                    Header = firstHeader,
                    DefaultDataType = DataRow.StringType,
                    Width = 200,
                    IsReadOnly = true,
                    IsFrozen = true
                },
                new BindingDataColumn("[1]")
                {
                    Header = VALVARIABasicScreensResource.TextWeightFraction,
                    DefaultDataType = DataRow.DoubleType,
                    Width = 150,
                    Tag = fractionTag
                },
                new BindingDataColumn("[2]")
                {
                    Header = VALVARIABasicScreensResource.TextVolumeFraction,
                    DefaultDataType = DataRow.DoubleType,
                    Width = 150,
                    Tag = fractionTag
                }
            };
        }

        /// <summary>
        /// A fraction typed on the information grid: a number in the active basis column is taken
        /// for that source; a negative one is refused with a message and the list is left as it
        /// was.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            string activeColumn = _blendBasisIsWeight ? "[1]" : "[2]";
            if (record == null || e.PropertyName != activeColumn)
            {
                return;
            }
            string name = record[0] as string;
            object value = record[_blendBasisIsWeight ? 1 : 2];
            double fraction;
            if (string.IsNullOrEmpty(name) || !_assaysListOnInfoGrid.ContainsKey(name) || value == null
                || !double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.CurrentCulture, out fraction) || double.IsNaN(fraction))
            {
                return;
            }
            if (fraction < 0)
            {
                VALVARIAMessageService.HandleMessageWithVALVARIAStyle(VALVARIAShellResource.Message_PositiveValueNeeded,
                    VALVARIAMessageBoxWindowButton.OK, VALVARIAMessageBoxWindowImage.Error);
                return;
            }
            _assaysListOnInfoGrid[name] = fraction;
            UpdateNormalizeFractionSummary();
        }

        /// <summary>
        /// Writes the list's fractions back into the active basis column of the information grid.
        /// </summary>
        public void UpdateNormalizeFraction()
        {
            int index = _blendBasisIsWeight ? 1 : 2;
            _rawData.PropertyChanged -= RawData_PropertyChanged;
            foreach (VALVARIADataRecord record in _rawData.DataRecords)
            {
                string name = record[0] as string;
                if (name != null && _assaysListOnInfoGrid.ContainsKey(name))
                {
                    record[index] = _assaysListOnInfoGrid[name];
                }
            }
            _rawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Summary (total row)

        /// <summary>
        /// The total table: one "Total" row with the sum of the fractions under the active basis.
        /// </summary>
        public DataTable TotalTable
        {
            get { return _totalTable; }
            private set
            {
                _totalTable = value;
                OnPropertyChanged("TotalTable");
            }
        }

        /// <summary>
        /// Builds the total table.
        /// </summary>
        public void BuildDataSummary()
        {
            BindingDataTable table = new BindingDataTable(CreateFractionColumns(string.Empty, null));
            _totalRawData.Clear();
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.DataColumns.Add("Total");
            record.DataColumns.Add(null);
            record.DataColumns.Add(null);
            _totalRawData.DataRecords.Add(record);
            UpdateNormalizeFractionSummary();
            table.ItemsSource = _totalRawData.DataRecords;
            foreach (DataColumn column in table.Columns)
            {
                column.IsReadOnly = true;
            }
            TotalTable = table;
        }

        /// <summary>
        /// Refreshes the total: the sum under the active basis, and FractionTotal.
        /// </summary>
        public void UpdateNormalizeFractionSummary()
        {
            double sum = SumFraction;
            FractionTotal = Math.Abs(sum - 1.0) < VALVARIAPreDefineValue.TOL ? "1" : sum.ToString(CultureInfo.CurrentCulture);
            if (_totalRawData.DataRecords.Count > 0)
            {
                VALVARIADataRecord record = _totalRawData.DataRecords[0];
                record[1] = _blendBasisIsWeight ? (object)sum : null;
                record[2] = _blendBasisIsWeight ? null : (object)sum;
            }
        }

        #endregion

        #region Details

        /// <summary>
        /// The details table: a row per whole crude property of the blend, with its unit and its
        /// value in the case's units.
        /// </summary>
        public DataTable DetailsTable
        {
            get { return _detailsTable; }
            private set
            {
                _detailsTable = value;
                OnPropertyChanged("DetailsTable");
            }
        }

        /// <summary>
        /// The property classes the property editor offers.
        /// </summary>
        public List<ValvariaPropertyClass> PropFilter
        {
            get { return _propFilter; }
            set { _propFilter = value; }
        }

        /// <summary>
        /// Builds the details table from the blend's whole crude properties.
        /// </summary>
        public void BuildDetailsData()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                new BindingDataColumn("[0]")
                {
                    Header = VALVARIABasicScreensResource.TextPropertyName,
                    DefaultDataType = DataRow.StringType,
                    Width = 200,
                    IsFrozen = true,
                    IsReadOnly = true,
                    Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.Parameter }
                },
                new BindingDataColumn("[1]")
                {
                    Header = VALVARIABasicScreensResource.TextUnits,
                    DefaultDataType = DataRow.StringType,
                    Width = 100,
                    Tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.Unit }
                },
                new BindingDataColumn("[2]")
                {
                    Header = VALVARIABasicScreensResource.TextValue,
                    DefaultDataType = DataRow.DoubleType,
                    Width = 120,
                    IsReadOnly = true
                }
            };
            BindingDataTable table = new BindingDataTable(columns);
            _detailsRawData.Clear();
            if (_blendAsAssay != null)
            {
                IValvariaCase valvariaCase = Case;
                IValvariaUnitSet units = valvariaCase == null ? null : valvariaCase.CurrentUnits;
                IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
                foreach (IValvariaPropertyInstance instance in _blendAsAssay.Description.DetailProperties.PropertyInstances)
                {
                    IValvariaUnitValue unit = units == null || string.IsNullOrEmpty(instance.UnitDimensionName) ? null : units.GetUnitValueForDimension(instance.UnitDimensionName);
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    record.Tag = new VALVARIADataTag { PropertyInstance = instance, UnitTable = unitTable, DataType = VALVARIADataColumnType.Parameter };
                    record.DataColumns.Add(instance.Property == null ? string.Empty : instance.Property.Name);
                    record.DataColumns.Add(unit == null ? string.Empty : unit.Name);
                    record.DataColumns.Add(VALVARIAUtility.GetValidateValue(_blendAsAssay.Description.DetailBulkValue(instance), instance, units));
                    _detailsRawData.DataRecords.Add(record);
                }
            }
            table.ItemsSource = _detailsRawData.DataRecords;
            DetailsTable = table;
        }

        /// <summary>
        /// A unit chosen in a details row's Units cell: the row's value is shown in that unit.
        /// </summary>
        private void DetailsRawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            VALVARIADataTag tag = record == null ? null : record.Tag as VALVARIADataTag;
            if (e.PropertyName != "[1]" || tag == null || tag.PropertyInstance == null || _blendAsAssay == null)
            {
                return;
            }
            IValvariaUnitValue unit = VALVARIAUtility.GetUnitValueFromDimensionAndUnit(tag.UnitTable, tag.PropertyInstance.UnitDimensionName, record[1] as string);
            record[2] = VALVARIAUtility.GetValidateValueByUnit(_blendAsAssay.Description.DetailBulkValue(tag.PropertyInstance), tag.PropertyInstance, unit);
        }

        /// <summary>
        /// Removes the property from the blend, tells the other screens and rebuilds the details.
        /// </summary>
        public void RemoveProperty(IValvariaPropertyInstance instance)
        {
            if (_blendAsAssay == null || instance == null)
            {
                return;
            }
            _blendAsAssay.Description.RemoveDetailProperty(instance);
            IValvariaCase valvariaCase = Case;
            if (_eventAggregator != null && valvariaCase != null)
            {
                List<Guid> ids = new List<Guid> { _blendAsAssay.uuid };
                _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.PropertyEditor, ids, valvariaCase.uuid));
            }
            BuildDetailsData();
        }

        /// <summary>
        /// The properties the property editor offers, by group.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> result = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();
            foreach (IValvariaPropertyGroup group in GetPropertyGroup())
            {
                if (group.Properties.Count > 0)
                {
                    result.Add(group, new List<IValvariaProperty>(group.Properties));
                }
            }
            return result;
        }

        /// <summary>
        /// The program's property groups.
        /// </summary>
        public IEnumerable<IValvariaPropertyGroup> GetPropertyGroup()
        {
            IValvariaPropertyList propertyList = UnityContainer.Resolve<IValvariaPropertyList>();
            return propertyList.GroupList.Groups;
        }

        #endregion

        #region Private methods

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
