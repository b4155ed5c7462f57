/*
 * Keeps a two-column grid of pure components in step with TemplateContainer. The grid has a
 * tri-state "select all" checkbox column and a read-only name column. BuildData clears RawData and
 * refills it with one record per entry of TemplateContainer.PureComponent, pairing each with its
 * PureComponentSelected flag. After that, ticking a row, clicking the header checkbox, or running
 * the PureUp and PureDown commands changes both RawData and the container lists together.
 * RawData_PropertyChanged recomputes the header state, copies the row flags back into
 * PureComponentSelected, and asks the grandparent's children to refresh row numbers. Changing the
 * unit basis rebuilds the whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BelneLia.TorroRex.AssayCalculator;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAPureComponentDefineViewModel : VALVARIAAssayReportBaseViewModel
    {
        #region Fields

        /// <summary>
        /// Position of the component name in each record's DataColumns, and the "[1]" binding path
        /// of the name column.
        /// </summary>
        private int _pureCompIndex = 1;
        /// <summary>
        /// Position of the selection flag in each record's DataColumns, and the "[0]" binding path
        /// of the checkbox column; BuildTable adds that flag first so it lands here.
        /// </summary>
        private int _isCheckedIndex = 0;
        private VALVARIADataColumnWithSetting _checkCol = null;
        /// <summary>
        /// BuildTable clears and refills this same instance rather than replacing it, so the
        /// PropertyChanged subscription made in the constructor stays attached.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;
       

        #endregion

        #region Construct

        public VALVARIAPureComponentDefineViewModel()
        {
            // VALVARIASetWholeCrudeControl switches on this exact string to hand this view model
            // to the pure-component grid. Renaming it leaves that grid without a view model.
            Type = "VALVARIAMoleculeDefineViewModel";
            // The setter of RawData does not move this subscription, so only the collection
            // created by the field initializer is watched.
            RawData.PropertyChanged += RawData_PropertyChanged;
        }


        //显示行号
        void RawData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // "Item[]" is the indexer-wide notification, not a single column change, so it carries
            // no column index to act on.
            if (e.PropertyName == "Item[]")
                return;

            VALVARIADataRecord record = sender as VALVARIADataRecord;
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record != null && index >= 0)//属性改变
            {
                // A change to the selection flag recomputes the header checkbox from every row.
                // Rows true, false, true stop the loop at the second row with one checked and one
                // unchecked, giving null (indeterminate). All true gives true. No true rows,
                // including no rows, gives false.
                if (index == _isCheckedIndex)
                {
                    int checkednum = 0;
                    int unCheckedNum = 0;
                    foreach (VALVARIADataRecord data in RawData.DataRecords)
                    {
                        if (data.DataColumns.Count > 0)
                        {
                            bool? status = data.DataColumns[_isCheckedIndex] as bool?;
                            if (!status.HasValue)
                            {
                                if (CheckCol != null)
                                {
                                    CheckCol.IsChecked = null;
                                }
                                break;
                            }
                            else if (status.Value)
                            {
                                checkednum++;
                            }
                            else if (!status.Value)
                            {
                                unCheckedNum++;
                            }
                            // Once both a checked and an unchecked row are seen, the result must
                            // be indeterminate, so the remaining rows need not be read.
                            if (checkednum > 0 && unCheckedNum > 0)
                            {
                                break;
                            }

                        }
                    }
                    if (checkednum == 0)
                    { if (CheckCol != null) CheckCol.IsChecked = false; }
                    else if (unCheckedNum == 0)
                    { if (CheckCol != null) CheckCol.IsChecked = true; }
                    else
                    { if (CheckCol != null) CheckCol.IsChecked =null; }
                }

                // Any column change, not only the flag, copies the current row flags back into
                // TemplateContainer.
                UpdateTemplateContainer();

                // Goes two levels up and sends "RefreshRowNumber" to each child there, so sibling
                // grids renumber too.
                foreach (IValvariaViewModel viewmodel in Parent.Parent.Children)
                    viewmodel.RunCommand("RefreshRowNumber", null);
            }
        }

        /// <summary>
        /// Setting this moves the IsChecked listener from the old column to the new one. Each
        /// rebuild in CreateBindingFields therefore leaves only the current header column driving
        /// the rows.
        /// </summary>
        private VALVARIADataColumnWithSetting CheckCol
        {
            get { return _checkCol; }
            set
            {
                if (_checkCol != null)
                    _checkCol.PropertyChanged -= Checkcol_PropertyChanged;
                if (value != null)
                    value.PropertyChanged += Checkcol_PropertyChanged;
                _checkCol = value;
            }
        }

        private void Checkcol_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsChecked matters here; width or other column setting changes are ignored.
            if (e.PropertyName.Equals("IsChecked"))
            {

                VALVARIADataColumnWithSetting col = sender as VALVARIADataColumnWithSetting;
                if (col != null)
                {
                    // True or false is pushed to the flag of every non-empty record. Null
                    // (indeterminate) leaves the rows as they are, because null is only the
                    // summary of a mixed state.
                    if (col.IsChecked.HasValue && col.IsChecked.Value)
                    {
                        foreach (VALVARIADataRecord record in RawData.DataRecords)
                        {
                            if (record.DataColumns.Count > 0)
                                record.DataColumns[_isCheckedIndex] = true;
                        }
                    }
                    else if (col.IsChecked.HasValue && !col.IsChecked.Value)
                    {
                        foreach (VALVARIADataRecord record in RawData.DataRecords)
                        {
                            if (record.DataColumns.Count > 0)
                                record.DataColumns[_isCheckedIndex] = false;
                        }
                    }

                    UpdateTemplateContainer();
                }
            }
          
        }
        private void UpdateTemplateContainer()
        {
            // With no records there is nothing to copy, so PureComponentSelected keeps its old
            // list rather than being emptied.
            if (RawData == null || RawData.DataRecords.Count == 0)
                return;
            List<bool> lst = new List<bool>();
            
            foreach (var r in RawData.DataRecords)
            {
                // Rows whose flag is not a bool are skipped. The resulting list can then be
                // shorter than PureComponent, which shifts later flags onto the wrong components.
                bool? check = r[_isCheckedIndex] as bool?;
                if (check.HasValue)
                {
                    lst.Add(check.Value);
                }
            }

            // Replaces the list instead of editing it in place, so whatever TemplateContainer does
            // on assignment runs each time.
            TemplateContainer.PureComponentSelected = lst;
        }
        #endregion

        #region Properties


        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }


        public DataTable Table
        {
            get { return _table; }
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        #endregion

        #region IValvariaViewModel Members


        public override void BuildData()
        {
            // Assigning Table raises PropertyChanged("Table"), which makes the grid rebind to the
            // new columns and rows.
            Table = BuildBindingData();
        }

        private DataTable BuildBindingData()
        {
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            BuildTable(table);
            return table;
        }

        private void BuildTable(BindingDataTable table)
        {
            // With no component list there are no rows to show. RawData keeps its previous records
            // and the new table has no ItemsSource.
            if (TemplateContainer.PureComponent == null)
                return;
            RawData.Clear();
            for (int i = 0; i < TemplateContainer.PureComponent.Count; ++i)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                // Indexes PureComponentSelected by the same i as PureComponent, so that list must
                // be at least as long. The flag goes in first to sit at _isCheckedIndex 0, then
                // the name at _pureCompIndex 1.
                record.DataColumns.Add(TemplateContainer.PureComponentSelected[i]);
                record.DataColumns.Add(TemplateContainer.PureComponent[i]);
                RawData.DataRecords.Add(record);
            }
            // The grid binds directly to RawData.DataRecords, so later edits to that list, as in
            // PureUp and PureDown, show in the grid.
            table.ItemsSource = RawData.DataRecords;
        }

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> lst = new List<BindingDataColumn>();

            // The binding path "[0]" reads and writes element 0 of each record's DataColumns.
            VALVARIADataColumnWithSetting chdatacol = new VALVARIADataColumnWithSetting("[" + _isCheckedIndex + "]");
            chdatacol.DefaultDataType = DataRow.BooleanType;
            chdatacol.Width = 50;
            chdatacol.IsReadOnly = false;
            // The header starts from the container's stored flags, not from RawData, because this
            // runs before BuildTable fills the records.
            chdatacol.IsChecked = CheckColStatus();
            chdatacol.CellContentHorizontalAlignment = HorizontalAlignment.Center;
            chdatacol.Visibility = Visibility.Visible;
            chdatacol.BindingMode = BindingMode.TwoWay;
            // Going through the property moves the IsChecked listener onto this new column.
            CheckCol = chdatacol;
            lst.Add(CheckCol);

            // PureComponentBasis is stored in its engineering form and turned into the UI string
            // for the column's unit tag. SetPropertyUnit does the reverse.
            string currentunit = TemplateContainer.GetUIStrFromEngPureCompBasis(TemplateContainer.PureComponentBasis);
            VALVARIADataTag UomTag = new VALVARIADataTag
            {
                DataType = VALVARIADataColumnType.Property,
                PropertyParameter = new VALVARIAPropertyParameter() { PropertyName = "PureComponentUnit", UnitValue = currentunit },
                CustomizedObject = "PureComponent"
            };

            // Read-only name column bound to "[1]"; sorting is off, because row order is
            // meaningful and is changed only through PureUp and PureDown.
            VALVARIADataColumnWithSetting componentColumn = new VALVARIADataColumnWithSetting("[" + _pureCompIndex + "]");
            componentColumn.Header = VALVARIABasicScreensResource.Text_ColumnHeaderPureComponents;
            componentColumn.DefaultDataType = DataRow.StringType;
            componentColumn.Width = 200;
            componentColumn.CanSorting = false;
            componentColumn.BindingMode = BindingMode.TwoWay;
            componentColumn.IsReadOnly = true;
            componentColumn.Tag = UomTag;

            lst.Add(componentColumn);
            return lst;
        }

        /// <summary>
        /// Same tri-state rule as RawData_PropertyChanged, applied to
        /// TemplateContainer.PureComponentSelected. true, true gives true; true, false gives null;
        /// an empty list gives false.
        /// </summary>
        private bool? CheckColStatus()
        {
            int checkednum = 0;
            int unCheckedNum = 0;
            foreach (var item in TemplateContainer.PureComponentSelected)
            {
                if (item)
                {
                    checkednum++;
                }
                else if (!item)
                {
                    unCheckedNum++;
                }
                if (checkednum > 0 && unCheckedNum > 0)
                {
                    break;
                }
            }
            if (checkednum == 0)
                return false;
            else if (unCheckedNum == 0)
                return true;
            else
                return null;
        }

        public override void RunCommand(string commandname, object args)
        {
            if (String.IsNullOrEmpty(commandname))
                return;
            // This is null unless args is a VALVARIACommandGeneralResult. "IsDuplicateProperty"
            // dereferences it, so its callers must pass one.
            var availableargs = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
                // Sets Result to whether the proposed name is already a pure component. A null or
                // empty name leaves Result as the caller set it.
                case "IsDuplicateProperty":
                    string proposePropName = availableargs.Parameter as string;
                    if (!String.IsNullOrEmpty(proposePropName))
                    {
                        availableargs.Result = TemplateContainer.PureComponent.Contains(proposePropName);
                    }
                    break;
                case "PureUp":
                    PureUp(args);
                    break;
                case "PureDown":
                    PureDown(args);
                    break;
                // args is the UI form of the basis string; SetPropertyUnit converts it and
                // rebuilds the whole table.
                case "ChangePureComponentUnit":
                    string pureUnit = args as string;
                    if (args != null)
                    {
                        SetPropertyUnit(pureUnit);
                    }
                    break;
            }
        }

        private void SetPropertyUnit(string pureCompBasis)
        {
            TemplateContainer.PureComponentBasis = TemplateContainer.GetEngPureCompBasisFromUI(pureCompBasis);
            // Rebuilds columns and rows so the name column's unit tag shows the new basis; this
            // also replaces CheckCol.
            BuildData();
        }

        /// <summary>
        /// args must be the ascending row list from GetSelectedPureRowsIndexes.
        /// </summary>
        void PureDown(object args)
        {
            List<int> RowsIndexes = args as List<int>;
            if (RowsIndexes == null || RowsIndexes.Count == 0)
                return;
            // If the last row is selected, nothing moves, so a block is never split at the bottom.
            if (RowsIndexes.Contains(RawData.DataRecords.Count - 1))
                return;
            // Works from the highest index down, so adjacent selected rows move as a block. For
            // rows 1 and 2 of A, B, C, D, moving 2 first gives A, B, D, C, then moving 1 gives A,
            // D, B, C.
            for (int i = RowsIndexes.Count - 1; i >= 0; i--)
            {
                //只是实现了TemplateContainer跟随记录变化
                string currentPure = TemplateContainer.PureComponent[RowsIndexes[i]];
                bool currentSelect = TemplateContainer.PureComponentSelected[RowsIndexes[i]];
                TemplateContainer.PureComponent[RowsIndexes[i]] = TemplateContainer.PureComponent[RowsIndexes[i] + 1];
                TemplateContainer.PureComponentSelected[RowsIndexes[i]] = TemplateContainer.PureComponentSelected[RowsIndexes[i] + 1];
                TemplateContainer.PureComponent[RowsIndexes[i] + 1] = currentPure;
                TemplateContainer.PureComponentSelected[RowsIndexes[i] + 1] = currentSelect;

                // Moving the lower neighbour up one place is the same swap on RawData. This keeps
                // the records in line with the two container lists.
                VALVARIADataRecord temp = RawData.DataRecords[RowsIndexes[i] + 1];
                RawData.DataRecords.RemoveAt(RowsIndexes[i] + 1);
                RawData.DataRecords.Insert(RowsIndexes[i], temp);
            }
        }

        /// <summary>
        /// Mirror of PureDown. It returns if row 0 is selected and works from the lowest index up.
        /// For rows 1 and 2 of A, B, C, D, the steps give B, A, C, D and then B, C, A, D.
        /// </summary>
        void PureUp(object args)
        {
            List<int> RowsIndexes = args as List<int>;
            if (RowsIndexes == null || RowsIndexes.Count == 0)
                return;
            if (RowsIndexes.Contains(0))
                return;
            for (int i = 0; i < RowsIndexes.Count; i++)
            {
                string currentPure = TemplateContainer.PureComponent[RowsIndexes[i]];
                bool currentSelect = TemplateContainer.PureComponentSelected[RowsIndexes[i]];
                TemplateContainer.PureComponent[RowsIndexes[i]] = TemplateContainer.PureComponent[RowsIndexes[i] - 1];
                TemplateContainer.PureComponentSelected[RowsIndexes[i]] = TemplateContainer.PureComponentSelected[RowsIndexes[i] - 1];
                TemplateContainer.PureComponent[RowsIndexes[i] - 1] = currentPure;
                TemplateContainer.PureComponentSelected[RowsIndexes[i] - 1] = currentSelect;

                // Moves the upper neighbour down one place, the same swap as on the container
                // lists.
                VALVARIADataRecord temp = RawData.DataRecords[RowsIndexes[i] - 1];
                RawData.DataRecords.RemoveAt(RowsIndexes[i] - 1);
                RawData.DataRecords.Insert(RowsIndexes[i], temp);
            }
        }

        #endregion
    }
}
