/*
 * Backs the select-assay wizard step: it lists the case's normal, non-overwritten assays as rows
 * with a tick box and keeps the header check box in step with the row ticks. BuildData clears and
 * refills the sorted name list, builds a tick column and a name column, and adds one record per
 * name to RawData. It then publishes the result through Table, which the grid binds to. Row tick
 * changes and header check changes each run RaiseGenerateReportCommand on the sibling
 * VALVARIAGenerateReportViewModel. Importing a template replaces the parent's data object and
 * rebuilds steps of other types, and GetAssayNameList returns the ticked names.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using Microsoft.Win32;
    using Microsoft.Practices.Composite.Presentation.Commands;
    using Microsoft.Practices.Unity;
    using System.Windows;
    using System.Windows.Data;
    using BelneLia.TorroRex.GridControls;
    using BelneLia.TorroRex.GridControls.Bindings;
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;

    public class VALVARIASelectAssayViewModel : VALVARIAAssayReportBaseViewModel
    {
        #region Fields

        /// <summary>
        /// One record per listed assay, holding the tick at _isCheckedIndex and the name at
        /// _assayNameIndex; the grid's rows are these records.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();

        private IValvariaUnitTable _unitTable;

        private List<string> _assayNameList = new List<string>();

        /// <summary>
        /// These positions must match the order in which BuildTable adds values, tick first and
        /// then name, and the binding paths built from them, "[0]" and "[1]".
        /// </summary>
        private int _assayNameIndex = 1;

        private int _isCheckedIndex = 0;

        private DataTable _table = null;

        private DelegateCommand<object> _importTemplateCommand = null;

        /// <summary>
        /// The tick column whose header check box mirrors the row ticks; it is set only through
        /// CheckCol, so its change handler moves with it.
        /// </summary>
        private VALVARIADataColumnWithSetting _checkCol = null;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VALVARIASelectAssayViewModel"/> class.
        /// </summary>
        public VALVARIASelectAssayViewModel()
        {
            this.ImportTemplateCommand = new DelegateCommand<object>(this.ExecuteImportTemplateCommand,
                this.CanExecuteImportTemplateCommand);
            this.Type = "VALVARIASelectAssayViewModel";
            this.TextStepTitle = VALVARIABasicScreensResource.TextSelectAssayStepTitle;
            this.WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForSelectAssayStep;

            // Row edits reach RawData_PropertyChanged through this subscription, which keeps the
            // header check box and the report step up to date.
            this.RawData.PropertyChanged += RawData_PropertyChanged;
        }
        #endregion

        #region Properties

        ///<summary>
        /// Gets or sets the assay table.
        ///</summary>
        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                // Raising "Table" lets the grid, bound to ViewModel.Table, pick up a rebuilt
                // table.
                this.OnPropertyChanged("Table");
            }
        }

        /// <summary>
        /// Determines whether [can execute import template command] [the specified arg].
        /// </summary>
        /// <param name="arg">The arg.</param>
        /// <returns>
        /// <c>true</c> if this instance [can execute import template command] the specified arg; otherwise, <c>false</c>.
        /// </returns>
        private bool CanExecuteImportTemplateCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Executes the import template command.
        /// </summary>
        /// <param name="obj">The object.</param>
        private void ExecuteImportTemplateCommand(object obj)
        {
            var ofd = new OpenFileDialog();
            ofd.Filter = "(*.json)|*.json";
            var result = ofd.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true, meaning the user
            // confirmed a file, goes on.
            if (result.HasValue && result.Value)
            {
                var template = new VALVARIAAssayReportContainer();
                // The template is passed by ref, so the call may replace it; on failure the method
                // returns before the parent or any step is touched.
                bool isSucceed = template.GetFinalProperTemplateContainer(this.ValvariaCase, ref template, ofd.FileName, this._container, Path.GetFileName(ofd.FileName), true);
                if (isSucceed)
                    System.Windows.MessageBox.Show(VALVARIABasicScreensResource.Message_ImportSucceeded, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                else
                {
                    return;
                }

                // The parent takes the imported template as its data object, then every child of
                // another type rebuilds its data from it; steps of this type are skipped, so this
                // list stays as it is.
                if (this.Parent != null)
                    this.Parent.SetDataObject(template);
                foreach (var v in this.Parent.Children)
                {
                    if (v.Type == "VALVARIASelectAssayViewModel") continue;
                    v.BuildData();
                }
            }
        }
        public IValvariaUnitTable UnitTable
        {
            get
            {
                // Resolved from the Unity container on each read.
                return this.UnityContainer.Resolve<IValvariaUnitTable>();
            }
            set { _unitTable = value; }
        } // End of UnitTable

        public DelegateCommand<object> ImportTemplateCommand
        {
            get { return _importTemplateCommand; }

            set { _importTemplateCommand = value; }
        }

        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            set
            {
                _rawData = value;
                this.OnPropertyChanged("RawData");
            }
        }

        public List<string> AssayNameList
        {
            get
            {
                if (_assayNameList == null)
                {
                    this.Initialize();
                }
                return _assayNameList;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Appends the names of assays whose status is Normal and whose OverWriteType is -1,
        /// keeping duplicates, then sorts them with the default string comparer; nothing is added
        /// when the case has no assays.
        /// </summary>
        private void Initialize()
        {
            if (this.ValvariaCase.Assays != null && this.ValvariaCase.Assays.Count() != 0)
            {
                // Get assay name
                foreach (var assay in ValvariaCase.Assays)
                {
                    if (assay.Description.Status == ValvariaAssayStatus.Normal && assay.OverWriteType == -1)
                    {
                        _assayNameList.Add(assay.Name);
                    }
                }
                _assayNameList.Sort();
            }
        }

        /// <summary>
        /// Builds the binding data.
        /// </summary>
        /// <returns></returns>
        private BelneLia.TorroRex.GridControls.DataTable BuildBindingData()
        {
            // Columns come from CreateBindingFields and rows from BuildTable, which points the
            // table's ItemsSource at RawData's records.
            var assayTable = new BindingDataTable(CreateBindingFields());

            BuildTable(assayTable);
            return assayTable;
        }

        /// <summary>
        /// Creates the binding fields.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            var dataColumns = new List<BindingDataColumn>();

            // Create assay checked field
            var assayChecked = new VALVARIADataColumnWithSetting("[" + _isCheckedIndex.ToString() + "]")
                                       {
                                           DefaultDataType = DataRow.BooleanType,
                                           Width = 60,
                                           IsReadOnly = false,
                                           IsChecked = false,
                                           Visibility = Visibility.Visible,
                                           CellContentHorizontalAlignment = HorizontalAlignment.Center,
                                           BindingMode = BindingMode.TwoWay,
                                       };
            // Assigning through CheckCol moves the IsChecked handler from the previous table's
            // tick column to this one.
            CheckCol = assayChecked;
            dataColumns.Add(assayChecked);
            //Create name field
            var assayName = new VALVARIADataColumnWithSetting("[" + _assayNameIndex.ToString() + "]")
            {
                Header = VALVARIABasicScreensResource.TextVALVARIAAssayNameColumn,
                DefaultDataType = DataRow.StringType,
                Width = 200,
                CanSorting = false,
                BindingMode = BindingMode.TwoWay,
                CellContentHorizontalAlignment = HorizontalAlignment.Left,
                IsReadOnly = true
            };
            dataColumns.Add(assayName);
            return dataColumns;
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // "Item[]" is ignored; other names are parsed into a column index, and only a change
            // to the tick column recomputes the header.
            if (e.PropertyName == "Item[]")
                return;
            var dataRow = sender as VALVARIADataRecord;
            var columnIndex = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (dataRow != null && columnIndex >= 0)
            {
                if (columnIndex == this._isCheckedIndex)
                {
                    // Check IsChecked column
                    int checkedCount = 0;
                    int unCheckedCount = 0;
                    bool hasNullTick = false;
                    // Scans until the outcome is known: a missing tick sets the header to null at
                    // once, and seeing both a ticked and an unticked row is enough for the mixed
                    // state. Records with no columns are skipped. For ticks true, false, true, the
                    // loop stops at the second row with one of each.
                    foreach (var dataItem in RawData.DataRecords)
                    {
                        if (dataItem.DataColumns.Count > 0)
                        {
                            // Add check null , because at the beginning , to load the dataviewmodel , it may have no data , will occur error , here do fake check box of header to null
                            var tick = (dataItem.DataColumns[this._isCheckedIndex] as bool?);
                            if (!tick.HasValue)
                            {
                                if (CheckCol != null)
                                {
                                    CheckCol.IsChecked = null;
                                }
                                hasNullTick = true;
                                break;
                            }
                            if (tick.Value)
                            {
                                checkedCount++;
                            }
                            else if (!tick.Value)
                            {
                                unCheckedCount++;
                            }

                            if (checkedCount > 0 && unCheckedCount > 0)
                            {
                                break;
                            }
                        }
                    }
                    // A null tick leaves the header null.
                    if (hasNullTick)
                    {
                    }
                    else if (checkedCount == 0)
                    {
                        // Reached when no row is ticked, which is also the case with no records,
                        // so an empty table shows an unticked header.
                        if (CheckCol != null)
                        {
                            CheckCol.IsChecked = false;
                        }
                    }
                    else if (unCheckedCount == 0)
                    {
                        if (CheckCol != null)
                        {
                            CheckCol.IsChecked = true;
                        }
                    }
                    else
                    {
                        // Both states were seen, so the header shows the indeterminate null.
                        if (CheckCol != null)
                        {
                            CheckCol.IsChecked = null;
                        }
                    }

                    // Update the next step
                    var next = this.Parent.GetChildByType("VALVARIAGenerateReportViewModel");
                    // Only a sibling of type VALVARIAGenerateReportViewModel is told; without one,
                    // nothing else happens.
                    if (next != null)
                        next.RunCommand("RaiseGenerateReportCommand", null);
                }
            }
        }
        private void BuildTable(BindingDataTable table)
        {
            if (AssayNameList == null)
                return;

            // Clearing first means a rebuild replaces every row; each new record starts unticked
            // with false, then the name, matching the two column indexes.
            this.RawData.Clear();
            foreach (var assayname in AssayNameList)
            {
                var dataItem = new VALVARIADataRecord();
                dataItem.DataColumns.Add(false);
                dataItem.DataColumns.Add(assayname);
                this.RawData.DataRecords.Add(dataItem);
            }
            // Initialize table.
            table.ItemsSource = this.RawData.DataRecords;
        }

        public override void BuildData()
        {
            // The list is cleared before Initialize because Initialize appends; the new Table
            // replaces the old one and raises its change.
            AssayNameList.Clear();
            this.Initialize();
            this.Table = BuildBindingData();
        }

        private VALVARIADataColumnWithSetting CheckCol
        {
            get { return _checkCol; }
            set
            {
                // Unsubscribing the old column first keeps a replaced table's header from still
                // writing ticks into RawData.
                if (_checkCol != null)
                    _checkCol.PropertyChanged -= Checkcol_PropertyChanged;
                if (value != null)
                {
                    value.PropertyChanged += Checkcol_PropertyChanged;
                }
                _checkCol = value;
            }
        }

        void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsChecked"))
            {
                var newColumn = sender as VALVARIADataColumnWithSetting;
                if (newColumn != null)
                {
                    // Check all
                    if (newColumn.IsChecked.HasValue && newColumn.IsChecked.Value)
                    {
                        foreach (var item in this.RawData.DataRecords)
                        {
                            if (item.DataColumns.Count > 0)
                                item.DataColumns[this._isCheckedIndex] = true;
                        }
                    }
                    else if (newColumn.IsChecked.HasValue && !newColumn.IsChecked.Value)
                    {
                        foreach (var item in this.RawData.DataRecords)
                        {
                            if (item.DataColumns.Count > 0)
                                item.DataColumns[this._isCheckedIndex] = false;
                        }
                    }

                    // Update the next step
                    var next = this.Parent.GetChildByType("VALVARIAGenerateReportViewModel");
                    if (next != null)
                        next.RunCommand("RaiseGenerateReportCommand", null);
                }
            }
        }

        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // Only clicks for this step's type are handled. Cancel asks the parent wizard to close
            // if the parent is a VALVARIAWizardViewModel, and Create and other buttons do nothing
            // here.
            if (!string.Equals(e.CurrentStepVMType, this.Type))
                return;

            var wizVM = this.Parent as VALVARIAWizardViewModel;
            switch (e.ClickedButton)
            {
                case VALVARIAWizardButton.Cancel:
                    if (wizVM != null)
                    {
                        wizVM.RaiseCloseWizard(e.ClickedButton);
                    }
                    break;
                case VALVARIAWizardButton.Create:
                    break;
                default:
                    break;
            }
        }

        public override void RunCommand(string commandname, object args)
        {
            // A null or empty command name is ignored.
            if (string.IsNullOrEmpty(commandname))
                return;

            var crArgs = args as VALVARIACommandGeneralResult;

            switch (commandname)
            {
                // Collects the ticked, non-empty assay names in table order. args must be a
                // VALVARIACommandGeneralResult to receive them; unknown command names are ignored.
                case "GetAssayNameList":
                    var lstAssayName = new List<string>();
                    foreach (var record in this.RawData.DataRecords)
                    {
                        // A value that isn't a bool reads as null and isn't counted. For rows
                        // (true, "A"), (false, "B") and (true, ""), the result is ["A"].
                        var isChecked = record[this._isCheckedIndex] as bool?;
                        var assayName = record[this._assayNameIndex] as string;
                        if (!string.IsNullOrEmpty(assayName) && isChecked.HasValue && isChecked.Value)
                            lstAssayName.Add(assayName);
                    }
                    crArgs.Result = lstAssayName;
                    break;
            }
        }
        #endregion
    }
}
