/*
 * Builds and formats an editable one-row grid of the assay's viscosity parameters taken from
 * Assay.MolChar.ListViscosity. Each parameter becomes a value column bound by an indexed path such
 * as "[2].MCParamValue", preceded by a "[2].RegressImage" column when regression is enabled;
 * RawData holds the row and is the table's ItemsSource. BuildData detaches change handlers,
 * rebuilds the table, runs the formatting passes and reattaches handlers, after which any cell
 * property change or collection change raises an input-changed event. The formatting passes map
 * each column back to its parameter through GetInnerIndex, and CanBuildData skips rebuilds caused
 * by one other view model.
 */
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BelneLia.TorroRex.BasicScreens
{
    public class ViscosityGridControlViewModel : TabPartGridControlViewModelBasis
    {

        #region Constructor

        public ViscosityGridControlViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        : base(container, eventAggregator)
        {
            // Identifies this view model by a string; CanBuildData below filters on the same kind
            // of string from the sender.
            Type = "ViscosityGridControlViewModel";
        }

        /// <summary>
        /// Outer collection is the grid's rows and inner is the cells of one row; each successful
        /// build leaves exactly one row.
        /// </summary>
        public ObservableCollection<ObservableCollection<MCParamBaseCellValue>> RawData = new ObservableCollection<ObservableCollection<MCParamBaseCellValue>>();

        public override void BuildData()
        {
            // Handlers come off before the rebuild so the Clear and Add inside
            // BuildBindingDataTable raise no input-changed events, and so repeated BuildData calls
            // do not stack duplicate subscriptions.
            RawData.CollectionChanged -= RawData_CollectionChanged;
            foreach (ObservableCollection<MCParamBaseCellValue> row in RawData)
            {
                row.CollectionChanged -= RawData_CollectionChanged;
                foreach (MCParamBaseCellValue item in row)
                {
                    item.PropertyChanged -= item_PropertyChanged;
                }
            }
            Table = BuildBindingDataTable();
            FormatViscosityTable();
            // Reattached to whatever RawData now holds; if the build returned early, RawData was
            // not cleared and the old rows are hooked up again.
            foreach (ObservableCollection<MCParamBaseCellValue> row in RawData)
            {
                foreach (MCParamBaseCellValue item in row)
                {
                    item.PropertyChanged += item_PropertyChanged;
                }
                row.CollectionChanged += RawData_CollectionChanged;
            }
            RawData.CollectionChanged += RawData_CollectionChanged;

        }

        /// <summary>
        /// Any cell property change, including edits through the two-way value columns, counts as
        /// an input change.
        /// </summary>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaiseInputChangedEvent(null);
        }

        private void RawData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaiseInputChangedEvent(null);
        }




        private BindingDataTable BuildBindingDataTable()
        {
            // Missing viscosity data gives a null table, which FormatViscosityTable then skips.
            if (Assay == null || Assay.MolChar == null || Assay.MolChar.ListViscosity == null)
                return null;

            RawData.Clear();
            ObservableCollection<MCParamBaseCellValue> rowItem =
                    new ObservableCollection<MCParamBaseCellValue>();

            // Null entries are skipped, so cell indexes count only non-null parameters: [a, null,
            // b] gives cell 0 = a and cell 1 = b.
            Assay.MolChar.ListViscosity.ForEach(vis =>
            {
                if (vis != null)
                    rowItem.Add(new MCParamBaseCellValue(vis));
            });
            RawData.Add(rowItem);
            BindingDataTable table =
                new BindingDataTable(CreateBindingFields(rowItem));
            // ItemsSource is RawData itself, so the table's rows follow the collection whose
            // changes BuildData watches.
            table.ItemsSource = RawData;

            return table;
        }


        /// <summary>
        /// Column paths are "[i].Property", i being the cell's position in the row, which
        /// GetInnerIndex later parses back; three parameters give three columns without regression
        /// and six with it.
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields(ObservableCollection<MCParamBaseCellValue> rowItem)
        {
            List<BindingDataColumn> bindings = new List<BindingDataColumn>();
            string columnName = string.Empty;
            for (int i = 0; i < rowItem.Count; i++)
            {
                #region row type MCParamBaseCellValue property
                // With regression the image column spans two header cells and carries the
                // parameter name, so the value column beside it has an empty header.
                if (IsRegressionEnabled)
                {
                    //Column Regress.

                    columnName = string.Format("[{0}].{1}", i, "RegressImage");
                    BindingDataColumn column =
                        new BindingDataColumn(columnName)
                        {
                            Header = rowItem[i].MCParamName,
                            Width = 20,
                            BindingMode = System.Windows.Data.BindingMode.OneWay,
                            HeaderColumnSpan = 2,
                            CanSorting = false,
                            IsReadOnly = true
                        };
                    
                    bindings.Add(column);

                    //Column Value.
                    columnName = string.Format("[{0}].{1}", i, "MCParamValue");
                    BindingDataColumn value =
                        new BindingDataColumn(columnName)
                        {
                            Header = string.Empty,
                            DefaultDataType = DataRow.DoubleType,
                            Width = 100,
                            BindingMode = System.Windows.Data.BindingMode.TwoWay,
                            CanSorting = false,
                            IsReadOnly = false
                        };
                    bindings.Add(value);
                }
                else
                {
                    // Without regression the value column carries the parameter name itself.
                    columnName = string.Format("[{0}].{1}", i, "MCParamValue");
                    BindingDataColumn column =
                        new BindingDataColumn(columnName)
                        {
                            Header = rowItem[i].MCParamName,
                            DefaultDataType = DataRow.DoubleType,
                            Width = 100,
                            BindingMode = System.Windows.Data.BindingMode.TwoWay,
                            CanSorting = false,
                            IsReadOnly = false
                        };
                    bindings.Add(column);
                }
                #endregion
            }
            return bindings;
        }

        private void FormatViscosityTable()
        {
            // Guards cover a failed build; the passes below assume table rows that line up with
            // RawData rows.
            if (Table == null) return;
            if (Table.Rows == null) return;
            if (RawData == null) return;

            SetRowBackGround();
            SetRegressStatusPrefixImage();
            SetCellValueFontStyle();
            SetCellValidationBackground();
            SetCellToolTips();
            // Header renaming reads headers only, while the cell passes above read binding paths,
            // so its place in the sequence does not change their result.
            SetInnerC_parameterNameToK0();
        }

        private void SetRowBackGround()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                DataRow row = Table.Rows[i];
                row.Background = Brushes.White;
            }
        }

        /// <summary>
        /// Only RegressImage columns are touched. Image and editability require regression to be
        /// enabled and the assay to have viscosity input data under the resolved unit table;
        /// otherwise the cell shows no image and is read-only.
        /// </summary>
        private void SetRegressStatusPrefixImage()
        {
            IValvariaUnitTable valvariaUnitTableObj = UnityContainer.Resolve<IValvariaUnitTable>();
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    BindingDataColumn dataColumn = Table.Columns[j] as BindingDataColumn;
                    string bindingPath = dataColumn.BindingPath;

                    int? r_index = GetInnerIndex(bindingPath);
                    if (r_index == null)
                        continue;

                    if (!string.IsNullOrEmpty(bindingPath) && bindingPath.EndsWith("RegressImage"))
                    {
                        MCParamBaseCellValue mcParamBase = RawData[i][r_index.Value];
                        DataRow currentRow = Table.Rows[i];
                        IDataCell currentCell = currentRow[j];
                        if (IsRegressionEnabled && AFAMMCDataPointsAndRegresseParameterCheck.HasViscosityInputData(this.Assay, valvariaUnitTableObj))
                        {

                            // The image reflects the parameter's MCToBeRegressed flag.
                            currentCell.PrefixImage = RegressImageHelper.GetRegressImageSourceByBool(mcParamBase.MCToBeRegressed);
                            currentCell.IsReadOnly = false;
                        }
                        else
                        {
                            currentCell.PrefixImage = null;
                            currentCell.IsReadOnly = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Value cells get their style from the parameter status and are right-aligned.
        /// </summary>
        private void SetCellValueFontStyle()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    BindingDataColumn dataColumn = Table.Columns[j] as BindingDataColumn;
                    string bindingPath = dataColumn.BindingPath;
                    int? r_index = GetInnerIndex(bindingPath);
                    if (r_index == null)
                        continue;

                    if (!string.IsNullOrEmpty(bindingPath) && bindingPath.EndsWith("MCParamValue"))
                    {
                        MCParamBaseCellValue mcParamBase = RawData[i][r_index.Value];
                        DataRow currentRow = Table.Rows[i];
                        IDataCell currentCell = currentRow[j];
                        CellStyleHelper.SetCellStyle(mcParamBase.MCParamStatus, currentCell);
                        currentCell.ContentHorizontalAlignment = System.Windows.HorizontalAlignment.Right;
                    }
                }
            }
        }

        private void SetCellValidationBackground()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    BindingDataColumn dataColumn = Table.Columns[j] as BindingDataColumn;
                    string bindingPath = dataColumn.BindingPath;
                    int? r_index = GetInnerIndex(bindingPath);
                    if (r_index == null)
                        continue;

                    if (!string.IsNullOrEmpty(bindingPath) && bindingPath.EndsWith("MCParamValue"))
                    {
                        MCParamBaseCellValue mcParamBase = RawData[i][r_index.Value];
                        DataRow currentRow = Table.Rows[i];
                        IDataCell currentCell = currentRow[j];

                        // Values that fail IsValueQualified get a yellow background; qualified
                        // values keep whatever the earlier passes set.
                        if (mcParamBase.IsValueQualified() == false)
                            currentCell.Background = Brushes.Yellow;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other passes, this one covers every column with a path, looking the tooltip
        /// up by property name.
        /// </summary>
        private void SetCellToolTips()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    BindingDataColumn dataColumn = Table.Columns[j] as BindingDataColumn;
                    string bindingPath = dataColumn.BindingPath;
                    int? r_index = GetInnerIndex(bindingPath);
                    if (r_index == null)
                        continue;

                    if (!string.IsNullOrEmpty(bindingPath))
                    {
                        MCParamBaseCellValue mcParamBase = RawData[i][r_index.Value];
                        DataRow currentRow = Table.Rows[i];
                        IDataCell currentCell = currentRow[j];
                        // Drops the "[i]." prefix: "[0].RegressImage" becomes "RegressImage".
                        bindingPath = bindingPath.Substring(bindingPath.IndexOf(".") + 1);
                        currentCell.Tooltip = MCParamBaseCellValueToolTipHelper.GetToolTipByProperty(bindingPath, mcParamBase);
                    }
                }
            }
        }

        /// <summary>
        /// Parameters named "c" or "C" are shown as "k0"; with regression on, that header sits on
        /// the image column. The row loop repeats the same rename once per row, with the same
        /// result.
        /// </summary>
        private void SetInnerC_parameterNameToK0()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    BindingDataColumn dataColumn = Table.Columns[j] as BindingDataColumn;
                    string headerString = dataColumn.Header as string;
                    if (string.Equals(headerString, "c") || string.Equals(headerString, "C"))
                    {
                        dataColumn.Header = "k0";
                    }
                }
            }
        }

        /// <summary>
        /// Reads the number between the brackets: for "[12].MCParamValue" the dot is at 4, so
        /// Substring(1, 4 - 2) gives "12". The path must contain a dot after the bracketed index;
        /// text that is not a number gives null, and callers then skip the column.
        /// </summary>
        public int? GetInnerIndex(string bindingPath)
        {
            int? index = null;
            int parsedIndex;
            string num = bindingPath.Substring(1, bindingPath.IndexOf(".") - 2);
            if (Int32.TryParse(num, out parsedIndex))
                index = parsedIndex;
            return index;
        }

        /// <summary>
        /// A null source always allows a rebuild; an InputChangedArgs sent by a view model whose
        /// Type is MolecularSpecificationDetailGridControlViewModel blocks it, and every other
        /// source allows it.
        /// </summary>
        public override bool CanBuildData(object changesource)
        {
            if (changesource == null)
                return true;

            if (changesource is InputChangedArgs)
            {
                IValvariaViewModel valvariaViewModel = (changesource as InputChangedArgs).Sender as IValvariaViewModel;
                if (valvariaViewModel != null && string.Equals(valvariaViewModel.Type, "MolecularSpecificationDetailGridControlViewModel"))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion
    }
}
