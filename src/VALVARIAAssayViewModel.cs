/*
 * Presents one assay as an editable detail grid plus bound summary fields. BuildData first copies
 * the assay description into the summary properties. BuildBindingData then rebuilds the
 * three-column field list and the RawData records, and wraps the records in a new BindingDataTable
 * that is assigned to Table, which detaches the previous table. While the rows are built, property
 * instances from the assay's "Input" cuts library (or from the back-blend heavy stream) that the
 * detail set lacks are created in Assay.Description.DetailProperties, so building the view also
 * changes the assay. Property changes on RawData records that name a data column go to
 * UpdateDataRecordAfterUserChangeOnRecord, and library-property removals arriving on the event
 * aggregator are passed on to every child view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class VALVARIAAssayViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaPlotData
    {
        #region Constructors

        /// <summary>
        /// The container and aggregator are stored before anything else runs. Type is the string
        /// that UpdateDisplayAssayName compares against when it renames child view models. The
        /// RawData handler is attached to the collection created by the field initializer.
        /// </summary>
        public VALVARIAAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            EventAggregator = eventAggregator;
            UnityContainer = container;
            Type = "VALVARIAAssayViewModel";
            InitializeUnits();
            CreateInputViewModel();

            //subscribe the property customization Event
            EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Subscribe(OnHandlePropertyCustomerizationEvent);

            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        /// <summary>
        /// Only RemoveLibraryProperty changes are acted on, and the same args object is passed
        /// unchanged to each child as the "RemoveLibraryProperty" command. All other change types
        /// are ignored here.
        /// </summary>
        void OnHandlePropertyCustomerizationEvent(VALVARIAPropertyCustomizationEventArgs args)
        {
            if (args.ChangeType == VALVARIAPropertyCustomerizationType.RemoveLibraryProperty)
            {
                foreach (var child in Children)
                {
                    child.RunCommand("RemoveLibraryProperty", args);
                }
            }
        }

        /// <summary>
        /// The sender is taken to be a VALVARIADataRecord. Property names that
        /// GetDataIndexFromString does not map to a data column give a negative index and are
        /// ignored, so only column value changes reach UpdateDataRecordAfterUserChangeOnRecord.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var record = sender as VALVARIADataRecord;
            var tag = record.Tag as VALVARIADataTag;
            var dataIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (dataIndex < 0)
                return;
            
            UpdateDataRecordAfterUserChangeOnRecord(record);
        }

        /// <summary>
        /// Events whose OriginalSource is this view model are ignored, so a change it raised itself
        /// does not come back to it. Otherwise only the PIMS tag is refreshed from the assay
        /// description.
        /// </summary>
        protected void VALVARIAAssaySummaryChangeEventHandler(VALVARIAAssaySummaryChangeEventArgs args)
        {
            if (args.OriginalSource == this)
                return;
            // Just assay changed!
            AssayPIMSTag = Assay.Description.PIMSTag;
        }

        #endregion


        #region Private fields

        private const string priorityNormal = "Normal";
        private const string priorityWarning = "Warning";
        private const string priorityError = "Error";
        private const string priorityNoResults = "NoResults";

        /// <summary>
        /// Cache for ValvariaOption, filled on first read from the Unity container.
        /// </summary>
        IValvariaOptions _ValvariaOption = null;
        List<VALVARIADataTag> _SelectedProperties = new List<VALVARIADataTag>();
        IValvariaUnitSet _CurrentUnits = null;
        bool _IsAssayReadonly = false;
        /// <summary>
        /// Set to true by the first BuildData call and never reset in this class.
        /// </summary>
        bool _Initialized = false;
        /// <summary>
        /// Backing field of Table; replacing it through the setter tears down the previous
        /// BindingDataTable.
        /// </summary>
        DataTable _table = null;
        /// <summary>
        /// Records shown in the grid; GenerateDataRows clears and refills it on each rebuild.
        /// </summary>
        VALVARIADataCollection _rawData = new VALVARIADataCollection();
        List<VALVARIADataField> _dataFields = new List<VALVARIADataField>();
        private bool IsAddingNewFlag = false;

        private string _SampleDate;
        private string _AssayDate;
        private string _AssayCharacterizationDate;
        private IEventAggregator _eventAggregator;

        List<ValvariaDisplayContext> _dispContext = new List<ValvariaDisplayContext>();

        bool _IsNewAssay = false;

        Visibility _PlotFilterVisibility = Visibility.Collapsed;

        #endregion Private fields

        private string _AssayName = string.Empty;
        private string _AssayNameTooltip = string.Empty;
        private string _AssayPIMSTag = string.Empty;
        private string _AssayUniqueID = string.Empty;
        private List<string> _AllRegions = new List<string>();
        private string _AssayRegion = string.Empty;
        private List<string> _AllCountries = new List<string>();
        private string _AssayCountry = string.Empty;
        private string _AssayWell = string.Empty;
        private string _AssayLabName = string.Empty;
        private string _SourceReference = string.Empty;
        private string _SampleId = string.Empty;
        private string _AssaySource = string.Empty;
        private string _AssayBlendDetail = string.Empty;
        private string _AssayCharacterizationPerson = string.Empty;
        private string _AssayCharacterizationNotes = string.Empty;
        private Visibility _BlendInfoVisibility = Visibility.Collapsed;
        private bool _IsSourceAssay = true;
        private List<ValvariaPropertyClass> _propFilter = new List<ValvariaPropertyClass> { ValvariaPropertyClass.OilProperty };

        /// <summary>
        /// Computed once per instance, when the object is constructed, for the AssaySummaryRead
        /// display source.
        /// </summary>
        Dictionary<string, List<string>> _AssaySummaryProperties = VALVARIAPropertyFilter.GetCorrectProperties(VALVARIAPropertyDisplaySource.AssaySummaryRead);

        #region VALVARIA Object

        /// <summary>
        /// Resolved lazily and cached, so the options object seen on the first read is kept for the
        /// life of this view model.
        /// </summary>
        public IValvariaOptions ValvariaOption
        {
            get
            {
                if (_ValvariaOption == null)
                    _ValvariaOption = UnityContainer.Resolve<IValvariaOptions>();
                return _ValvariaOption;
            }
        }

        #endregion // VALVARIA Object

        #region Units

        public List<VALVARIADataTag> SelectedProperties 
        { 
            get
            {
                return _SelectedProperties;
            }
            set
            {
                _SelectedProperties = value;
            }
        }

        /// <summary>
        /// While no units have been set, the getter borrows the parent case's unit set and caches
        /// it. With no parent case it returns null and tries again on the next read. Setting null
        /// makes the next read fall back to the parent again.
        /// </summary>
        public IValvariaUnitSet CurrentUnits
        {
            get
            {
                if (_CurrentUnits == null)
                {
                    var parent = VALVARIAUtility.GetParentCase(this);
                    if (parent != null)
                        _CurrentUnits = parent.CurrentUnits;
                }
                return _CurrentUnits;
            }
            set
            {
                _CurrentUnits = value;
            }
        }

        /// <summary>
        /// Does nothing; units are obtained lazily through CurrentUnits instead.
        /// </summary>
        public void InitializeUnits()
        {

        }

        #endregion

        #region Methods
        /// <summary>
        /// Does nothing when Assay or its Description is null. Back-blend assays show the blend
        /// details and are marked as not being a source assay. Other assays fill the region and
        /// country choices and the well.
        /// </summary>
        void GetAssayGeneralInfo()
        {
            if (Assay == null || Assay.Description == null)
                return;

            UpdateDisplayAssayName();
            AssayPIMSTag = Assay.Description.PIMSTag;
            AssayUniqueID = Assay.Description.Description;
            AssayLabName = Assay.Description.LaboratoryName;
            AssayDate = Assay.Description.AssayDateAsString;
            SampleId = Assay.Description.SampleId;
            SampleDate = Assay.Description.SampleDateAsString;
            SourceReference = Assay.Description.SourceReference;
            AssayCharacterizationPerson = Assay.Description.CharacterizedBy;
            AssayCharacterizationDate = Assay.Description.CharacterizationDateAsString;
            AssayCharacterizationNotes = Assay.Description.CharacterizationNotes;

            if (Assay.AssayType == ValvariaAssayType.BackBlend)
            {
                IsSourceAssay = false;
                BlendInfoVisibility = Visibility.Visible;
                AssayBlendDetail = Assay.Description.BlendDetails;
            }
            else
            {
                // source assay
                if (Assay.Description.Regions != null)
                    AllRegions = Assay.Description.Regions.ToList();
                if (Assay.Description.Countries != null)
                    AllCountries = Assay.Description.Countries.ToList();
                // A region or country is selected only when it is one of the listed choices;
                // otherwise the previous selection, initially empty, stays. When Regions or
                // Countries is null, the previous list is also kept.
                if (AllRegions.Contains(Assay.Description.Region))
                    AssayRegion = Assay.Description.Region;
                if (AllCountries.Contains(Assay.Description.Country))
                    AssayCountry = Assay.Description.Country;
                AssayWell = Assay.Description.Well;
            }
        }

        /// <summary>
        /// The tooltip keeps the full name and the displayed name is cut. For example, a
        /// 40-character name becomes its first 33 characters plus "...", 36 in all, while a
        /// 33-character name is shown unchanged. Child captions are built from Assay.Name rather
        /// than Description.Name, and only the three matched child types are renamed.
        /// </summary>
        protected virtual void UpdateDisplayAssayName()
        {
            AssayNameTooltip = Assay.Description.Name;

            // the assayname displayed on VALVARIA UI contains up to 33 characters.
            if (AssayNameTooltip.Length >= 34)
            {
                AssayName = AssayNameTooltip.Substring(0, 33) + "...";
            }
            else
            {
                AssayName = Assay.Description.Name;
            }

            foreach (var child in Children)
            {
                if (child.Type.Equals("VALVARIAInputViewModel"))
                {
                    child.Name = Assay.Name + " - " + VALVARIABasicScreensResource.TextInput;
                }
                else if (child.Type.Equals("ValvariaCharacterizationViewModel"))
                {
                    child.Name = Assay.Name + " - " + VALVARIABasicScreensResource.TextCharacterizationModelName;
                }
                else if (child.Type.Equals("VALVARIAMolecularCharacterizationViewModel"))
                {
                    child.Name = Assay.Name + " - " + VALVARIABasicScreensResource.TitleMolecularProfile;
                }
            }
        }
        #endregion Methods

        #region Public Properties

        public bool IsAssayReadonly
        {
            get
            {
                return _IsAssayReadonly;
            }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (value != _IsAssayReadonly)
                {
                    _IsAssayReadonly = value;
                    OnPropertyChanged("IsAssayReadonly");
                }
            }
        }

        public DataTable Table
        {
            get
            {
                return _table;
            }
            private set
            {
                // When a different table is assigned, the old BindingDataTable is detached from
                // its source. If that source is a VALVARIADataCollection, the collection is also
                // cleared before the table is reset. PropertyChanged is raised even when the same
                // table is assigned again.
                if (_table != value)
                {
                    var oldTable = _table as BindingDataTable;
                    if (oldTable != null)
                    {
                        var oldCollection = oldTable.ItemsSource as VALVARIADataCollection;
                        oldTable.ItemsSource = null;
                        if (oldCollection != null)
                            oldCollection.Clear();
                        oldTable.Reset();
                    }
                    _table = value;
                }
                OnPropertyChanged("Table");
            }
        }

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
        /// Data logic definitions of Table rows and columns.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        List<VALVARIADataField> DataFields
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
        /// Builds the three columns, keyed "[0]" (property label, string, width 250), "[1]" (bulk
        /// value, double, width 150) and "[2]" (number of points, string, width 150). This order
        /// must match the order in which GenerateDataRows adds DataColumns. All three are two-way
        /// and are read-only only in View run mode. Only the label column carries a Property-type
        /// tag.
        /// </summary>
        List<VALVARIADataField> GenerateDataFields()
        {
            List<VALVARIADataField> UpdateList = new List<VALVARIADataField>();

            var tag = new VALVARIADataTag { DataType = VALVARIADataColumnType.Property };

            bool isReadOnly = (ValvariaOption.RunMode == VALVARIARunMode.View);

            var field = new VALVARIADataField("[0]")
            {
                Header = VALVARIABasicScreensResource.TextPropertyColumn,
                DefaultDataType = DataRow.StringType,
                Width = 250,
                Tag = tag,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = isReadOnly
            };

            UpdateList.Add(field);

            field = new VALVARIADataField("[1]")
            {
                Header = VALVARIABasicScreensResource.Text_AssayDetails_BulkValue,
                DefaultDataType = DataRow.DoubleType,
                Width = 150,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = isReadOnly
            };

            UpdateList.Add(field);
            field = new VALVARIADataField("[2]")
            {
                Header = VALVARIABasicScreensResource.Text_AssayDetails_NumberOfPoints,
                DefaultDataType = DataRow.StringType,
                Width = 150,
                Tag = null,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = isReadOnly
            };

            UpdateList.Add(field);

            return UpdateList;
        }

        /// <summary>
        /// Clears RawData and merges library properties into the detail set first, so that the loop
        /// below sees them. It then adds one Constant-type row per usable detail property instance.
        /// After those rows it appends one blank None-type row, and finally drops duplicated rows
        /// through RemoveSparesRow.
        /// </summary>
        void GenerateDataRows()
        {
            RawData.Clear();

            InitializeDetailProperties();

            //remove the PropertyInstance which with the same property definition and property parameter information
            List<IValvariaPropertyInstance> NewPropertyList = new List<IValvariaPropertyInstance>();

            foreach (var propInst in Assay.Description.DetailProperties.PropertyInstances)
            {
                if (propInst.Property == null)
                    continue;
                
                //filter out the duplicated PropertyInstance which is not layoutrole == input.
                if(HasDuplicatedPropertyInstance(NewPropertyList, propInst))
                {
                    // Duplicates are tested against instances already accepted, so the first
                    // instance of a matching group gets the row and later ones are skipped.
                    continue;
                }

                NewPropertyList.Add(propInst);

                var row = new VALVARIADataRecord();
                row.Tag = new VALVARIADataTag
                {
                    UnitTable = _container.Resolve<IValvariaUnitTable>(),
                    DataType = VALVARIADataColumnType.Constant,
                    PropertyInstance = propInst,
                    PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(propInst, CurrentUnits),
                    Case = Case
                };

                string npoints = string.Empty;
                string label = string.Empty;
                // If building the description throws any exception, the bare property name is used
                // as the label.
                try
                {
                    label = VALVARIAUtility.GetDescriptionStringFromTag(row.Tag as VALVARIADataTag, propInst.Property);
                }
                catch (Exception)
                {
                    label = propInst.Property.Name;
                }
                // An instance with an empty label gets no row, but it stays in NewPropertyList, so
                // later duplicates of it are skipped too.
                if (string.IsNullOrEmpty(label))
                {
                    continue;
                }

                (row.Tag as VALVARIADataTag).PropertyParameter.Record = row;
                // Columns are added in field order: label for "[0]", value for "[1]", points for
                // "[2]".
                row.DataColumns.Add(label);

                // The bulk value is validated against the instance and current units and may be
                // null, which leaves the value cell empty.
                double? value = VALVARIAUtility.GetValidateValue(Assay.Description.DetailBulkValue(propInst), propInst, CurrentUnits);

                // A point count of zero or less leaves the points cell as an empty string instead
                // of "0".
                if (Assay.Description.DetailNumberOfPoints(propInst) > 0)
                {
                    npoints = Assay.Description.DetailNumberOfPoints(propInst).ToString();
                }

                row.DataColumns.Add(value);
                row.DataColumns.Add(npoints);

                RawData.DataRecords.Add(row);
            }

            //Add the blank row here
            var blankrow = new VALVARIADataRecord();
            // The blank row has only a label column and a tag with no property instance; it is the
            // one row given the Blankrow_PropertyChanged handler.
            blankrow.DataColumns.Add(string.Empty);
            blankrow.Tag = new VALVARIADataTag
            {
                UnitTable = _container.Resolve<IValvariaUnitTable>(),
                DataType = VALVARIADataColumnType.None,
                PropertyInstance = null,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, CurrentUnits),
                Case = Case
            };
            (blankrow.Tag as VALVARIADataTag).PropertyParameter.Record = blankrow;
            blankrow.PropertyChanged += Blankrow_PropertyChanged;
            RawData.DataRecords.Add(blankrow);
            
            // Runs after the blank row is added; the blank row is skipped there because its tag
            // has no property instance.
            RemoveSparesRow();
        }

        /// <summary>
        /// Fields are regenerated before rows on every rebuild, so a change in run mode is picked
        /// up in the read-only flags.
        /// </summary>
        void RebuildRawData()
        {
            DataFields = GenerateDataFields();
            GenerateDataRows();
        }
        /// <summary>
        /// Back-blend assays take their library from BackBlend.HeavyStreamRaw, other assays from
        /// the "Input" named cut. With neither present the method returns before
        /// UpdateDetailNPoints. Each library instance with a Property and no match in the detail
        /// set is recreated there by property name, with its parameter and method copied.
        /// </summary>
        private void InitializeDetailProperties()
        {
            IValvariaPropertiesForCutsTable detailPropsLibRef = null;
            if (Assay == null)
                return;

            // back blending assay has no input cuts library!
            if (Assay.IsBackBlend)
                detailPropsLibRef = Assay.BackBlend.HeavyStreamRaw;
            else if (Assay.namedRawDataCuts.ContainsKey("Input"))
                detailPropsLibRef = Assay.namedRawDataCuts["Input"];

            if (detailPropsLibRef == null)
                return;

            using (var e = detailPropsLibRef.Properties.PropertyInstances.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    var propIns = e.Current;
                    if (propIns.Property == null || !NewPropertyInstance(propIns))
                        continue;

                    // Remove the duplicated PropertyInstance
                    if (Assay.Description.DetailProperties.PropertyInstances.Count(p =>
                        {
                            // A second filter: an instance that NewPropertyInstance treats as new
                            // is still skipped if ComparePropertyInstance matches it with any
                            // detail instance. Entries with a null Property never count as a
                            // match.
                            if (p.Property == null || propIns.Property == null)
                                return false;
                            return VALVARIAUtility.ComparePropertyInstance(p, propIns);
                        }) > 0)
                    {
                        continue;
                    }

                    if (Assay.IsBackBlend)
                    {
                        // For back-blend assays the three "@ X Pct" distillation properties are
                        // never copied from the heavy stream.
                        if (propIns.Property.Name.Equals("Distillation Mass @ X Pct") || propIns.Property.Name.Equals("Distillation Vol @ X Pct")
                            || propIns.Property.Name.Equals("Distillation Mole @ X Pct"))
                            continue;
                    }

                    // Instances are created through the assay's detail property set; a null result
                    // skips this library entry.
                    IValvariaPropertyInstance iNewPropIns = Assay.Description.DetailProperties.CreatePropertyInstance(propIns.Property.Name);
                    if (iNewPropIns == null)
                        continue;
                    if (propIns.Parameter != null && iNewPropIns.Parameter != null)
                    {
                        // String parameters are copied as text. Other parameters are copied only
                        // when their VType is not the enum default.
                        if (propIns.Parameter.VType == ValvariaValueType.String)
                        {
                            iNewPropIns.Parameter.StringValue = propIns.Parameter.StringValue;
                        }
                        else if (propIns.Parameter.VType != default(ValvariaValueType))
                        {
                            // Values of dimensioned parameters are copied in current units and the
                            // others in SI, which is the same split NewPropertyInstance uses when
                            // it compares them.
                            if (!(string.IsNullOrEmpty(propIns.Property.ParameterUnitDimensionName)))
                            {
                                iNewPropIns.Parameter.ValueInCurrentUnits = propIns.Parameter.ValueInCurrentUnits;
                            }
                            else
                            {
                                iNewPropIns.Parameter.ValueSI = propIns.Parameter.ValueSI;
                            }
                        }
                    }
                    
                    // The method is copied only when the library instance has one; otherwise the
                    // new instance keeps its own.
                    if (!string.IsNullOrEmpty(propIns.Method))
                    {
                        iNewPropIns.Method = propIns.Method;
                    }
                }
            }

            // Add PropertyInstance Estimation flag and RawDataNumberOfPoints 
            Assay.Description.UpdateDetailNPoints(Assay);
        }

        /// <summary>
        /// tell whether the new propertyinstance exists in assay detaildata.
        /// if it does, we show the existed propertyinstance.
        /// if not, we show a new propertyinstance based on the one from library.
        /// </summary>
        /// <param name="propIns">the source property instance</param>
        /// <returns></returns>
        private bool NewPropertyInstance(IValvariaPropertyInstance propIns)
        {
            // Scans a copy of the detail list and returns false at the first instance with the
            // same property name whose parameter and method also agree. A library instance with no
            // parameter matches any parameter, and one with no method matches any method.
            // Parameters that are neither String nor Float are matched by name and method only.
            List<IValvariaPropertyInstance> targetPropIns = Assay.Description.DetailProperties.PropertyInstances.ToList();
            
            foreach (var detailProp in targetPropIns)
            {
                if (detailProp.Property == null)
                    continue;
                if (!detailProp.Property.Name.Equals(propIns.Property.Name))
                    continue;

                // check whether the parameter  is the same
                if (propIns.Parameter != null)
                {
                    if (detailProp.Parameter == null)
                        continue;

                    if (propIns.Parameter.VType == ValvariaValueType.String)
                    {
                        if (detailProp.Parameter.VType != ValvariaValueType.String)
                            continue;
                        // String parameters must be equal exactly; the comparison is
                        // case-sensitive.
                        if (!detailProp.Parameter.StringValue.Equals(propIns.Parameter.StringValue))
                            continue;
                    }
                    else if (propIns.Parameter.VType == ValvariaValueType.Float)
                    {
                        if (detailProp.Parameter.VType != ValvariaValueType.Float)
                            continue;
                        // Float parameters match within VALVARIAPreDefineValue.TOL. The values are
                        // compared in SI when the library property has no parameter unit
                        // dimension, and in current units otherwise. Both properties must agree on
                        // whether they have a dimension and on its name.
                        if (string.IsNullOrEmpty(propIns.Property.ParameterUnitDimensionName))
                        {
                            if (!string.IsNullOrEmpty(detailProp.Property.ParameterUnitDimensionName))
                                continue;
                            if (Math.Abs(propIns.Parameter.ValueSI - detailProp.Parameter.ValueSI) > VALVARIAPreDefineValue.TOL)
                                continue;
                        }
                        else
                        {
                            if (string.IsNullOrEmpty(detailProp.Property.ParameterUnitDimensionName))
                                continue;
                            if (!detailProp.Property.ParameterUnitDimensionName.Equals(propIns.Property.ParameterUnitDimensionName))
                                continue;
                            if (Math.Abs(propIns.Parameter.ValueInCurrentUnits - detailProp.Parameter.ValueInCurrentUnits) > VALVARIAPreDefineValue.TOL)
                                continue;
                        }
                    }
                }

                // Only a library method that is not empty is required to match, exactly and
                // case-sensitively.
                if (!string.IsNullOrEmpty(propIns.Method))
                {
                    if (string.IsNullOrEmpty(detailProp.Method))
                        continue;
                    if (!propIns.Method.Equals(detailProp.Method))
                        continue;
                }

                // Every required check passed, so an equivalent instance already exists and the
                // library one is not new.
                return false;
            }

            // No detail instance matched, including when the detail set is empty.
            return true;
        }

        /// <summary>
        /// The summary fields are filled before the table is rebuilt. Assigning Table tears down
        /// the previous table and raises PropertyChanged even when BuildBindingData returns null.
        /// </summary>
        public override void BuildData()
        {
            GetAssayGeneralInfo();

            Table = BuildBindingData();

            if (_Initialized == false)
            {
                _Initialized = true;
            }
        }

        private bool CanBeShownInDetailTable(string propInsDescription)
        {
            // Returns true when the "Input" cut has an instance whose Description equals the given
            // text. string.Equals also treats two nulls as equal; without an "Input" cut the
            // result is false.
            if (!Assay.namedRawDataCuts.ContainsKey("Input")) return false;
            foreach (var detailPropIns in Assay.namedRawDataCuts["Input"].Properties.PropertyInstances)
            {
                if (!string.Equals(detailPropIns.Description, propInsDescription))
                {
                    continue;
                }

                return true;
            }
            return false;
        } 

        public bool HasDuplicatedPropertyInstance(List<IValvariaPropertyInstance> proplist, IValvariaPropertyInstance targetpropinstance)
        {
            // Linear scan that stops at the first ComparePropertyInstance match; an empty list
            // gives false.
            foreach (var propins in proplist)
            {
                if (VALVARIAUtility.ComparePropertyInstance(propins, targetpropinstance))
                    return true;
            }

            return false;
        }

        public DataTable BuildBindingData()
        {
            // With no assay, null is returned and RawData is left as it was.
            if (Assay == null)
                return null;

            RebuildRawData();
            // The table is built over RawData.DataRecords, so later changes to those records are
            // what the grid shows.
            BindingDataTable bTable = new BindingDataTable(CreateBindingFields());            
            bTable.ItemsSource = null;
            bTable.ItemsSource = RawData.DataRecords;            
            FormatTable(bTable);            
            return bTable;
        }

        /// <summary>
        /// Walks the records from last to first, so a removal never shifts a record that is still
        /// to be visited. When a record's instance matches more than one row, that instance is
        /// removed from the assay's detail set and the last row with its uuid is removed. For
        /// example, with matching rows A and B, B is handled first with a count of 2 and is
        /// removed; A is then counted alone and kept.
        /// </summary>
        private void RemoveSparesRow()
        {
            for (var i = RawData.DataRecords.Count - 1; i >= 0; --i)
            {
                VALVARIADataRecord record = RawData.DataRecords[i];
                var index = RawData.DataRecords.IndexOf(record);
                if (index == -1)
                    continue;

                var tag = record.Tag as VALVARIADataTag;
                // Rows whose parameter has no property name, such as the blank row, are never
                // treated as duplicates.
                if (string.IsNullOrEmpty(tag.PropertyParameter.PropertyName))
                    continue;

                IValvariaPropertyInstance propInst = tag.PropertyInstance;
                if (propInst == null)
                    continue;

                _container.Resolve<IValvariaUnitTable>();
                // The count includes the current row itself, so only a value above 1 means a
                // duplicate.
                var sameCount = RawData.DataRecords.Count(r => VALVARIAUtility.ComparePropertyInstance((r.Tag as VALVARIADataTag).PropertyInstance, propInst));
                if (sameCount > 1)
                {
                    // This changes the assay, not just the grid: the instance is looked up by uuid
                    // and removed from Assay.Description.DetailProperties.
                    var propIndex = Assay.Description.DetailProperties.PropertyInstanceIndexForUUID(propInst.uuid);
                    Assay.Description.DetailProperties.RemovePropertyInstanceAt(propIndex);
                    
                    VALVARIADataRecord record1 = null;
                    // If several rows carry this uuid, the last one found is the one removed.
                    foreach (var tmpRecord in RawData.DataRecords)
                    {
                        if ((tmpRecord.Tag as VALVARIADataTag).PropertyInstance != null && (tmpRecord.Tag as VALVARIADataTag).PropertyInstance.uuid.Equals(propInst.uuid))
                        {
                            var tmpStr = string.Empty;

                            record1 = tmpRecord;
                            try
                            {
                                tmpStr = (tmpRecord.Tag as VALVARIADataTag).PropertyInstance.Description;
                            }
                            catch (System.Exception)
                            {
                                tmpStr = (tmpRecord.Tag as VALVARIADataTag).PropertyInstance.Property.Name;
                            }

                        }
                    }
                    if (record1 != null)
                        RawData.DataRecords.Remove(record1);
                }

            }
        }
        #endregion Public Methods

    }
}
