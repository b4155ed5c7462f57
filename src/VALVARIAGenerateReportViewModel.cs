/*
 * Holds a wizard step's report layout settings, which are mirrored into TemplateContainer, and
 * builds an Excel workbook with FlexCel. GenerateReportCommand asks for a path and runs
 * CreateReportFile on a worker thread behind a progress window. CreateReportFile adds one sheet
 * per assay named by the select-assay step and calls GenerateAssayReport for each.
 * GenerateAssayReport writes through the shared xls field and the Set* helpers: a copied header
 * block, an optional general, pure-component, whole-crude and TBP block, then cut-property pages
 * split by RowNumber and ColNumber, with page breaks gathered in _breakLines. RowNumberTip, set by
 * RefreshRowNumber, gates the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using BelneLia.TorroRex.Infrastructure;
using System.Windows;
using System.ComponentModel;
using BelneLia.TorroRex.Utility;
using Microsoft.Win32;
using System.IO;
using Microsoft.Practices.Composite.Presentation.Commands;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows.Media.Imaging;
using System.Threading;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace BelneLia.TorroRex.BasicScreens
{
    public class VALVARIAGenerateReportViewModel : VALVARIAAssayReportBaseViewModel
    {
        /// <summary>
        /// Sentinel compared against values read from the property tables; a value equal to it is
        /// written as "--" instead of a number.
        /// </summary>
        private const double InvalidValue = -32767d;

        /// <summary>
        /// Workbook shared by every report helper below. CreateReportFile replaces it on each run,
        /// and the helpers write to whichever sheet is active, so GenerateAssayReport must run only
        /// after a sheet has been added and activated.
        /// </summary>
        private XlsFile xls = null;
        private IValvariaUnitTable _unitTable;

        /// <summary>
        /// Each ...FontWeight field styles one setting in the view. The value setters switch it to
        /// Bold when a valid value is entered, and BuildData puts all four back to Normal.
        /// </summary>
        private FontWeight _ColumnWidthFontWeight = FontWeights.Normal;
        /// <summary>
        /// Each backing string stays empty until a valid value is set; while it is empty, the
        /// matching getter reads straight from TemplateContainer, which must then be non-null.
        /// </summary>
        private String _colWidth = string.Empty;
        private FontWeight _RowHeightFontWeight = FontWeights.Normal;
        private String _rowHeight = string.Empty;
        private FontWeight _RowNumberFontWeight = FontWeights.Normal;
        private String _rowNumber = string.Empty;
        private FontWeight _ColumnNumberFontWeight = FontWeights.Normal;
        private String _colNumber = string.Empty;

        private string _rowNumberTip = string.Empty;

        private DelegateCommand<object> _exportTemplateCommand = null;
        private DelegateCommand<object> _generateReportCommand = null;

        /// <summary>
        /// Working copy of TemplateContainer.CutProperties, rebuilt before each report. Entries
        /// with an empty Group act as separator rows, so an index into this list differs from the
        /// index into a cuts table's Properties (see GetPropertyIndexWithoutSeparator).
        /// </summary>
        private List<VALVARIAPropertyParameter> _cutProperties = new List<VALVARIAPropertyParameter>();
        /// <summary>
        /// Sheet column of the first cut value: the cut shown at position k on a page lands in
        /// column 7 + k, while columns 2 to 6 hold the property description.
        /// </summary>
        private int _firstDataCol = 7;
        /// <summary>
        /// Font name for cells styled by the Set* helpers; all other cells keep the Normal style
        /// set in SetExcelFormatAndFont.
        /// </summary>
        private string _font = "Calibri";

        /// <summary>
        /// Rows where GenerateAssayReport inserts horizontal page breaks. SetPropertyHeaderAndData
        /// adds the last row of each cut-table page, and the list is cleared for every sheet.
        /// </summary>
        private List<int> _breakLines = new List<int>();

        public VALVARIAGenerateReportViewModel()
        {
            // Compared against CurrentStepVMType in ButtonGroupClick, so that only events meant
            // for this step are handled.
            this.Type = "VALVARIAGenerateReportViewModel";

            // GenerateReportCommand's CanExecute result depends on RowNumberTip and on the
            // selected assays, so RaiseCanExecuteChanged is called from the RowNumberTip setter
            // and from RunCommand.
            ExportTemplateCommand = new DelegateCommand<object>(ExecuteExportTemplateCommand, CanExecuteExportTemplateCommand);
            GenerateReportCommand = new DelegateCommand<object>(ExecuteGenerateReportCommand, CanExecuteGenerateReportCommand);

            this.TextStepTitle = VALVARIABasicScreensResource.TextGenerateReportStepTitle;
            this.WizardIntroduction = VALVARIABasicScreensResource.TextInstructionalForGenerateReportStep;
        }

        /// <summary>
        /// Reloads the four layout values from TemplateContainer through the property setters, so
        /// each value is range-checked and may show a warning box if the stored value is out of
        /// range. The setters mark valid values Bold, which is why the font weights are reset to
        /// Normal afterwards; doing the resets first would leave every field Bold. Nothing happens
        /// while TemplateContainer is null.
        /// </summary>
        public override void BuildData()
        {
            if (this.TemplateContainer != null)
            {
                ColWidth = this.TemplateContainer.ColumnWidth;
                ColNumber = this.TemplateContainer.ColumnNumber;
                RowHeight = this.TemplateContainer.RowHeight;
                RowNumber = this.TemplateContainer.RowNumber;
                RowNumberFontWeight = FontWeights.Normal;
                RowHeightFontWeight = FontWeights.Normal;
                ColumnNumberFontWeight = FontWeights.Normal;
                ColumnWidthFontWeight = FontWeights.Normal;
            }
        }

        public FontWeight ColumnWidthFontWeight
        {
            get { return _ColumnWidthFontWeight; }
            set
            {
                _ColumnWidthFontWeight = value;
                OnPropertyChanged("ColumnWidthFontWeight");
            }
        }

        /// <summary>
        /// Width of the middle columns of each sheet, kept as a string for binding. Only integers
        /// from 1 to 1000 are accepted. Anything else, e.g. "0" or "12.5", shows a warning and
        /// leaves both the backing field and TemplateContainer unchanged. SetColumnWidth later
        /// parses the value as a double and scales it by ExcelMetrics.ColMult.
        /// </summary>
        public String ColWidth
        {
            get
            {
                if (string.IsNullOrEmpty(_colWidth))
                    return TemplateContainer.ColumnWidth;
                else
                    return _colWidth;
            }
            set
            {
                int i;
                if (int.TryParse(value, out i) && i >= 1 && i <= 1000)
                {
                    _colWidth = value;
                    TemplateContainer.ColumnWidth = _colWidth;
                    OnPropertyChanged("ColWidth");
                    ColumnWidthFontWeight = FontWeights.Bold;
                }
                else
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageTextInputIsNotInvalid, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        public FontWeight RowHeightFontWeight
        {
            get { return _RowHeightFontWeight; }
            set
            {
                _RowHeightFontWeight = value;
                OnPropertyChanged("RowHeightFontWeight");
            }
        }

        /// <summary>
        /// Height of every content row. Integers from 1 to 546 are accepted and written through to
        /// TemplateContainer; anything else only raises a warning. RowHeightInt converts the value
        /// for FlexCel.
        /// </summary>
        public String RowHeight
        {
            get
            {
                if (string.IsNullOrEmpty(_rowHeight))
                    return TemplateContainer.RowHeight;
                else
                    return _rowHeight;
            }
            set
            {
                int i;
                if (int.TryParse(value, out i) && i >= 1 && i <= 546)
                {
                    RowHeightFontWeight = FontWeights.Bold;
                    _rowHeight = value;
                    TemplateContainer.RowHeight = _rowHeight;
                    OnPropertyChanged("RowHeight");
                }
                else
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageTextInputIsNotInvalid, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
        /// <summary>
        /// Scales RowHeight by FlxConsts.RowMult into the units SetRowHeight takes, truncating
        /// toward zero. When RowHeight does not parse, TryParse leaves rowHeight at 0, so 0 is
        /// returned rather than -1.
        /// </summary>
        private int RowHeightInt
        {
            get
            {
                int rowHeight = -1;
                if (int.TryParse(RowHeight, out rowHeight))
                {
                    return (int)(rowHeight * FlxConsts.RowMult);
                }
                else
                    return rowHeight;
            }
        }
        /// <summary>
        /// Rows per printed page, used by SetCutPropertyFormat and SetPropertyHeaderAndData to find
        /// the next page-break row. Both branches return rowNum. On a failed parse TryParse has set
        /// it to 0, so an unparseable RowNumber gives 0.
        /// </summary>
        public int RowNumberInt
        {
            get
            {
                int rowNum = -1;
                if (int.TryParse(RowNumber, out rowNum))
                {
                    return rowNum;
                }
                else
                    return rowNum;
            }
        }
        public FontWeight RowNumberFontWeight
        {
            get { return _RowNumberFontWeight; }
            set
            {
                _RowNumberFontWeight = value;
                OnPropertyChanged("RowNumberFontWeight");
            }
        }
        /// <summary>
        /// Rows per printed page, stored as a string and written through to TemplateContainer when
        /// accepted. A non-integer shows the generic warning. An integer below the minimum shows a
        /// message naming that minimum. Neither changes the stored value.
        /// </summary>
        public String RowNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_rowNumber))
                    return TemplateContainer.RowNumber;
                else
                    return _rowNumber;
            }
            set
            {
                int i;
                bool isInt = int.TryParse(value, out i);

                int GPWNum = TemplateContainer.GetGPWNum();
                //页眉页脚行数
                int headerFooterSize = 25;
                if (GPWNum == 1)
                {
                    headerFooterSize = 15;
                }
                // minRowNum is the larger of GPWNum + headerFooterSize and 19. Examples: GPWNum 1
                // gives 1 + 15 = 16, which is raised to 19; GPWNum 0 gives 25; GPWNum 30 gives 55.
                // RefreshRowNumber repeats this calculation, so the two must change together.
                int minRowNum = 0;
                if (GPWNum + headerFooterSize > 9 + 10)
                {
                    minRowNum = GPWNum + headerFooterSize;
                }
                else
                {
                    minRowNum = 9 + 10;
                }

                // There is no upper bound. Clearing RowNumberTip here raises CanExecuteChanged and
                // can re-enable GenerateReportCommand.
                if (isInt && i >= minRowNum)
                {
                    RowNumberFontWeight = FontWeights.Bold;
                    _rowNumber = value;
                    TemplateContainer.RowNumber = _rowNumber;
                    RowNumberTip = string.Empty;
                    OnPropertyChanged("RowNumber");
                }
                else if (!isInt)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageTextInputIsNotInvalid, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (i < minRowNum)
                {
                    MessageBox.Show(String.Format(VALVARIABasicScreensResource.Msg_RowNumberLimited, minRowNum), VALVARIAShellResource.Shell_ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
                }
                
            }
        }
        public FontWeight ColumnNumberFontWeight
        {
            get { return _ColumnNumberFontWeight; }
            set
            {
                _ColumnNumberFontWeight = value;
                OnPropertyChanged("ColumnNumberFontWeight");
            }
        }
        /// <summary>
        /// Total sheet columns, including the blank margin column at each edge. At least 23 is
        /// required. With 23, SetColumnWidth creates columns 1 to 23, so the TBP block's last
        /// column, 22, sits left of the margin, and GenerateAssayReport gets 23 - 7 = 16 cut
        /// columns per page. Non-numbers and smaller numbers show different warnings and change
        /// nothing.
        /// </summary>
        public String ColNumber
        {
            get
            {
                if (string.IsNullOrEmpty(_colNumber))
                    return TemplateContainer.ColumnNumber;
                else
                    return _colNumber;
            }
            set
            {
                int i;
                if (int.TryParse(value, out i) && i >= 23)
                {
                    _colNumber = value;
                    TemplateContainer.ColumnNumber = _colNumber;
                    OnPropertyChanged("ColNumber");
                    ColumnNumberFontWeight = FontWeights.Bold;
                }
                else if (int.TryParse(value, out i) && i < 23)
                {
                    MessageBox.Show(VALVARIABasicScreensResource.Msg_ColumnNumberLimited, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    MessageBox.Show(VALVARIABasicScreensResource.MessageTextInputIsNotInvalid, VALVARIAShellResource.Shell_MainWndTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged before the property notification, because
        /// CanExecuteGenerateReportCommand returns true only while this text is empty.
        /// </summary>
        public string RowNumberTip
        {
            get { return _rowNumberTip; }
            set
            {
                _rowNumberTip = value;
                GenerateReportCommand.RaiseCanExecuteChanged();
                OnPropertyChanged("RowNumberTip");
            }
        }

        #region ExportTemplate Command

        private bool CanExecuteExportTemplateCommand(object arg)
        {
            return true;
        }

        /// <summary>
        /// Serialises TemplateContainer as VALVARIAAssayReportContainer JSON into the chosen file.
        /// A cancelled dialog or a null container writes nothing.
        /// </summary>
        private void ExecuteExportTemplateCommand(object obj)
        {
            var dialog = new SaveFileDialog();
            dialog.Filter = @"(*.json)|*.json";
            if (dialog.ShowDialog() == true && TemplateContainer != null)
            {
                // The relations are cleared on the live container, not on a copy, so they also
                // stay cleared after the file is written, not only in the JSON.
                if (TemplateContainer.AllPropertyCutRelation != null && TemplateContainer.AllPropertyCutRelation.Count != 0)
                {
                    TemplateContainer.AllPropertyCutRelation.Clear();
                }

                var json = VALVARIAUtility.GetJsonByObject(TemplateContainer, typeof(VALVARIAAssayReportContainer));
                File.WriteAllText(dialog.FileName, json);
            }
        }

        public DelegateCommand<object> ExportTemplateCommand
        {
            get { return _exportTemplateCommand; }
            set { _exportTemplateCommand = value; }
        }
        #endregion

        #region GenerateReport Command

        public DelegateCommand<object> GenerateReportCommand
        {
            get { return _generateReportCommand; }
            set { _generateReportCommand = value; }
        }

        /// <summary>
        /// Asks the select-assay step for its assay names through RunCommand, which fills
        /// result.Result. The command is disabled when that list is empty or when RowNumberTip
        /// holds text. When no select-assay step is found, only RowNumberTip decides.
        /// </summary>
        private bool CanExecuteGenerateReportCommand(object arg)
        {
            IValvariaViewModel selectAssayVM = Parent.GetChildByType("VALVARIASelectAssayViewModel");
            if (selectAssayVM != null)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                selectAssayVM.RunCommand("GetAssayNameList", result);
                List<String> assayNameList = result.Result as List<String>;
                if (assayNameList.Count == 0)
                    return false;
            }

            if (string.Equals(RowNumberTip, string.Empty))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Nothing starts if the dialog is cancelled. The report is built on a worker thread that
        /// StartWorkThread starts with the path as its argument. The progress window is shown with
        /// its stop button hidden.
        /// </summary>
        private void ExecuteGenerateReportCommand(object obj)
        {
            var dialog = new SaveFileDialog();
            dialog.Title = VALVARIABasicScreensResource.TextAssayReport; ;
            dialog.Filter = @"(*.xlsx)|*.xlsx";
            if (dialog.ShowDialog() == true)
            {
                string filePath = @dialog.FileName;
                VALVARIAProgressWindowHelp.Initialize(null);
                VALVARIAProgressWindowHelp.InitializeProgressWindow(VALVARIABasicScreensResource.MessageGenerateReport);
                VALVARIAProgressWindowHelp.StartWorkThread(new ParameterizedThreadStart(CreateReportFile), filePath);
                VALVARIAProgressWindowHelp.ShowStopButton(false);
                VALVARIAProgressWindowHelp.ShowProgressWindow();
            }
        }

        /// <summary>
        /// Builds one sheet per selected assay, removes the initial blank sheet, saves the file and
        /// opens it with its associated program. Any exception closes the progress window and is
        /// reported through VALVARIAMessageService. An empty path or an empty assay list does
        /// nothing.
        /// </summary>
        private void CreateReportFile(object filePath)
        {
            String path = filePath as String;
            if (String.IsNullOrEmpty(path))
                return;

            // The sibling step is queried again on the worker thread, so the list reflects the
            // selection at that moment. Without a select-assay step the list stays empty and the
            // method returns.
            List<String> assayNameList = new List<string>();
            IValvariaViewModel selectAssayVM = Parent.GetChildByType("VALVARIASelectAssayViewModel");
            if (selectAssayVM != null)
            {
                VALVARIACommandGeneralResult result = new VALVARIACommandGeneralResult();
                selectAssayVM.RunCommand("GetAssayNameList", result);
                assayNameList = result.Result as List<String>;
            }

            if (assayNameList.Count == 0)
                return;

            // Rebuilds _cutProperties from the template before any sheet is written;
            // GenerateAssayReport and CreateTableForCuts read only this copy.
            CleanExtraSeparatorsInCutProperties();

            try
            {
                // The true argument lets Save overwrite an existing file, so a path picked over an
                // existing workbook can be written. Saving the empty one-sheet file first means a
                // path that cannot be written throws into the catch below before any assay is
                // processed.
                xls = new XlsFile(true);
                xls.NewFile(1, TExcelFileFormat.v2010);
                xls.Save(path);

                foreach (var assayName in assayNameList)
                {
                    VALVARIAProgressWindowHelp.RefreshProgress(assayName);

                    //1 Get Assay
                    // A missing assay is skipped, so the others are still saved and the progress
                    // window closes.
                    IValvariaAssay assay = ValvariaCase.FindAssay(assayName);
                    if (assay == null) continue;

                    //2 New excel sheet, name as assay name                    
                    xls.AddSheet();
                    // The most recently added sheet is number SheetCount. Making it active directs
                    // every following helper call, which all use xls's active sheet, to this
                    // assay's sheet.
                    xls.ActiveSheet = xls.SheetCount;
                    xls.SheetName = assay.Name;

                    //3 Generate report
                    GenerateAssayReport(assay);
                }

                if(assayNameList.Count != 0)
                {
                    DeleteExtraSheet();
                }

                //5 Save xls file
                xls.Save(path);

                // The progress window is closed here before the file is opened, and also in the
                // catch, so it closes whether the run finishes or throws.
                VALVARIAProgressWindowHelp.CloseProgressWindow();

                //6 Open file
                System.Diagnostics.Process.Start(path);
            }
            catch (Exception e)
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow();
                VALVARIAMessageService.HandleMessage(e.Message);
                return;
            }
        }


        /// <summary>
        /// Clears _cutProperties and copies every entry of TemplateContainer.CutProperties into it,
        /// separators included, so a second report does not append to the first run's list.
        /// </summary>
        private void CleanExtraSeparatorsInCutProperties()
        {
            _cutProperties.Clear();

            foreach (var p in TemplateContainer.CutProperties)
            {
                _cutProperties.Add(p);
            }
        }
        /// <summary>
        /// Searches for any sheet named "Sheet1". On the first match it deletes sheet number 1,
        /// whichever sheet matched, and stops. The blank sheet from NewFile comes before every
        /// added assay sheet, so deleting number 1 removes it. If no sheet has that name, nothing
        /// is deleted and the blank sheet stays in the saved file.
        /// </summary>
        private void DeleteExtraSheet()
        {
            for(int i = 1; i <= xls.SheetCount; i++)
            {
                xls.ActiveSheet = i;
                if(xls.SheetName == "Sheet1")
                {
                    xls.DeleteSheet(1);
                    break;
                }
            }
        }
        #endregion

        #region Code for excel file

        /// <summary>
        /// Each read resolves IValvariaUnitTable from UnityContainer. A value given to the setter
        /// is stored in _unitTable, which the getter does not read.
        /// </summary>
        public IValvariaUnitTable UnitTable
        {
            get
            {
                return UnityContainer.Resolve<IValvariaUnitTable>();
            }
            set
            {
                _unitTable = value;
            }
        }

        /// <summary>
        /// Adds a property instance named by prop to the table's Properties and fills its parameter
        /// by type. Callers ignore the return value and read the instance back through
        /// table.Properties. A Real parameter that does not parse becomes NaN. An Integer parameter
        /// uses int.Parse, so a non-integer throws, and the catch in CreateReportFile turns that
        /// into a message. When GetPropertyParaUnit finds a unit, the value is set in that unit;
        /// otherwise it is taken as SI. A String parameter gets the template's cut temperature
        /// unit.
        /// </summary>
        private IValvariaPropertyInstance CreatePropertyInstanceForCutTable(IValvariaPropertiesForCutsTable table, VALVARIAPropertyParameter prop)
        {
            if (table == null || prop == null || prop.PropertyName == null)
                return null;

            IValvariaPropertyInstance propertyInstance = table.Properties.CreatePropertyInstance(prop.PropertyName);

            if (propertyInstance.Property.ParameterType == ValvariaValueType.Real)
            {
                double value = double.NaN;
                if (!double.TryParse(prop.ParameterValue.ToString(), out value))
                {
                    value = double.NaN;
                }

                IValvariaUnitValue propUnit = GetPropertyParaUnit(prop);
                if (propUnit == null)
                    propertyInstance.Parameter.ValueSI = value;
                else
                    propertyInstance.Parameter.SetValueInUnits(value, propUnit);
            }
            if (propertyInstance.Property.ParameterType == ValvariaValueType.Integer)
            {
                int value = int.Parse(prop.ParameterValue.ToString());
                IValvariaUnitValue propUnit = GetPropertyParaUnit(prop);
                if (propUnit == null)
                    propertyInstance.Parameter.ValueSI = value;
                else
                    propertyInstance.Parameter.SetValueInUnits(value, propUnit);
            }
            if (propertyInstance.Property.ParameterType == ValvariaValueType.String)
            {
                propertyInstance.Parameter.StringValue = (prop.ParameterObjectValue).ToString();
                IValvariaUnitValue propUnit = this.UnitTable.FindDimension("Temperature").FindValue(this.TemplateContainer.CutTemperatureUnit);
                propertyInstance.UnitValue = propUnit;
            }
            // Method is copied only when it is set, so an empty value leaves whatever
            // CreatePropertyInstance assigned.
            if (!string.IsNullOrEmpty(prop.Method))
            {
                propertyInstance.Method = prop.Method;
            }

            return propertyInstance;
        }

        /// <summary>
        /// Finds the first property in the registered groups whose Name equals the parameter's
        /// PropertyName (ordinal, case-sensitive), then looks up the parameter's unit in that
        /// property's parameter dimension. It returns null when no property matches or when the
        /// dimension or unit name is empty; CreatePropertyInstanceForCutTable then treats the value
        /// as SI. GetPropertyUnit does the same for the value's unit. For the distillation
        /// properties in CreateTableForTBPDistillation, for example, the parameter is a temperature
        /// and the value a percentage.
        /// </summary>
        private IValvariaUnitValue GetPropertyParaUnit(VALVARIAPropertyParameter property)
        {
            IValvariaUnitValue propUnit = null;
            String propName = property.PropertyName;
            String unitName = property.ParameterUnitValue;
            String unitDimension = string.Empty;
            bool isFind = false;

            List<IValvariaPropertyGroup> list = GetPropertyGroups();
            foreach (IValvariaPropertyGroup group in list)
            {
                foreach (IValvariaProperty prop in group.Properties)
                {
                    if (prop.Name.Equals(propName))
                    {
                        unitDimension = prop.ParameterUnitDimensionName;
                        isFind = true;
                        break;
                    }
                }
                if (isFind)
                {
                    break;
                }
            }
            if (isFind && !string.IsNullOrEmpty(unitDimension) && !string.IsNullOrEmpty(unitName))
            {
                propUnit = UnitTable.FindDimension(unitDimension).FindValue(unitName);
            }

            return propUnit;
        }

        /// <summary>
        /// Resolves the property list from UnityContainer on every call and copies its groups into
        /// a new list. Both unit lookups scan this list once per property.
        /// </summary>
        private List<IValvariaPropertyGroup> GetPropertyGroups()
        {
            IValvariaPropertyList propList = UnityContainer.Resolve<IValvariaPropertyList>();
            IValvariaPropertyGroupList groupList = propList.GroupList;
            return groupList.Groups.ToList();
        }
        #endregion

        /// <summary>
        /// Lays out one assay on the active sheet in this order: column widths, the seven header
        /// rows with crude name and reference, the logo, the GPW block, then pages of the cut
        /// table. Cut pages come in column groups of cutNumPerPage cuts. Within a group, properties
        /// continue onto further pages once a page's rows are full. Each page begins with a copy of
        /// the header rows and six cut-header rows. The method ends with print setup and inserts
        /// the page breaks collected in _breakLines.
        /// </summary>
        public void GenerateAssayReport(IValvariaAssay assay)
        {
            if (assay == null)
                return;

            _breakLines.Clear();

            // cutNumPerPage is ColNumber minus the two margin columns and the five description
            // columns 2 to 6, so ColNumber 23 gives 16 cuts filling columns 7 to 22. The default
            // of 16 applies only when ColNumber does not parse.
            int cutNumPerPage = 16;
            int lastRowHeight = 280;

            int GPWNum = TemplateContainer.GetGPWNum();

            int temp;
            if (int.TryParse(ColNumber, out temp))
            {
                cutNumPerPage = temp - 2 - 5;
            }

            #region Excel file initialization
            SetExcelFormatAndFont();

            SetColumnWidth();

            // Rows 1 to 7 form the header block that LogoAndDescription(false) copies to the top
            // of each later page. Each call targets RowCount + 1 and relies on RowCount growing
            // with it, so the seven calls append the rows in order.
            xls.SetRowHeight(xls.RowCount + 1, 250);
            xls.SetRowHeight(xls.RowCount + 1, 250);
            xls.SetRowHeight(xls.RowCount + 1, 250);
            xls.SetRowHeight(xls.RowCount + 1, 250);

            xls.SetRowHeight(xls.RowCount + 1, 320);
            xls.SetRowHeight(xls.RowCount + 1, 320);

            xls.SetRowHeight(xls.RowCount + 1, 200);

            int startCol = 10;
            // Labels sit in column 10 and values in column 11 of rows 5 and 6. Size20 is in
            // twentieths of a point, so 240 is 12 pt. Each format starts from the visible format
            // of another header cell. The value formats set no font name, so they keep that cell's
            // font.
            TFlxFormat format = xls.GetCellVisibleFormatDef(5, 6);
            format.Font.Name = _font;
            format.Font.Size20 = 240;
            format.Font.Family = 2;
            format.HAlignment = THFlxAlignment.right;
            format.VAlignment = TVFlxAlignment.bottom;
            xls.SetCellFormat(5, startCol, xls.AddFormat(format));
            xls.SetCellValue(5, startCol, "Crude:");
            format = xls.GetCellVisibleFormatDef(5, 8);
            format.Font.Size20 = 240;
            format.Font.Style = TFlxFontStyles.Bold;
            format.Font.Family = 2;
            xls.SetCellFormat(5, startCol + 1, xls.AddFormat(format));
            xls.SetCellValue(5, startCol + 1, assay.Description.Name);

            format = xls.GetCellVisibleFormatDef(6, 7);
            format.Font.Size20 = 240;
            format.Font.Family = 2;
            format.HAlignment = THFlxAlignment.right;
            format.VAlignment = TVFlxAlignment.bottom;
            xls.SetCellFormat(6, startCol, xls.AddFormat(format));
            xls.SetCellValue(6, startCol, "Reference:");
            format = xls.GetCellVisibleFormatDef(6, 8);
            format.Font.Size20 = 240;
            format.Font.Style = TFlxFontStyles.Bold;
            format.Font.Family = 2;
            xls.SetCellFormat(6, startCol + 1, xls.AddFormat(format));
            xls.SetCellValue(6, startCol + 1, assay.Description.SourceReference);

            ////////////// LOGO AND DESCRIPTION ///////////////////
            LogoAndDescription(true);
            
            ///////////// GPWNum ///////////////
            SetGPWTFormatAndData(assay, GPWNum);


            //1 TABLE TITLE

            if (GPWNum != 1)
            {
                // Spacer row between the GPW block and the cut table. It is skipped when GPWNum is
                // 1, the case in which SetGPWTFormatAndData writes nothing. For GPWNum 0 or less
                // the spacer is still added, although that block is empty.
                xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
            }
            #endregion 

            #region Cut Table and Cut Properties Table show

            //2.1 Get Cut table and properties table
            IValvariaPropertiesForCutsTable tableForCuts = CreateTableForCuts(assay);

            //The total cut num showed in the page
            int cutNum = tableForCuts.Cuts.Length;
            // cutNum caps the first column group. For example, with 20 cuts and 16 per page, cuts
            // 0 to 15 are shown first and the remaining four come in the later-groups loop.
            if (tableForCuts.Cuts.Length > cutNumPerPage)
            {
                cutNum = cutNumPerPage;
            }

            //////////////// COLUMN TITLE ////////////////////////////////

            SetCutPropertiesPartHeaders(true);

            // Cut headers go into the six rows just appended, counted back from RowCount, so
            // SetTempHeaders must run directly after SetCutPropertiesPartHeaders.
            for (int i = 0; i < cutNum; i++)
            {
                SetTempHeaders(tableForCuts, i, i);
            }

            //set format for cut properties table including first page and following pages
            int pageStartRow = -1;
            // The page starts at row 1. On return, pageStartRow holds the first property row,
            // which SetPropertyHeaderAndData takes as its start.
            SetCutPropertyFormat(1, true, lastRowHeight, ref pageStartRow);

            //2.2 -How many loops to get 
            int propIndex = 0;
            int cutIndex = 0;

            // propIndex and cutIndex come back advanced: propIndex to the first property not yet
            // written, and cutIndex to the first cut not yet shown.
            SetPropertyHeaderAndData(tableForCuts, ref propIndex, 0, cutNumPerPage, ref cutIndex, pageStartRow, assay);

            //Data for following pages
            if (propIndex <= _cutProperties.Count - 1)
            {
                // Runs once per further page of the first column group. The bound of
                // _cutProperties.Count only caps the iterations; the break below ends the loop
                // once every property has been written.
                for (int i = 0; i < _cutProperties.Count; i++)
                {
                    //set title of Cut property before each loop
                    int propStartRow = xls.RowCount + 1;
                    
                    // Each further page begins at the row stored in propStartRow above.
                    // SetCutPropertyFormat receives that row as the page's first row for its
                    // page-break and grey-frame calculations.
                    LogoAndDescription(false);

                    SetCutPropertiesPartHeaders(true);
                    for (int j = 0; j < cutNum; j++)
                    {
                        SetTempHeaders(tableForCuts, j, j);
                    }

                    //set format for the loop of cut properties
                    SetCutPropertyFormat(propStartRow, true, lastRowHeight, ref pageStartRow);

                    ////set cut property names and value
                    SetPropertyHeaderAndData(tableForCuts, ref propIndex, 0, cutNumPerPage, ref cutIndex, pageStartRow, assay);

                    if (propIndex > _cutProperties.Count - 1)
                        break;
                }
            }

            // When more cuts remain than fit in the first group, the same properties are repeated
            // for each further group of up to cutNumPerPage cuts. For example, 40 cuts at 16 per
            // page give groups 0–15, 16–31 and 32–39.
            if (cutIndex <= TemplateContainer.CutInfo.Count - 1)
            {
                for (int j = 0; j < TemplateContainer.CutInfo.Count; j++)
                {
                    // Each group restarts the property list from the top. startCutIndex keeps
                    // where this group begins, while the calls below advance cutIndex to where the
                    // next group begins.
                    propIndex = 0;
                    int startCutIndex = cutIndex;

                    for (int i = 0; i < _cutProperties.Count; i++)
                    {
                        int propStartRow = xls.RowCount + 1;
                        
                        LogoAndDescription(false);

                        // isFirst false omits the extra box around column 7, and
                        // SetCutPropertyFormat below is called with hasWholeCrude false to match.
                        SetCutPropertiesPartHeaders(false);
                        int index = 0;
                        // index is the page column for cut k, counting from 0 at column 7, and it
                        // stops at cutNumPerPage.
                        for (int k = startCutIndex; k < tableForCuts.Cuts.Length; k++)
                        {
                            SetTempHeaders(tableForCuts, index, k);
                            index++;

                            if (index == cutNumPerPage)
                            {
                                break;
                            }
                        }

                        SetCutPropertyFormat(propStartRow, false, lastRowHeight, ref pageStartRow);

                        ////set cut property names and value
                        SetPropertyHeaderAndData(tableForCuts, ref propIndex, startCutIndex, cutNumPerPage, ref cutIndex, pageStartRow, assay);

                        if (propIndex > _cutProperties.Count - 1)
                            break;
                    }
                    // Stops once the last group has been written; the loop bound of CutInfo.Count
                    // only caps the number of groups.
                    if (cutIndex > TemplateContainer.CutInfo.Count - 1)
                        break;
                }
            }

            // The default footer "Page &P" prints the page number on each page; all other header
            // and footer texts are empty.
            THeaderAndFooter tHF = new THeaderAndFooter();
            tHF.AlignMargins = true;
            tHF.ScaleWithDoc = false;
            tHF.DiffFirstPage = false;
            tHF.DiffEvenPages = false;
            tHF.DefaultHeader = "";
            tHF.DefaultFooter = "Page &P";
            tHF.FirstHeader = "";
            tHF.FirstFooter = "";
            tHF.EvenHeader = "";
            tHF.EvenFooter = "";
            xls.SetPageHeaderAndFooter(tHF);
            xls.PrintHCentered = true;
            xls.PrintVCentered = true;
            xls.SetPrintMargins(new TXlsMargins(0.3, 0.3, 0.3, 0.3, 0.5, 0.2));
            // PrintToFit with zero vertical pages leaves the page count down the sheet open, while
            // the breaks inserted below decide where the cut-table pages split.
            xls.PrintToFit = true;
            xls.PrintNumberOfVerticalPages = 0;
            xls.PrintXResolution = 600;
            xls.PrintYResolution = 600;
            xls.PrintOptions = TPrintOptions.Orientation;
            xls.PrintPaperSize = TPaperSize.Letter;
            xls.DocumentProperties.SetStandardProperty(TPropertyId.Author, VALVARIABasicScreensResource.TextAspenAssayManagement);
            xls.DocumentProperties.SetStandardProperty(TPropertyId.Manager, VALVARIABasicScreensResource.TextBelneLia);

            //Add horizontal page breaks
            foreach (var row in _breakLines)
            {
                // Each stored row is the last row of a cut-table page, as recorded at the end of
                // SetPropertyHeaderAndData.
                xls.InsertHPageBreak(row);
            }
            //Add vertical breaks
            xls.InsertVPageBreak(xls.ColCount);

            #endregion

        }

        /// <summary>
        /// Appends the body rows of one cut-table page and frames them. The body runs from the next
        /// free row to two rows before the next break row, which is the smallest multiple of
        /// RowNumberInt above pageStartRow. One closing row follows, then a row of height
        /// lastRowHeight, and the whole page from pageStartRow is framed in grey. Example with
        /// RowNumber 50, the page starting at row 1 and the cut header ending at row 29: rows 30 to
        /// 49 are body, row 50 is the last row, the frame spans rows 1 to 50, and propertyStartRow
        /// returns 31.
        /// </summary>
        private void SetCutPropertyFormat(int pageStartRow, bool hasWholeCrude, int lastRowHeight, ref int propertyStartRow)
        {
            //calculate pageStartRow
            int nextRowForHorizontalPageBreak = -1;
            int oldRow = xls.RowCount + 1;
            propertyStartRow = xls.RowCount + 2;
            
            // Smallest multiple of RowNumberInt above the page's first row, or -1 when none turns
            // up, which happens only when RowNumberInt is not positive.
            for (int i = 1; i <= pageStartRow + 1; i++)
            {
                if (pageStartRow < i * RowNumberInt)
                {
                    nextRowForHorizontalPageBreak = i * RowNumberInt;
                    break;
                }
            }

            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);

            // Caps the body at RowNumberInt rows even if the break row is never reached. With
            // RowNumberInt 0, this loop adds no rows.
            for (int i = 1; i <= RowNumberInt; i++)
            {
                xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
                if (xls.RowCount == nextRowForHorizontalPageBreak - 2)
                    break;
            }
            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);

            //---Set format---
            SetBorders(oldRow, xls.RowCount, 2, xls.ColCount - 1, TExcelColor.Automatic);

            // Column 6 closes the description area. Column 7 gets its own right border only on
            // first-group pages, where SetCutPropertiesPartHeaders also boxes it.
            SetCellsRightBlackBorder(oldRow, xls.RowCount, 6);
            if (hasWholeCrude)
            {
                SetCellsRightBlackBorder(oldRow, xls.RowCount, 7);
            }

            //Set bottom the style of last 1 rows
            xls.SetRowHeight(xls.RowCount + 1, lastRowHeight);

            SetBorders(pageStartRow, xls.RowCount, 1, xls.ColCount, TUIColor.FromArgb(192, 192, 192));
        }

        /// <summary>
        /// Writes property rows from propIndex onward, starting at propStartRow, until the row
        /// passes two rows above the next multiple of RowNumberInt. It then records RowCount in
        /// _breakLines as the end of the page. A separator entry (empty Group) takes two rows and
        /// underlines the first one. Any other entry takes one row: the description in column 2,
        /// then one cell per cut from startCutIndex, up to cutNumPerPage cells. Continuing the
        /// SetCutPropertyFormat example, a start of 31 with the next multiple at 50 fills rows 31
        /// to 48 and records 50.
        /// </summary>
        private void SetPropertyHeaderAndData(IValvariaPropertiesForCutsTable tableForCuts, ref int propIndex, int startCutIndex, int cutNumPerPage, ref int endCutIndex, int propStartRow, IValvariaAssay assay)
        {
            int nextRowForHorizontalPageBreak = -1;
            for (int i = 1; i <= propStartRow + 1; i++)
            {
                if (propStartRow < i * RowNumberInt)
                {
                    nextRowForHorizontalPageBreak = i * RowNumberInt - 2;
                    break;
                }
            }

            for (int i = propIndex; i < _cutProperties.Count; i++)
            {                
                if(string.IsNullOrEmpty(_cutProperties[i].Group))
                { 
                    xls.SetRowHeight(propStartRow, RowHeightInt);
                    xls.SetRowHeight(propStartRow + 1, RowHeightInt);
                    if (propStartRow != nextRowForHorizontalPageBreak+1)
                    {
                        SetBottomWithBlackBorder(propStartRow, 2, xls.ColCount - 1);
                    }
                    propStartRow += 2;
                }
                else if(!string.IsNullOrEmpty(_cutProperties[i].Group))
                { 
                    //Get properties for cuts table
                    IValvariaPropertyInstance propertyInstance = VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, UnitTable, _cutProperties[i]);
                    // A "User Defined" property that the utility cannot build is taken from the
                    // assay's own characterization instead, and the result is passed to
                    // GetDescriptionFromParameterInstance.
                    if (propertyInstance == null && string.Equals(_cutProperties[i].Group, "User Defined"))
                    {
                        propertyInstance = assay.Characterization.Properties.PropertyInstancesForProperty(_cutProperties[i].PropertyName).FirstOrDefault();
                    }
                    SetTextLeft(propStartRow, 2, GetDescriptionFromParameterInstance(propertyInstance, _cutProperties[i]));

                    // Unit for reading values: the property's value dimension combined with the
                    // parameter's UnitValue, or null when either cannot be found.
                    IValvariaUnitValue uv = GetPropertyUnit(_cutProperties[i]);

                    //record cutIndex
                    int actualIndex = 0;
                    // Maps the position in _cutProperties to the position in
                    // tableForCuts.Properties by discounting separators.
                    int propertyIndex = GetPropertyIndexWithoutSeparator(i);

                    // actualIndex is the page column (sheet column 7 + actualIndex). It advances
                    // for every cut, shown or not, so a missing or unselected combination leaves
                    // an empty cell and later cuts stay under the headers that SetTempHeaders
                    // wrote. endCutIndex ends as the next cut to show after this page. The loop
                    // runs to CutInfo.Count, which equals tableForCuts.Cuts.Length because
                    // CreateTableForCuts adds one cut per CutInfo entry.
                    for (int j = startCutIndex; j < TemplateContainer.CutInfo.Count; j++)
                    {
                        if (tableForCuts.Cuts[j] == null || tableForCuts.Properties[propertyIndex] == null)
                        {
                            actualIndex++;
                            endCutIndex = j + 1;
                            if (actualIndex == cutNumPerPage)
                            {
                                break;
                            }
                            continue;
                        }

                        if (!TemplateContainer.IsRelationSelected(_cutProperties[i], tableForCuts.Cuts[j].Name))
                        {
                            actualIndex++;
                            endCutIndex = j + 1;
                            if (actualIndex == cutNumPerPage)
                            {
                                break;
                            }
                        }
                        else
                        {
                            IValvariaPropertyValue propValue = tableForCuts[tableForCuts.Cuts[j], tableForCuts.Properties[propertyIndex]];

                            // A missing or Invalid value, the InvalidValue sentinel, or a value
                            // below the property's LowerLimit prints "--". Otherwise the number is
                            // written in unit uv.
                            if (propValue == null || propValue.VType == ValvariaValueType.Invalid)
                            {
                                SetTextRight(propStartRow, actualIndex + _firstDataCol, "--");
                            }
                            else
                            {
                                double value = propValue.GetValueInUnits(uv);
                                if (value == InvalidValue)
                                {
                                    SetTextRight(propStartRow, actualIndex + _firstDataCol, "--");                                    
                                }
                                else if (tableForCuts.Properties[propertyIndex].Property != null && value < tableForCuts.Properties[propertyIndex].Property.LowerLimit)
                                {
                                    SetTextRight(propStartRow, actualIndex + _firstDataCol, "--");
                                }
                                else
                                {
                                    SetTextRight(propStartRow, actualIndex + _firstDataCol, value);
                                }
                            }

                            actualIndex++;
                            endCutIndex = j + 1;
                            if (actualIndex == cutNumPerPage)
                            {
                                break;
                            }
                        }
                    }
                    propStartRow++;                    
                }

                //Goto next property
                propIndex = i + 1;

                // The page is full. The remaining properties continue on the next page, and
                // propIndex already points at the first of them.
                if (propStartRow > nextRowForHorizontalPageBreak)
                {
                    break;
                }
            }
            _breakLines.Add(xls.RowCount);
        }

        /// <summary>
        /// Writes one cut's column header into the six rows just appended, counted back from
        /// RowCount: the name goes on the second row, the start temperature on the fourth and the
        /// end on the fifth. A bound within TOL of the predefined IBP or FBP is labelled "IBP" or
        /// "FBP" instead of a number. A cut named "Whole Crude" spanning both has its name split
        /// over the first two rows. colIndex picks the page column and cutIndex the cut; the two
        /// differ in later column groups.
        /// </summary>
        private void SetTempHeaders(IValvariaPropertiesForCutsTable tableForCuts, int colIndex, int cutIndex)
        {
            // Numeric bounds are written in the template's cut temperature unit, then rounded by
            // SetTextRightDoubleTemperature.
            IValvariaUnitValue unitValue = UnitTable.FindDimension("Temperature").FindValue(TemplateContainer.CutTemperatureUnit);

            if (Math.Abs(tableForCuts.Cuts[cutIndex].LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL
                && Math.Abs(tableForCuts.Cuts[cutIndex].UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
            {
                 if (string.Equals("Whole Crude", tableForCuts.Cuts[cutIndex].Name))
                {
                    SetBoldTextRight(xls.RowCount - 5, colIndex + _firstDataCol, "Whole");
                    SetBoldTextRight(xls.RowCount - 4, colIndex + _firstDataCol, "Crude");
                }
                else
                    SetBoldTextRight(xls.RowCount - 4, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].Name);
                SetTextRightDoubleTemperature(xls.RowCount - 2, colIndex + _firstDataCol, "IBP");
                SetTextRightDoubleTemperature(xls.RowCount - 1, colIndex + _firstDataCol, "FBP");
            }
            else if (Math.Abs(tableForCuts.Cuts[cutIndex].LowerTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.IBP) <= VALVARIAPreDefineValue.TOL)
            {
                SetBoldTextRight(xls.RowCount - 4, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].Name);
                SetTextRightDoubleTemperature(xls.RowCount - 2, colIndex + _firstDataCol, "IBP");
                SetTextRightDoubleTemperature(xls.RowCount - 1, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].UpperTemperature.GetValueStringInUnits(unitValue));
                                       
            }
            else if (Math.Abs(tableForCuts.Cuts[cutIndex].UpperTemperature.ValueInCurrentUnits - VALVARIAPreDefineValue.FBP) <= VALVARIAPreDefineValue.TOL)
            {
                SetBoldTextRight(xls.RowCount - 4, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].Name);
                SetTextRightDoubleTemperature(xls.RowCount - 2, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].LowerTemperature.GetValueStringInUnits(unitValue));
                SetTextRightDoubleTemperature(xls.RowCount - 1, colIndex + _firstDataCol, "FBP");
            }
            else
            {
                SetBoldTextRight(xls.RowCount - 4, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].Name);
                SetTextRightDoubleTemperature(xls.RowCount - 2, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].LowerTemperature.GetValueStringInUnits(unitValue));
                SetTextRightDoubleTemperature(xls.RowCount - 1, colIndex + _firstDataCol, tableForCuts.Cuts[cutIndex].UpperTemperature.GetValueStringInUnits(unitValue));
            }
        }

        /// <summary>
        /// Counts the separators (empty Group) at positions 0 to p and subtracts them. For example,
        /// for [A, separator, B] and p = 2 it returns 1, which is B's position among
        /// non-separators. This matches tableForCuts.Properties only when exactly the non-separator
        /// entries have a PropertyName, since CreateTableForCuts skips null names rather than empty
        /// groups.
        /// </summary>
        private int GetPropertyIndexWithoutSeparator(int p)
        {
            int propertyIndex = 0;
            for(int i = 0; i <= p; i++)
            {
                if (string.IsNullOrEmpty(_cutProperties[i].Group))
                {
                    propertyIndex++;
                }
            }
            return p-propertyIndex;
        }

        /// <summary>
        /// Writes four side-by-side tables above the cut data: general information in columns 2–8,
        /// pure components in 9–13, whole crude properties in 14–19, and TBP distillation from 20
        /// to the last content column. It appends three title rows, then GPWNum + 2 body rows, and
        /// boxes each table separately. Data starts on the second body row. Nothing is written when
        /// GPWNum is 1 or not positive.
        /// </summary>
        private void SetGPWTFormatAndData(IValvariaAssay assay, int GPWNum)
        {
            if (GPWNum == 1)
                return;

            if (GPWNum > 0)
            {
                int gInfoTitleCol = 2;
                int gInfoTitleEndCol = 8;
                int pComponTitleCol = 9;
                int pComponTitleEndCol = 13;
                int wCrudeTitleCol = 14;
                int wCrudeTitleEndCol = 19;
                int tbpTempCol = 20;
                int tbpMassCol = 21;
                int tbpVolCol = 22;

                //The title of common information, pure component, whole crude and Tbp distribution
                xls.SetRowHeight(xls.RowCount + 1, RowHeightInt); 
                xls.SetRowHeight(xls.RowCount + 1, RowHeightInt); 
                xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
               
                //Set title borders
                SetBorders(xls.RowCount - 2, xls.RowCount, gInfoTitleCol, gInfoTitleEndCol, TExcelColor.Automatic);
                SetBorders(xls.RowCount - 2, xls.RowCount, pComponTitleCol, pComponTitleEndCol, TExcelColor.Automatic);
                SetBorders(xls.RowCount - 2, xls.RowCount, wCrudeTitleCol, wCrudeTitleEndCol, TExcelColor.Automatic);
                SetBorders(xls.RowCount - 2, xls.RowCount, tbpTempCol, xls.ColCount - 1, TExcelColor.Automatic);

                //Set title text
                SetBoldTextLeft(xls.RowCount - 1, gInfoTitleCol, "General Information");

                string unit = string.Empty;
                switch (TemplateContainer.PureComponentBasis)
                {
                    case "By mass":
                        unit = "% wt";
                        break;
                    case "By volume":
                        unit = "% vol";
                        break;
                    case "By mole":
                        unit = "% mol";
                        break;
                }

                SetBoldTextLeft(xls.RowCount - 1, pComponTitleCol, "Pure Components (" +unit + ")");
                SetBoldTextLeft(xls.RowCount - 1, wCrudeTitleCol, "Whole Crude Properties");
                SetBoldTextLeft(xls.RowCount - 1, tbpTempCol, "TBP Distillation");


                // Example with the block starting after row 7 and GPWNum 10: the title rows are
                // 8–10 and the body is 11–22. RowCount is then 22, and RowCount - GPWNum is 12,
                // the first data row used by every table below.
                xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);

                for (int i = 0; i < GPWNum; i++)
                {
                    xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);                    
                }
                xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);

                //Set table borders
                SetBorders(xls.RowCount - 1 - GPWNum, xls.RowCount, gInfoTitleCol, gInfoTitleEndCol, TExcelColor.Automatic);
                SetBorders(xls.RowCount - 1 - GPWNum, xls.RowCount, pComponTitleCol, pComponTitleEndCol, TExcelColor.Automatic);
                SetBorders(xls.RowCount - 1 - GPWNum, xls.RowCount, wCrudeTitleCol, wCrudeTitleEndCol, TExcelColor.Automatic);
                SetBorders(xls.RowCount - 1 - GPWNum, xls.RowCount, tbpTempCol, xls.ColCount - 1, TExcelColor.Automatic);

                /////////////////////////////////////
                //Common Information Data
                /////////////////////////////////////
                int num = TemplateContainer.GeneralInfo.Count;
                // At most 40 entries are written, one per row from RowCount - GPWNum, with the
                // label in column 2 and the value in column 5. A label equal to "Notes" in any
                // letter case merges columns 5 to 7 for its value.
                if (num > 40)
                {
                    num = 40;
                }

                for (int i = 0; i < num; i++)
                {
                    SetTextLeft(i + xls.RowCount - GPWNum, gInfoTitleCol, TemplateContainer.GeneralInfo[i]);

                    if (string.Equals(TemplateContainer.GeneralInfo[i].ToUpperInvariant(), "NOTES"))
                    {
                        xls.MergeCells(i + xls.RowCount - GPWNum, gInfoTitleCol + 3, i + xls.RowCount - GPWNum, gInfoTitleCol + 5);
                    }

                    SetTextLeft(i + xls.RowCount - GPWNum, gInfoTitleCol+3, GetGenInfoFromAssay(TemplateContainer.GeneralInfo[i], assay));
                }

                /////////////////////////////////////
                //Pure Property Table Data
                /////////////////////////////////////

                //////Create table for components
                IValvariaPropertiesForCutsTable tableForComponents = CreateTableForPureComponent(assay);
                // CreateTableForPureComponent builds a single Whole Crude cut, so the outer loop
                // runs once and rows follow property index j. The component name is always
                // written; the value in column 13 is written only when the assay's bulk value for
                // that property exists and is valid.
                num = tableForComponents.Cuts.Length;
                if (num > 40)
                {
                    num = 40;
                }
                for (int i = 0; i < num; i++)
                {
                    for (int j = 0; j < tableForComponents.Properties.Length; j++)
                    {
                        if (tableForComponents.Cuts[i] == null || tableForComponents.Properties[j] == null)
                            continue;

                        SetTextLeft(j + xls.RowCount - GPWNum, pComponTitleCol, tableForComponents.Properties[j].Parameter.StringValue);

                        /////////////
                        //Mass composition has values
                        /////////////

                        IValvariaPropertyValue PValue = assay.BulkProperty(tableForComponents.Properties[j]);
                        IValvariaPropertyValue value = tableForComponents[tableForComponents.Cuts[i], tableForComponents.Properties[j]];

                        if (PValue != null && PValue.VType != ValvariaValueType.Invalid)
                        {
                            SetTextLeft(j + xls.RowCount - GPWNum, pComponTitleEndCol, value.ValueInCurrentUnits);
                        }
                    }
                }

                /////////////////////////////////////
                //Whole Crude table
                /////////////////////////////////////
                
                ////////////////////////Table for Whole crude and TBP///////////////////////////////
                IValvariaPropertiesForCutsTable tableForWholeCrude = CreateTableForWholeCrude(assay);
                num = tableForWholeCrude.Cuts.Length;
                if (num > 40)
                {
                    num = 40;
                }
                for (int i = 0; i < num; i++)
                {
                    // Rows follow property index j, and j also indexes
                    // GetSelectedWholeCrudeProperties(). The two line up only when no selected
                    // entry has a null PropertyName, because CreateTableForWholeCrude skips those
                    // entries. Values print as "--" on the same rules as the cut table.
                    for (int j = 0; j < tableForWholeCrude.Properties.Length; j++)
                    {
                        if (tableForWholeCrude.Properties[j] == null)
                            continue;

                        IValvariaPropertyInstance propertyInstance = VALVARIAUtility.GetPropertyInstanceFromPropertyParameter(ValvariaCase, UnitTable, TemplateContainer.GetSelectedWholeCrudeProperties()[j]);
                        if (propertyInstance == null && string.Equals(TemplateContainer.GetSelectedWholeCrudeProperties()[j].Group, "User Defined"))
                        {
                            propertyInstance = assay.Characterization.Properties.PropertyInstancesForProperty(TemplateContainer.GetSelectedWholeCrudeProperties()[j].PropertyName).FirstOrDefault();
                        }

                        SetTextLeft(j + xls.RowCount - GPWNum, wCrudeTitleCol, GetDescriptionFromParameterInstance(propertyInstance, TemplateContainer.GetSelectedWholeCrudeProperties()[j]));

                        IValvariaPropertyValue value = tableForWholeCrude[tableForWholeCrude.Cuts[i], tableForWholeCrude.Properties[j]];
                        IValvariaUnitValue propUnit = GetPropertyUnit(TemplateContainer.GetSelectedWholeCrudeProperties()[j]);
                        double numValue = value.GetValueInUnits(propUnit);

                        if (numValue == InvalidValue)
                        {
                            SetTextLeft(j + xls.RowCount - GPWNum, wCrudeTitleEndCol, "--");
                        }
                        else if (tableForWholeCrude.Properties[j].Property != null && numValue < tableForWholeCrude.Properties[j].Property.LowerLimit)
                        {
                            SetTextLeft(j + xls.RowCount - GPWNum, wCrudeTitleEndCol, "--");
                        }
                        else
                        {
                            SetTextLeft(j + xls.RowCount - GPWNum, wCrudeTitleEndCol, value.GetValueInUnits(propUnit));
                        }
                    }
                }

                /////////////////////////////////////
                //TBP Distillation Table
                /////////////////////////////////////
                
                SetTextLeft(xls.RowCount - GPWNum, tbpTempCol, TemplateContainer.CutTemperatureUnit);
                SetTextLeft(xls.RowCount - GPWNum, tbpMassCol, "wt%");
                SetTextLeft(xls.RowCount - GPWNum, tbpVolCol, "vol%");
                /////////////////////////////////////
                //TBP Distillation Table Data
                /////////////////////////////////////
                //////Create table for TBP 
                IValvariaPropertiesForCutsTable tableForTBP = CreateTableForTBPDistillation(assay);

                // The TBP table's properties alternate mass and volume per temperature, in the
                // order CreateTableForTBPDistillation adds them, so temperature i reads properties
                // 2i and 2i + 1. Rows start one below the unit labels. The loop stops after GPWNum
                // - 1 temperatures or 78, whichever is fewer. For example, GPWNum 10 fills rows 13
                // to 21 under the labels in row 12.
                List<double> doubletemp = TemplateContainer.GetDoubleTemp();
                num = doubletemp.Count;
                if (doubletemp.Count > 78)
                {
                    num = 78;
                }

                for (int i = 0; i < num; i++)
                {
                    IValvariaPropertyValue massDisValue = tableForTBP[tableForTBP.Cuts[0], tableForTBP.Properties[i*2]];
                    double mass = massDisValue.ValueInCurrentUnits;

                    IValvariaPropertyValue volDisValue = tableForTBP[tableForTBP.Cuts[0], tableForTBP.Properties[i*2 + 1]];
                    double vol = volDisValue.ValueInCurrentUnits;



                    SetTextLeft(i + xls.RowCount - GPWNum+1, tbpTempCol, doubletemp[i]);

                    SetTextLeft(i + xls.RowCount - GPWNum + 1, tbpMassCol, mass);

                    SetTextLeft(i + xls.RowCount - GPWNum + 1, tbpVolCol, vol);

                    if ((i+1) == (GPWNum - 1))
                    {
                        break;
                    }
                }
            }        
        }
              
        /// <summary>
        /// Appends six rows for the cut column headers and frames columns 2 to ColCount - 1. An
        /// inner box surrounds the description columns 2–6, and on first-group pages another
        /// surrounds column 7. Labels go on the second, fourth and fifth of the six rows, matching
        /// where SetTempHeaders writes names and temperatures.
        /// </summary>
        private void SetCutPropertiesPartHeaders(bool isFirst)
        {
            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);
            xls.SetRowHeight(xls.RowCount + 1, RowHeightInt);

            //Set borders of Cut table column title area
            SetBorders(xls.RowCount - 5, xls.RowCount, 2, xls.ColCount - 1, TExcelColor.Automatic);
            SetBorders(xls.RowCount - 5, xls.RowCount, 2, 6, TExcelColor.Automatic);
            
            if (isFirst)
            {
                SetBorders(xls.RowCount - 5, xls.RowCount, 7, 7, TExcelColor.Automatic);
            }

            SetBoldTextLeft(xls.RowCount - 4, 2, "Cut Data");
            SetTextLeft(xls.RowCount - 2, 2, "Start ( "+this.TemplateContainer.CutTemperatureUnit + " )");
            SetTextLeft(xls.RowCount - 1, 2, "End ( "+this.TemplateContainer.CutTemperatureUnit + " )");


        }

        /// <summary>
        /// With isFirst false, copies rows 1 to 7 across all columns into new rows below the last
        /// one, so each later page gets the same header. With isFirst true, adds the logo image
        /// anchored from row RowCount - 5 to row RowCount - 2, so it must be called while RowCount
        /// is 7, which gives rows 2 to 5.
        /// </summary>
        private void LogoAndDescription(bool isFirst)
        {
            if (!isFirst)
            {
                TXlsCellRange copyRange = new TXlsCellRange(1, 1, 7, xls.ColCount);
                xls.InsertAndCopyRange(copyRange, xls.RowCount + 1, 1, 1, TFlxInsertMode.ShiftRowDown);
            }
            else
            {
                BitmapImage imageResource = (BitmapImage)ImageResources.AspenLogo;
                using (Stream imageFile = Application.GetResourceStream(imageResource.UriSource).Stream)
                {
                    TImageProperties p = new TImageProperties();

                    double width = (double)xls.GetColWidth(2);

                    // Derives the anchor's end column and offset from column 2's width. Example
                    // with width 3000: rate2 = 4112 / 3000 ≈ 1.37, the end column is (int)4.37 =
                    // 4, and the offset is (7112 mod 3000) / 3000 × 1024 ≈ 379. When the width is
                    // at least 7112, the image ends inside column 2 at offset 7112 / width × 1024.
                    if (7112 > width)
                    {
                        double rate2 = (7112 - width) / width;
                        double temp2 = 7112 % width;
                        temp2 = (temp2 / width) * 1024;
                        p.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndDontResize, xls.RowCount - 5, 76, 2, 0, xls.RowCount - 2, 192, (int)(2 + rate2 + 1), (int)temp2);
                    }
                    else
                    {
                        double temp2 = (7112 / width) * 1024;
                        p.Anchor = new TClientAnchor(TFlxAnchorType.MoveAndDontResize, xls.RowCount - 5, 76, 2, 0, xls.RowCount - 2, 192, 2, (int)temp2);
                    }

                    xls.AddImage(imageFile, p);
                }
            }
        }

        /// <summary>
        /// Builds a one-cut table spanning IBP to FBP that holds every selected whole-crude
        /// property with a name, then ReCut computes its values. A new GUID suffix keeps table
        /// names distinct between calls.
        /// </summary>
        private IValvariaPropertiesForCutsTable CreateTableForWholeCrude(IValvariaAssay assay)
        {
            IValvariaPropertiesForCutsTable tableForCuts = assay.CreatePropertiesForCutsTable("WholeCrude" + Guid.NewGuid().ToString());

            //Add whole crude cut
            CutItem cut = new CutItem() { IVT = "IBP", FVT = "FBP", CutName = "Whole Crude" };
            IValvariaCutDescription cutDesc = tableForCuts.Cuts.CreateCut();
            ConfigureCutDescription(cutDesc, cut, this.TemplateContainer.CutTemperatureUnit);

            foreach (VALVARIAPropertyParameter prop in TemplateContainer.GetSelectedWholeCrudeProperties())
            {
                if (prop.PropertyName == null)
                {
                    continue;
                }
                CreatePropertyInstanceForCutTable(tableForCuts, prop);
            }

            assay.ReCut(tableForCuts);

            return tableForCuts;
        }

        /// <summary>
        /// Adds one composition property per selected pure component to a single Whole Crude cut,
        /// using the composition type chosen by PureComponentBasis. Each property is built on the
        /// assay, turned into a parameter in the case's current units, and re-created in the table
        /// through CreatePropertyInstanceForCutTable. If PureComponentBasis matches none of the
        /// three cases, TBasis stays empty and that empty name is passed to CreatePropertyInstance.
        /// </summary>
        private IValvariaPropertiesForCutsTable CreateTableForPureComponent(IValvariaAssay assay)
        {
            IValvariaUnitTable uTbl = UnitTable;
            IValvariaUnitValue unit = uTbl.FindDimension("Temperature").FindValue(this.TemplateContainer.CutTemperatureUnit);

            IValvariaPropertiesForCutsTable tableForComponents = assay.CreatePropertiesForCutsTable("ComponentTable" + Guid.NewGuid().ToString());

            CutItem cut = new CutItem() { CutName = "Whole Crude", IVT = "IBP", FVT = "FBP" };
            IValvariaCutDescription cutDesc = tableForComponents.Cuts.CreateCut();
            ConfigureCutDescription(cutDesc, cut, this.TemplateContainer.CutTemperatureUnit);

            string TBasis = string.Empty;
            switch (this.TemplateContainer.PureComponentBasis)
            {
                case "By mass":
                    TBasis = "MassComposition";
                    break;
                case "By volume":
                    TBasis = "VolumeComposition";
                    break;
                case "By mole":
                    TBasis = "MoleComposition";
                    break;
            }

            foreach (string p in this.TemplateContainer.GetSelectedPureComponents())
            {
                IValvariaPropertyInstance propIns = assay.CreatePropertyInstance(TBasis);
                propIns.Parameter.StringValue = p;
                if (unit != null)
                    propIns.UnitValue = unit;

                VALVARIAPropertyParameter prop = VALVARIAUtility.GetPropertyParameterFromInstance(propIns, ValvariaCase.CurrentUnits);
                CreatePropertyInstanceForCutTable(tableForComponents, prop);
            }

            assay.ReCut(tableForComponents);

            return tableForComponents;
        }

        /// <summary>
        /// For each temperature from GetDoubleTemp, adds a mass and then a volume distillation
        /// property, in that order, which SetGPWTFormatAndData relies on when it reads indexes 2i
        /// and 2i + 1. The temperature is the parameter, in the template's unit; the value unit is
        /// percent and the method is TBP.
        /// </summary>
        private IValvariaPropertiesForCutsTable CreateTableForTBPDistillation(IValvariaAssay assay)
        {
            IValvariaUnitTable uTbl = UnitTable;
            IValvariaUnitValue unit = uTbl.FindDimension("Temperature").FindValue(this.TemplateContainer.CutTemperatureUnit);

            IValvariaPropertiesForCutsTable table = assay.CreatePropertiesForCutsTable("TBP" + Guid.NewGuid().ToString());

            CutItem cut = new CutItem() { CutName = "Whole Crude", IVT = "IBP", FVT = "FBP" };
            IValvariaCutDescription cutDesc = table.Cuts.CreateCut();
            ConfigureCutDescription(cutDesc, cut, this.TemplateContainer.CutTemperatureUnit);

            //Set Temperature List
            List<double> doubletemp = TemplateContainer.GetDoubleTemp();
            //Set mass tbp data
            foreach (double p in doubletemp)
            {
                IValvariaPropertyInstance propIns = assay.CreatePropertyInstance("Distillation Mass @ Temp");
                propIns.Parameter.SetValueInUnits(p, unit);
                propIns.UnitValue = uTbl.FindDimension("Percent").FindValue("%");
                propIns.Method = "TBP";

                VALVARIAPropertyParameter prop = VALVARIAUtility.GetPropertyParameterFromInstance(propIns, ValvariaCase.CurrentUnits);
                CreatePropertyInstanceForCutTable(table, prop);


                IValvariaPropertyInstance propIns2 = assay.CreatePropertyInstance("Distillation Vol @ Temp");
                propIns2.Parameter.SetValueInUnits(p, unit);
                propIns2.UnitValue = uTbl.FindDimension("Percent").FindValue("%");
                propIns2.Method = "TBP";

                VALVARIAPropertyParameter prop2 = VALVARIAUtility.GetPropertyParameterFromInstance(propIns2, ValvariaCase.CurrentUnits);
                CreatePropertyInstanceForCutTable(table, prop2);
            }

            assay.ReCut(table);

            return table;
        }

        /// <summary>
        /// Same search as GetPropertyParaUnit, but returns the unit for the property's value: the
        /// property's UnitDimensionName combined with the parameter's UnitValue. Returns null when
        /// the property is not found or either name is empty; callers pass that null on to
        /// GetValueInUnits.
        /// </summary>
        private IValvariaUnitValue GetPropertyUnit(VALVARIAPropertyParameter prop)
        {
            IValvariaUnitValue propUnit = null;
            String propName = prop.PropertyName;
            String unitName = prop.UnitValue;
            String unitDimension = string.Empty;
            bool isFind = false;

            List<IValvariaPropertyGroup> list = GetPropertyGroups();
            foreach (IValvariaPropertyGroup group in list)
            {
                foreach (IValvariaProperty property in group.Properties)
                {
                    if (property.Name.Equals(propName))
                    {
                        unitDimension = property.UnitDimensionName;
                        isFind = true;
                        break;
                    }
                }
                if (isFind)
                {
                    break;
                }
            }
            IValvariaUnitTable uTbl = UnityContainer.Resolve<IValvariaUnitTable>();
            if (isFind && !string.IsNullOrEmpty(unitDimension) && !string.IsNullOrEmpty(prop.UnitValue))
            {
                propUnit = uTbl.FindDimension(unitDimension).FindValue(prop.UnitValue);
            }

            return propUnit;
        }

        /// <summary>
        /// Sets a thin right border in the automatic colour on one column for each row in the
        /// range, keeping the rest of each cell's format.
        /// </summary>
        private void SetCellsRightBlackBorder(int startRow, int endRow, int col)
        {
            for (int i = startRow; i <= endRow; i++)
            {
                TFlxFormat format = xls.GetCellVisibleFormatDef(i, col);
                format.Borders.Right.Style = TFlxBorderStyle.Thin;
                format.Borders.Right.Color = TExcelColor.Automatic;
                xls.SetCellFormat(i, col, xls.AddFormat(format));
            }
        }

        /// <summary>
        /// The Normal style belongs to the workbook, so this rewrites the same style for every
        /// sheet: Arial at 200 twentieths of a point, i.e. 10 pt. Cells styled by the Set* helpers
        /// override it with _font.
        /// </summary>
        private void SetExcelFormatAndFont()
        {
            xls.SheetOptions = TSheetOptions.ShowRowAndColumnHeaders | TSheetOptions.ZeroValues | TSheetOptions.AutomaticGridLineColors | TSheetOptions.OutlineSymbols;
            TFlxFormat style = xls.GetStyle(xls.GetBuiltInStyleName(TBuiltInStyle.Normal, 0));
            style.Font.Name = "Arial";
            style.Font.Size20 = 200;
            style.Font.Color = TExcelColor.Automatic;
            style.Font.Family = 0;
            style.Font.Scheme = TFontScheme.None;
            xls.SetStyle(xls.GetBuiltInStyleName(TBuiltInStyle.Normal, 0), style);
        }

        /// <summary>
        /// Sets a cut's name and bounds from a CutItem. "IBP" or "FBP" in any case, or text that
        /// does not parse as a number, gives the predefined bound in unit "C"; a number is read in
        /// tempUnit. For example, IVT "350" sets the lower bound to 350 in tempUnit, while IVT
        /// "abc" falls back to IBP. A null cut or item leaves everything untouched.
        /// </summary>
        private void ConfigureCutDescription(IValvariaCutDescription cutDes, CutItem cutItem, string tempUnit)
        {
            if (cutDes == null || cutItem == null)
                return;

            IValvariaUnitValue cUnit = UnitTable.FindDimension("Temperature").FindValue("C");
            IValvariaUnitValue tUnit = UnitTable.FindDimension("Temperature").FindValue(tempUnit);

            cutDes.Name = cutItem.CutName;
            if (string.Equals("ibp", cutItem.IVT.ToLowerInvariant()))
            {
                cutDes.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, cUnit);
            }
            else
            {
                double value = VALVARIAPreDefineValue.IBP;
                if (double.TryParse(cutItem.IVT, out value))
                {
                    cutDes.LowerTemperature.SetValueInUnits(value, tUnit);
                }
                else
                {
                    cutDes.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, cUnit);
                }
                
            }

            if (string.Equals("fbp", cutItem.FVT.ToLowerInvariant()))
            {
                cutDes.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, cUnit);
            }
            else
            {
                double value = VALVARIAPreDefineValue.FBP;
                if (double.TryParse(cutItem.FVT, out value))
                {
                    cutDes.UpperTemperature.SetValueInUnits(value, tUnit);
                }
                else
                {
                    cutDes.UpperTemperature.SetValueInUnits(VALVARIAPreDefineValue.FBP, cUnit);
                }

            }
        }

        /// <summary>
        /// Maps a general-information label to the matching assay description field. Labels are
        /// case-sensitive, and some differ from their field, e.g. "Assay ID" reads Description and
        /// "Oil Field" reads Well. An unknown label gives an empty string, which SetTextLeft still
        /// writes.
        /// </summary>
        private string GetGenInfoFromAssay(string infoName, IValvariaAssay assay)
        {
            string result = string.Empty;
            switch (infoName)
            {
                case "Name":
                    result = assay.Description.Name;
                    break;
                case "Country":
                    result = assay.Description.Country;
                    break;
                case "Region":
                    result = assay.Description.Region;
                    break;
                case "Characterized By":
                    result = assay.Description.CharacterizedBy;
                    break;
                case "Source Reference":
                    result = assay.Description.SourceReference;
                    break;
                case "Sample Date":
                    result = assay.Description.SampleDateAsString;
                    break;
                case "Assay Date":
                    result = assay.Description.AssayDateAsString;
                    break;
                case "PIMS Code":
                    result = assay.Description.PIMSTag;
                    break;
                case "Assay ID":
                    result = assay.Description.Description;
                    break;
                case "Oil Field":
                    result = assay.Description.Well;
                    break;
                case "Lab Name":
                    result = assay.Description.LaboratoryName;
                    break;
                case "Sample ID":
                    result = assay.Description.SampleId;
                    break;
                case "Last Characterized":
                    result = assay.Description.CharacterizationDateAsString;
                    break;
                case "Notes":
                    result = assay.Description.CharacterizationNotes;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Draws a thin outline around the rectangle: a left border on startCol and a right border
        /// on endCol for every row, and a top border on startRow and a bottom border on endRow for
        /// every column. Inner cells are untouched, and each edge cell keeps the rest of its
        /// format. Overlapping calls therefore stack their frames, as the nested boxes in
        /// SetCutPropertiesPartHeaders do.
        /// </summary>
        private void SetBorders(int startRow, int endRow, int startCol, int endCol, TExcelColor tUIColor)
        {
            ////Left and right

            for (int i = startRow; i <= endRow; i++)
            {
                TFlxFormat format = xls.GetCellVisibleFormatDef(i, startCol);
                format.Borders.Left.Style = TFlxBorderStyle.Thin;
                format.Borders.Left.Color = tUIColor;
                xls.SetCellFormat(i, startCol, xls.AddFormat(format));

                format = xls.GetCellVisibleFormatDef(i, endCol);
                format.Borders.Right.Style = TFlxBorderStyle.Thin;
                format.Borders.Right.Color = tUIColor;
                xls.SetCellFormat(i, endCol, xls.AddFormat(format));
            }
            //Top and bottom

            for (int i = startCol; i <= endCol; i++)
            {
                TFlxFormat format = xls.GetCellVisibleFormatDef(startRow, i);
                format.Borders.Top.Style = TFlxBorderStyle.Thin;
                format.Borders.Top.Color = tUIColor;
                xls.SetCellFormat(startRow, i, xls.AddFormat(format));

                format = xls.GetCellVisibleFormatDef(endRow, i);
                format.Borders.Bottom.Style = TFlxBorderStyle.Thin;
                format.Borders.Bottom.Color = tUIColor;
                xls.SetCellFormat(endRow, i, xls.AddFormat(format));
            }
        }

        /// <summary>
        /// Creates ColNumber columns: column 1 with width 690, then ColNumber - 2 columns with
        /// ColWidth scaled by ExcelMetrics.ColMult, then a final column with width 690. With
        /// ColNumber 23, columns 2 to 22 get the chosen width and column 23 is the margin. If
        /// ColNumber does not parse, TryParse leaves j at 0 and only the two margin columns are
        /// made. An unparseable ColWidth gives width 0.
        /// </summary>
        private void SetColumnWidth()
        {
            //First is blank.
            
            xls.SetColWidth(1, 1, 690);

            double colWidth = 0;
            if (double.TryParse(ColWidth, out colWidth))
            {
                colWidth *= ExcelMetrics.ColMult(xls);
            }

            int j;
            if (int.TryParse(ColNumber, out j))
            {
                j -= 2;
            }
            for (int i = 0; i < j; i++)
            {
                xls.SetColWidth(xls.ColCount + 1, xls.ColCount + 1, (int)colWidth);
            }

            //Last is blank.
            xls.SetColWidth(xls.ColCount + 1, xls.ColCount + 1, 690);
        }

        /// <summary>
        /// Creates one cut per TemplateContainer.CutInfo entry, in order, then one property per
        /// _cutProperties entry that has a PropertyName. Entries in the "GC Properties" group are
        /// rebuilt from a new assay instance whose string parameter is the component; all others go
        /// straight to CreatePropertyInstanceForCutTable. ReCut then fills the values that
        /// SetPropertyHeaderAndData reads.
        /// </summary>
        private IValvariaPropertiesForCutsTable CreateTableForCuts(IValvariaAssay assay)
        {
            IValvariaPropertiesForCutsTable tableForCuts = assay.CreatePropertiesForCutsTable("CutsTable" + Guid.NewGuid().ToString());

            //Add cut items
            List<CutItem> cutInfoList = this.TemplateContainer.CutInfo;
            foreach (CutItem cut in cutInfoList)
            {
                IValvariaCutDescription cutDesc = tableForCuts.Cuts.CreateCut();
                ConfigureCutDescription(cutDesc, cut, this.TemplateContainer.CutTemperatureUnit);
            }


            foreach (VALVARIAPropertyParameter prop in _cutProperties)
            {
                if (prop.PropertyName == null)
                {
                    continue;
                }
                if (string.Equals(prop.Group, "GC Properties"))
                {
                    IValvariaPropertyInstance gcpropIns = assay.CreatePropertyInstance(prop.PropertyName);

                    IValvariaComponentList comList = UnityContainer.Resolve<IValvariaComponentList>();

                    // The stored value is tried first as a component name, which sets the
                    // parameter to that component's display name. Failing that, it is treated as a
                    // display name and mapped back, which sets the component name. If neither
                    // matches, the parameter keeps what CreatePropertyInstance gave it.
                    IValvariaComponent com = comList.FindComponent(prop.ParameterObjectValue as string);
                    if (com == null)
                    {
                        String name = comList.GetComponentNameByDisplayName(prop.ParameterObjectValue as string);
                        com = comList.FindComponent(name);
                        if( com != null)
                            gcpropIns.Parameter.StringValue = name;
                    }
                    else
                    {
                        gcpropIns.Parameter.StringValue = com.DisplayName;
                    }


                    IValvariaUnitValue propUnit = UnitTable.FindDimension("Temperature").FindValue(this.TemplateContainer.CutTemperatureUnit);
                    if (propUnit != null)
                        gcpropIns.UnitValue = propUnit;

                    VALVARIAPropertyParameter prop2 = VALVARIAUtility.GetPropertyParameterFromInstance(gcpropIns, ValvariaCase.CurrentUnits);
                    CreatePropertyInstanceForCutTable(tableForCuts, prop2);
                }
                else
                {
                    CreatePropertyInstanceForCutTable(tableForCuts, prop);
                }
            }

            assay.ReCut(tableForCuts);

            return tableForCuts;
        }

        /// <summary>
        /// Writes a right-aligned cell in _font at 150 twentieths of a point (7.5 pt). The value is
        /// written as given, so numbers stay numeric. A null value writes nothing, while an empty
        /// string is still written.
        /// </summary>
        private void SetTextRight(int row, int col, object str)
        {
            if (str == null)
                return;

            TFlxFormat format = xls.GetCellVisibleFormatDef(row, col);
            format.Font.Name = _font;
            format.Font.Size20 = 150;
            format.Font.Family = 2;
            format.HAlignment = THFlxAlignment.right;
            format.VAlignment = TVFlxAlignment.bottom;
            xls.SetCellFormat(row, col, xls.AddFormat(format));
            xls.SetCellValue(row, col, str);
        }

        /// <summary>
        /// Left-aligned counterpart of SetTextRight, with the same font, size and null handling.
        /// </summary>
        private void SetTextLeft(int row, int col, object str)
        {
            if (str == null)
                return;

            TFlxFormat format = xls.GetCellVisibleFormatDef(row, col);
            format.Font.Name = _font;
            format.Font.Size20 = 150;
            format.Font.Family = 2;
            format.HAlignment = THFlxAlignment.left;
            format.VAlignment = TVFlxAlignment.bottom;
            xls.SetCellFormat(row, col, xls.AddFormat(format));
            xls.SetCellValue(row, col, str);
        }

        /// <summary>
        /// Bold and left-aligned; unlike SetTextLeft, it also skips empty strings.
        /// </summary>
        private void SetBoldTextLeft(int row, int col, string str)
        {
            if (string.IsNullOrEmpty(str))
                return;

            TFlxFormat format = xls.GetCellVisibleFormatDef(row, col);
            format.Font.Name = _font;
            format.Font.Size20 = 150;
            format.Font.Family = 2;
            format.Font.Style = TFlxFontStyles.Bold;
            format.HAlignment = THFlxAlignment.left;
            format.VAlignment = TVFlxAlignment.bottom;
            xls.SetCellFormat(row, col, xls.AddFormat(format));
            xls.SetCellValue(row, col, str);
        }

        /// <summary>
        /// Writes "IBP" or "FBP" (any case) as bold text, and anything else as a number rounded by
        /// Math.Round's default round-half-to-even rule: "350.5" gives 350, "351.5" gives 352, and
        /// text that does not parse gives 0. Empty or null text writes nothing.
        /// </summary>
        private void SetTextRightDoubleTemperature(int row, int col, string str)
        {
            if (string.IsNullOrEmpty(str))
                return;

            TFlxFormat format = xls.GetCellVisibleFormatDef(row, col);
            format.Font.Name = _font;
            format.Font.Size20 = 150;
            format.Font.Family = 2;            
            format.HAlignment = THFlxAlignment.right;
            format.VAlignment = TVFlxAlignment.bottom;
            xls.SetCellFormat(row, col, xls.AddFormat(format));

            if (string.Equals("ibp", str.ToLowerInvariant())
                || string.Equals("fbp", str.ToLowerInvariant()))
            {
                format.Font.Style = TFlxFontStyles.Bold;
                xls.SetCellFormat(row, col, xls.AddFormat(format));
                xls.SetCellValue(row, col, str);
            }
            else
            {
                double value;
                double.TryParse(str, out value);
                xls.SetCellValue(row, col, Math.Round(value));
            }
        }

        /// <summary>
        /// Converts the text to an int if possible, otherwise to a double, otherwise keeps the
        /// string, so a cut named "350" is stored as the number 350. Empty or null text writes
        /// nothing.
        /// </summary>
        private void SetBoldTextRight(int row, int col, string str)
        {
            if (string.IsNullOrEmpty(str))
                return;

            TFlxFormat format = xls.GetCellVisibleFormatDef(row, col);
            format.Font.Name = _font;
            format.Font.Size20 = 150;
            format.Font.Family = 2;
            format.Font.Style = TFlxFontStyles.Bold;
            format.HAlignment = THFlxAlignment.right;
            format.VAlignment = TVFlxAlignment.bottom;
            xls.SetCellFormat(row, col, xls.AddFormat(format));

            int i;
            if (int.TryParse(str, out i))
            {
                xls.SetCellValue(row, col, i);
            }
            else
            {
                double j;
                if (double.TryParse(str, out j))
                {
                    xls.SetCellValue(row, col, j);
                }
                else
                {
                    xls.SetCellValue(row, col, str);
                }
            }
        }

        /// <summary>
        /// Sets a thin bottom border in the automatic colour on each cell of one row from startCol
        /// to endCol; the cut table uses it for separator lines.
        /// </summary>
        private void SetBottomWithBlackBorder(int row, int startCol, int endCol)
        {
            for (int i = startCol; i <= endCol; i++)
            {
                TFlxFormat format = xls.GetCellVisibleFormatDef(row, i);
                format.Borders.Bottom.Style = TFlxBorderStyle.Thin;
                format.Borders.Bottom.Color = TExcelColor.Automatic;
                xls.SetCellFormat(row,i,row,i , xls.AddFormat(format));
            }
        }

        /// <summary>
        /// The text comes from the parameter through the utility. If that call throws, the bare
        /// PropertyName is used instead, so a property that cannot be described still gets a label
        /// and the report continues.
        /// </summary>
        private string GetDescriptionFromParameterInstance(IValvariaPropertyInstance ins, VALVARIAPropertyParameter para)
        {
            VALVARIADataRecord record = new VALVARIADataRecord();
            record.Tag = new VALVARIADataTag() { UnitTable = this.UnitTable, DataType = VALVARIADataColumnType.Standard,
            PropertyInstance = ins, PropertyParameter = para, Case = ValvariaCase};
            
            string result = string.Empty;
            try
            {
                result = VALVARIAUtility.GetDescriptionStringFromParameter(para, ValvariaCase.CurrentUnits);
            }
            catch (Exception)
            {
                result = para.PropertyName;
            }
            return result;
        }

        /// <summary>
        /// Handles only Cancel, and only when the event is meant for this step: it asks the parent
        /// wizard to close. Other buttons have no effect in this class.
        /// </summary>
        public override void ButtonGroupClick(object sender, VALVARIAWizardButtonGroupClickEventArgs e)
        {
            if (!string.Equals(e.CurrentStepVMType, this.Type))
                return;
            VALVARIAWizardViewModel parVM = this.Parent as VALVARIAWizardViewModel;            
            if (e.ClickedButton == VALVARIAWizardButton.Cancel)
            {
                if (parVM != null)
                {
                    parVM.RaiseCloseWizard(e.ClickedButton);
                }
            }
        }

        /// <summary>
        /// Text-command entry point between wizard steps; empty or unknown names are ignored.
        /// "RaiseGenerateReportCommand" makes the command re-run CanExecuteGenerateReportCommand.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            if (string.IsNullOrEmpty(commandname))
                return;

            switch (commandname)
            {
                case "RefreshRowNumber":
                    RefreshRowNumber();
                    break;
                case "RaiseGenerateReportCommand":
                    GenerateReportCommand.RaiseCanExecuteChanged();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Re-checks the stored RowNumber against the minimum recomputed from the current
        /// GetGPWNum, the same calculation the RowNumber setter uses. When RowNumber is below that
        /// minimum, RowNumberTip is set, which disables GenerateReportCommand until a valid
        /// RowNumber is entered. A non-integer or a large enough value leaves the tip unchanged.
        /// For example, RowNumber 40 with GPWNum rising to 20 needs at least 45, so the tip is set.
        /// </summary>
        private void RefreshRowNumber()
        {
            int i;
            bool isInt = int.TryParse(RowNumber, out i);


            int GPWNum = TemplateContainer.GetGPWNum();
            //页眉页脚行数
            int headerFooterSize = 25;
            if (GPWNum == 1)
            {
                headerFooterSize = 15;
            }
            int minRowNum = 0;
            if (GPWNum + headerFooterSize > 9 + 10)
            {
                minRowNum = GPWNum + headerFooterSize;
            }
            else
            {
                minRowNum = 9 + 10;
            }


            if (isInt && i < minRowNum)
            {
                RowNumberTip = "Need to be Reset!";
            }
        }
    }
}
