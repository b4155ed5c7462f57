/*
 * Holds the view model for a screen that shows a heavy and a light stream table, with properties
 * as rows and cuts as columns. The constructor stores the container and event aggregator, sets the
 * AssayCut and BackBlend display contexts, resolves the unit table and subscribes to
 * property-customization events so that deleted properties are removed. BuildData works only when
 * a heavy stream table can be reached. It calls SynchronizeLightAndHeavyStreams, then replaces
 * Table with the result of BuildBindingData, then clears IsDirty. HeavyStreamTable and
 * LightStreamTable are read again through BackBlendAssay each time they are used.
 * GetAvailableProperties filters the registered property groups against the assay-inputs map, and
 * GetAllDisplayCut merges the cuts of both tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;
using System.Collections;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.Utility;
using System.Windows;
using System.ComponentModel;
using BelneLia.TorroRex.GridControls.Bindings;
using Microsoft.Practices.Composite.Events;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility.Constants;
using BelneLia.TorroRex.Utility.ExtensionMethods;
using BelneLia.TorroRex.UI.Infrastructure.Layout.StatusBar;

namespace BelneLia.TorroRex.BasicScreens
{
    public partial class LightAndHeavyStreamViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, IValvariaPlotData, IItemFilter
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String property)
        {
            // With no subscribers the event is null, so raising it without this check would throw.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }


        // For table's properties, heavy table and light table. The table build by properties as rows and cut node as columns.
        #region header for row properties in table

        protected int _streamTypeRowOffset = 0;
        /// <summary>
        /// The first header rows are stream type, curve type, basis type, unit and distillation, at
        /// offsets 0 to 4. The component section has its own offsets, with the component header at
        /// 0 and basis at 1.
        /// </summary>
        protected int _curveTypeRowOffset = 1;
        protected int _basisTypeRowOffset = 2;
        protected int _unitRowOffset = 3;
        protected int _distillationRowOffset = 4;
        protected int _componentsectionBasisRowOffset = 1;
        protected int _componentsectionComponentHeaderRowOffset = 0;
        #endregion

        private bool _isPasting = false;
        private IDictionary<int, List<string>> _columnHeaders = new Dictionary<int, List<string>>();
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;

        private List<VALVARIADataTag> _SelectedProperties = new List<VALVARIADataTag>();
        protected IValvariaPropertiesForCutsTable _HeavyStreamTable = null;
        protected IValvariaPropertiesForCutsTable _LightStreamTable = null;
        protected Dictionary<string, double> _AddedDistYieldDic = new Dictionary<string, double>();

        /// <summary>
        /// The default filter admits only Measured properties.
        /// </summary>
        private List<ValvariaPropertyClass> _propFilter = new List<ValvariaPropertyClass>() { ValvariaPropertyClass.Measured };
        private List<ValvariaDisplayContext> _dispContext = new List<ValvariaDisplayContext>();

        /// <summary>
        /// Maps a group name to the property names that group may offer as assay inputs.
        /// GetAvailableProperties reads this map; it is loaded once for each instance, when the
        /// field is set up.
        /// </summary>
        private Dictionary<string, List<string>> _AssayInputsProperties = VALVARIAPropertyFilter.GetCorrectProperties(VALVARIAPropertyDisplaySource.AssayInputs);

        public LightAndHeavyStreamViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            UnityContainer = container;
            EventAggregator = eventAggregator;
            Type = "LightAndHeavyStreamViewModel";

            DispContext.Add(ValvariaDisplayContext.AssayCut);
            DispContext.Add(ValvariaDisplayContext.BackBlend);

            UnitTable = container.Resolve<IValvariaUnitTable>();

            // The handler is attached to the collection held at construction time.
            this.RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);

            EventAggregator.GetEvent<VALVARIAPropertyCustomizationEvent>().Subscribe(OnHandlePropertyCustomerizationEvent);
        }

        private void OnHandlePropertyCustomerizationEvent(VALVARIAPropertyCustomizationEventArgs args)
        {
            // Only Delete changes are handled; every other change type is ignored.
            if (args.ChangeType == VALVARIAPropertyCustomerizationType.Delete)
            {
                // Matches are gathered first and removed in a second loop, so PropertyInstances is
                // not changed while it is being enumerated.
                List<IValvariaPropertyInstance> PropertyInstanceToRemove = new List<IValvariaPropertyInstance>();

                foreach (IValvariaPropertyInstance instance in HeavyStreamTable.Properties.PropertyInstances)
                {
                    // String.Equals here is an ordinal, case-sensitive match. Every instance of
                    // the deleted property is removed, not only the first one found.
                    if (String.Equals(args.PropertyName, instance.Property.Name))
                    {
                        PropertyInstanceToRemove.Add(instance);
                    }
                }

                foreach (IValvariaPropertyInstance instance in PropertyInstanceToRemove)
                    RemoveProperty(instance);
            }
        }

        public bool IsPasting
        {
            get
            {
                return _isPasting;
            }
            set
            {
                _isPasting = value;
                OnPropertyChanged("IsPasting");
            }
        }
        /// <summary>
        /// Map from columnIndex to headers to provide a custom label for any particular column
        /// </summary>
        public IDictionary<int, List<string>> ColumnHeaders
        {
            get
            {
                return _columnHeaders;
            }
            set
            {
                _columnHeaders = value;
                OnPropertyChanged("ColumnHeaders");
            }
        }

        public IValvariaUnitTable UnitTable { get; set; }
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

        public DataTable Table
        {
            get
            {
                return _table;
            }
            private set
            {
                // When a different table is assigned, the old BindingDataTable is detached from
                // its ItemsSource and that collection is cleared. PropertyChanged is raised even
                // when the same table is assigned again.
                if (_table != value)
                {
                    if (_table is BindingDataTable)
                    {
                        VALVARIADataCollection collection = (_table as BindingDataTable).ItemsSource as VALVARIADataCollection;
                        (_table as BindingDataTable).ItemsSource = null;

                        if (collection != null)
                            collection.Clear();
                    }

                    _table = value;
                }

                OnPropertyChanged("Table");
            }
        }

        public List<VALVARIADataTag> SelectedProperties
        {
            get
            {
                return _SelectedProperties;
            }
            set
            {
                _SelectedProperties = value;
                OnPropertyChanged("SelectedProperties");
            }
        }

        /// <summary>
        /// HeavyStreamTable for the heavy stream of Assay Cut and Back Blend
        /// </summary>
        public virtual IValvariaPropertiesForCutsTable HeavyStreamTable
        {
            get
            {
                IValvariaAssay assay = BackBlendAssay;
                // Each read goes through BackBlendAssay and overwrites the cached field. When
                // there is no assay, the result is null.
                _HeavyStreamTable = assay == null ? null : assay.BackBlend.HeavyStreamRaw;
                return _HeavyStreamTable;
            }
        }

        /// <summary>
        /// LightStreamTable for the light stream of Assay Cut and Back Blend
        /// </summary>
        public virtual IValvariaPropertiesForCutsTable LightStreamTable
        {
            get
            {
                IValvariaAssay assay = BackBlendAssay;
                _LightStreamTable = assay == null ? null : assay.BackBlend.LightStreamRaw;
                return _LightStreamTable;
            }
        }

        public IValvariaCase Case
        {
            get
            {
                // The case is always looked up through the parent chain, and the setter discards
                // any value given to it.
                return VALVARIAUtility.GetParentCase(this);
            }
            set
            {
                // do nothing
            }
        }

        public IValvariaAssay Assay
        {
            get
            {
                // Returns null when there is no parent or when the parent's data object is not an
                // assay.
                if (Parent != null)
                {
                    return Parent.GetDataObject() as IValvariaAssay;
                }
                return null;
            }
        }

        public List<ValvariaPropertyClass> PropFilter {
            get {
                return _propFilter;
            }
            set {
                _propFilter = value;
            }
        }

		public List<ValvariaDisplayContext> DispContext {
            get {
                return _dispContext;
            }
            set {
                _dispContext = value;
            }
        }

        /// <summary>
        /// Builds a map from each group to the properties in it that pass the filter. A group
        /// appears in the result only if at least one of its properties passes, so no entry holds
        /// an empty list. For example, with the map {"Density": ["API"]}, a Density group holding
        /// API, Sulfur and a formula property F yields Density → [API, F], and Sulfur is dropped.
        /// </summary>
        public Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> GetAvailableProperties()
        {
            Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>> result = new Dictionary<IValvariaPropertyGroup, IList<IValvariaProperty>>();

            IValvariaPropertyList propertyList = _container.Resolve<IValvariaPropertyList>();
            IValvariaPropertyGroupList groupList = propertyList.GroupList;

            foreach (IValvariaPropertyGroup group in groupList.Groups)
            {
                // Groups other than "User Defined" are skipped unless the assay-inputs map names
                // them.
                if (!group.Name.Equals("User Defined") && !_AssayInputsProperties.ContainsKey(group.Name))
                {
                    continue;
                }

                foreach (IValvariaProperty property in group.Properties)
                {
                    // Formula properties always pass. Other properties pass only when listed under
                    // their group's name in the assay-inputs map; a group the map does not list
                    // (only "User Defined" gets here) passes whole.
                    if (!property.IsFormula && _AssayInputsProperties.ContainsKey(group.Name) && !_AssayInputsProperties[group.Name].Contains(property.Name))
                    {
                        continue;
                    }

                    // Entries are keyed by the group object, so each group gets one list that
                    // grows as its properties pass.
                    if (result.ContainsKey(group))
                    {
                        result[group].Add(property);
                    }
                    else
                    {
                        List<IValvariaProperty> properties = new List<IValvariaProperty>();
                        properties.Add(property);
                        result.Add(group, properties);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// For each entry in _AddedDistYieldDic, the value is used as the yield for TBP mass and
        /// volume distillation instances on the heavy stream. A cell for each is then created at
        /// every heavy cut. With two entries and three cuts, this makes twelve CreateAt calls.
        /// </summary>
        protected void InitializeDefaultDistillationData()
        {
            foreach (string yieldKey in _AddedDistYieldDic.Keys)
            {
                double defaultYield = _AddedDistYieldDic[yieldKey];
                // The curve type is turned from its display text into the curve-type value on
                // every pass of the loop.
                string curveType = CurveType.DisplayTextToCurveType(VALVARIABasicScreensResource.TextTBP);

                IValvariaPropertyInstance massYieldInstance = GetYieldPropertyInstance(HeavyStreamTable, "Distillation Mass @ X Pct", curveType, defaultYield);
                IValvariaPropertyInstance volYieldInstance = GetYieldPropertyInstance(HeavyStreamTable, "Distillation Vol @ X Pct", curveType, defaultYield);

                foreach (IValvariaCutDescription cut in HeavyStreamTable.Cuts.Cuts)
                {
                    HeavyStreamTable.CreateAt(cut, massYieldInstance);
                    HeavyStreamTable.CreateAt(cut, volYieldInstance);
                    // The volume cell is created and then set to null, so its entry exists but has
                    // no value, while the mass cell keeps what CreateAt gave it.
                    HeavyStreamTable[cut, volYieldInstance] = null;
                }
            }
        }

        public override void BuildData()
        {
            // With no heavy stream table, nothing happens, and Table and IsDirty keep their
            // values.
            if (HeavyStreamTable != null)
            {
                // The streams are synchronized before the binding data is built, so the new Table
                // reflects the synchronized data.
                SynchronizeLightAndHeavyStreams();
                Table = BuildBindingData();
                IsDirty = false;
            }
        }

        /// <summary>
        /// Returns light-stream cuts taken from LightStreamTable, followed by the other cuts taken
        /// from HeavyStreamTable, each in its table's own order. Both loops test IsLightStream, so
        /// a cut present in both tables is added once, from the table that matches its stream.
        /// </summary>
        public List<IValvariaCutDescription> GetAllDisplayCut()
        {
            List<IValvariaCutDescription> displayCut = new List<IValvariaCutDescription>();

            foreach (IValvariaCutDescription cut in LightStreamTable.Cuts.Cuts)
            {
                if (IsLightStream(cut))
                {
                    displayCut.Add(cut);
                }
            }
            // Both tables are read here, so both must be non-null before this method is called.
            foreach (IValvariaCutDescription cut in HeavyStreamTable.Cuts.Cuts)
            {
                if (!IsLightStream(cut))
                {
                    displayCut.Add(cut);
                }
            }

            return displayCut;
        }
    }
}
