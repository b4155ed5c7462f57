using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Presentation.Commands;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The planning CSV wizard's Export Files step: the output file (SetOutputFolder gives its
    /// path), the export of the ticked assays to it, and the export of the mappings as a template.
    /// </summary>
    /// <remarks>
    /// The file has a column per ticked assay, headed by the assay's PIMS tag (its name without
    /// one). A row per mapped component (its PIMS tag) holds each assay's whole-crude volume
    /// composition of it; a row per mapped property and cut ("tag_cut") holds the property's value
    /// for that cut of each assay's cut table, the cuts of its fluid package's hypothetical
    /// components where it has one. Numbers are written in the invariant culture; a missing value
    /// leaves its cell empty.
    /// </remarks>
    public class VALVARIAExportFilesForPIMSViewModel : VALVARIAToPIMSCSVFileBaseViewModel
    {
        private string _outputFile = string.Empty;
        private DelegateCommand<object> _exportAssayCommand;
        private DelegateCommand<object> _exportTemplateCommand;

        /// <summary>
        /// The Export Files step.
        /// </summary>
        public VALVARIAExportFilesForPIMSViewModel()
        {
            Type = "VALVARIAExportFilesForPIMSViewModel";
            TextStepTitle = VALVARIABasicScreensResource.TextSelectFileLocationHeader;
            _exportAssayCommand = new DelegateCommand<object>(ExecuteExportAssayCommand, o => !string.IsNullOrEmpty(OutputFile));
            _exportTemplateCommand = new DelegateCommand<object>(ExecuteExportTemplateCommand);
        }

        /// <summary>
        /// Writes the CSV file.
        /// </summary>
        public DelegateCommand<object> ExportAssayCommand
        {
            get { return _exportAssayCommand; }
        }

        /// <summary>
        /// Writes the mappings as a template file.
        /// </summary>
        public DelegateCommand<object> ExportTemplateCommand
        {
            get { return _exportTemplateCommand; }
        }

        /// <summary>
        /// The path of the CSV file to write.
        /// </summary>
        public string OutputFile
        {
            get { return _outputFile; }
            set
            {
                _outputFile = value ?? string.Empty;
                OnPropertyChanged("OutputFile");
                _exportAssayCommand.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// SetOutputFolder (args: the CSV file's path) and Export (writes it).
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "SetOutputFolder":
                    OutputFile = args as string;
                    break;
                case "Export":
                    WriteCSVFile(OutputFile);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Export, while this step is current, writes the file; Cancel closes the wizard.
        /// </summary>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (!string.Equals(e.CurrentStepVMType, Type))
            {
                return;
            }
            if (e.ClickedButton == VALVARIAWizardButton.Export && _exportAssayCommand.CanExecute(null))
            {
                _exportAssayCommand.Execute(null);
            }
            else if (e.ClickedButton == VALVARIAWizardButton.Cancel && Parent is VALVARIAWizardViewModel)
            {
                ((VALVARIAWizardViewModel)Parent).RaiseCloseWizard(e.ClickedButton);
            }
        }

        /// <summary>
        /// The mappings the two mapping steps hold.
        /// </summary>
        public PIMSCSVMappingTemplate GetMappings()
        {
            PIMSCSVMappingTemplate template = new PIMSCSVMappingTemplate();
            if (Parent == null)
            {
                return template;
            }
            VALVARIAPIMSMappingViewModel components = Parent.GetChildByType("VALVARIAMapComponentsForPIMSViewModel") as VALVARIAPIMSMappingViewModel;
            if (components != null)
            {
                template.ComponentMap = new Dictionary<string, string>(components.Map);
            }
            VALVARIAPIMSMappingViewModel properties = Parent.GetChildByType("VALVARIAMapFixedPropertiesForPIMSViewModel") as VALVARIAPIMSMappingViewModel;
            if (properties != null)
            {
                template.PropertyMap = new Dictionary<string, string>(properties.Map);
            }
            return template;
        }

        /// <summary>
        /// Writes the ticked assays, through the mappings, to the CSV file at
        /// <paramref name="path"/>.
        /// </summary>
        public void WriteCSVFile(string path)
        {
            IValvariaCase valvariaCase = VALVARIACase;
            List<IValvariaAssay> assays = new List<IValvariaAssay>();
            if (valvariaCase != null)
            {
                foreach (string name in CheckedAssayNames)
                {
                    IValvariaAssay assay = valvariaCase.FindAssay(name);
                    if (assay != null)
                    {
                        assays.Add(assay);
                    }
                }
            }
            PIMSCSVMappingTemplate mappings = GetMappings();

            // Rows in order of first appearance, each holding a value per assay column.
            List<string> rowKeys = new List<string>();
            Dictionary<string, string[]> rows = new Dictionary<string, string[]>();

            HYSYSPropertyTableData propertyTable = new HYSYSPropertyTableData();
            for (int column = 0; column < assays.Count; column++)
            {
                IValvariaAssay assay = assays[column];
                foreach (KeyValuePair<string, string> component in mappings.ComponentMap)
                {
                    if (string.IsNullOrEmpty(component.Value))
                    {
                        continue;
                    }
                    IValvariaPropertyInstance composition = assay.CreatePropertyInstance("VolumeComposition");
                    composition.Parameter.StringValue = component.Key;
                    SetCell(rowKeys, rows, component.Value, column, assays.Count, VALVARIAUtility.GetValidateValueByUnit(assay.BulkProperty(composition), composition, null));
                }

                IValvariaPropertiesForCutsTable table = assay.RefSYSPropertyTable;
                foreach (KeyValuePair<string, IValvariaCutDescription> cut in GetCuts(assay))
                {
                    foreach (IValvariaPropertyInstance instance in table.Properties.PropertyInstances)
                    {
                        string tag;
                        if (!mappings.PropertyMap.TryGetValue(GetProperNameForMapping(assay, propertyTable, instance), out tag) || string.IsNullOrEmpty(tag))
                        {
                            continue;
                        }
                        SetCell(rowKeys, rows, tag + "_" + cut.Key, column, assays.Count, VALVARIAUtility.GetValidateValueByUnit(table[cut.Value, instance], instance, instance.UnitValue));
                    }
                }
            }

            StringBuilder csv = new StringBuilder();
            csv.Append("Assay");
            foreach (IValvariaAssay assay in assays)
            {
                csv.Append(',').Append(Quote(string.IsNullOrEmpty(assay.Description.PIMSTag) ? assay.Name : assay.Description.PIMSTag));
            }
            csv.AppendLine();
            foreach (string key in rowKeys)
            {
                csv.Append(Quote(key));
                foreach (string cell in rows[key])
                {
                    csv.Append(',').Append(cell ?? string.Empty);
                }
                csv.AppendLine();
            }
            File.WriteAllText(path, csv.ToString());
        }

        /// <summary>
        /// The cuts of an assay's cut table by name: those of its fluid package's hypothetical
        /// components (named after the component) when it has a fluid package, else every cut.
        /// </summary>
        private List<KeyValuePair<string, IValvariaCutDescription>> GetCuts(IValvariaAssay assay)
        {
            List<KeyValuePair<string, IValvariaCutDescription>> cuts = new List<KeyValuePair<string, IValvariaCutDescription>>();
            if (assay.RefsysFluidPkg != null)
            {
                foreach (IRefsysComponent component in assay.RefsysFluidPkg.Components)
                {
                    IValvariaCutDescription cut = GetHypoCut(assay, component);
                    if (cut != null)
                    {
                        cuts.Add(new KeyValuePair<string, IValvariaCutDescription>(component.Name, cut));
                    }
                }
                return cuts;
            }
            foreach (IValvariaCutDescription cut in assay.RefSYSPropertyTable.Cuts.Cuts)
            {
                cuts.Add(new KeyValuePair<string, IValvariaCutDescription>(cut.Name, cut));
            }
            return cuts;
        }

        private static void SetCell(List<string> rowKeys, Dictionary<string, string[]> rows, string key, int column, int columns, double? value)
        {
            string[] row;
            if (!rows.TryGetValue(key, out row))
            {
                row = new string[columns];
                rows.Add(key, row);
                rowKeys.Add(key);
            }
            if (value.HasValue)
            {
                row[column] = value.Value.ToString("G", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// A CSV field, quoted when it holds a comma or a quote.
        /// </summary>
        private static string Quote(string text)
        {
            if (text.IndexOfAny(new[] { ',', '"' }) < 0)
            {
                return text;
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        private void ExecuteExportAssayCommand(object parameter)
        {
            try
            {
                WriteCSVFile(OutputFile);
                System.Windows.MessageBox.Show(VALVARIABasicScreensResource.MessageExportFinished, VALVARIAShellResource.Shell_ProductName);
            }
            catch (Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
        }

        private void ExecuteExportTemplateCommand(object parameter)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "(*.json)|*.json";
            if (dialog.ShowDialog() == true)
            {
                GetMappings().Save(dialog.FileName);
            }
        }
    }
}
