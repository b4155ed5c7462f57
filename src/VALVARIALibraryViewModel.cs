/*
 * Builds the root "Library" node of the view model tree. It resolves three named child view models
 * from the Unity container and links them back to this node. It also exposes a two-column,
 * read-only table that lists each library area with its description. BuildData refills RawData and
 * wraps it in a new binding table, and replacing Table detaches the previous one. NodeConfig
 * directs the node to the library screen, and IsEnable disables the node in User run mode.
 */
using System;
using System.Collections.Generic;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using System.Windows.Data;
using System.Windows;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using WPF=System.Windows;
using System.ComponentModel;


namespace BelneLia.TorroRex.BasicScreens {
    public class VALVARIALibraryViewModel : VALVARIABasicViewModel, INotifyPropertyChanged {
        #region Constructor

        /// <summary>
        /// Assigning EventAggregator goes through its setter, so registration runs here as well as
        /// on any later injection of a different instance.
        /// </summary>
        public VALVARIALibraryViewModel(IUnityContainer container, IEventAggregator eventAggregator) {
            this.EventAggregator = eventAggregator;
            // The container must be stored before the children are resolved from it below.
            this.UnityContainer = container;
            this.Type = "VALVARIALibraryViewModel";
            this.Name = "Library";
            // Each name must be registered for IValvariaViewModel in the container. Children are added
            // in assay, property, component order, and each child points back to this node as
            // Parent.
            IValvariaViewModel libChild = this.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAAssayLibrarySummaryViewModel");
            Children.Add(libChild);
            libChild.Parent = this;
            IValvariaViewModel propMan = this.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAPropertyManagerViewModel");
            Children.Add(propMan);
            propMan.Parent = this;
            IValvariaViewModel compMan = this.UnityContainer.Resolve<IValvariaViewModel>("VALVARIAComponentManagerViewModel");
            Children.Add(compMan);
            compMan.Parent = this;
        }
        #endregion Constructor

        #region IValvariaViewModel Implementations
        /// <summary>
        /// Each read returns a new config with a new subject that carries this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig {
            get {
                return new VALVARIANodeConfig() {
                    MainFactoryKey = VALVARIALibraryScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject
                    {
                        ViewModel = this
                    },
                    NodeDisplayText = "Library"
                };
            }
            // Assigned values are discarded, so the config always reflects the getter.
            set { }
        }

        public override bool IsEnable {
            get {
                // Options are resolved on every read, so a change of run mode takes effect the
                // next time the node is checked.
                IValvariaOptions options = UnityContainer.Resolve<IValvariaOptions>();
                if (options.RunMode == VALVARIARunMode.User) return false;
                return true;
            }
        }
        #endregion IValvariaViewModel Implementations
        #region Properties
      
        DataTable _table = null;
        public DataTable Table {
            get { return _table; }
            private set {
                // When a different table arrives, the old BindingDataTable is detached from its
                // items source before the new one is stored. That source is cleared only if it is
                // a VALVARIADataCollection, and then the old table is reset.
                if (_table != value) {
                    var oldTab = _table as BindingDataTable;
                    if (oldTab!=null) {
                        var oldData = oldTab.ItemsSource as VALVARIADataCollection;
                        oldTab.ItemsSource = null;
                        if (oldData!=null)
                            oldData.Clear();
                        oldTab.Reset();
                    }
                    _table = value;
                }
                // This is raised outside the check, so assigning the same table still notifies the
                // binding.
                OnPropertyChanged("Table");
            }
        }
        /// <summary>
        /// One instance is reused across rebuilds, because BuildBindingData clears and refills it
        /// instead of creating a new one.
        /// </summary>
        VALVARIADataCollection _rawData = new VALVARIADataCollection();
        public VALVARIADataCollection RawData {
            get { return _rawData; }
            private set {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }
        #endregion Properties

        #region methods
        /// <summary>
        /// Each of the three records gets two values in DataColumns: the area name, then its
        /// description. Their order matches the "[0]" and "[1]" columns from CreateBindingFields,
        /// for example Assay then the assay library description.
        /// </summary>
        public virtual DataTable BuildBindingData() {
            var table = new BindingDataTable(CreateBindingFields());
            this.RawData.Clear();
            var item = new VALVARIADataRecord();
            item.DataColumns.Add(VALVARIABasicScreensResource.TextAssay);
            item.DataColumns.Add(VALVARIABasicScreensResource.TextAssayLibraryDescription);
            RawData.DataRecords.Add(item);
            item = new VALVARIADataRecord();
            item.DataColumns.Add(VALVARIABasicScreensResource.TextPropertyColumn);
            item.DataColumns.Add(VALVARIABasicScreensResource.TextPropertyLibraryDescription);
            RawData.DataRecords.Add(item);
            item = new VALVARIADataRecord();
            item.DataColumns.Add(VALVARIABasicScreensResource.TextComponent);
            item.DataColumns.Add(VALVARIABasicScreensResource.TextComponentLibraryDescription);
            RawData.DataRecords.Add(item);
            // The items source is set only after all three records are added.
            table.ItemsSource = this.RawData.DataRecords;
            return table;
        }
        public override void BuildData() {
            this.Table = BuildBindingData();
            // A rebuild resets the dirty flag, because the table now matches the freshly built
            // data.
            this.IsDirty = false;
        }

        public IEnumerable<BindingDataColumn> CreateBindingFields() {
            List<BindingDataColumn> res = new List<BindingDataColumn>();
            // The first column defaults to 150 wide unless ColumnWidthSetting has an entry for key
            // 0. For example, {0: 220} gives widths of 220 and 400, because the second column's
            // 400 is fixed and ignores the setting.
            double colWidth = 150;
            if (ColumnWidthSetting != null && ColumnWidthSetting.ContainsKey(0)) {
                colWidth = ColumnWidthSetting[0];
            }
            // Both columns share this flag, so the grid is read-only even though both bindings are
            // TwoWay.
            bool colIsReadOnly = true;
            // The column is frozen and its visibility cannot be changed, so the user cannot hide
            // it or scroll it away.
            var VALVARIALibraryDescriptionColumn1 = new BindingDataColumn("[0]") {
                Header = VALVARIABasicScreensResource.TextFromLibrary,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType,
                Width = colWidth,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsFrozen = true,
                CanChangeVisibility = false,
                IsReadOnly = colIsReadOnly
            };
            res.Add(VALVARIALibraryDescriptionColumn1);
            var VALVARIALibraryDescriptionColumn2 = new BindingDataColumn("[1]") {
                Header = VALVARIABasicScreensResource.TextDescription,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType,
                Width = 400,
                IsColumnSelected = true,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsFrozen = true,
                CanChangeVisibility = false,
                IsReadOnly = colIsReadOnly
            };
            res.Add(VALVARIALibraryDescriptionColumn2);
            return res;
        }
        #endregion

        #region Dependency property
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// The Dependency attribute lets Unity inject this property after construction. The setter
        /// does nothing when the instance is unchanged, and it skips unregistering or registering
        /// on null.
        /// </summary>
        [Dependency]
        public IEventAggregator EventAggregator {
            get { return _eventAggregator; }
            set {
                if (_eventAggregator != value) {
                    if (_eventAggregator != null) this.UnregisterEvents(_eventAggregator);
                    _eventAggregator = value;
                    if (_eventAggregator != null) this.RegisterEvents(_eventAggregator);
                }
            }
        }

        private void UnregisterEvents(IEventAggregator aggregator) {
           
        }
        private void RegisterEvents(IEventAggregator aggregator) {
           
         }
        #endregion Dependency property

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the event is null and nothing is raised.
        /// </summary>
        protected void OnPropertyChanged(string property) {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
