/*
 * Turns the assay's class weight list into a grouped binding table for the summary grid and
 * reports edits as input changes. BuildData fills RawData, inserting a header row whenever the
 * group name changes. It binds RawData to a new table whose columns depend on whether regression
 * is enabled, then formats cells by walking the table rows and RawData in step. Property and
 * collection changes on RawData are forwarded as input-changed events. While the segment setting
 * dialog is open, those events are held back and raised once after it closes.
 */
using System.Windows;
using AAM.GridControls;
using BelneLia.TorroRex.GridControls;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Infrastructure;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Media;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
namespace BelneLia.TorroRex.BasicScreens
{
    public class MolecularSpecificationSummaryGridControlViewModel : TabPartGridControlViewModelBasis
    {


        /// <summary>
        /// Holds the grid's rows in display order: a group header wrapper followed by the class
        /// weight values of that group. Every formatting method treats table row i as RawData[i].
        /// </summary>
        public ObservableCollection<MCParamBaseCellValue> RawData = new ObservableCollection<MCParamBaseCellValue>();

        #region Segment setting dialog handling

        /// <summary>
        /// Set only for the duration of ShowDialog in CreateSegmentSettingDialog. While it is set,
        /// input changes are recorded instead of raised.
        /// </summary>
        private bool SegmentSettingDialogOpened = false;

        /// <summary>
        /// Records that at least one input change happened while the dialog was open, so that a
        /// single event can be raised after it closes.
        /// </summary>
        private bool SegmentSettingDialogInputChanged = false;


        #endregion



        public MolecularSpecificationSummaryGridControlViewModel(IUnityContainer container,IEventAggregator eventAggregator):base(container,eventAggregator)
        {
         
        }

        /// <summary>
        /// Handlers are removed before rebuilding because BuildBindingDataTable clears and refills
        /// RawData. If they stayed attached, every Clear and Add would raise an input-changed
        /// event, and surviving items would gain a second handler. Afterwards, handlers are
        /// attached to whatever RawData holds, which is still the old content when the class weight
        /// list is null.
        /// </summary>
        public override void BuildData()
        {
            RawData.CollectionChanged -= RawData_CollectionChanged;
            foreach (var item in RawData)
            {
                item.PropertyChanged -= item_PropertyChanged;
            }

            Table =  BuildBindingDataTable();

            // Formatting runs on the new Table and does nothing when the table is null.
            FormatEvaluationTable();

            foreach (var item in RawData)
            {
                item.PropertyChanged += item_PropertyChanged;
            }

            RawData.CollectionChanged += RawData_CollectionChanged;
        }
        #region Segment setting dialog handling

        /// <summary>
        /// Opens the segment setting window modally for one class weight row. The window edits that
        /// row's segments through a view model resolved from the container and is owned by the
        /// shell's active window. A null row does nothing.
        /// </summary>
        public void CreateSegmentSettingDialog(MCParamBaseCellValue parabase)
        {
            if (parabase == null)
                return;

            var vm = this.UnityContainer.Resolve<IValvariaViewModel>("MCMolDistSegSettingViewModel") as MCMolDistSegSettingViewModel;

            vm.Assay = Assay;

            // The dialog's segment list is the row's SegmentsCollection.
            vm.SegmentList = parabase.SegmentsCollection;



            var win = new MCMolDistSegSettingWindow(parabase.MCParamName);

            var app = UnityContainer.Resolve<BelneLia.Visualisation.CommonShell.IShellApplication>();

            var owner = app.ActiveWindow as Window;

            win.Owner = owner;

            win.SegSettingControl.ViewModel = vm;

            // The flag brackets ShowDialog, which blocks until the window closes. Any change
            // events raised in between only set SegmentSettingDialogInputChanged.
            SegmentSettingDialogOpened = true;

            win.ShowDialog();

            SegmentSettingDialogOpened = false;


            // Changes made in the dialog are reported once; for example, three segment edits
            // produce one input-changed event here. The flag is cleared first so the next dialog
            // starts clean.
            if (SegmentSettingDialogInputChanged)
            {
                SegmentSettingDialogInputChanged = false;

                this.RaiseInputChangedEvent();
            }
        }




        /// <summary>
        /// Every input-changed notification from this view model passes through here, including
        /// those from the item and collection handlers, so that an open segment dialog can defer
        /// them.
        /// </summary>
        public override void RaiseInputChangedEvent(object changeinfo = null)
        {
            if (SegmentSettingDialogOpened)
            {
                SegmentSettingDialogInputChanged = true;
            }
            else
            {
                base.RaiseInputChangedEvent(changeinfo);
            }

        }


        /// <summary>
        /// Builds a segment list from the assay's molecular distributions whose BelongToClass is
        /// "P" and shows it in a segment setting window. No owner, parameter name or assay is set.
        /// If the resolved view model is not an MCMolDistSegSettingViewModel, the window gets a
        /// null view model.
        /// </summary>
        private void TestShowSegmentSettingWindow()
        {
            var vm = this.UnityContainer.Resolve<IValvariaViewModel>("MCMolDistSegSettingViewModel") as MCMolDistSegSettingViewModel;
            if (vm != null)
            {
                var datalist = new ObservableCollection<MCMolDistCellValue>();

                if (Assay != null && Assay.MolChar != null && Assay.MolChar.ListMolDistribution != null)
                {
                    Assay.MolChar.ListMolDistribution.ToList()
                      .ForEach(x =>
                      {
                          if (x.BelongToClass == "P")
                              datalist.Add(new MCMolDistCellValue(x));
                      });
                }


                vm.SegmentList = datalist;
            }

            var win = new MCMolDistSegSettingWindow();

            win.SegSettingControl.ViewModel = vm;

            win.ShowDialog();
        }
        #endregion



        #region event handlers


        /// <summary>
        /// Any property change on any row counts as an input change.
        /// </summary>
        void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.RaiseInputChangedEvent();
        }

        void RawData_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaiseInputChangedEvent();
        }


        #endregion

        #region private helper
        /// <summary>
        /// Returns null and leaves RawData untouched when the assay has no class weight list.
        /// Otherwise it rebuilds RawData in the list's order and skips null items.
        /// </summary>
        private BindingDataTable BuildBindingDataTable()
        {
            if (Assay.MolChar.ListClassWeight == null)
                return null;


            RawData.Clear();
            foreach (var item in Assay.MolChar.ListClassWeight)
            {
                if (item == null)
                {
                    continue;
                }

                // A parameter missing from the group dictionary falls into the "NotGrouped Class"
                // group. When the dictionary is null, every parameter falls into it.
                string groupName = "NotGrouped Class";
                string previousGroupName = "NotGrouped Class";
                if (Assay.MolChar.DicGroupName != null && Assay.MolChar.DicGroupName.ContainsKey(item.MCParamName))
                {
                    groupName = Assay.MolChar.DicGroupName[item.MCParamName];
                }

                // The previous group comes from the last row added. That row is always a class
                // weight value, because a header is never added without the value that follows it.
                if (RawData.Count > 0 && Assay.MolChar.DicGroupName != null && Assay.MolChar.DicGroupName.ContainsKey(RawData.Last().MCParamName))
                {
                    previousGroupName = Assay.MolChar.DicGroupName[RawData.Last().MCParamName];
                }
                // A header starts the first group and each change of group name. For example,
                // items A and B in group G1 followed by C in G2 give: header G1, A, B, header G2,
                // C. Groups are not merged, so the sequence G1, G2, G1 yields three headers.
                if (RawData.Count == 0)
                {
                    RawData.Add(new MolecularSpecificationSummaryParamBaseCellValueWrapper(item) { MCParamName = groupName });
                    MCParamBaseCellValue vm = new MCClassWeightCellValue(item);
                    vm.InitializeExtraProperties(Assay);
                    RawData.Add(vm);
                }
                else
                {
                    if (string.Equals(groupName, previousGroupName))
                    {
                        MCParamBaseCellValue vm = new MCClassWeightCellValue(item);
                        vm.InitializeExtraProperties(Assay);
                        RawData.Add(vm);

                    }
                    else
                    {
                        RawData.Add(new MolecularSpecificationSummaryParamBaseCellValueWrapper(item) { MCParamName = groupName });
                        MCParamBaseCellValue vm = new MCClassWeightCellValue(item);
                        vm.InitializeExtraProperties(Assay);
                        RawData.Add(vm);
                    }
                }


            }
            // RawData becomes the table's items source, and the formatting passes then pair
            // Table.Rows[i] with RawData[i].
            BindingDataTable rt = new BindingDataTable(this.CreateBindingFields());
            rt.ItemsSource = RawData;


            return rt;

        }

        /// <summary>
        /// Customize the columns of the data grid. 
        /// </summary>
        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            // Columns come out in this order: class name; then either a regress image column plus
            // a value column, or a value column alone; then average carbon number, average TB,
            // average density and molecular distribution. Only the value column is editable.
            var result = new List<BindingDataColumn>();
            string bindingPath = string.Empty;


            #region ClassName
            // The format string has no placeholders, so bindingPath is just the property name,
            // which the grid control and the formatting passes compare against.
            bindingPath = string.Format(nameof(MCClassWeightCellValue.MCParamName), "");
            BindingDataColumn ClassName = new BindingDataColumn(bindingPath)
            {
                Header = "MCClassName",
                DefaultDataType = DataRow.StringType,
                Width = 180,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                IsReadOnly = true
            };

            result.Add(ClassName);
            #endregion

            if (IsRegressionEnabled)
            {
                #region RegressImage
                bindingPath = string.Format(nameof(MCParamBaseCellValue.RegressImage), "");
                // The regress image column's header spans two columns and covers the value column
                // beside it, whose header is left empty.
                BindingDataColumn RegressImage = new BindingDataColumn(bindingPath)
                {
                    Header = "Wt(%)",
                    Width = 20,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    HeaderColumnSpan = 2,
                    CanSorting = false,
                    IsReadOnly = true
                };

                result.Add(RegressImage);
                #endregion

                #region MCClassWeightValue


                bindingPath = string.Format(nameof(MCParamBaseCellValue.MCParamValue), "");
                BindingDataColumn MCClassWeightValue = new BindingDataColumn(bindingPath)
                {
                    Header = string.Empty,
                    DefaultDataType = DataRow.DoubleType,
                    Width = 100,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    CanSorting = false,
                    IsReadOnly = false
                };

                result.Add(MCClassWeightValue);
                #endregion
            }
            else
            {
                #region MCClassWeightValue


                bindingPath = string.Format(nameof(MCParamBaseCellValue.MCParamValue), "");
                BindingDataColumn MCClassWeightValue = new BindingDataColumn(bindingPath)
                {
                    Header = "Wt(%)",
                    DefaultDataType = DataRow.DoubleType,
                    Width = 100,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    CanSorting = false,
                    IsReadOnly = false
                };

                result.Add(MCClassWeightValue);
                #endregion
            }

            #region AvgCarbonNumber


            bindingPath = string.Format(nameof(MCClassWeightCellValue.AvgCarbonNumber), "");//"AvgCarbonNumber";
            BindingDataColumn AvgCarbonNumber = new BindingDataColumn(bindingPath)
            {
                Header = "Avg Carbon Number",
                DefaultDataType = DataRow.DoubleType,
                Width = 100,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                IsReadOnly = true
            };

            result.Add(AvgCarbonNumber);
            #endregion

            #region AvgTB


            bindingPath = string.Format(nameof(MCClassWeightCellValue.AvgTB), "");//"AvgTB";
            BindingDataColumn AvgTB = new BindingDataColumn(bindingPath)
            {
                Header = "Avg TB(C)",
                DefaultDataType = DataRow.DoubleType,
                Width = 100,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                IsReadOnly = true
            };

            result.Add(AvgTB);
            #endregion

            #region AvgDensity


            bindingPath = string.Format(nameof(MCClassWeightCellValue.AvgDensity), "");//"AvgDensity";
            BindingDataColumn AvgDensity = new BindingDataColumn(bindingPath)
            {
                Header = "Avg density(kg/m3)",
                DefaultDataType = DataRow.DoubleType,
                Width = 100,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                CanSorting = false,
                IsReadOnly = true
            };

            result.Add(AvgDensity);
            #endregion

            #region MolecularDistribution


            // This column is bound one way and read-only; clicking it opens the segment setting
            // dialog through the grid control.
            bindingPath = string.Format(nameof(MCClassWeightCellValue.MolecularDistribution), "");
            BindingDataColumn MolecularDistribution = new BindingDataColumn(bindingPath)
            {
                Header = "Molecular distribution",
                Width = 100,
                BindingMode = System.Windows.Data.BindingMode.OneWay,
                CanSorting = false,
                IsReadOnly = true
            };

            result.Add(MolecularDistribution);
            #endregion


            return result;
        }


        /// <summary>
        /// Runs the formatting passes in order after each table build. Each pass assumes Table.Rows
        /// and RawData have the same length and order.
        /// </summary>
        private void FormatEvaluationTable()
        {
            if (this.Table == null)
                return;
            if (this.Table.Rows == null)
                return;
            if (this.RawData == null)
                return;

            SetGroupBackGroundAndReadOnly();

            SetRegressStatusPrefixImage();

            SetCellValueFontStyle();

            SetCellValidationBackground();

            SetMolecularDistributionStatusImage();

            SetCellToolTips();
        }

        /// <summary>
        /// Header rows get a light grey background, and each of their cells becomes read-only, bold
        /// and not editable on focus. Value rows get an AliceBlue background.
        /// </summary>
        private void SetGroupBackGroundAndReadOnly()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                DataRow row = Table.Rows[i];
                // The row type is read from RawData[i], not from the table row.
                if (RawData[i] is MolecularSpecificationSummaryParamBaseCellValueWrapper)
                {
                    SolidColorBrush newBrush = new SolidColorBrush();
                    newBrush.Color = Color.FromRgb(237, 237, 237);
                    row.Background = newBrush;

                    for (int j = 0; j < this.Table.Columns.Count; j++)
                    {

                        IDataCell cell = row[j];
                        cell.IsReadOnly = true;
                        cell.ShouldEnterEditModeWhenFocused = false;
                        cell.FontWeight = System.Windows.FontWeights.Bold;
                    }



                }
                else
                {
                    row.Background = System.Windows.Media.Brushes.AliceBlue;
                }
            }
        }

        /// <summary>
        /// On value rows, sets the regress status icon from MCToBeRegressed when regression is
        /// enabled and clears it otherwise. Columns are matched by binding path, so the pass
        /// changes nothing when the image column is absent.
        /// </summary>
        private void SetRegressStatusPrefixImage()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    string bindingPath = (Table.Columns[j] as BindingDataColumn).BindingPath;
                    if (nameof(MCParamBaseCellValue.RegressImage) == bindingPath)
                    {
                        MCParamBaseCellValue cellValue = RawData[i];
                        // Header rows have no regression state, so they get no icon.
                        if (cellValue as MolecularSpecificationSummaryParamBaseCellValueWrapper == null)
                        {
                            DataRow row = Table.Rows[i];
                            IDataCell cell = row[j];
                            if (IsRegressionEnabled)
                            {
                                cell.PrefixImage = RegressImageHelper.GetRegressImageSourceByBool(cellValue.MCToBeRegressed);
                            }
                            else
                            {
                                cell.PrefixImage = null;
                            }


                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each value row's value cell takes its style from that row's MCParamStatus through
        /// CellStyleHelper; header rows are skipped.
        /// </summary>
        private void SetCellValueFontStyle()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    string bindingPath = (Table.Columns[j] as BindingDataColumn).BindingPath;
                    if (nameof(MCParamBaseCellValue.MCParamValue) == bindingPath)
                    {
                        MCParamBaseCellValue cellValue = RawData[i];
                        if (cellValue as MolecularSpecificationSummaryParamBaseCellValueWrapper == null)
                        {
                            DataRow row = Table.Rows[i];
                            IDataCell cell = row[j];
                            CellStyleHelper.SetCellStyle(cellValue.MCParamStatus, cell);

                        }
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
                    string bindingPath = (Table.Columns[j] as BindingDataColumn).BindingPath;
                    if (nameof(MCParamBaseCellValue.MCParamValue) == bindingPath)
                    {
                        MCParamBaseCellValue cellValue = RawData[i];
                        if (cellValue as MolecularSpecificationSummaryParamBaseCellValueWrapper == null)
                        {
                            DataRow row = Table.Rows[i];
                            IDataCell cell = row[j];

                            // Only unqualified values are marked. A qualified value keeps the
                            // background it already has.
                            if (cellValue.IsValueQualified() == false)
                                cell.Background = System.Windows.Media.Brushes.Yellow;

                        }
                    }
                }
            }
        }

        private void SetMolecularDistributionStatusImage()
        {
            for (int i = 0; i < Table.Rows.Count; i++)
            {
                for (int j = 0; j < Table.Columns.Count; j++)
                {
                    string bindingPath = (Table.Columns[j] as BindingDataColumn).BindingPath;
                    if (nameof(MCClassWeightCellValue.MolecularDistribution) == bindingPath)
                    {
                        MCParamBaseCellValue cellValue = RawData[i];
                        if (cellValue as MolecularSpecificationSummaryParamBaseCellValueWrapper == null)
                        {
                            DataRow row = Table.Rows[i];
                            IDataCell cell = row[j];
                            Random rd = new Random();
                            int number = rd.Next() % 4;

                            cell.PrefixImage = MolecularDistributionStatusIconHelper.GetRegressImageSourceByBool(number);
                            // The content is centred and shifted right by the width of the prefix
                            // image.
                            cell.ContentHorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                            cell.Margin = new System.Windows.Thickness(cell.PrefixImage.Width, 0, 0, 0);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other passes, this one sets tooltips on every cell, header rows included,
        /// using the column's binding path and the row's value.
        /// </summary>
        private void SetCellToolTips()
        {
            for (int i = 0; i < this.Table.Rows.Count; i++)
            {
                for (int j = 0; j < this.Table.Columns.Count; j++)
                {
                    string bindingPath = (this.Table.Columns[j] as BindingDataColumn).BindingPath;
                    MCParamBaseCellValue cellValue = RawData[i];
                    DataRow row = this.Table.Rows[i];
                    IDataCell cell = row[j];
                    cell.Tooltip = MCParamBaseCellValueToolTipHelper.GetToolTipByProperty(bindingPath, cellValue);

                }
            }
        }
        #endregion

    }





}
