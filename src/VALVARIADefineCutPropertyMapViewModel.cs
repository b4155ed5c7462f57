/*
 * Shows the report template's cut properties against its cuts as a grid and writes the user's
 * ticks back into the template's property-to-cut relations. BuildData loads the properties into
 * _properties, then CreateBindingFields makes a text column and one check column per cut, and
 * BuildTable fills one record per property. Ticking a cell reaches RawData_PropertyChanged, which
 * calls SetRelation and recomputes that column's header state. Ticking a header reaches
 * CutColumn_PropertyChanged, which rewrites every cell of the column and its relations. The
 * _isBuilding flag and the unhooking of header handlers keep these two paths from triggering each
 * other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Wizard step that maps cut properties to cuts: one row per cut property, the property's
    /// description at [0] and, at [j + 1], whether the report shows it for TemplateContainer.CutInfo[j]
    /// (the IsSelected flag of the property's relation to that cut). Ticking a cut column's header
    /// ticks the whole column.
    /// </summary>
    public class VALVARIADefineCutPropertyMapViewModel : VALVARIAAssayReportBaseViewModel
    {
        #region Fields

        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;
        private List<VALVARIAPropertyParameter> _properties = new List<VALVARIAPropertyParameter>();
        private List<VALVARIADataColumnWithSetting> _cutColumns = new List<VALVARIADataColumnWithSetting>();
        /// <summary>
        /// True while this class itself writes cells, so RawData_PropertyChanged ignores those
        /// writes. Without it, a header tick would re-run SetRelation and reset the header state
        /// once per row in the middle of its own loop.
        /// </summary>
        private bool _isBuilding = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The cut property map step.
        /// </summary>
        public VALVARIADefineCutPropertyMapViewModel()
        {
            Type = "VALVARIADefineCutPropertyMapViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextDefineCutPropertyMapStepTitle;
            WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForDefineCutPropertyMapStep;
            // The handler is attached once, to the collection held at construction.
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The grid's records.
        /// </summary>
        public VALVARIADataCollection RawData
        {
            get { return _rawData; }
            set
            {
                _rawData = value;
                OnPropertyChanged("RawData");
            }
        }

        /// <summary>
        /// The grid's data source.
        /// </summary>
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

        /// <summary>
        /// Rebuilds the map from the template's cut properties, cuts and relations.
        /// </summary>
        public override void BuildData()
        {
            if (TemplateContainer == null)
            {
                return;
            }
            // Must run before CreateBindingFields, because ColumnState reads _properties to set
            // each header's initial state.
            _properties = TemplateContainer.GetRealCutPropertiesFromContainer();
            BindingDataTable table = new BindingDataTable(CreateBindingFields());
            BuildTable(table);
            Table = table;
        }

        /// <summary>
        /// RefreshCutPropertyMap (sent when cuts or cut properties change) rebuilds the map;
        /// Cancel is handled in ButtonGroupClick.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            // A null or empty command name does nothing.
            if (string.IsNullOrEmpty(commandname))
            {
                return;
            }
            switch (commandname)
            {
                case "RefreshCutPropertyMap":
                    BuildData();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Cancel, while this step is current, closes the wizard.
        /// </summary>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            // Every step receives the button event, so only the step that is current acts on it.
            if (!String.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            VALVARIAWizardViewModel wizardVM = Parent as VALVARIAWizardViewModel;
            if (e.ClickedButton == VALVARIAWizardButton.Cancel && wizardVM != null)
            {
                wizardVM.RaiseCloseWizard(e.ClickedButton);
            }
        }

        #endregion

        #region Private Methods

        private IEnumerable<BindingDataColumn> CreateBindingFields()
        {
            // Columns from an earlier build are unhooked before being dropped, so they can no
            // longer change relations.
            foreach (VALVARIADataColumnWithSetting column in _cutColumns)
            {
                column.PropertyChanged -= CutColumn_PropertyChanged;
            }
            _cutColumns.Clear();

            List<BindingDataColumn> columns = new List<BindingDataColumn>();
            // Binding paths index the record's DataColumns, so "[0]" is the description added
            // first in BuildTable.
            columns.Add(new VALVARIADataColumnWithSetting("[0]")
            {
                Header = VALVARIABasicScreensResource.Text_ColumnHeaderCutProperties,
                DefaultDataType = DataRow.StringType,
                Width = 240,
                CanSorting = false,
                IsReadOnly = true
            });
            for (int j = 0; j < TemplateContainer.CutInfo.Count; j++)
            {
                CutItem cut = TemplateContainer.CutInfo[j];
                // A cut at CutInfo[2], for example, gets the path "[3]", which matches its cell in
                // each record.
                VALVARIADataColumnWithSetting column = new VALVARIADataColumnWithSetting("[" + (j + 1) + "]")
                {
                    Header = cut.CutName,
                    DefaultDataType = DataRow.BooleanType,
                    Width = 80,
                    CanSorting = false,
                    BindingMode = System.Windows.Data.BindingMode.TwoWay,
                    IsReadOnly = false,
                    Tag = cut
                };
                // IsChecked is set before the handler is attached, so the initial state does not
                // tick or clear the whole column.
                column.IsChecked = ColumnState(cut.CutName);
                column.PropertyChanged += CutColumn_PropertyChanged;
                _cutColumns.Add(column);
                columns.Add(column);
            }
            return columns;
        }

        private void BuildTable(BindingDataTable table)
        {
            _isBuilding = true;
            RawData.Clear();
            foreach (VALVARIAPropertyParameter property in _properties)
            {
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.Tag = property;
                record.DataColumns.Add(GetPropertyDescription(property));
                // Cells are added in CutInfo order, which keeps them aligned with the column paths
                // built in CreateBindingFields.
                foreach (CutItem cut in TemplateContainer.CutInfo)
                {
                    record.DataColumns.Add(TemplateContainer.IsRelationSelected(property, cut.CutName));
                }
                RawData.DataRecords.Add(record);
            }
            _isBuilding = false;
            // ItemsSource is assigned only after the flag is cleared, so later edits in the grid
            // are handled.
            table.ItemsSource = RawData.DataRecords;
        }

        /// <summary>
        /// A header state from the relations of one cut: true when all are shown, false when none,
        /// null when mixed.
        /// </summary>
        private bool? ColumnState(string cutName)
        {
            // Example: three properties whose relations are true, false and true give null
            // (mixed); all false, or no properties at all, give false.
            List<bool> states = _properties.Select(p => TemplateContainer.IsRelationSelected(p, cutName)).ToList();
            if (states.Count == 0 || states.All(s => !s))
            {
                return false;
            }
            if (states.All(s => s))
            {
                return true;
            }
            return null;
        }

        /// <summary>
        /// A tick in the map sets the relation of the row's property to the column's cut.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications named "Item[]" are skipped.
            if (_isBuilding || e.PropertyName == "Item[]")
            {
                return;
            }
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            // The index is taken from the changed member's name. Index 0 is the description column
            // and has no cut, so only indexes 1 to CutInfo.Count go on.
            int index = VALVARIAUtility.GetDataIndexFromString(e.PropertyName);
            if (record == null || index < 1 || index > TemplateContainer.CutInfo.Count)
            {
                return;
            }
            VALVARIAPropertyParameter property = record.Tag as VALVARIAPropertyParameter;
            // A cell that is not a bool, or is null, counts as not shown.
            bool? selected = record[index] as bool?;
            CutItem cut = TemplateContainer.CutInfo[index - 1];
            SetRelation(property, cut.CutName, selected.HasValue && selected.Value);
            VALVARIADataColumnWithSetting column = _cutColumns[index - 1];
            // The handler is detached while the header is recomputed. Otherwise the new state,
            // such as true once the last row is ticked, would fire CutColumn_PropertyChanged and
            // rewrite the whole column.
            column.PropertyChanged -= CutColumn_PropertyChanged;
            column.IsChecked = ColumnState(cut.CutName);
            column.PropertyChanged += CutColumn_PropertyChanged;
        }

        /// <summary>
        /// A ticked or cleared column header ticks or clears the whole column.
        /// </summary>
        private void CutColumn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VALVARIADataColumnWithSetting column = sender as VALVARIADataColumnWithSetting;
            // A null (mixed) header state is not applied; only true or false rewrites the column.
            if (column == null || e.PropertyName != "IsChecked" || !column.IsChecked.HasValue)
            {
                return;
            }
            // Adding one to the column's position skips the description cell, matching the "[j +
            // 1]" paths.
            int index = _cutColumns.IndexOf(column) + 1;
            CutItem cut = column.Tag as CutItem;
            // Set so that each record[index] write below does not re-enter
            // RawData_PropertyChanged.
            _isBuilding = true;
            foreach (VALVARIADataRecord record in RawData.DataRecords)
            {
                record[index] = column.IsChecked.Value;
                SetRelation(record.Tag as VALVARIAPropertyParameter, cut.CutName, column.IsChecked.Value);
            }
            _isBuilding = false;
        }

        /// <summary>
        /// Sets IsSelected on the relations of the property to the named cut.
        /// </summary>
        private void SetRelation(VALVARIAPropertyParameter property, string cutName, bool selected)
        {
            if (property == null)
            {
                return;
            }
            // Every matching relation is updated, not only the first. A property with no relation
            // to the cut is left as it is.
            foreach (CutPropertyItem item in TemplateContainer.CutPropertyRelation)
            {
                if (string.Equals(item.Cut.CutName, cutName) && TemplateContainer.IsTheSameProperty(item.PropertyParameter, property))
                {
                    item.IsSelected = selected;
                }
            }
        }

        #endregion
    }
}
