namespace BelneLia.TorroRex.BasicScreens
{
    using System.Collections.Generic;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// View model of the component manager node: a read-only grid of the program's pure
    /// components (name and display name).
    /// </summary>
    public class VALVARIAComponentManagerViewModel : VALVARIABasicViewModel
    {
        private readonly VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table;

        /// <summary>
        /// Initializes a new instance of the VALVARIAComponentManagerViewModel class.
        /// </summary>
        /// <param name="container">The <see cref="IUnityContainer"/>.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator"/>.</param>
        public VALVARIAComponentManagerViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this._container = container;
            this.EventAggregator = eventAggregator;
            this.Type = "VALVARIAComponentManagerViewModel";
            this.Name = VALVARIABasicScreensResource.TextComponentManager;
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
                    MainFactoryKey = VALVARIAComponentManagerScreen.FactoryKey,
                    MainSubject = new VALVARIAScreenSubject() { ViewModel = this },
                    NodeDisplayText = this.Name
                };
            }

            set
            {
            }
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
                this._table = value;
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Gets the records, one per component.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return this._rawData; }
        }

        /// <summary>
        /// Rebuilds the grid from the component list.
        /// </summary>
        public override void BuildData()
        {
            this.BuildRawData();
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>()
            {
                new BindingDataColumn("[0]") { Header = VALVARIABasicScreensResource.TextComponentName, DefaultDataType = DataRow.StringType, Width = 200, IsReadOnly = true, IsFrozen = true },
                new BindingDataColumn("[1]") { Header = VALVARIABasicScreensResource.TextComponentDisplayName, DefaultDataType = DataRow.StringType, Width = 200, IsReadOnly = true }
            });
            table.ItemsSource = this._rawData.DataRecords;
            this.Table = table;
        }

        /// <summary>
        /// Fills the records from the component list: name and display name.
        /// </summary>
        public void BuildRawData()
        {
            this._rawData.Clear();
            if (!this.UnityContainer.IsRegistered<IValvariaComponentList>())
            {
                return;
            }

            foreach (IValvariaComponent component in this.UnityContainer.Resolve<IValvariaComponentList>().Components)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(component.Name);
                record.DataColumns.Add(component.DisplayName);
                record.Tag = component;
                this._rawData.DataRecords.Add(record);
            }
        }
    }
}
