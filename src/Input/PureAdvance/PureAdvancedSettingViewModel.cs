/*
 * Backs an editable grid of per-component overrides for a maximum boiling point and a standard
 * deviation, which are stored in the assay's advanced settings. The constructor builds the
 * three-column table and then the rows. The rows come from the assay's component data plus
 * components that already have overrides, each keyed by a display name and mapped to an upper-case
 * component name in DisplayedGcComponents. The final row is a blank entry row: the record change
 * handler turns a typed, known name into a data row and appends a new blank row. Values that
 * differ from a component's own defaults are shown bold and defaults italic. OK writes back only
 * the differing values, while Reset restores the defaults in the grid.
 */
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens.Input.PureAdvance
{
    internal class PureAdvancedSettingViewModel : VALVARIABasicViewModel, IItemFilter, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the named property; nothing is raised when no handler is
        /// attached.
        /// </summary>
        protected void NotifyPropertyChanged(string PropName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropName));
            }
        }

        #region private field
        /// <summary>
        /// The styling code indexes Rows of this table and SettingRowDatas.DataRecords with the
        /// same index, so the two are expected to stay in step.
        /// </summary>
        private BindingDataTable _settingTable = null;
        private DelegateCommand<object> _commandReset;
        /// <summary>
        /// Set when any value cell differs from its component default and cleared only by Reset;
        /// together with the row count it gates CommandReset.
        /// </summary>
        private bool _isResetEnable = false;
        private VALVARIADataCollection _settingRowDatas = new VALVARIADataCollection();
        /// <summary>
        /// Tolerance for every "same as default" comparison; for boiling points it applies in the
        /// current temperature unit, not in SI.
        /// </summary>
        private double dTolGap = VALVARIAPreDefineValue.TOL;
        /// <summary>
        /// Marker value meaning a component has no default: where a default lies within dTolGap of
        /// it, the cell is left null instead.
        /// </summary>
        private double dSpecifiedNull = 1e+35;
        private DelegateCommand<object> _commandOnOK;
        private DelegateCommand<object> _commandOnDeleteRow;

        /// <summary>
        /// Cached map from display name to upper-case component name for components in the assay's
        /// own component data; filled once by GcComponentsInPureTable.
        /// </summary>
        private Dictionary<string, string> _GcComponentsInPureTable = null;

        private VALVARIAComponentMap _componentMaps = null;
        #endregion
        #region public methods

        /// <summary>
        /// gcVm must be a VALVARIAPureComponentViewModel, or the UnityContainer lookup throws.
        /// </summary>
        public PureAdvancedSettingViewModel(IValvariaAssay assay, IValvariaViewModel gcVm)
        {
            // Assay and GCViewModel must be set first, because CurTmpunit, used by BuildTable for
            // the header, reads the case through GCViewModel.
            this.Assay = assay;
            this.GCViewModel = gcVm;
            this.UnityContainer = (gcVm as VALVARIAPureComponentViewModel).UnityContainer;
            // BuildTable must run before BuildDatas: the blank row added at the end of BuildDatas
            // is styled through SettingTable.Rows, and BuildTable binds that table to the record
            // list.
            BuildTable();
            BuildDatas();
        }

        /// <summary>
        /// Property of the gc component data table
        /// </summary>
        public BindingDataTable SettingTable
        {
            get { return _settingTable; }
            set
            {
                if (_settingTable != value)
                {
                    _settingTable = value;
                    NotifyPropertyChanged("SettingTable");
                }
            }
        }

        public ICommand CommandReset
        {
            get
            {
                // Created once and cached, so RaiseCanExecuteChanged always reaches the same
                // instance the view bound to.
                if (_commandReset == null)
                    _commandReset = new DelegateCommand<object>(this.ExecuteCommandReset, this.CanExecuteCommandReset);

                return _commandReset;
            }
        }

        /// <summary>
        /// Puts every data row back to its component defaults and default styling; only the grid
        /// changes, because the stored overrides are rewritten only by OK.
        /// </summary>
        protected void ExecuteCommandReset(object arg)
        {
            // Count - 1 leaves out the trailing blank row.
            for (int i = 0; i < this.SettingRowDatas.DataRecords.Count - 1; i++)
            {
                var rowData = this.SettingRowDatas.DataRecords[i];
                string strPureComponent = (rowData[0] as string);
                // Every data row's name is a key here, since rows are only added or removed
                // together with entries in this map.
                string strValvariaComponent = this.DisplayedGcComponents[strPureComponent];
                var component = this.ComponentList.FindComponent(strValvariaComponent);

                if (component == null)
                {
                    continue;
                }

                // A default within tolerance of the sentinel shows as an empty cell; otherwise the
                // SI default is converted to the current temperature unit.
                if (Math.Abs(component.MaxBP - dSpecifiedNull) > dTolGap)
                    rowData[1] = this.CurTmpunit.ConvertSIToThis(component.MaxBP);
                else rowData[1] = null;

                if (Math.Abs(component.StdDeviation - dSpecifiedNull) > dTolGap)
                    rowData[2] = component.StdDeviation;
                else rowData[2] = null;

                // Restores the italic, normal-weight look used for default values.
                this.SettingTable.Rows[i][1].Foreground = Brushes.Blue;
                this.SettingTable.Rows[i][1].FontStyle = FontStyles.Italic;
                this.SettingTable.Rows[i][1].FontWeight = FontWeights.Normal;

                this.SettingTable.Rows[i][2].Foreground = Brushes.Blue;
                this.SettingTable.Rows[i][2].FontStyle = FontStyles.Italic;
                this.SettingTable.Rows[i][2].FontWeight = FontWeights.Normal;
            }

            // Every row now holds defaults, so Reset stays disabled until an edit or a restyle
            // sets the flag again.
            this._isResetEnable = false;
            (this.CommandReset as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        protected bool CanExecuteCommandReset(object arg)
        {
            // Also needs at least one row besides the blank one.
            return this._isResetEnable && this.SettingRowDatas.DataRecords.Count > 1;
        }

        public VALVARIADataCollection SettingRowDatas
        {
            get { return _settingRowDatas; }
            private set
            {
                _settingRowDatas = value;
                NotifyPropertyChanged("SettingRowDatas");
            }
        }

        public ICommand CommandOnOK
        {
            get
            {
                if (_commandOnOK == null)
                    _commandOnOK = new DelegateCommand<object>(this.ExecuteCommandOnOK, this.CanExecuteCommandOnOK);
                return _commandOnOK;
            }
        }

        /// <summary>
        /// Rebuilds both override maps from the grid. The existing maps are copied and cleared.
        /// Each data row with a known component then writes a value only when it differs from the
        /// default, and saved entries for displayed components that have no row are put back.
        /// Overrides for components deleted from the grid are dropped, because those components are
        /// no longer in DisplayedGcComponents.
        /// </summary>
        protected void ExecuteCommandOnOK(object arg)
        {
            // ToList copies the pairs before Clear, so the restore loops below still see the old
            // overrides.
            var savedMaxBP = this.Assay.AdvSetting.GCMaxBP.ToList();
            var savedStdDev = this.Assay.AdvSetting.GCStdDev.ToList();
            var rowComponents = new HashSet<string>();
            this.Assay.AdvSetting.GCMaxBP.Clear();
            this.Assay.AdvSetting.GCStdDev.Clear();

            for(int i = 0; i < this.SettingRowDatas.DataRecords.Count - 1; i++)
            {
                var rowData = this.SettingRowDatas.DataRecords[i];
                string strPureComponent = (rowData[0] as string);
                string strValvariaComponent = this.DisplayedGcComponents[strPureComponent];
                var component = this.ComponentList.FindComponent(strValvariaComponent);
                if (component == null)
                {
                    continue;
                }

                // Records the upper-case name so the restore loops skip components that have a
                // row, even when that row now equals the default and wrote nothing.
                rowComponents.Add(strValvariaComponent);
                double? bpValue = rowData.DataColumns[1] as double?;
                double? stdDevValue = rowData.DataColumns[2] as double?;

                // Defaults are compared in the current unit, and an edited value is converted back
                // to SI before it is stored. Example: if the default converts to 350 and the cell
                // holds 350, nothing is stored and any old override disappears; if the cell holds
                // 360, 360 is converted to SI and saved.
                double normalBpValue = this.CurTmpunit.ConvertSIToThis(component.MaxBP);
                if (bpValue != null && bpValue.HasValue 
                    && (Double.IsNaN(normalBpValue) || Math.Abs(bpValue.Value - normalBpValue) > this.dTolGap))
                    this.Assay.AdvSetting.SetGCMaxBP(strValvariaComponent, this.CurTmpunit.ConvertToSI(bpValue.Value));

                // Standard deviations need no unit conversion; a NaN default makes any entered
                // value an override.
                if (stdDevValue != null && stdDevValue.HasValue
                    && (Double.IsNaN(component.StdDeviation) || Math.Abs(stdDevValue.Value - component.StdDeviation) > this.dTolGap))
                    this.Assay.AdvSetting.SetGCStdDev(strValvariaComponent, stdDevValue.Value);
            }

            // Overrides for displayed components that have no editable row are kept as saved.
            foreach (var pair in savedMaxBP)
                if (!rowComponents.Contains(pair.Key.ToUpperInvariant()) && this.DisplayedGcComponents.ContainsValue(pair.Key.ToUpperInvariant()))
                    this.Assay.AdvSetting.SetGCMaxBP(pair.Key, pair.Value);
            // Keys are upper-cased for the checks because rowComponents and DisplayedGcComponents
            // hold upper-case names; the saved key itself is written back unchanged.
            foreach (var pair in savedStdDev)
                if (!rowComponents.Contains(pair.Key.ToUpperInvariant()) && this.DisplayedGcComponents.ContainsValue(pair.Key.ToUpperInvariant()))
                    this.Assay.AdvSetting.SetGCStdDev(pair.Key, pair.Value);
        }

        protected bool CanExecuteCommandOnOK(object arg)
        {
            // Always enabled; applying OK with no edits keeps the overrides except values that now
            // equal their defaults.
            return true;
        }

        public ICommand CommandOnDeleteRow
        {
            get
            {
                if (this._commandOnDeleteRow == null)
                    this._commandOnDeleteRow = new DelegateCommand<object>(this.ExecuteCommandOnDeleteRow, this.CanExecuteCommandOnDeleteRow);
                return this._commandOnDeleteRow;
            }
        }

        /// <summary>
        /// Removes the selected deletable rows together with their DisplayedGcComponents entries,
        /// so the name can be typed again in the blank row and OK does not restore its saved
        /// overrides.
        /// </summary>
        protected void ExecuteCommandOnDeleteRow(object arg)
        {
            var indexes = this.FindRowsNeedDelete(arg);
            // Sorted ascending and consumed from the end, so removing a higher row never shifts a
            // lower index still to be removed. Example: indexes {1, 3} remove row 3 first, then
            // row 1.
            indexes.Sort();
            while (indexes.Count() > 0)
            {
                int index = indexes[indexes.Count - 1];
                string strComponentName = this.SettingRowDatas.DataRecords[index][0] as string;

                this.DisplayedGcComponents.Remove(strComponentName);
                this.SettingRowDatas.DataRecords.RemoveAt(index);
                indexes.RemoveAt(indexes.Count - 1);
            }

            (this.CommandReset as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Collects distinct row indexes under the selected cells of the grid passed as the command
        /// argument; any other argument yields an empty list. Rows that carry a tag are skipped,
        /// which excludes the blank row, since FormatAllCells clears every other row's tag. Rows
        /// for components from the assay's component data are also excluded, so only components
        /// that came from stored overrides or were typed in can be deleted.
        /// </summary>
        private List<int> FindRowsNeedDelete(object arg)
        {
            List<int> indexes = new List<int>();
            if (arg is GridControl gridControl)
            {
                foreach (DataCellInfo cell in gridControl.SelectedCells)
                {
                    var tag = VALVARIAGridCellHelp.GetTagFromRow(cell.Data);
                    if (tag != null)
                    {
                        continue;
                    }
                    // The grid's row index is used directly into DataRecords, relying on the grid
                    // rows following record order; several selected cells in one row give a single
                    // index.
                    int index = gridControl.DataSource.Rows.IndexOf(cell.Row);
                    if (index != -1 && !indexes.Contains(index))
                    {
                        var strDisplayed = this.SettingRowDatas.DataRecords[index][0] as string;
                        if (!this.GcComponentsInPureTable.ContainsKey(strDisplayed))
                            indexes.Add(index);
                    }
                }
            }
            return indexes;
        }

        protected bool CanExecuteCommandOnDeleteRow(object arg)
        {
            // Recomputed from the current selection on every query.
            return this.FindRowsNeedDelete(arg).Count > 0;
        }

        /// <summary>
        /// Reads a column index from a record property name by taking its first run of digits; for
        /// example "[2]" gives 2. With no digits, the match value is empty, TryParse fails and -1
        /// is returned, as it is for a number too large for int.
        /// </summary>
        private int GetDataIndexFromString(string datastring)
        {
            Regex rx = new Regex(@"\d+");
            var match = rx.Match(datastring);
            if (match == null)
            {
                return -1;
            }

            int toReturn = -1;
            if (int.TryParse(match.Value, out toReturn))
            {
                return toReturn;
            }

            return -1;
        }

        /// <summary>
        /// Builds entries from display name to upper-case component name for each key in the stored
        /// maximum boiling point overrides, then the standard deviation overrides. The first entry
        /// for a display name wins, and names without a display name are dropped. Returns null
        /// rather than an empty map when both override maps are null or empty.
        /// </summary>
        private Dictionary<string, string> FindGcComponentsInAdvanceSetting()
        {
            Dictionary<string, string> result = null;
            if(this.Assay.AdvSetting.GCMaxBP != null && this.Assay.AdvSetting.GCMaxBP.Count > 0)
            {
                if (result == null) result = new Dictionary<string, string>();
                foreach(string strName in this.Assay.AdvSetting.GCMaxBP.Keys)
                {
                    string strComponentName = strName.ToUpperInvariant();
                    string strDisplayedName = this.ComponentMaps.GetComponentDisplayNameByName(strComponentName);
                    if(!String.IsNullOrEmpty(strComponentName)
                        && !String.IsNullOrEmpty(strDisplayedName)
                        && !result.ContainsKey(strDisplayedName))
                    {
                        result.Add(strDisplayedName, strComponentName);
                    }
                }
            }

            if (this.Assay.AdvSetting.GCStdDev != null && this.Assay.AdvSetting.GCStdDev.Count > 0)
            {
                if (result == null) result = new Dictionary<string, string>();
                foreach (string strName in this.Assay.AdvSetting.GCStdDev.Keys)
                {
                    string strComponentName = strName.ToUpperInvariant();
                    string strDisplayedName = this.ComponentMaps.GetComponentDisplayNameByName(strComponentName);
                    if (!String.IsNullOrEmpty(strComponentName)
                        && !String.IsNullOrEmpty(strDisplayedName)
                        && !result.ContainsKey(strDisplayedName))
                    {
                        result.Add(strDisplayedName, strComponentName);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Rebuilds all rows from the cached component-data map plus components with stored
        /// overrides, then appends the blank row; does nothing when no assay is set.
        /// </summary>
        private void BuildDatas()
        {
            if (this.Assay == null)
                return;

            this.SettingRowDatas.Clear();

            // A copy, so adding or deleting rows later never changes the cached
            // GcComponentsInPureTable.
            this.DisplayedGcComponents = new Dictionary<string, string>(this.GcComponentsInPureTable);
            Dictionary<string, string> gcInAdvanceSetting = this.FindGcComponentsInAdvanceSetting();
            if (gcInAdvanceSetting != null)
            {
                foreach (var pair in gcInAdvanceSetting)
                {
                    if (!this.DisplayedGcComponents.ContainsKey(pair.Key))
                        this.DisplayedGcComponents.Add(pair.Key, pair.Value);
                }
            }

            foreach (var displayedName in this.DisplayedGcComponents.Keys)
            {
                var valvariaComponentName = this.DisplayedGcComponents[displayedName];
                var component = this.ComponentList.FindComponent(valvariaComponentName);

                // A component whose SI boiling point is below 36 gets no row but stays in
                // DisplayedGcComponents, so OK keeps its saved overrides; a name with no component
                // found still gets a row.
                if (component != null && component.BoilingPoint.ValueSI < 36)
                    continue;

                var newRecord = new VALVARIADataRecord();
                newRecord.DataColumns.Add(displayedName);
                // Column 1 prefers the stored override, then the component default unless it is
                // NaN or the sentinel, else null; both non-null cases are converted from SI to the
                // current temperature unit.
                if (this.Assay.AdvSetting.GCMaxBP != null &&
                    this.Assay.AdvSetting.GCMaxBP.ContainsKey(valvariaComponentName))
                    newRecord.DataColumns.Add(this.CurTmpunit.ConvertSIToThis(this.Assay.AdvSetting.GCMaxBP[valvariaComponentName]));
                else if(component != null
                    && !Double.IsNaN(component.MaxBP)
                    && Math.Abs(component.MaxBP - dSpecifiedNull) > dTolGap)
                    newRecord.DataColumns.Add(this.CurTmpunit.ConvertSIToThis(component.MaxBP));
                else
                    newRecord.DataColumns.Add(null);

                // Column 2 follows the same order without unit conversion.
                if (this.Assay.AdvSetting.GCStdDev != null &&
                    this.Assay.AdvSetting.GCStdDev.ContainsKey(valvariaComponentName))
                    newRecord.DataColumns.Add(this.Assay.AdvSetting.GCStdDev[valvariaComponentName]);
                else if(component != null && !Double.IsNaN(component.StdDeviation)
                    && Math.Abs(component.StdDeviation - dSpecifiedNull) > dTolGap)
                    newRecord.DataColumns.Add(component.StdDeviation);
                else
                    newRecord.DataColumns.Add(null);

                // Data rows carry no tag; only the blank row gets one, which is how deletion tells
                // them apart.
                newRecord.Tag = null;
                this.SettingRowDatas.DataRecords.Add(newRecord);
            }

            AddBlankRow();
        }

        /// <summary>
        /// Appends the entry row with an empty name and two null values, tags it as a blank grid
        /// row, then restyles the whole table.
        /// </summary>
        private void AddBlankRow()
        {
            var blankRecord = new VALVARIADataRecord();
            blankRecord.DataColumns.Add(String.Empty);
            blankRecord.DataColumns.Add(null);
            blankRecord.DataColumns.Add(null);
            this.SettingRowDatas.DataRecords.Add(blankRecord);

            #region format datacells in blank record
            //format tag in blank row
            blankRecord.Tag = new VALVARIADataTag()
            {
                PropertyInstance = null,
                PropertyParameter = VALVARIAUtility.GetPropertyParameterFromInstance(null, this.Case.CurrentUnits),
                Source = VALVARIAGridDataSource.GridBlank,
                Case = this.Case
            };
            (blankRecord.Tag as VALVARIADataTag).PropertyParameter.Record = blankRecord;
            #endregion
            // Restyling everything also turns the previous blank row into a normal data row,
            // because FormatAllCells clears the tag of every row but the last.
            FormatAllCells();
        }

        /// <summary>
        /// Gives each data row (all but the last) a read-only grey name cell and editable value
        /// cells, styled italic for defaults and bold where the value differs from the component
        /// default. In the last row, the value cells become read-only and grey and the name cell is
        /// not touched, so a name can be typed there.
        /// </summary>
        private void FormatAllCells()
        {
            for (int i = 0; i < this.SettingTable.Rows.Count - 1; i++)
            {
                // Clearing the tag is what marks a row as deletable data rather than the blank
                // row.
                this.SettingRowDatas.DataRecords[i].Tag = null;
                this.SettingTable.Rows[i][0].IsReadOnly = true;
                this.SettingTable.Rows[i][0].Background = System.Windows.Media.Brushes.LightGray;

                this.SettingTable.Rows[i][1].IsReadOnly = false;
                this.SettingTable.Rows[i][1].Background = null;
                this.SettingTable.Rows[i][2].IsReadOnly = false;
                this.SettingTable.Rows[i][2].Background = null;

                var rowData = this.SettingRowDatas.DataRecords[i];
                string strPureComponent = (rowData[0] as string);
                string strValvariaComponent = this.DisplayedGcComponents[strPureComponent];
                var component = this.ComponentList.FindComponent(strValvariaComponent);
                for (int j = 1; j < 3; j++)
                {
                    this.SettingTable.Rows[i][j].Foreground = Brushes.Blue;
                    this.SettingTable.Rows[i][j].FontStyle = FontStyles.Italic;
                    this.SettingTable.Rows[i][j].FontWeight = FontWeights.Normal;

                    if(component != null)
                    { 
                        double? settingValue = rowData.DataColumns[j] as double?;
                        // Column 1 compares in the current temperature unit, column 2 directly; a
                        // null cell or an unknown component keeps the default styling.
                        double normalValue = j == 1 ? this.CurTmpunit.ConvertSIToThis(component.MaxBP) : component.StdDeviation;
                        if (settingValue != null && settingValue.HasValue
                            && (Double.IsNaN(normalValue) || Math.Abs(settingValue.Value - normalValue) > this.dTolGap))
                        {
                            // Only sets the flag, never clears it, so restyling cannot disable
                            // Reset.
                            this._isResetEnable = true;
                            this.SettingTable.Rows[i][j].Foreground = Brushes.Blue;
                            this.SettingTable.Rows[i][j].FontStyle = FontStyles.Normal;
                            this.SettingTable.Rows[i][j].FontWeight = FontWeights.Bold;
                        }
                    }
                }
            }

            // The blank row's value cells stay read-only until a name turns it into a data row.
            this.SettingTable.Rows[this.SettingTable.Rows.Count - 1][1].IsReadOnly = true;
            this.SettingTable.Rows[this.SettingTable.Rows.Count - 1][2].IsReadOnly = true;
            this.SettingTable.Rows[this.SettingTable.Rows.Count - 1][1].Background = System.Windows.Media.Brushes.LightGray;
            this.SettingTable.Rows[this.SettingTable.Rows.Count - 1][2].Background = System.Windows.Media.Brushes.LightGray;
        }

        /// <summary>
        /// Defines the three bound columns and binds the table to the record list; the value
        /// columns are typed as double and use two-way binding.
        /// </summary>
        private void BuildTable()
        {
            var columnList = new List<BindingDataColumn>();
            string bindingConnect = string.Format("[{0}]", 0);
            // Each "[n]" binding indexes column n of a VALVARIADataRecord: 0 is the name, 1 is the
            // maximum boiling point, 2 is the standard deviation.
            var nameColumn = new BindingDataColumn(bindingConnect) { CanSorting = false, DefaultDataType = DataRow.StringType, BindingMode = BindingMode.TwoWay };
            columnList.Add(nameColumn);

            // Column 1's header stacks the localized title over the current temperature unit name
            // in brackets; the unit name is read once here, at construction.
            DataTemplate headerTemplate = new DataTemplate { DataType = typeof(DataColumn) };
            FrameworkElementFactory stackpanelFactory = new FrameworkElementFactory(typeof(StackPanel));
            stackpanelFactory.SetValue(StackPanel.OrientationProperty, Orientation.Vertical);
            stackpanelFactory.SetValue(StackPanel.MarginProperty, new Thickness(3));

            FrameworkElementFactory textblockFactory = new FrameworkElementFactory(typeof(TextBlock));
            textblockFactory.SetValue(TextBlock.TextProperty, TorroRex.Localization.VALVARIABasicScreensResource.AdvancedHeader1);
            textblockFactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            stackpanelFactory.AppendChild(textblockFactory);

            FrameworkElementFactory textblockFactory1 = new FrameworkElementFactory(typeof(TextBlock));
            textblockFactory1.SetValue(TextBlock.TextProperty, string.Format("[{0}]", this.CurTmpunit.Name));
            textblockFactory1.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            stackpanelFactory.AppendChild(textblockFactory1);

            headerTemplate.VisualTree = stackpanelFactory;

            bindingConnect = string.Format("[{0}]", 1);
            var valueColumn = new BindingDataColumn(bindingConnect)
            {
                HeaderContentTemplate = headerTemplate,
                CanSorting = false,
                DefaultDataType = DataRow.DoubleType
                ,
                BindingMode = BindingMode.TwoWay
            };
            valueColumn.CellContentHorizontalAlignment = HorizontalAlignment.Right;
            columnList.Add(valueColumn);

            bindingConnect = string.Format("[{0}]", 2);
            valueColumn = new BindingDataColumn(bindingConnect)
            {
                Header = TorroRex.Localization.VALVARIABasicScreensResource.AdvancedHeader2,
                CanSorting = false,
                DefaultDataType = DataRow.DoubleType
                ,
                BindingMode = BindingMode.TwoWay
            };
            valueColumn.CellContentHorizontalAlignment = HorizontalAlignment.Right;
            columnList.Add(valueColumn);

            this.SettingTable = new BindingDataTable(columnList);
            this.SettingTable.ItemsSource = this.SettingRowDatas.DataRecords;

            // Removing before adding keeps the handler attached only once even if BuildTable runs
            // again.
            this.SettingRowDatas.PropertyChanged -= new PropertyChangedEventHandler(SettingTable_PropertyChanged);
            this.SettingRowDatas.PropertyChanged += new PropertyChangedEventHandler(SettingTable_PropertyChanged);
        }

        /// <summary>
        /// Reacts to an edited cell. In the blank last row, a typed name that is already displayed
        /// is cleared and reported, while a known new name becomes a data row filled with the
        /// component defaults and gets a new blank row after it. In other rows, the edited value
        /// cell is restyled bold or italic by comparing it with the default. Senders that are not
        /// records and property names without a digit are ignored.
        /// </summary>
        private void SettingTable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataRecord obj = sender as VALVARIADataRecord;
            if (obj == null || String.IsNullOrEmpty(e.PropertyName))
                return;

            int index = this.GetDataIndexFromString(e.PropertyName);
            if (index < 0)
                return;

            // The name is mapped through ComponentMaps rather than DisplayedGcComponents because,
            // in the blank row, it is not yet in that map.
            int rowIndex = this.SettingRowDatas.DataRecords.IndexOf(obj);
            string strDisplayName = (this.SettingRowDatas.DataRecords[rowIndex][0] as string);
            var strValvariaComponent = this.ComponentMaps.GetValvariaComponentNameByDisplayName(strDisplayName);
            var component = this.ComponentList.FindComponent(strValvariaComponent);
            if (rowIndex == this.SettingRowDatas.DataRecords.Count - 1)
            {
                if (index == 0 && !String.IsNullOrEmpty(strDisplayName))
                {
                    if (this.DisplayedGcComponents.ContainsKey(strDisplayName))
                    {
                        // The duplicate name is cleared first; the message box is queued with
                        // BeginInvoke rather than shown inside this change notification.
                        this.SettingRowDatas.DataRecords[rowIndex][0] = String.Empty;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            MessageBox.Show(String.Format(TorroRex.Localization.VALVARIABasicScreensResource.AdvanceSettingMsg, strDisplayName),
                            TorroRex.Localization.VALVARIABasicScreensResource.AdvancedSettingTilte, MessageBoxButton.OK);
                        }));
                    }
                    else if (component != null)
                    {
                        // Registering the name and appending a new blank row turns this record
                        // into a data row before its values are filled in; rowIndex is no longer
                        // the last row.
                        this.DisplayedGcComponents.Add(strDisplayName, strValvariaComponent);
                        AddBlankRow();

                        // Same fallback as BuildDatas without the stored overrides: a NaN or
                        // sentinel default leaves the cell empty.
                        if (!Double.IsNaN(component.MaxBP) && 
                            Math.Abs(component.MaxBP - dSpecifiedNull) > dTolGap)
                            this.SettingRowDatas.DataRecords[rowIndex][1] = this.CurTmpunit.ConvertSIToThis(component.MaxBP);
                        else
                            this.SettingRowDatas.DataRecords[rowIndex][1] = null;

                        if (!Double.IsNaN(component.StdDeviation) && 
                            Math.Abs(component.StdDeviation - dSpecifiedNull) > dTolGap)
                            this.SettingRowDatas.DataRecords[rowIndex][2] = component.StdDeviation;
                        else
                            this.SettingRowDatas.DataRecords[rowIndex][2] = null;
                    }
                }
            }
            else
            {
                bool valueChanged = false;
                // A cleared (null) cell or an unknown component counts as unchanged; for column 1
                // the NaN check uses the SI default while the comparison uses the converted value.
                if (index == 1 && component != null)
                {
                    double? settingValue = this.SettingRowDatas.DataRecords[rowIndex][index] as double?;
                    if (settingValue != null && settingValue.HasValue &&
                        (Double.IsNaN(component.MaxBP) || Math.Abs(settingValue.Value - this.CurTmpunit.ConvertSIToThis(component.MaxBP)) > this.dTolGap))
                        valueChanged = true;
                }

                if(index == 2 && component != null)
                {
                    double? settingValue = this.SettingRowDatas.DataRecords[rowIndex][index] as double?;
                    if (settingValue != null && settingValue.HasValue &&
                        (Double.IsNaN(component.StdDeviation) || Math.Abs(settingValue.Value - component.StdDeviation) > this.dTolGap))
                        valueChanged = true;

                }

                this.SettingTable.Rows[rowIndex][index].Foreground = Brushes.Blue;
                if (valueChanged)
                {
                    this._isResetEnable = true;
                    this.SettingTable.Rows[rowIndex][index].FontWeight = FontWeights.Bold;
                    this.SettingTable.Rows[rowIndex][index].FontStyle = FontStyles.Normal;
                }
                else
                {
                    this.SettingTable.Rows[rowIndex][index].FontStyle = FontStyles.Italic;
                    this.SettingTable.Rows[rowIndex][index].FontWeight = FontWeights.Normal;
                }
            }

            (this.CommandReset as DelegateCommand<object>).RaiseCanExecuteChanged();
        }

        #endregion

        /// <summary>
        /// Delegates to GCViewModel, cast the same way as in the constructor.
        /// </summary>
        public List<object> GetDisplayGroup()
        {
            return (this.GCViewModel as VALVARIAPureComponentViewModel).GetDisplayGroup();
        }

        /// <summary>
        /// Returns the upper-case component names, not the display names, of every displayed
        /// component, including ones that got no row.
        /// </summary>
        public List<object> GetDisplayItems()
        {
            var result = new List<object>();
            foreach (var item in this.DisplayedGcComponents.Values)
                result.Add(item);

            return result;
        }

        /// <summary>
        /// No customized items are offered for any item type.
        /// </summary>
        public List<object> GetCustomerizedItems(VALVARIAFilterItemType itemType)
        {
            return null;
        }

        /// <summary>
        /// Looked up on every read, so each conversion uses the case's temperature unit at that
        /// moment, while the column header keeps the unit name read at construction.
        /// </summary>
        public IValvariaUnitValue CurTmpunit
        {
            get
            {
                return this.Case.CurrentUnits.GetUnitValueForDimension("Temperature");
            }
        }

        /// <summary>
        /// Resolved from GCViewModel's parent on every read.
        /// </summary>
        public IValvariaCase Case
        {
            get
            {
                return VALVARIAUtility.GetParentCase(this.GCViewModel);
            }
        }

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        public IValvariaComponentList ComponentList
        {
            get
            {
                return this.UnityContainer.Resolve<IValvariaComponentList>();
            }
        }

        public IEnumerable<string> ComponentGroup
        {
            get
            {
                return this.ComponentList.Groups;
            }
        }

        public IValvariaAssay Assay { get; set; }
        public IValvariaViewModel GCViewModel { get; set; }

        /// <summary>
        /// Built on first read from the assay's component data and cached afterwards, so later
        /// changes there are not picked up. Keys are display names and values are upper-case
        /// component names. Names without a display name are skipped, and the first entry per
        /// display name wins.
        /// </summary>
        public Dictionary<string, string> GcComponentsInPureTable
        {
            get
            {
                if(this._GcComponentsInPureTable == null)
                {
                    this._GcComponentsInPureTable = new Dictionary<string, string>();
                    var gcComponents = this.Assay.ComponentData;
                    if (gcComponents != null)
                    {
                        foreach (var p in gcComponents.Properties.PropertyInstances)
                        {
                            string strValvariaComponent = p.Parameter.StringValue.ToUpperInvariant();
                            string strDisplayedComponent = this.ComponentMaps.GetComponentDisplayNameByName(strValvariaComponent);
                            if (!String.IsNullOrEmpty(strValvariaComponent)
                                &&!String.IsNullOrEmpty(strDisplayedComponent)
                                && !this._GcComponentsInPureTable.ContainsKey(strDisplayedComponent)
                                )
                            {
                                this._GcComponentsInPureTable.Add(strDisplayedComponent, strValvariaComponent);
                            }
                        }
                    }
                }

                return this._GcComponentsInPureTable;
            }
        }
        /// <summary>
        /// Maps display name to upper-case component name for every shown component, including ones
        /// filtered out of the rows; it is replaced in BuildDatas and then changed by adding and
        /// deleting rows.
        /// </summary>
        public Dictionary<string, string> DisplayedGcComponents { get; set; }
        /// <summary>
        /// Created on first use from the same container.
        /// </summary>
        public VALVARIAComponentMap ComponentMaps
        {
            get
            {
                if (this._componentMaps == null)
                    this._componentMaps = new VALVARIAComponentMap(this.UnityContainer);
                return this._componentMaps;
            }
        }
    }
}
