using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BelneLia.TorroRex.GridControls;
using BelneLia.TorroRex.GridControls.Bindings;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The planning CSV wizard's Select Assays step: the wizard's assays ([1]) with a tick ([0])
    /// for those to export, written back to the wizard's data object (assay name to ticked). It
    /// also imports a mapping template into the two mapping steps.
    /// </summary>
    public class VALVARIASelectAssaysForPIMSViewModel : VALVARIAToPIMSCSVFileBaseViewModel
    {
        private VALVARIADataCollection _rawData = new VALVARIADataCollection();
        private DataTable _table = null;
        private bool _isBuilding = false;
        private DelegateCommand<object> _importTemplateCommand;

        /// <summary>
        /// The Select Assays step.
        /// </summary>
        public VALVARIASelectAssaysForPIMSViewModel()
        {
            Type = "VALVARIASelectAssaysForPIMSViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextSelectAssaysStepHeader;
            RawData.PropertyChanged += RawData_PropertyChanged;
            _importTemplateCommand = new DelegateCommand<object>(ExecuteImportTemplateCommand);
        }

        /// <summary>
        /// Asks for a template file and imports it (ImportTemplate).
        /// </summary>
        public DelegateCommand<object> ImportTemplateCommand
        {
            get { return _importTemplateCommand; }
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
        /// Lists the wizard's assays with their ticks.
        /// </summary>
        public override void BuildData()
        {
            List<BindingDataColumn> columns = new List<BindingDataColumn>
            {
                new VALVARIADataColumnWithSetting("[0]") { DefaultDataType = DataRow.BooleanType, Width = 50, IsReadOnly = false, CanSorting = false, BindingMode = System.Windows.Data.BindingMode.TwoWay },
                new VALVARIADataColumnWithSetting("[1]") { Header = VALVARIABasicScreensResource.TextSelectAssaysStepHeader, DefaultDataType = DataRow.StringType, Width = 240, IsReadOnly = true, CanSorting = false }
            };
            BindingDataTable table = new BindingDataTable(columns);
            _isBuilding = true;
            RawData.Clear();
            if (WizardAssays != null)
            {
                foreach (KeyValuePair<string, bool> assay in WizardAssays)
                {
                    VALVARIADataRecord record = new VALVARIADataRecord();
                    record.DataColumns.Add(assay.Value);
                    record.DataColumns.Add(assay.Key);
                    RawData.DataRecords.Add(record);
                }
            }
            _isBuilding = false;
            table.ItemsSource = RawData.DataRecords;
            Table = table;
        }

        /// <summary>
        /// Reads a mapping template and gives its tags to the Map Components and Map Fixed
        /// Properties steps.
        /// </summary>
        public void ImportTemplate(string path)
        {
            PIMSCSVMappingTemplate template = PIMSCSVMappingTemplate.Load(path);
            if (template == null || Parent == null)
            {
                return;
            }
            VALVARIAPIMSMappingViewModel components = Parent.GetChildByType("VALVARIAMapComponentsForPIMSViewModel") as VALVARIAPIMSMappingViewModel;
            if (components != null)
            {
                components.ApplyTemplate(template.ComponentMap);
            }
            VALVARIAPIMSMappingViewModel properties = Parent.GetChildByType("VALVARIAMapFixedPropertiesForPIMSViewModel") as VALVARIAPIMSMappingViewModel;
            if (properties != null)
            {
                properties.ApplyTemplate(template.PropertyMap);
            }
        }

        /// <summary>
        /// Cancel, while this step is current, closes the wizard.
        /// </summary>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (string.Equals(e.CurrentStepVMType, Type) && e.ClickedButton == VALVARIAWizardButton.Cancel && Parent is VALVARIAWizardViewModel)
            {
                ((VALVARIAWizardViewModel)Parent).RaiseCloseWizard(e.ClickedButton);
            }
        }

        private void ExecuteImportTemplateCommand(object parameter)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Filter = "(*.json)|*.json";
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    ImportTemplate(dialog.FileName);
                }
                catch (System.Exception ex)
                {
                    VALVARIAMessageService.HandleMessage(ex.Message);
                }
            }
        }

        /// <summary>
        /// A tick in the grid is written back to the wizard's assays.
        /// </summary>
        private void RawData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_isBuilding || e.PropertyName != "[0]" || WizardAssays == null)
            {
                return;
            }
            VALVARIADataRecord record = sender as VALVARIADataRecord;
            string name = record == null ? null : record[1] as string;
            bool? ticked = record == null ? null : record[0] as bool?;
            if (name != null && WizardAssays.ContainsKey(name))
            {
                WizardAssays[name] = ticked.HasValue && ticked.Value;
            }
        }
    }
}
