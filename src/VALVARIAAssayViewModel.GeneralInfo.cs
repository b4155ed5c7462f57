using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// This piece of the assay node holds its event aggregator and event handlers, the general
    /// information it shows, its children, the detail table's columns, its commands and its plot
    /// data.
    /// </summary>
    public partial class VALVARIAAssayViewModel
    {
        private ICommand _characterizeAssayCommand;
        private ICommand _characterizeAssayWithoutAdjustCommand;

        #region Event aggregator and events

        /// <summary>
        /// The aggregator the node publishes on. Setting it moves the node's subscriptions from
        /// the old aggregator to the new one.
        /// </summary>
        public new IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            set
            {
                if (_eventAggregator == value)
                {
                    return;
                }
                if (_eventAggregator != null)
                {
                    UnregisterEvents(_eventAggregator);
                    _eventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Unsubscribe(VALVARIAAssaySummaryChangeEventHandler);
                }
                _eventAggregator = value;
                base.EventAggregator = value;
                if (_eventAggregator != null)
                {
                    RegisterEvents(_eventAggregator);
                    _eventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Subscribe(VALVARIAAssaySummaryChangeEventHandler);
                }
            }
        }

        /// <summary>
        /// A new unit set of this node's case: the detail table is shown in the new units.
        /// </summary>
        private void OnHandleGlobalUnitSetChangedEvent(VALVARIAGlobalUnitSetChangedEventArgs args)
        {
            IValvariaCase parentCase = Case;
            Guid caseId = parentCase == null ? Guid.Empty : parentCase.uuid;
            if (!Equals(args.CaseId, caseId))
            {
                return;
            }
            CurrentUnits = null;
            if (_Initialized)
            {
                BuildData();
            }
        }

        /// <summary>
        /// The properties shown for single assays changed: the detail table is rebuilt.
        /// </summary>
        private void OnHandleShowPropertyChangedEvent(VALVARIASingleAssayShowPropertyChangeEventArgs args)
        {
            if (_Initialized && Assay != null)
            {
                BuildData();
            }
        }

        /// <summary>
        /// This node's assay was deleted: the node lets go of its events.
        /// </summary>
        private void OnHandleAssayDeletedEvent(VALVARIAAssayDeletedEventArgs args)
        {
            if (Assay == null || args == null || args.AssaysID == null || !args.AssaysID.Contains(Assay.uuid))
            {
                return;
            }
            Clear();
        }

        /// <summary>
        /// The assay was characterized: its children and table follow.
        /// </summary>
        private void OnUpdateCharactorizedAssay()
        {
            UpdateChildren();
            if (_Initialized)
            {
                BuildData();
            }
            RaiseStatusChanged();
        }

        /// <summary>
        /// The assay's input changed: the table is shown again.
        /// </summary>
        private void OnUpdateInputChangedAssay()
        {
            if (_Initialized)
            {
                BuildData();
            }
            RaiseStatusChanged();
        }

        /// <summary>
        /// The user changed a bulk value in the detail table: it is written to the assay in the
        /// case's units and the input change is published.
        /// </summary>
        private void UpdateDataRecordAfterUserChangeOnRecord(VALVARIADataRecord record)
        {
            VALVARIADataTag tag = record.Tag as VALVARIADataTag;
            if (Assay == null || tag == null || tag.PropertyInstance == null || record.DataColumns.Count < 2)
            {
                return;
            }
            IValvariaPropertyValue value = Assay.Description.DetailBulkValue(tag.PropertyInstance);
            if (value == null)
            {
                return;
            }
            object cell = record.DataColumns[1];
            double number;
            if (cell == null || string.IsNullOrEmpty(cell.ToString()))
            {
                value.VType = ValvariaValueType.Empty;
            }
            else if (double.TryParse(cell.ToString(), out number))
            {
                value.ValueInCurrentUnits = number;
                value.VType = ValvariaValueType.Float;
            }
            else
            {
                return;
            }
            IsDirty = true;
            PublishInputChanged();
        }

        /// <summary>
        /// The user typed a property name in the blank row: the property is added to the assay's
        /// details and the table rebuilt.
        /// </summary>
        private void Blankrow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            if (IsAddingNewFlag || record == null || Assay == null || record.DataColumns.Count == 0)
            {
                return;
            }
            string name = record.DataColumns[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            IsAddingNewFlag = true;
            try
            {
                record.PropertyChanged -= Blankrow_PropertyChanged;
                if (Assay.Description.DetailProperties.CreatePropertyInstance(name) != null)
                {
                    BuildData();
                    PublishInputChanged();
                }
            }
            finally
            {
                IsAddingNewFlag = false;
            }
        }

        private void PublishInputChanged()
        {
            IValvariaCase parentCase = Case;
            if (parentCase == null || EventAggregator == null)
            {
                return;
            }
            EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(
                new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.InputPropertyChanged, new List<Guid> { Assay.uuid }, parentCase.uuid));
        }

        #endregion

        #region General information

        /// <summary>
        /// Sets a general information field; an edit that changes the assay is written to its
        /// description and published as a summary change from this node.
        /// </summary>
        private void SetInfo(ref string field, string value, string propertyName, Func<IValvariaAssayDescription, string> read, Action<IValvariaAssayDescription, string> write)
        {
            if (string.Equals(field, value))
            {
                return;
            }
            field = value;
            OnPropertyChanged(propertyName);
            if (Assay == null || Assay.Description == null || write == null || string.Equals(read(Assay.Description), value))
            {
                return;
            }
            write(Assay.Description, value);
            if (EventAggregator != null)
            {
                EventAggregator.GetEvent<VALVARIAAssaySummaryChangeEvent>().Publish(new VALVARIAAssaySummaryChangeEventArgs { OriginalSource = this });
            }
        }

        /// <summary>
        /// The assay name as shown, cut to 33 characters.
        /// </summary>
        public string AssayName
        {
            get { return _AssayName; }
            set { SetInfo(ref _AssayName, value, "AssayName", null, null); }
        }

        /// <summary>
        /// The full assay name.
        /// </summary>
        public string AssayNameTooltip
        {
            get { return _AssayNameTooltip; }
            set { SetInfo(ref _AssayNameTooltip, value, "AssayNameTooltip", null, null); }
        }

        /// <summary>
        /// The assay's planning tag.
        /// </summary>
        public string AssayPIMSTag
        {
            get { return _AssayPIMSTag; }
            set { SetInfo(ref _AssayPIMSTag, value, "AssayPIMSTag", d => d.PIMSTag, (d, v) => d.PIMSTag = v); }
        }

        /// <summary>
        /// The assay's description text.
        /// </summary>
        public string AssayUniqueID
        {
            get { return _AssayUniqueID; }
            set { SetInfo(ref _AssayUniqueID, value, "AssayUniqueID", d => d.Description, (d, v) => d.Description = v); }
        }

        /// <summary>
        /// The regions offered for the assay.
        /// </summary>
        public List<string> AllRegions
        {
            get { return _AllRegions; }
            set
            {
                _AllRegions = value;
                OnPropertyChanged("AllRegions");
            }
        }

        /// <summary>
        /// The assay's region.
        /// </summary>
        public string AssayRegion
        {
            get { return _AssayRegion; }
            set { SetInfo(ref _AssayRegion, value, "AssayRegion", d => d.Region, (d, v) => d.Region = v); }
        }

        /// <summary>
        /// The countries offered for the assay.
        /// </summary>
        public List<string> AllCountries
        {
            get { return _AllCountries; }
            set
            {
                _AllCountries = value;
                OnPropertyChanged("AllCountries");
            }
        }

        /// <summary>
        /// The assay's country.
        /// </summary>
        public string AssayCountry
        {
            get { return _AssayCountry; }
            set { SetInfo(ref _AssayCountry, value, "AssayCountry", d => d.Country, (d, v) => d.Country = v); }
        }

        /// <summary>
        /// The assay's well.
        /// </summary>
        public string AssayWell
        {
            get { return _AssayWell; }
            set { SetInfo(ref _AssayWell, value, "AssayWell", d => d.Well, (d, v) => d.Well = v); }
        }

        /// <summary>
        /// The laboratory that measured the assay.
        /// </summary>
        public string AssayLabName
        {
            get { return _AssayLabName; }
            set { SetInfo(ref _AssayLabName, value, "AssayLabName", d => d.LaboratoryName, (d, v) => d.LaboratoryName = v); }
        }

        /// <summary>
        /// The source reference.
        /// </summary>
        public string SourceReference
        {
            get { return _SourceReference; }
            set { SetInfo(ref _SourceReference, value, "SourceReference", d => d.SourceReference, (d, v) => d.SourceReference = v); }
        }

        /// <summary>
        /// The sample id.
        /// </summary>
        public string SampleId
        {
            get { return _SampleId; }
            set { SetInfo(ref _SampleId, value, "SampleId", d => d.SampleId, (d, v) => d.SampleId = v); }
        }

        /// <summary>
        /// The sample date, as text.
        /// </summary>
        public string SampleDate
        {
            get { return _SampleDate; }
            set { SetInfo(ref _SampleDate, value, "SampleDate", d => d.SampleDateAsString, (d, v) => d.SampleDateAsString = v); }
        }

        /// <summary>
        /// The assay date, as text.
        /// </summary>
        public string AssayDate
        {
            get { return _AssayDate; }
            set { SetInfo(ref _AssayDate, value, "AssayDate", d => d.AssayDateAsString, (d, v) => d.AssayDateAsString = v); }
        }

        /// <summary>
        /// Where the assay came from.
        /// </summary>
        public string AssaySource
        {
            get { return _AssaySource; }
            set { SetInfo(ref _AssaySource, value, "AssaySource", d => d.FromSource, null); }
        }

        /// <summary>
        /// The blend details of a back blend assay.
        /// </summary>
        public string AssayBlendDetail
        {
            get { return _AssayBlendDetail; }
            set { SetInfo(ref _AssayBlendDetail, value, "AssayBlendDetail", null, null); }
        }

        /// <summary>
        /// Who characterized the assay.
        /// </summary>
        public string AssayCharacterizationPerson
        {
            get { return _AssayCharacterizationPerson; }
            set { SetInfo(ref _AssayCharacterizationPerson, value, "AssayCharacterizationPerson", d => d.CharacterizedBy, (d, v) => d.CharacterizedBy = v); }
        }

        /// <summary>
        /// When the assay was characterized, as text.
        /// </summary>
        public string AssayCharacterizationDate
        {
            get { return _AssayCharacterizationDate; }
            set { SetInfo(ref _AssayCharacterizationDate, value, "AssayCharacterizationDate", d => d.CharacterizationDateAsString, (d, v) => d.CharacterizationDateAsString = v); }
        }

        /// <summary>
        /// The characterization notes.
        /// </summary>
        public string AssayCharacterizationNotes
        {
            get { return _AssayCharacterizationNotes; }
            set { SetInfo(ref _AssayCharacterizationNotes, value, "AssayCharacterizationNotes", d => d.CharacterizationNotes, (d, v) => d.CharacterizationNotes = v); }
        }

        /// <summary>
        /// Whether the blend details are shown: for back blend assays.
        /// </summary>
        public Visibility BlendInfoVisibility
        {
            get { return _BlendInfoVisibility; }
            set
            {
                _BlendInfoVisibility = value;
                OnPropertyChanged("BlendInfoVisibility");
            }
        }

        /// <summary>
        /// Whether the plot filter is shown.
        /// </summary>
        public Visibility PlotFilterVisibility
        {
            get { return _PlotFilterVisibility; }
            set
            {
                _PlotFilterVisibility = value;
                OnPropertyChanged("PlotFilterVisibility");
            }
        }

        /// <summary>
        /// Whether the assay is a source assay rather than a back blend result.
        /// </summary>
        public bool IsSourceAssay
        {
            get { return _IsSourceAssay; }
            set
            {
                _IsSourceAssay = value;
                OnPropertyChanged("IsSourceAssay");
            }
        }

        /// <summary>
        /// Whether the assay was just created.
        /// </summary>
        public bool IsNewAssay
        {
            get { return _IsNewAssay; }
            set { _IsNewAssay = value; }
        }

        #endregion

        #region Children

        /// <summary>
        /// The node shows the assay's name and opens the assay screen on this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAScreenFactoryKeys.AssayScreenFactory,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = Assay == null ? Name : Assay.Name
                };
            }
            set
            {
            }
        }

        /// <summary>
        /// Adds the input node under the assay node, unless it has one.
        /// </summary>
        public void CreateInputViewModel()
        {
            AddChild("VALVARIAInputViewModel", "ValvariaInputModel", VALVARIABasicScreensResource.TextInput);
        }

        /// <summary>
        /// Brings the children in line with the assay: the read-only input of a library assay,
        /// the molecular node of a molecular assay and the characterization node once it is
        /// characterized.
        /// </summary>
        public override void UpdateChildren()
        {
            if (Assay == null)
            {
                return;
            }
            // A library assay not opened for editing shows its input read-only: the library input
            // (whose Type is "VALVARIAInputViewModel" too) takes the editable input's place, once.
            if (Assay.IsFromLibrary && !Assay.IsEditInput && !Children.Any(c => c is VALVARIAFromLibraryInputModel))
            {
                IValvariaViewModel editable = Children.FirstOrDefault(c => string.Equals(c.Type, "VALVARIAInputViewModel"));
                if (editable != null)
                {
                    Children.Remove(editable);
                    editable.Clear();
                }
                AddChild("VALVARIAFromLibraryInputModel", "VALVARIAFromLibraryInputModel", VALVARIABasicScreensResource.TextInput);
            }
            CreateInputViewModel();
            if (Assay.MolecularCharacterization)
            {
                AddChild("VALVARIAMolecularCharacterizationViewModel", "VALVARIAMolecularCharacterizationViewModel", VALVARIABasicScreensResource.TitleMolecularProfile);
            }
            if (VALVARIAAssaysViewModel.IsCharacterizedStatus(Assay.Description.Status))
            {
                AddChild("ValvariaCharacterizationViewModel", "ValvariaCharacterizationViewModel", VALVARIABasicScreensResource.TextCharacterizationModelName);
            }
        }

        /// <summary>
        /// Adds the child of that Type, resolved by its registration and named after the assay,
        /// unless the node has one.
        /// </summary>
        private void AddChild(string type, string registration, string suffix)
        {
            if (Children.Any(c => string.Equals(c.Type, type)))
            {
                return;
            }
            IValvariaViewModel child = _container.Resolve<IValvariaViewModel>(registration);
            child.Parent = this;
            child.Name = Assay == null ? suffix : Assay.Name + " - " + suffix;
            if (Assay != null)
            {
                child.RunCommand("SetAssay", Assay);
            }
            Children.Add(child);
        }

        #endregion

        #region Detail table

        /// <summary>
        /// The table's columns from the data fields.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            foreach (VALVARIADataField field in DataFields)
            {
                columns.Add(new VALVARIADataColumnWithSetting(field));
            }
            return columns;
        }

        /// <summary>
        /// Keeps the user's column widths and makes the table read-only for read-only assays.
        /// </summary>
        private void FormatTable(BindingDataTable table)
        {
            for (int i = 0; i < table.Columns.Count; i++)
            {
                DataColumn column = table.Columns[i];
                double width;
                if (ColumnWidthSetting != null && ColumnWidthSetting.TryGetValue(i, out width))
                {
                    column.Width = width;
                }
                if (IsAssayReadonly)
                {
                    column.IsReadOnly = true;
                }
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Characterizes the assay by cut.
        /// </summary>
        public ICommand CharacterizeAssayCommand
        {
            get
            {
                if (_characterizeAssayCommand == null)
                {
                    _characterizeAssayCommand = new DelegateCommand<object>(CalculateAssay, CanExecuteCharacterizeAssayCommand);
                }
                return _characterizeAssayCommand;
            }
        }

        /// <summary>
        /// Characterizes the assay by whole crude.
        /// </summary>
        public ICommand CharacterizeAssayWithoutAdjustCommand
        {
            get
            {
                if (_characterizeAssayWithoutAdjustCommand == null)
                {
                    _characterizeAssayWithoutAdjustCommand = new DelegateCommand<object>(ExecuteCharacterizeAssayWithoutAdjustCommand, CanExecuteCharacterizeAssayWithoutAdjustCommand);
                }
                return _characterizeAssayWithoutAdjustCommand;
            }
        }

        /// <summary>
        /// The characterize commands need the licence and an assay whose cut yields are complete
        /// and whose fluid package is valid; blends are characterized elsewhere.
        /// </summary>
        public override bool CanRunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "CharacterMatchCut") || string.Equals(commandname, "CharacterMatchWholeCrude"))
            {
                if (Assay == null || Assay.AssayType == ValvariaAssayType.Blend || EventAggregator == null)
                {
                    return false;
                }
                VALVARIACheckLicenseEventArgs e = new VALVARIACheckLicenseEventArgs();
                EventAggregator.GetEvent<VALVARIACheckLicenseEvent>().Publish(e);
                if (!e.Result)
                {
                    return false;
                }
                return VALVARIAUtility.IsCutYieldCompleted(UnityContainer, Assay) && VALVARIAUtility.IsWithValidFp(UnityContainer, Assay);
            }
            return base.CanRunCommand(commandname, args);
        }

        /// <summary>
        /// Runs the characterize commands and the rename to the name in args; "GetInputData"
        /// answers the characterization node with the input value of a property at a cut.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "CharacterMatchCut"))
            {
                CalculateAssay(args);
            }
            else if (string.Equals(commandname, "CharacterMatchWholeCrude"))
            {
                ExecuteCharacterizeAssayWithoutAdjustCommand(args);
            }
            else if (string.Equals(commandname, "Rename") && Assay != null)
            {
                string oldName = Assay.Name;
                if (RenameAssay(args as string))
                {
                    RaiseRenameAssayNotification(oldName, Assay.Name);
                }
            }
            else if (string.Equals(commandname, "GetInputData") && args is VALVARIACommandComplexResult)
            {
                VALVARIACommandComplexResult result = (VALVARIACommandComplexResult)args;
                double? value = GetInputData(result.Parameters[0] as IValvariaPropertyInstance, result.Parameters[1] as IValvariaCutDescription, result.Parameters[2] as string);
                if (value.HasValue)
                {
                    result.Results.Add(value.Value);
                }
            }
            else
            {
                base.RunCommand(commandname, args);
            }
        }

        /// <summary>
        /// The assay's input value of the property at the cut (matched by instance and by cut), in
        /// SI for "SI" and in current units otherwise, from the merged raw data and then from the
        /// input screen's "Input" table; null when neither holds a value there.
        /// </summary>
        private double? GetInputData(IValvariaPropertyInstance instance, IValvariaCutDescription cut, string unitset)
        {
            if (Assay == null)
            {
                return null;
            }
            IValvariaPropertiesForCutsTable entered;
            Assay.namedRawDataCuts.TryGetValue("Input", out entered);
            foreach (IValvariaPropertiesForCutsTable input in new[] { Assay.MergedRawData, entered })
            {
                IValvariaPropertyInstance inputInstance = input == null ? null : input.Properties.PropertyInstances.FirstOrDefault(p => ReferenceEquals(p, instance) || VALVARIAUtility.ComparePropertyInstance(p, instance));
                IValvariaCutDescription inputCut = inputInstance == null ? null : input.Cuts.Cuts.FirstOrDefault(c => VALVARIAUtility.IsSameCut(c, cut));
                IValvariaPropertyValue value = inputCut == null ? null : input[inputCut, inputInstance];
                if (value != null && value.VType != ValvariaValueType.None && value.VType != ValvariaValueType.Empty && value.VType != ValvariaValueType.vaf_UNKNOWN)
                {
                    return string.Equals(unitset, "SI") ? value.ValueSI : value.ValueInCurrentUnits;
                }
            }
            return null;
        }

        /// <summary>
        /// "AssayStatus" gives the assay's name and status as a JSON object.
        /// </summary>
        public override string GetDataString(object datasetting)
        {
            if (Assay != null && datasetting != null && string.Equals(datasetting.ToString(), "AssayStatus"))
            {
                return "{\"Name\":\"" + Assay.Name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"Status\":\"" + Assay.Description.Status + "\"}";
            }
            return base.GetDataString(datasetting);
        }

        /// <summary>
        /// Lets go of the node's events and clears its children.
        /// </summary>
        public override void Clear()
        {
            foreach (IValvariaViewModel child in Children)
            {
                child.Clear();
            }
            if (_eventAggregator != null)
            {
                _eventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Unsubscribe(OnHandlePropertyCustomerizationEvent);
            }
            EventAggregator = null;
        }

        #endregion

        #region IValvariaPlotData Members

        /// <summary>
        /// The assay the plots show.
        /// </summary>
        public object GetPlotDataObject()
        {
            return new List<IValvariaAssay> { Assay };
        }

        /// <summary>
        /// The plots offered for a characterized assay, or null.
        /// </summary>
        public ObservableCollection<Infragistics.Windows.Ribbon.GalleryItem> GetPlotItems()
        {
            if (Assay == null || !VALVARIAAssaysViewModel.IsCharacterizedStatus(Assay.Description.Status))
            {
                return null;
            }
            bool molecular = Assay.MolecularCharacterization && Assay.MolChar != null && Assay.MolChar.RegStatusFlag == 1;
            return VALVARIAUtility.ConventionalCharacterizationForAssayNodeOrItsSubNodeGroup(false, molecular);
        }

        /// <summary>
        /// The assay's id and the selected property rows.
        /// </summary>
        public IEnumerable<object> GetPlotAttachedData()
        {
            List<object> attached = new List<object>();
            attached.Add(Assay == null ? new List<Guid>() : new List<Guid> { Assay.uuid });
            attached.Add(new List<VALVARIADataTag>(SelectedProperties));
            return attached;
        }

        #endregion
    }
}
