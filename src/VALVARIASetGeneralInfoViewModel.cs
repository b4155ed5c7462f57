/*
 * Backs the wizard step that chooses which assay descriptions go into
 * TemplateContainer.GeneralInfo. BuildData creates a two-column BindingDataTable: a check-box
 * column whose header, CheckCol, drives every row, and a read-only column of display text. Rows
 * come from AssayReportResources.AssayDescriptionDisplayTextList and are ticked when GeneralInfo
 * holds the matching description. Header and rows stay in step both ways: a header change sets
 * every row, and a row change recomputes the header as true, false or null. Each change rewrites
 * GeneralInfo and asks the sibling view models to refresh row numbers.
 */
using BelneLia.TorroRex.Datalayer;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Data;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIASetGeneralInfoViewModel : VALVARIAAssayReportBaseViewModel
    {
        #region Private Members

        /// <summary>
        /// Positions inside each record's DataColumns: BuildTable adds the check value first and
        /// the display text second, and the column binding paths "[0]" and "[1]" are built from
        /// these same numbers.
        /// </summary>
        private int _generalInfoIndex = 1;
        private int _isCheckedIndex = 0;
        #endregion Private Members


        #region Private Members

        /// <summary>
        /// The constructor's PropertyChanged subscription is on this initial instance; a collection
        /// assigned later through the RawData setter is not subscribed there.
        /// </summary>
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private GridControls.DataTable _table = null;

        private VALVARIADataColumnWithSetting _checkCol = null;
        #endregion Private Members


        #region Public Properties

        public VALVARIADataCollection RawData
        {
            get
            {
                return _rawData;
            }
            set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// Gets or sets the GridControl's DataSource
        /// </summary>
        public GridControls.DataTable Table
        {
            get
            {
                return _table;
            }
            // Raising "Table" lets the grid control's binding on ViewModel.Table pick up each
            // newly built table.
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }

        #endregion Public Properties


        #region Constructor

        /// <summary>
        /// Initializes a new instance of the VALVARIASetGeneralInfoViewModel class
        /// </summary>
        public VALVARIASetGeneralInfoViewModel()
        {
            // ButtonGroupClick compares this string with e.CurrentStepVMType to decide whether a
            // wizard button event belongs to this step.
            Type = "VALVARIASetGeneralInfoViewModel";

            TextStepTitle = VALVARIABasicScreensResource.TextSetGeneralInformationStepTitle;
            WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForSetGeneralInformationStep;

            // The handler acts only for a sender that is a VALVARIADataRecord and a property name
            // other than "Item[]".
            RawData.PropertyChanged += new PropertyChangedEventHandler(RawData_PropertyChanged);
        }

        #endregion Constructor


        #region Public Functions

        public override void BuildData()
        {
            // Each call replaces Table, creates a new CheckCol and refills RawData from the
            // current GeneralInfo.
            Table = BuildBindingData();
        }

        #endregion Public Functions


        #region Private Functions

        private BelneLia.TorroRex.GridControls.DataTable BuildBindingData()
        {
            // Columns are created first so that CheckCol exists when BuildTable sets its IsChecked
            // state.
            BindingDataTable bindingTable = new BindingDataTable(CreateBindingFields());
            BuildTable(bindingTable);

            return bindingTable;
        }

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            List<BindingDataColumn> cols = new List<BindingDataColumn>();

            // Assigning through the CheckCol property moves the IsChecked handler from the
            // previous header column to this one, so only the latest table's header drives the
            // rows.
            CheckCol = new VALVARIADataColumnWithSetting("[" + _isCheckedIndex + "]")
            {
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.BooleanType,
                Width = 60,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = false
            };
            cols.Add(CheckCol);

            // Read-only, so the check box in the first column is the only editable cell.
            VALVARIADataColumnWithSetting attributeColumn = new VALVARIADataColumnWithSetting("[" + _generalInfoIndex + "]")
            {
                Header = BelneLia.TorroRex.Localization.VALVARIABasicScreensResource.Text_ColumnHeaderAttributes,
                DefaultDataType = BelneLia.TorroRex.GridControls.DataRow.StringType,
                Width = 200,
                CanSorting = false,
                BindingMode = System.Windows.Data.BindingMode.TwoWay,
                IsReadOnly = true
            };
            cols.Add(attributeColumn);
            
            return cols;
        }

        private void BuildTable(BindingDataTable table)
        {
            
            // RawData is cleared even when GeneralInfo is null; in that case the method returns
            // before filling rows, setting ItemsSource or rewriting GeneralInfo.
            RawData.Clear();
            if(TemplateContainer.GeneralInfo == null)
                return;

            foreach (string generalInfo in AssayReportResources.AssayDescriptionDisplayTextList )
            {
                VALVARIADataRecord rd = new VALVARIADataRecord();

                // GeneralInfo stores descriptions, not display text, so each display string is
                // converted before the lookup.
                string assayDescription = AssayReportResources.DisplayTextToAssayDescription(generalInfo);
                
                if (TemplateContainer.GeneralInfo.Contains(assayDescription))
                {
                    rd.DataColumns.Add(true);
                }
                else
                {
                    rd.DataColumns.Add(false);
                }
                rd.DataColumns.Add(generalInfo);
                RawData.DataRecords.Add(rd);
            }

            // Only counts are compared. With 5 listed texts, 5 entries check the header, 0 clear
            // it, and 3 make it null (mixed). With an empty list and an empty GeneralInfo, the
            // first branch wins and the header is checked.
            if (CheckCol != null && TemplateContainer.GeneralInfo.Count == AssayReportResources.AssayDescriptionDisplayTextList .Count)
                CheckCol.IsChecked = true;
            else if (CheckCol != null && TemplateContainer.GeneralInfo.Count == 0)
                CheckCol.IsChecked = false;
            else if (CheckCol != null && TemplateContainer.GeneralInfo.Count != AssayReportResources.AssayDescriptionDisplayTextList.Count)
                CheckCol.IsChecked = null;

            // ItemsSource is set after all records are added, so the grid receives a filled
            // collection.
            table.ItemsSource = RawData.DataRecords;

            // Rewrites GeneralInfo from the rows just built, so any entry not produced from a
            // listed display text is dropped, and sibling row numbers are refreshed.
            UpdateTemplateContainer();
        }

        private VALVARIADataColumnWithSetting CheckCol
        {
            get { return _checkCol; }
            set
            {
                if (_checkCol != null)
                {
                    _checkCol.PropertyChanged -= Checkcol_PropertyChanged;
                }
                if (value != null)
                {
                    value.PropertyChanged += Checkcol_PropertyChanged;
                }
                _checkCol = value;
            }
        }

        private void Checkcol_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsChecked changes matter. A null (mixed) header, as SetCheckCol sets for mixed
            // rows, leaves the rows and GeneralInfo unchanged.
            if (e.PropertyName.Equals("IsChecked"))
            {
                VALVARIADataColumnWithSetting checkcol = sender as VALVARIADataColumnWithSetting;
                if (checkcol != null && checkcol.IsChecked.HasValue)
                {
                    if (checkcol.IsChecked.Value)
                    {
                        foreach (VALVARIADataRecord rd in RawData.DataRecords)
                        {
                            // The Count check keeps records without columns from being indexed.
                            if (rd.DataColumns.Count > 0)
                            {
                                rd.DataColumns[_isCheckedIndex] = true;
                            }
                        }
                    }
                    else if (!checkcol.IsChecked.Value)
                    {
                        foreach (VALVARIADataRecord rd in RawData.DataRecords)
                        {
                            if (rd.DataColumns.Count > 0)
                            {
                                rd.DataColumns[_isCheckedIndex] = false;
                            }
                        }
                    }
                    UpdateTemplateContainer();
                }
            }
        }

        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications named "Item[]" are skipped, so only record property changes recompute
            // the header.
            if (e.PropertyName == "Item[]")
                return;
            VALVARIADataRecord rd = sender as VALVARIADataRecord;
            if (rd == null)
                return;

            // The header is recomputed before GeneralInfo is rewritten.
            SetCheckCol();

            UpdateTemplateContainer();
        }

        private void SetCheckCol()
        {
            // Counts checked and unchecked rows and stops once both have been seen. For rows true,
            // false, true the loop stops at the second row with 1 and 1, giving null. All true
            // gives true, and all false gives false.
            int checkedCount = 0;
            int disCheckedCount = 0;

            foreach (VALVARIADataRecord rd in RawData.DataRecords)
            {
                bool? isChecked = rd.DataColumns[this._isCheckedIndex] as bool?;

                if (!isChecked.HasValue)
                {
                    if (CheckCol != null)
                        CheckCol.IsChecked = null;
                    break;
                }
                if (isChecked.Value)
                {
                    checkedCount++;
                }
                else if (!isChecked.Value)
                {
                    disCheckedCount++;
                }
                if (checkedCount > 0 && disCheckedCount > 0)
                {
                    break;
                }
            }
            // With no rows at all, both counts stay 0 and the header is cleared.
            if (checkedCount == 0)
            {
                if (CheckCol != null)
                {
                    CheckCol.IsChecked = false;
                }
            }
            else if (disCheckedCount == 0)
            {
                if (CheckCol != null)
                {
                    CheckCol.IsChecked = true;
                }
            }
            else
            {
                if (CheckCol != null)
                    CheckCol.IsChecked = null;
            }
        }

        private void UpdateTemplateContainer()
        {
            // The new list keeps row order and takes only checked rows with non-empty text whose
            // converted description is also non-empty.
            List<string> ls = new List<string>();
            foreach (VALVARIADataRecord rd in RawData.DataRecords)
            {
                if (string.IsNullOrEmpty(rd[this._generalInfoIndex] as string))
                    continue;

                // Get the CheckBox state
                bool? isCheck = rd.DataColumns[this._isCheckedIndex] as bool?;
                // Get the display text that will be only localized in UI level.
                string displayText = rd.DataColumns[this._generalInfoIndex] as string;

                string assayDescription = AssayReportResources.DisplayTextToAssayDescription( displayText);

                if (isCheck == true && !string.IsNullOrEmpty(assayDescription))
                    ls.Add(assayDescription);
            }

            // GeneralInfo is replaced by a new list rather than edited in place, and then every
            // child of Parent, this view model included, receives RefreshRowNumber.
            TemplateContainer.GeneralInfo = ls;
            foreach(IValvariaViewModel vm in Parent.Children)
            {
                vm.RunCommand("RefreshRowNumber", null);
            }
        }

        #endregion Private Functions



        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // Events for other steps are ignored. Only Close is acted on, and only when Parent is
            // a VALVARIAWizardViewModel.
            if (!string.Equals(e.CurrentStepVMType, Type))
                return;
            VALVARIAWizardViewModel parent = Parent as VALVARIAWizardViewModel;
            if (e.ClickedButton == VALVARIAWizardButton.Close)
            {
                if (parent != null)
                {
                    parent.RaiseCloseWizard(e.ClickedButton);
                }
            }
        }

        public override void RunCommand(string commandname, object args)
        {
            // A null or empty command name returns before any dispatch.
            if (string.IsNullOrEmpty(commandname))
                return;
            VALVARIACommandGeneralResult rs = args as VALVARIACommandGeneralResult;
            switch (commandname)
            {
            }
        }
    }


}
