/*
 * Presents a fixed catalogue of molecular property names as a three-column grid and turns the
 * user's ticks into the Selection list. The columns are a selection check box, the property's
 * group and its name. The constructor fills PropGroups, and InitializeProperties must then flatten
 * them into the sorted MCPropNames. BuildData then creates one unselected row per name in RawData
 * and binds a new table to those rows. A header check box pushes its state to the rows the table's
 * filter returns, and any row change raised through RawData recomputes the header's checked,
 * unchecked or mixed state. RunCommand reads the ticks back, drops names from the catalogue, or
 * returns the full sorted name list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    public class AFAMMCPropertyViewModel : VALVARIABasicViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Flat, sorted list of every property name that gets a grid row. It stays empty until
        /// InitializeProperties runs, and names removed by the "RemoveProperty" command disappear
        /// from it.
        /// </summary>
        private List<string> MCPropNames = new List<string>();
        /// <summary>
        /// Maps each group label to its property names. The label becomes the second grid column
        /// for every name listed under it.
        /// </summary>
        private Dictionary<String, List<String>> PropGroups = new Dictionary<string, List<string>>();

        private List<string> _selection = new List<string>();
        /// <summary>
        /// Filled only by the "ApplySelection" command. Assigning a new list replaces the reference
        /// without raising PropertyChanged.
        /// </summary>
        public List<string> Selection
        {
            get
            {
                return _selection;
            }
            set
            {
                _selection = value;
            }
        }

        /// <summary>
        /// Positions inside each record's DataColumns. The grid binds to them through the paths
        /// "[0]", "[1]" and "[2]", and ColumnWidthSetting is keyed by the same numbers.
        /// </summary>
        int _isselectedindex = 0;
        int _propclassindex = 1;
        int _propnameindex = 2;
        /// <summary>
        /// Initializes a new instance of the <see cref="AFAMMCPropertyViewModel"/> class.
        /// </summary>
        public AFAMMCPropertyViewModel()
        {
            // Subscribing here means that edits to any row, including the two-way check box
            // binding, reach RawData_PropertyChanged and refresh the header check box.
            RawData.PropertyChanged += RawData_PropertyChanged;

            // Each group label must be unique, because Dictionary.Add throws on a duplicate key.
            PropGroups.Add("Paraffins", new List<string>{
                "nParaffinsByVol",
                "nParaffinsByWt",
                "isoParaffinsByVol",
                "isoParaffinsByWt"});

            PropGroups.Add("Aromatics", new List<string>{
                "MonoAromByVol",
                "MonoAromByWt",
                "DiAromByVol",
                "DiAromByWt",
                "TriAromByVol",
                "TriAromByWt",
                "PolyAromByVol",
                "PolyAromByWt",
                "Arom-1RingByWt",
                "Arom-2RingByWt",
                "Arom-3RingByWt",
                "Arom-4RingByWt",
                "Arom-4+RingByWt",
                "NaphthalenesByVol",
                "NaphthalenesByWt"});

            PropGroups.Add("Naphthenes", new List<string>{
                "Naphthenes-1RingByWt",
                "Naphthenes-2RingByWt",
                "Naphthenes-3RingByWt",
                "Naphthenes-4RingByWt",
                "Naphthenes-4+RingByWt"});

            PropGroups.Add("HydroAromatics", new List<string>{
                "HydroArom-1A1NByWt",
                "HydroArom-1A2NByWt",
                "HydroArom-1A3NByWt",
                "HydroArom-Naphthalene1NByWt",
                "HydroArom-FluoreneByWt",
                "HydroArom-2A2NByWt",
                "HydroArom-3A1NByWt",
                "HydroArom-1A3+NByWt",
                "HydroArom-2A2+NByWt",
                "HydroArom-3A1+NByWt",
                "HydroArom-3+AByWt"});

            PropGroups.Add("NeutralNitrogen", new List<string>{
                "NeutralNitrogen-0A0NByWt",
                "NeutralNitrogen-1AByWt",
                "NeutralNitrogen-2AByWt",
                "NeutralNitrogen-3AByWt",
                "NeutralNitrogen-1NByWt",
                "NeutralNitrogen-2NByWt",
                "NeutralNitrogen-3NByWt",
                "NeutralNitrogen-1A1NByWt",
                "NeutralNitrogen-2A1NByWt",
                "NeutralNitrogen-1A2NByWt",
                "NeutralNitrogen-2A1+NByWt",
                "NeutralNitrogen-1A2+NByWt",
                "NeutralNitrogen-3+AByWt",
                "NeutralNitrogen-0A3+NByWt"});

            PropGroups.Add("BasicNitrogen", new List<string>{
                "BasicNitrogenRing-0A0NByWt",
                "BasicNitrogenRing-1NByWt",
                "BasicNitrogenRing-1AByWt",
                "BasicNitrogenRing-1A1NByWt",
                "BasicNitrogenRing-2AByWt",
                "BasicNitrogenRing-2NByWt",
                "BasicNitrogenRing-2A1NByWt",
                "BasicNitrogenRing-1A2NByWt",
                "BasicNitrogenRing-3AByWt",
                "BasicNitrogenRing-3NByWt",
                "BasicNitrogenRing-2A1+NByWt",
                "BasicNitrogenRing-1A2+NByWt",
                "BasicNitrogenRing-3+AByWt",
                "BasicNitrogenRing-0A3+NByWt"});

            PropGroups.Add("Thiophenes", new List<string>{
                "ThiophenesByVol",
                "ThiophenesByWt",
                "Thiophenes-1AByWt",
                "Thiophenes-1NByWt",
                "Thiophenes-1A1NByWt",
                "Thiophenes-2AByWt",
                "Thiophenes-2NByWt",
                "Thiophenes-2A1NByWt",
                "Thiophenes-1A2NByWt",
                "Thiophenes-3AByWt",
                "Thiophenes-3NByWt",
                "Thiophenes-1A2+NByWt",
                "Thiophenes-2A1+NByWt",
                "Thiophenes-3+AByWt",
                "Thiophenes-0A3+NByWt"});

            PropGroups.Add("Others", new List<string>{
                "NaphthenicAcidByWt",
                "NaphthenicAcidByVol",
                "SaturatesByVol",
                "SaturatesByWt",
                "AromaticCarbon_Ca", 
                "NaphthenicCarbon_Cn" ,
                "C13-NMR-AromaticCarbon_Ca",
                "C13-NMR-IsoparaffinicCarbon_Cip",
                "C13-NMR-NaphthenicCarbon_Cn" ,
                "C13-NMR-NparaffinicCarbon_Cnp",
                "C13-NMR-ParaffinicCarbon_Ctp" });
        }


        /// <summary>
        /// Initializes the properties.
        /// </summary>
        public void InitializeProperties()
        {
            // Calling this a second time appends every name again, so each property would get two
            // rows.
            foreach (string key in PropGroups.Keys)
            {
                MCPropNames.AddRange(PropGroups[key]);
            }

            // Sorting alphabetically mixes the groups together, so the grid rows follow name order
            // rather than group order.
            MCPropNames.Sort();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String property)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        private DataTable _table = null;
        public DataTable Table
        {
            get
            {
                return _table;
            }
            // Before replacing the table, the old one is detached from its rows, and its source
            // collection is emptied when it is a VALVARIADataCollection. PropertyChanged is raised
            // even when the same table is assigned again.
            private set
            {
                if (_table != value)
                {
                    if (_table is BindingDataTable)
                    {
                        BindingDataTable bindingTable = _table as BindingDataTable;

                        VALVARIADataCollection dataSource = bindingTable.ItemsSource as VALVARIADataCollection;
                        // The items source is cleared before the collection is emptied, so the old
                        // grid is not updated row by row while it is being discarded.
                        bindingTable.ItemsSource = null;
                        if (dataSource != null)
                            dataSource.Clear();
                        bindingTable.Reset();
                    }
                    _table = value;

                }

                OnPropertyChanged("Table");
            }
        }


        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        /// <summary>
        /// The constructor subscribes to the initial collection. A collection assigned through the
        /// setter gets no such subscription.
        /// </summary>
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
        /// Builds the data.
        /// </summary>
        public override void BuildData()
        {
            // The new table is built completely before the setter runs, and the setter then tears
            // down the previous table.
            Table = BuildBindingData();

            IsDirty = false;
        }

        /// <summary>
        /// Builds the three grid columns in index order: selection, group, then name. Each column
        /// takes its width from ColumnWidthSetting under its own index, or falls back to the
        /// predefined default width.
        /// </summary>
        public IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> dynamicColumns = new List<BindingDataColumn>();

            double columnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_isselectedindex))
                columnWidth = this.ColumnWidthSetting[_isselectedindex];

            // Add the check box
            CheckBoxColumn checkboxcol = new CheckBoxColumn("[" + _isselectedindex.ToString() + "]");
            checkboxcol.Header = "";
            checkboxcol.DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.BooleanType;
            checkboxcol.Width = columnWidth;
            checkboxcol.Tag = "IsSelected";
            checkboxcol.IsReadOnly = false;
            checkboxcol.CanChangeVisibility = false;
            checkboxcol.CellContentHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            checkboxcol.BindingMode = System.Windows.Data.BindingMode.TwoWay;
            checkboxcol.IsColumnSelected = true;
            // Assigning through the CheckCol property moves the IsChecked handler to the new
            // column, so the header check box drives the rows.
            CheckCol = checkboxcol;
            dynamicColumns.Add(CheckCol);

            columnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_propclassindex))
                columnWidth = this.ColumnWidthSetting[_propclassindex];
            // The group and name columns are read-only, so only the check box column can be edited
            // in the grid.
            BindingDataColumn bindingCol1 = new BindingDataColumn(@"[" + _propclassindex.ToString() + "]");
            bindingCol1.Header = VALVARIABasicScreensResource.PropertyClassHeader;
            bindingCol1.DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType;
            bindingCol1.Width = columnWidth;
            bindingCol1.Tag = "Class";
            bindingCol1.BindingMode = System.Windows.Data.BindingMode.TwoWay;
            bindingCol1.CanSorting = true;
            bindingCol1.IsReadOnly = true;
            dynamicColumns.Add(bindingCol1);
            

            columnWidth = VALVARIAPreDefineValue.DataColumnWidth;
            if (this.ColumnWidthSetting != null && this.ColumnWidthSetting.ContainsKey(_propnameindex))
                columnWidth = this.ColumnWidthSetting[_propnameindex];
            BindingDataColumn bindingCol2 = new BindingDataColumn(@"[" + _propnameindex.ToString() + "]");
            bindingCol2.Header = VALVARIABasicScreensResource.MolecularPropertyHeader;
            bindingCol2.DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType;
            bindingCol2.Width = columnWidth;
            bindingCol2.Tag = "Prop";
            bindingCol2.BindingMode = System.Windows.Data.BindingMode.TwoWay;
            bindingCol2.CanSorting = true;
            bindingCol2.IsReadOnly = true;
            dynamicColumns.Add(bindingCol2);

            return dynamicColumns;
        }

        /// <summary>
        /// Build the GridControls Data Table which will be shown on the grid.
        /// </summary>
        /// <returns></returns>
        public virtual DataTable BuildBindingData()
        {
            // Prepare columns
            BindingDataTable dynamicTable = new BindingDataTable(this.CreateBindingFields());

            //Clear Data Source
            RawData.Clear();
            IValvariaUnitTable unitTable = UnityContainer.Resolve<IValvariaUnitTable>();

            // These counters decide the header's initial state. Every row starts unselected, so
            // uncheckcount equals the number of names and the header ends up unchecked.
            int checkcount = 0, uncheckcount = 0;
            foreach (String propName in MCPropNames)
            {
                VALVARIADataRecord dataRecord = new VALVARIADataRecord();

                Boolean isSelected = false;
                dataRecord.DataColumns.Add(isSelected);

                // Finds the first group whose list holds the name. Every name comes from
                // PropGroups through InitializeProperties, so a group is always found and the name
                // lands at index 2.
                foreach (String key in PropGroups.Keys)
                {
                    if (PropGroups[key].Contains(propName))
                    {
                        dataRecord.DataColumns.Add(key);
                        break;
                    }
                }
                
                dataRecord.DataColumns.Add(propName);

                this.RawData.DataRecords.Add(dataRecord);

                if (isSelected)
                    checkcount++;
                else
                    uncheckcount++;
            }

            // The table shows RawData.DataRecords directly, so ticking a box writes into the same
            // records that ApplySelection and UpdateCheckStatus read.
            dynamicTable.ItemsSource = RawData.DataRecords;

            // Example: 2 ticked rows and 5 unticked rows give null, the mixed state. Any ticked
            // rows with no unticked ones give true, and no ticked rows give false.
            if (checkcount > 0 && uncheckcount > 0)
                CheckCol.IsChecked = null;
            else if (checkcount > 0)
                CheckCol.IsChecked = true;
            else
                CheckCol.IsChecked = false;

            return dynamicTable;
        }

        private CheckBoxColumn _checkCol = null;
        private CheckBoxColumn CheckCol
        {
            get
            {
                return _checkCol;
            }
            set
            {
                // Unhooking the old column keeps a replaced header check box from still changing
                // rows.
                if (_checkCol != null)
                    _checkCol.PropertyChanged -= Checkcol_PropertyChanged;

                if (value != null)
                {
                    value.PropertyChanged += Checkcol_PropertyChanged;

                }
                _checkCol = value;
            }
        }

        private void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the header's IsChecked change matters. Rows are updated only for the items
            // returned by GetFilterDataItem, not for every record in RawData.
            if (e.PropertyName.Equals("IsChecked"))
            {
                CheckBoxColumn checkcol = sender as CheckBoxColumn;
                if (checkcol != null && Table != null)
                {
                    IList<object> list = Table.GetFilterDataItem();

                    Boolean? newvalue = checkcol.IsChecked;
                    foreach (object item in list)
                    {
                        VALVARIADataRecord record = item as VALVARIADataRecord;
                        if (record != null)
                        {
                            // A null (mixed) state leaves the rows unchanged. Records with no data
                            // columns are skipped so that the index write cannot fail.
                            if (newvalue.HasValue && newvalue.Value && record.DataColumns.Count > 0)
                                record[_isselectedindex] = true;
                            else if (newvalue.HasValue && !newvalue.Value && record.DataColumns.Count > 0)
                                record[_isselectedindex] = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the command.
        /// </summary>
        /// <param name="commandname">The commandname.</param>
        /// <param name="args">The args.</param>
        public override void RunCommand(String commandname, object args)
        {
            switch (commandname)
            {
                case "ApplySelection":
                        // Rebuilds the selection from scratch over all records, filtered or not.
                        // Rows whose name is null or empty are skipped, and duplicate names are
                        // added once.
                        Selection.Clear();
                        foreach (VALVARIADataRecord datarecord in RawData.DataRecords)
                        {
                            // The "as Boolean?" conversion treats a missing or non-boolean value
                            // as not selected.
                            Boolean? select = datarecord[_isselectedindex] as Boolean?;
                            
                            if (select.HasValue && select.Value)
                            {
                                if (datarecord[_propnameindex] == null)
                                    continue;
                                
                                String propname = datarecord[_propnameindex].ToString();
                                if (!String.IsNullOrEmpty(propname) && !Selection.Contains(propname))
                                    Selection.Add(propname);
                            }
                        }
                    break;
                case "RemoveProperty":
                {
                     // The args must be a List<String> of names. Removal changes only MCPropNames,
                     // so the grid shows the change on the next BuildData.
                     List<String> InvalidPropName = args as List<String>;
                    foreach (String propname in InvalidPropName)
                    {
                        if ( MCPropNames.Contains(propname))
                            MCPropNames.Remove(propname);
                    }
                    break;
                }
                case "GetPropertyList":
                {
                    // The args must be a VALVARIACommandGeneralResult, which receives the result.
                    VALVARIACommandGeneralResult result = args as VALVARIACommandGeneralResult;
                    
                    List<String> propNameArray = new List<String>();
                    // The list is built from PropGroups rather than MCPropNames, so it includes
                    // names removed by "RemoveProperty". It is also a new list, so callers cannot
                    // change the catalogue through it.
                    foreach (KeyValuePair<String, List<String>> propGrp in PropGroups)
                    {
                        propNameArray.AddRange(propGrp.Value);
                    }

                    propNameArray.Sort();

                    result.Result = propNameArray;
                    break;
                }
                default:
                    break;
            }

        }

        /// <summary>
        /// Sets the header check box from the rows. For example, 0 of 8 ticked gives false, 8 of 8
        /// gives true, and 3 of 8 gives null. With no rows the header is false. CheckCol must
        /// already exist, which BuildData ensures.
        /// </summary>
        private void UpdateCheckStatus()
        {
            int count = 0;
            bool? newvalue = false;
            foreach (VALVARIADataRecord datarecord in RawData.DataRecords)
            {
                newvalue = datarecord.DataColumns[_isselectedindex] as Boolean?;
                if (newvalue.HasValue && newvalue.Value)
                    count++;

            }

            // The header handler is detached while its state is set. Otherwise the new value would
            // be pushed back onto the filtered rows and raise further row changes.
            bool hasevent = false;
            if (_checkCol != null)
            {
                // Remove event Handler
                _checkCol.PropertyChanged -= Checkcol_PropertyChanged;
                hasevent = true;
            }

            if (count == 0)
                CheckCol.IsChecked = false;
            else if (count == RawData.DataRecords.Count)
                CheckCol.IsChecked = true;
            else
                CheckCol.IsChecked = null;

            if (_checkCol != null && hasevent)
            {
                _checkCol.PropertyChanged += Checkcol_PropertyChanged;
            }
            
        }

        /// <summary>
        /// Expects the sender to be a data record. A property name that does not map to a data
        /// column index gives a negative index and is ignored, while a change to any column
        /// triggers a recount.
        /// </summary>
        public void RawData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            VALVARIADataRecord dataRecord = sender as VALVARIADataRecord;
            if (dataRecord == null)
                return;

            // Search the updated data item.
            int dataindex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (dataindex < 0)
                return;

            UpdateCheckStatus();
        }
    }
}
