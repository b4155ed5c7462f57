namespace BelneLia.TorroRex.BasicScreens
{
    using System.Collections.Generic;
    using System.Linq;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// View model of the assay library node: a node per configured library (built-in or user) as
    /// children, a read-only grid of the libraries, and the column options the library grids
    /// share.
    /// </summary>
    public class VALVARIAAssayLibrarySummaryViewModel : VALVARIABasicViewModel
    {
        private readonly VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table;

        /// <summary>
        /// Initializes a new instance of the VALVARIAAssayLibrarySummaryViewModel class and makes
        /// a child per configured library.
        /// </summary>
        /// <param name="container">The <see cref="IUnityContainer"/>.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator"/>.</param>
        public VALVARIAAssayLibrarySummaryViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this._container = container;
            this.EventAggregator = eventAggregator;
            this.Type = "VALVARIAAssayLibrarySummaryViewModel";
            this.Name = VALVARIABasicScreensResource.TextAssayLibrary;
            this.UpdateChildren();
            if (eventAggregator != null)
            {
                eventAggregator.GetEvent<VALVARIACustomLibraryReloadEvent>().Subscribe(this.OnCustomLibraryReload);
            }
        }

        /// <summary>
        /// Gets or sets the node configuration; each read builds it from this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAAssayLibrarySummaryScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = this.Name
                };
            }

            set
            {
            }
        }

        /// <summary>
        /// Gets or sets the library grids' columns, saved by one library node for all.
        /// </summary>
        public List<string> ColumnOptions { get; set; }

        /// <summary>
        /// Gets the grid of the libraries.
        /// </summary>
        public DataTable Table
        {
            get
            {
                return this._table;
            }

            private set
            {
                this._table = value;
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Gets the records of the libraries: name, kind and number of assays.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return this._rawData; }
        }

        /// <summary>
        /// Makes the children follow the configured libraries: a node for each new library, and
        /// nodes of libraries no longer configured leave the tree (their screens then close).
        /// </summary>
        public override void UpdateChildren()
        {
            List<LibraryConfig> configs = VALVARIALibraryConfiguration.Libraries.ToList();
            foreach (IValvariaViewModel child in this.Children.ToList())
            {
                if (!configs.Contains(child.GetDataObject() as LibraryConfig))
                {
                    this.Children.Remove(child);
                    child.Parent = null;
                }
            }

            foreach (LibraryConfig config in configs)
            {
                if (this.Children.Any(c => ReferenceEquals(c.GetDataObject(), config)))
                {
                    continue;
                }

                string name = !config.IsBuiltIn ? "VALVARIAUserAssayLibraryViewModel"
                    : string.Equals(config.Name, VALVARIABasicScreensResource.TextOGJ2013Library) ? "AFAMOGJ2013AssayLibraryViewModel"
                    : "VALVARIABuiltInAssayLibraryViewModel";
                IValvariaViewModel child = this.UnityContainer.Resolve<IValvariaViewModel>(name);
                child.SetDataObject(config);
                if (!config.IsBuiltIn)
                {
                    child.Name = config.Name;
                }

                child.Parent = this;
                this.Children.Add(child);
            }
        }

        /// <summary>
        /// Fills the grid with a row per configured library.
        /// </summary>
        public override void BuildData()
        {
            this.BuildRawData();
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>()
            {
                new BindingDataColumn("[0]") { Header = VALVARIABasicScreensResource.TextFromLibrary, DefaultDataType = DataRow.StringType, Width = 200, IsReadOnly = true },
                new BindingDataColumn("[1]") { Header = VALVARIABasicScreensResource.TextDescription, DefaultDataType = DataRow.StringType, Width = 150, IsReadOnly = true },
                new BindingDataColumn("[2]") { Header = VALVARIABasicScreensResource.TextAssayCount, DefaultDataType = DataRow.StringType, Width = 100, IsReadOnly = true }
            });
            table.ItemsSource = this.RawData.DataRecords;
            this.Table = table;
        }

        /// <summary>
        /// Fills RawData with a record per configured library: name, kind and number of assays.
        /// </summary>
        public void BuildRawData()
        {
            this.RawData.Clear();
            IValvariaAssayLibraryManager manager = this.UnityContainer.IsRegistered<IValvariaAssayLibraryManager>() ? this.UnityContainer.Resolve<IValvariaAssayLibraryManager>() : null;
            foreach (LibraryConfig config in VALVARIALibraryConfiguration.Libraries)
            {
                IValvariaAssayLibrary library = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, config.Name);
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(config.Name);
                record.DataColumns.Add(config.IsBuiltIn ? VALVARIABasicScreensResource.TextBuiltInLibrary : VALVARIABasicScreensResource.TabHeaderCustomLibrary);
                record.DataColumns.Add(library == null ? string.Empty : library.AssayCount.ToString());
                this.RawData.DataRecords.Add(record);
            }
        }

        /// <summary>
        /// The libraries were loaded again: the children follow them and the open grid is rebuilt.
        /// </summary>
        /// <param name="args">The event's arguments.</param>
        private void OnCustomLibraryReload(VALVARIACustomLibraryReloadEventArgs args)
        {
            this.UpdateChildren();
            if (this.ScreenOpened)
            {
                this.BuildData();
            }
        }
    }
}
