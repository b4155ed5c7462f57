using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The common part of the planning CSV wizard's two mapping steps: a grid of names ([0], read
    /// only) and their PIMS tags ([1], editable), kept in Map. A subclass says which names are
    /// offered and how the columns are headed.
    /// </summary>
    public abstract class VALVARIAPIMSMappingViewModel : VALVARIAToPIMSCSVFileBaseViewModel
    {
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;
        private Dictionary<string, string> _map = new Dictionary<string, string>();
        private bool _isBuilding = false;

        /// <summary>
        /// A mapping step.
        /// </summary>
        protected VALVARIAPIMSMappingViewModel()
        {
            RawData.PropertyChanged += RawData_PropertyChanged;
        }

        /// <summary>
        /// The PIMS tag by name; a name with an empty tag is not exported.
        /// </summary>
        public Dictionary<string, string> Map
        {
            get { return _map; }
            set { _map = value ?? new Dictionary<string, string>(); }
        }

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

        /// <summary>
        /// The names offered, in order.
        /// </summary>
        protected abstract IEnumerable<string> GetNames();

        /// <summary>
        /// The header of the name column.
        /// </summary>
        protected abstract string NameHeader { get; }

        /// <summary>
        /// Lists the offered names with their tags; a name not mapped yet takes itself as tag.
        /// </summary>
        public override void BuildData()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                new VALVARIADataColumnWithSetting("[0]") { Header = NameHeader, DefaultDataType = DataRow.StringType, Width = 200, IsReadOnly = true, CanSorting = false },
                new VALVARIADataColumnWithSetting("[1]") { Header = "PIMS Tag", DefaultDataType = DataRow.StringType, Width = 160, IsReadOnly = false, CanSorting = false, BindingMode = System.Windows.Data.BindingMode.TwoWay }
            };
            BindingDataTable table = new BindingDataTable(columns);
            _isBuilding = true;
            RawData.Clear();
            foreach (string name in GetNames().Distinct())
            {
                string tag;
                if (!Map.TryGetValue(name, out tag))
                {
                    tag = name;
                    Map[name] = tag;
                }
                VALVARIADataRecord record = new VALVARIADataRecord();
                record.DataColumns.Add(name);
                record.DataColumns.Add(tag);
                RawData.DataRecords.Add(record);
            }
            _isBuilding = false;
            table.ItemsSource = RawData.DataRecords;
            Table = table;
        }

        /// <summary>
        /// Takes the tags of a template for the names it has, and shows them.
        /// </summary>
        public void ApplyTemplate(Dictionary<string, string> map)
        {
            if (map == null)
            {
                return;
            }
            foreach (KeyValuePair<string, string> entry in map)
            {
                Map[entry.Key] = entry.Value;
            }
            BuildData();
        }

        /// <summary>
        /// Import, while this step is current, imports a template through the Select Assays step;
        /// Cancel closes the wizard.
        /// </summary>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            if (e.ClickedButton == VALVARIAWizardButton.Import && Parent != null)
            {
                VALVARIASelectAssaysForPIMSViewModel selectVm = Parent.GetChildByType("VALVARIASelectAssaysForPIMSViewModel") as VALVARIASelectAssaysForPIMSViewModel;
                if (selectVm != null && selectVm.ImportTemplateCommand.CanExecute(null))
                {
                    selectVm.ImportTemplateCommand.Execute(null);
                }
            }
            else if (e.ClickedButton == VALVARIAWizardButton.Cancel && Parent is VALVARIAWizardViewModel)
            {
                ((VALVARIAWizardViewModel)Parent).RaiseCloseWizard(e.ClickedButton);
            }
        }

        /// <summary>
        /// A tag typed in the grid replaces the name's tag.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isBuilding || e.PropertyName != "[1]")
            {
                return;
            }
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            string name = record == null ? null : record[0] as string;
            if (!string.IsNullOrEmpty(name))
            {
                Map[name] = (record[1] as string ?? string.Empty).Trim();
            }
        }
    }
}
