namespace BelneLia.TorroRex.BasicScreens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using Microsoft.Practices.Composite.Events;

    /// <summary>
    /// View model of the property manager: a read-only grid with a row per property definition
    /// (tagged with its VALVARIAPropertyData); a property's detail can be edited, a user (formula)
    /// property deleted, and an index property's methods added to or chosen from.
    /// </summary>
    public class VALVARIAPropertyManagerViewModel : VALVARIABasicViewModel
    {
        private readonly VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table;

        /// <summary>
        /// Initializes a new instance of the VALVARIAPropertyManagerViewModel class.
        /// </summary>
        /// <param name="container">The <see cref="IUnityContainer"/>.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator"/>.</param>
        public VALVARIAPropertyManagerViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this._container = container;
            this.EventAggregator = eventAggregator;
            this.Type = "VALVARIAPropertyManagerViewModel";
            this.Name = VALVARIABasicScreensResource.Text_PropertyManager;
        }

        /// <summary>
        /// Raised after the grid's table is rebuilt, so the grid sets its column filters again.
        /// </summary>
        public event EventHandler ResynchronizeGridFilterEvent;

        /// <summary>
        /// Gets or sets the node configuration; each read builds it from this view model.
        /// </summary>
        public override VALVARIANodeConfig NodeConfig
        {
            get
            {
                return new VALVARIANodeConfig()
                {
                    MainFactoryKey = VALVARIAPropertyManagerScreen.FactoryKey,
                    MainSubject = new VALVARIAPropertyManagerScreenSubject() { ViewModel = this },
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
        /// Gets the grid's records, one per property definition, each tagged with its
        /// VALVARIAPropertyData.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return this._rawData; }
        }

        /// <summary>
        /// Gets the records of the property definitions, in group order.
        /// </summary>
        public List<VALVARIAPropertyData> Properties
        {
            get { return this._rawData.DataRecords.Select(r => r.Tag as VALVARIAPropertyData).ToList(); }
        }

        /// <summary>
        /// Rebuilds the grid from the property definitions.
        /// </summary>
        public override void BuildData()
        {
            this.ReloadPropertyData();
            BindingDataTable table = new BindingDataTable(new List<BindingDataColumn>()
            {
                this.CreateColumn(0, VALVARIABasicScreensResource.TextPropertyName, 200),
                this.CreateColumn(1, VALVARIABasicScreensResource.TextColumnNameGroup, 150),
                this.CreateColumn(2, VALVARIABasicScreensResource.TextColumnNameUnit, 120),
                this.CreateColumn(3, VALVARIABasicScreensResource.TextColumnNameMethod, 120),
                this.CreateColumn(4, VALVARIABasicScreensResource.TextColumnNamePIMSTag, 100)
            });
            table.ItemsSource = this._rawData.DataRecords;
            this.Table = table;
            EventHandler handler = this.ResynchronizeGridFilterEvent;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Fills the records from the case's property definitions: name, group, unit dimension,
        /// method and PIMS tag.
        /// </summary>
        public void ReloadPropertyData()
        {
            this._rawData.Clear();
            IValvariaPropertyList list = this.PropertyList;
            if (list == null || list.GroupList == null)
            {
                return;
            }

            foreach (IValvariaPropertyGroup group in list.GroupList.Groups)
            {
                foreach (IValvariaProperty property in group.Properties)
                {
                    VALVARIAPropertyData data = this.FindData(property.Name) ?? new VALVARIAPropertyData(property, property.GroupName ?? group.Name);
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    record.DataColumns.Add(data.Name);
                    record.DataColumns.Add(data.GroupDisplayName);
                    record.DataColumns.Add(data.UnitDimensionName);
                    record.DataColumns.Add(data.Method);
                    record.DataColumns.Add(data.PIMSTag);
                    record.Tag = data;
                    this._kept[data.Name] = data;
                    this._rawData.DataRecords.Add(record);
                }
            }
        }

        private readonly Dictionary<string, VALVARIAPropertyData> _kept = new Dictionary<string, VALVARIAPropertyData>();

        /// <summary>
        /// The record already made for a property, so methods chosen survive a reload.
        /// </summary>
        /// <param name="name">The property name.</param>
        /// <returns>The record, or null.</returns>
        private VALVARIAPropertyData FindData(string name)
        {
            VALVARIAPropertyData data;
            return this._kept.TryGetValue(name, out data) ? data : null;
        }

        /// <summary>
        /// Gets the case's property definitions, or null.
        /// </summary>
        private IValvariaPropertyList PropertyList
        {
            get { return this.UnityContainer.IsRegistered<IValvariaPropertyList>() ? this.UnityContainer.Resolve<IValvariaPropertyList>() : null; }
        }

        /// <summary>
        /// Deletes a user (formula) property from the definitions and rebuilds the grid.
        /// </summary>
        /// <param name="data">The property's record.</param>
        public void RemoveProperty(VALVARIAPropertyData data)
        {
            if (this.RemovePropertyDefinition(data))
            {
                this.BuildData();
            }
        }

        /// <summary>
        /// Deletes a user (formula) property from the definitions.
        /// </summary>
        /// <param name="data">The property's record.</param>
        /// <returns>True when it was deleted.</returns>
        public bool RemovePropertyDefinition(VALVARIAPropertyData data)
        {
            IValvariaPropertyList list = this.PropertyList;
            if (data == null || !data.IsFormulaProp || list == null)
            {
                return false;
            }

            IValvariaProperty property = data.GetCurrentProperty() ?? list.Find(data.Name);
            if (!list.RemoveProperty(property))
            {
                return false;
            }

            this._kept.Remove(data.Name);
            return true;
        }

        /// <summary>
        /// Shows a property's detail for editing; a saved change or a reset rebuilds the grid.
        /// </summary>
        /// <param name="data">The property's record.</param>
        public void EditPropertyDetailData(VALVARIAPropertyData data)
        {
            if (data == null)
            {
                return;
            }

            VALVARIAPropertyDetailDataControl window = new VALVARIAPropertyDetailDataControl(data) { Container = this.UnityContainer };
            window.Owner = Application.Current.MainWindow;
            window.ShowDialog();
            if (this.TakePropertyDetail(data))
            {
                this.BuildData();
            }
        }

        /// <summary>
        /// Takes the detail dialog's answer: a reset puts the property's initial data back; a
        /// reset or a saved change is told to the other screens with the property's name.
        /// </summary>
        /// <param name="data">The property's record.</param>
        /// <returns>True when the property's detail changed, so the grid is to be rebuilt.</returns>
        public bool TakePropertyDetail(VALVARIAPropertyData data)
        {
            if (data.ResetProperty)
            {
                data.ResetProperty = false;
                data.RestoreInitialData();
            }
            else if (!data.SaveChange)
            {
                return false;
            }

            this.EventAggregator.GetEvent<VALVARIAPropertyDetailChangedEvent>().Publish(new VALVARIAPropertyDetailChangedEventArgs() { PropertyName = data.Name });
            return true;
        }

        /// <summary>
        /// Asks for a new method of an index property and makes it the one in use.
        /// </summary>
        /// <param name="data">The property's record.</param>
        public void AddMethod(VALVARIAPropertyData data)
        {
            this.EditMethod(data, true);
        }

        /// <summary>
        /// Asks for an index property's method: a new one (isNew) or one of its methods, and
        /// makes it the one in use.
        /// </summary>
        /// <param name="data">The property's record.</param>
        /// <param name="isNew">True to type a new method.</param>
        public void EditMethod(VALVARIAPropertyData data, bool isNew)
        {
            if (data == null)
            {
                return;
            }

            ComboBox methods = new ComboBox() { IsEditable = isNew, MinWidth = 200, Margin = new Thickness(8), ItemsSource = data.Methods, Text = isNew ? string.Empty : data.Method };
            GenericWindow window = new GenericWindow();
            window.Title = VALVARIAShellResource.Shell_ProductName;
            window.SetContent(methods);
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            if (window.ShowDialog() == true)
            {
                if (this.SetMethod(data, methods.Text))
                {
                    this.BuildData();
                }
            }
        }

        /// <summary>
        /// Makes a method the property's method in use, adding it to its methods when new.
        /// </summary>
        /// <param name="data">The property's record.</param>
        /// <param name="method">The method.</param>
        /// <returns>False for an empty method.</returns>
        public bool SetMethod(VALVARIAPropertyData data, string method)
        {
            if (data == null || string.IsNullOrWhiteSpace(method))
            {
                return false;
            }

            method = method.Trim();
            if (!data.Methods.Contains(method))
            {
                data.Methods.Add(method);
            }

            data.Method = method;
            return true;
        }

        /// <summary>
        /// Runs "ReloadPropertyData": the definitions were reloaded, so the grid is rebuilt.
        /// </summary>
        /// <param name="commandname">The command.</param>
        /// <param name="args">Its argument.</param>
        public override void RunCommand(string commandname, object args)
        {
            if (string.Equals(commandname, "ReloadPropertyData"))
            {
                this.BuildData();
            }
        }

        /// <summary>
        /// A read-only text column bound to a record position.
        /// </summary>
        private BindingDataColumn CreateColumn(int index, string header, double width)
        {
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(index))
            {
                width = this.ColumnWidthSetting[index];
            }

            return new BindingDataColumn(string.Format("[{0}]", index))
            {
                Header = header,
                DefaultDataType = DataRow.StringType,
                Width = width,
                IsReadOnly = true,
                IsFrozen = index == 0
            };
        }
    }
}
