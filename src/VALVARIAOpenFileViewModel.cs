/*
 * Converts a user-chosen set of Excel assay workbooks into one read-only assay library file with
 * the .aal extension. The view model collects workbook paths through RunCommand and checks the
 * Source and Seller text through INotifyDataErrorInfo. ConvertCommand is enabled only when files
 * are listed and both fields pass. Running the command asks for a target path, then creates and
 * loads a user library there. Each workbook has four sheets read in a fixed order (distillation,
 * properties, component composition, whole-crude properties) into a new assay of the current case.
 * Each assay is renamed on a name clash, added to the library and removed from the case, after
 * which the library is stamped with a privilege string built from Source and Seller, made
 * read-only and closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Controls;

using FlexCel.XlsAdapter;

using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using Microsoft.Practices.Unity;
using Microsoft.Win32;

using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using BelneLia.TorroRex.Utility.ValidationRules;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Along with the base view model, this class raises property change notifications and keeps
    /// per-property validation errors, which CanExecuteConvertCommand reads through HasErrors.
    /// </summary>
    public class VALVARIAOpenFileViewModel : VALVARIABasicViewModel, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Backing field for ConvertCommand, created on first get, so every RaiseCanExecuteChanged
        /// call from the constructor onward reaches the same instance.
        /// </summary>
        DelegateCommand<object> _convertCommand;
        private IEventAggregator _eventAggregator = null;
        private string _source;
        private string _seller;
        /// <summary>
        /// The collection handler is attached before validation runs, and validation raises
        /// CanExecuteChanged, so the command state reflects the empty file list and the initial
        /// Source and Seller from the start.
        /// </summary>
        public VALVARIAOpenFileViewModel():base()
        {
            this.Type = "VALVARIAWizardSelectFileViewModel";
            FileNames.CollectionChanged += FileNames_CollectionChanged;

            // Records whatever the alphanumeric rule reports for the still-unset Source and
            // Seller, so HasErrors has a value before anything is typed.
            ValidateSourceAndSellerProperties();
        }

        /// <summary>
        /// Every add or remove in the list re-announces FileNames and re-queries the command,
        /// because CanExecuteConvertCommand needs the list to be non-empty.
        /// </summary>
        void FileNames_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("FileNames");
            ConvertCommand.RaiseCanExecuteChanged();
        }
        #region PropertyChange
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers this does nothing.
        /// </summary>
        public void OnPropertyChanged(string property)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
        #endregion
        #region Event Handling Methods

        /// <summary>
        /// Gets/sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        [Unity.Dependency]
        public IEventAggregator EventAggregator
        {
            get { return _eventAggregator; }
            // Unregistration on the old aggregator runs before registration on the new one.
            // Assigning the same instance again does nothing, and a null aggregator is never
            // registered or unregistered.
            set
            {
                if (_eventAggregator != value)
                {
                    IEventAggregator oldValue = _eventAggregator;

                    if (_eventAggregator != null)
                        this.UnregisterEvents(_eventAggregator);

                    _eventAggregator = value;

                    if (_eventAggregator != null)
                        this.RegisterEvents(_eventAggregator);
                }
            }
        }

        /// <summary>
        /// Carries out registration of events in the event registry
        /// </summary>
        /// <param name="aggregator">The event aggregator</param>
        public virtual void RegisterEvents(IEventAggregator aggregator)
        {
        }


        /// <summary>
        /// Carries out unregistration of events to
        /// eliminate memory leaks. Should be overriden in order to
        /// provide implementation.
        /// </summary>
        /// <param name="aggregator">The event aggregator</param>
        public virtual void UnregisterEvents(IEventAggregator aggregator)
        {
        }

        #endregion

        /// <summary>
        /// Built once with the execute and can-execute delegates below, and the same instance is
        /// returned on every later get.
        /// </summary>
        public DelegateCommand<object> ConvertCommand
        {
            get
            {
                if (_convertCommand == null)
                    _convertCommand = new DelegateCommand<object>(this.ExecuteConvertCommand, this.CanExecuteConvertCommand);

                return _convertCommand;
            }
        }
        /// <summary>
        /// Asks for the target .aal path, then converts. AddExtension with DefaultExt appends .aal
        /// when the typed name has no extension, and a cancelled or closed dialog gives null or
        /// false and stops here.
        /// </summary>
        private void ExecuteConvertCommand(object args)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.AddExtension = true;
            dlg.DefaultExt = "aal";
            dlg.Filter = "aal files(*.aal)|*.aal";
            dlg.CheckPathExists = true;
            bool? dialogresult = dlg.ShowDialog();
            if (!dialogresult.HasValue || !dialogresult.Value) return;

            // An exception escaping Parser is shown as its message and skips the Finished message.
            // Per-workbook failures are caught inside Parser, so a run with failed files still
            // ends with Finished after the failure list.
            try
            {
                Parser(dlg.FileName);
            }
            catch (System.Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
                return;
            }
            VALVARIAMessageService.HandleMessage("Finished");
        }
        /// <summary>
        /// All four conditions must hold. Emptiness of Source and Seller is tested on its own
        /// because HasErrors only reflects what the alphanumeric rule reported.
        /// </summary>
        private bool CanExecuteConvertCommand(object args)
        {
            return !HasErrors && FileNames.Any() && !string.IsNullOrEmpty(Source) && !string.IsNullOrEmpty(Seller);
        }
        /// <summary>
        /// Paths as AddFiles accepted them; Parser converts them in list order.
        /// </summary>
        ObservableCollection<string> fileNames = new ObservableCollection<string>();
        public ObservableCollection<string> FileNames
        {
            get { return fileNames; }
            set
            {
                fileNames = value;
                this.OnPropertyChanged("FileNames");
            }
        }
        string _templateFileName = string.Empty;

        public string TemplateFileName
        {
            get { return _templateFileName; }
            set
            {
                _templateFileName = value;
                this.OnPropertyChanged("TemplateFileName");
            }
        }

        public string Source
        {
            get
            {
                return _source;
            }
            // Only a real change revalidates and notifies. Validation runs before PropertyChanged,
            // so the error state is already current when listeners react.
            set
            {
                if (_source != value)
                {
                    _source = value;
                    ValidateProperty("Source");
                    this.OnPropertyChanged("Source");
                }
            }
        }

        public string Seller
        {
            get
            {
                return _seller;
            }
            // Same order as Source: validation first, then notification.
            set
            {
                if (_seller != value)
                {
                    _seller = value;
                    ValidateProperty("Seller");
                    this.OnPropertyChanged("Seller");
                }
            }
        }

        /// <summary>
        /// Handles list edits sent by name with a string array as args; any other name is ignored.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
            switch (commandname)
            {
                case "AddFiles":
                    // Each path is compared, ignoring case, against the list as it grows. A path
                    // already present, or repeated within the same batch, is added only once, and
                    // the spelling added first is kept.
                    var filetoAdd = args as string[];
                    List<string> filetoskip = new List<string>();
                    foreach (var filetoaddName in filetoAdd)
                    {
                        bool insame = false;
                        foreach (var filename in this.FileNames)
                        {
                            if(string.Equals(filename,filetoaddName,StringComparison.OrdinalIgnoreCase))
                            {
                                filetoskip.Add(filetoaddName);
                                insame = true;
                            }
                        }
                        if(!insame) FileNames.Add(filetoaddName);
                    }

                    break;
                // Accepted but does nothing; conversion runs only through ConvertCommand.
                case "Parse":
                    return;
                case "RemoveFiles":
                    // Removal uses the collection's default string equality, which is
                    // case-sensitive, so a path must match an entry exactly; an unmatched path is
                    // ignored.
                    var filesToRemove = args as string[];
                    foreach (var removeFile in filesToRemove)
                    {
                        FileNames.Remove(removeFile);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The order of steps matters. The library has to be created and loaded before it can be
        /// found in UserLibraries, assays are built in the current case before going into the
        /// library, and privilege, read-only and close come only after every workbook has been
        /// tried.
        /// </summary>
        private void Parser(string filefullpath) //Parse and save the parse assay to the file with name
        {
            // The lower-cased path is the key looked up in UserLibraries below, so the directory
            // and name handed to the library manager are lower-cased too.
            filefullpath = filefullpath.ToLowerInvariant();
            IValvariaCaseManager cm = UnityContainer.Resolve<IValvariaCaseManager>();
            // Assays are created through the current case, so one is made when none exists.
            if (cm.CurrentCase == null) cm.CurrentCase = cm.NewCase();
            IValvariaAssayLibraryManager libmanager = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
            libmanager.CreateUserLibrary(Path.GetDirectoryName(filefullpath), Path.GetFileNameWithoutExtension(filefullpath));
            libmanager.LoadUserLibrary(Path.GetDirectoryName(filefullpath), Path.GetFileNameWithoutExtension(filefullpath));
            IValvariaAssayLibrary assaylib = null;
            // If the loaded library is not under this key, conversion stops here without reading
            // any workbook and without a message from this method.
            if (libmanager.UserLibraries.Keys.Contains(filefullpath))
                assaylib = libmanager.UserLibraries[filefullpath];
            else return;
            IValvariaUnitTable unittable = UnityContainer.Resolve<IValvariaUnitTable>();
            
            List<string> failedFiles = new List<string>();
            // A null result from the distillation sheet (no name in B2) marks the workbook failed
            // and skips its other sheets. The properties sheet then places its values into the
            // cuts the distillation sheet created.
            foreach (string filepath in FileNames)
            {
                IValvariaAssay assay = null;
                try
                {
                    // Sheet and cell indexes used by the parse methods are 1-based, as FlexCel
                    // numbers them.
                    XlsFile xlsfile = new XlsFile(filepath);
                    assay = ParseDistillationSheet(cm, unittable, xlsfile);
                    if(assay==null)
                    {
                        failedFiles.Add(filepath);
                        continue;
                    }

                    ParsePropertiesSheet(assay, unittable, xlsfile);
                
                    // The same MicroCuts table the properties sheet filled supplies the
                    // composition sheet with its property instances.
                    var table = GetTable(assay);

                    ParseCrudeGCSheet(assay, table, unittable, xlsfile);
                    ParseCrudeCrudePropsSheet(assay, unittable, xlsfile);
                    assay.PrepareChevronAssay();

                    assay.IsEditInput = false;
                    // On a clash in the library, a tail after the first ' - ' that parses as an
                    // integer is stripped, and the lowest free ' - 1', ' - 2', ... suffix is
                    // taken. Example: with 'Foo' and 'Foo - 1' in the library, an assay named
                    // 'Foo', or a clashing 'Foo - 1', becomes 'Foo - 2'. A non-integer tail, as in
                    // a clashing 'A - B', is kept whole and gives 'A - B - 1'.
                    if (assaylib.ContainsAssayName(assay.Name))
                    {
                        string unDuplicateName = assay.Name;
                        string useName = assay.Name;
                        int count = 1;
                        if(useName.Contains(" - "))
                        {
                            string numberString = useName.Substring(useName.IndexOf(" - ") + 2).Trim();
                            int tmpValue = 0;
                            if(int.TryParse(numberString,out tmpValue))
                            {
                                useName = useName.Substring(0, useName.IndexOf(" - ")).Trim();
                            }
                        }
                        while (assaylib.ContainsAssayName(unDuplicateName))
                        {
                            unDuplicateName = useName + " - " +count.ToString();
                            count++;
                        }
                        assay.Name= unDuplicateName;
                        assay.Description.Name = unDuplicateName;
                        // The new name is written back to B2 of the first sheet and the source
                        // workbook is replaced, so converting the same file later starts from the
                        // new name. An error while deleting or saving is swallowed and the assay
                        // is still added.
                        xlsfile.ActiveSheet = 1;
                        xlsfile.SetCellValue(2, 2, unDuplicateName);
                        try
                        {
                            System.IO.File.Delete(filepath);
                            xlsfile.Save(filepath);
                        }
                        catch (Exception exbug)
                        {
                        }
                    }
                    assaylib.AddToLibrary(assay);
                    // After a clash both names were just set equal, so this applies when
                    // ParseDistillationSheet gave Name a case-level suffix such as 'Foo 1' while
                    // Description.Name kept 'Foo'. The library entry is then renamed from Name to
                    // Description.Name.
                    if (!string.Equals(assay.Name, assay.Description.Name))
                        assaylib.RenameAssayInLibrary(assay.Name, assay.Description.Name);
                    // Once the assay is in the library it leaves the current case, so the
                    // case-level name check for later workbooks does not see it.
                    cm.CurrentCase.RemoveAssay(assay);
                }
                catch (Exception)
                {
                    // A workbook that throws counts as failed, as one without a distillation
                    // sheet does, and its part-parsed assay leaves the current case.
                    failedFiles.Add(filepath);
                    if (assay != null) cm.CurrentCase.RemoveAssay(assay);
                }
            }
            // Failed paths are shown in one message joined by commas, e.g. 'a.xlsx,b.xlsx fail to
            // convert.', and TrimEnd drops the last separator.
            if(failedFiles.Count>0)
            {
                StringBuilder stringsb = new StringBuilder();
                foreach (var fail in failedFiles)
                {
                    stringsb.Append(fail);
                    stringsb.Append(",");
                }
                var failedList = stringsb.ToString().TrimEnd(',');
                VALVARIAMessageService.HandleMessage(failedList + " fail to convert.");
            }
            //finishing set privilege
            string privilegestring = PrivilegeStringHelper.CreateCommoncialLibraryPrivilegeInformation(this.Source, this.Seller);
            string filename = Path.GetDirectoryName(filefullpath);
            // The privilege is set on the library path, then the library is made read-only, closed
            // and removed from the manager. An exception in any of these is shown and the
            // remaining steps are skipped.
            try
            {
                bool bsavesuccess = libmanager.SetUserLibraryPrivilege(filefullpath, privilegestring);
                assaylib.MakeReadOnly();
                assaylib.CloseOutLibrary();
                libmanager.RemoveUserLibrary(Path.GetDirectoryName(filefullpath), Path.GetFileNameWithoutExtension(filefullpath));
            }
            catch(Exception ex)
            {
                VALVARIAMessageService.HandleMessage(ex.Message);
            }
        }

        /// <summary>
        /// Reads the whole-crude property list on sheet 4 into MergedRawData, one property per row
        /// from row 2 until column B is empty. Columns B to G describe the property (name,
        /// dimension, unit, parameter unit, parameter unit value, numeric parameter), and column H
        /// holds its value, stored on the cut spanning IBP to FBP.
        /// </summary>
        private void ParseCrudeCrudePropsSheet(IValvariaAssay assay, IValvariaUnitTable unittable,XlsFile xls)
        {
            xls.ActiveSheet = 4;
            int startRow = 2;
            int propNameCol = 2;
            int datatypeCol = 3;
            int unitCol = 4;
            int parameterunitCol = 5;
            int parameterunitvalueCol = 6;
            int parameterCol = 7;
            int valueCol = 8;
            int i = 0;
            var table = assay.MergedRawData;
            // Found or created once, before the loop, so every row writes to the same whole-crude
            // cut.
            var wholeCrudeCut = GetWholeCrudeCut(table);
            while (true)
            {

                // A cell read with 'as' becomes null when it is empty or holds another type, such
                // as a number in a text column, so a row without a text name ends the sheet.
                var propName = xls.GetCellValue(startRow + i, propNameCol) as string;
                if (string.IsNullOrEmpty(propName)) return;
                var datatype = xls.GetCellValue(startRow + i, datatypeCol) as string;
                var unitstring = xls.GetCellValue(startRow + i, unitCol) as string;
                var parameterunit = xls.GetCellValue(startRow + i, parameterunitCol) as string;
                var parameterunitvalue = xls.GetCellValue(startRow + i, parameterunitvalueCol) as string;
                double? parameterValue = xls.GetCellValue(startRow + i, parameterCol) as double?;
                VALVARIAPropertyParameter parameter = new VALVARIAPropertyParameter {
                    PropertyName = propName,
                    ParameterUnit = parameterunit,
                    ParameterUnitValue = parameterunitvalue,
                    ParameterValue = parameterValue,
                    UnitValue =unitstring,
                    DimensionName = datatype 
                };
                IValvariaPropertyInstance instance = null;
                // Among instances of this property name, the last one that IsTheSameProperty
                // accepts is reused, since the loop does not stop at a match; with no match a new
                // instance is built from the row's parameters.
                var foundPropertyList = table.Properties.PropertyInstancesForProperty(propName);
                foreach (var property in foundPropertyList)
                {
                    VALVARIAPropertyParameter tempparameter = VALVARIAUtility.GetPropertyParameterFromInstance(property, unittable.SISet);
                    if (VALVARIAUtility.IsTheSameProperty(parameter, tempparameter))
                    {
                        instance = property;
                    }
                }
                if (instance == null)
                {
                    instance = VALVARIAUtility.CreatePropertyInstanceFromPropertyParameter(table.Properties, unittable, parameter);
                }
                if (instance != null)
                {
                    IValvariaUnitValue unitvalue = null;
                    // A unit named in the row is looked up in the instance's dimension, and with
                    // no unit the dimension's SI unit is used. An instance without a dimension
                    // leaves unitvalue null, so the value is stored as SI directly.
                    if (!string.IsNullOrEmpty(unitstring) && instance.UnitDimension != null)
                        unitvalue = instance.UnitDimension.FindValue(unitstring);
                    else if (instance.UnitDimension != null)
                        unitvalue = unittable.SISet.GetUnitValueForDimension(instance.UnitDimensionName);

                    double? cellvalue = xls.GetCellValue(startRow + i, valueCol) as double?;
                    if (cellvalue.HasValue)
                    {
                        // GetValue creates the table cell for the whole-crude cut and this
                        // instance when it does not exist yet.
                        IValvariaPropertyValue propertyvalue = GetValue(table, wholeCrudeCut, instance);
                        if (propertyvalue != null)
                        {
                            if(unitvalue!=null)
                                propertyvalue.SetValueInUnits(cellvalue.Value, unitvalue);
                            else propertyvalue.ValueSI = cellvalue.Value;
                        }
                        else
                        {

                        }
                    }
                }

                i++;
            }
        }
        private IValvariaPropertiesForCutsTable GetInputGCTable(IValvariaAssay assay)
        {
            return assay.ComponentData;
        }


        /// <summary>
        /// Reads sheet 3, the component composition, into the assay. The B2 header picks the basis
        /// by substring, tested in the order Wt, Vol, Mol, with mass when none matches. The Percent
        /// unit is the first unit of that dimension whose name appears in the header text.
        /// </summary>
        private void ParseCrudeGCSheet(IValvariaAssay assay,IValvariaPropertiesForCutsTable table, IValvariaUnitTable unittable, XlsFile xls)
        {
            xls.ActiveSheet = 3;
            int startRow = 2;
            int firstRow = 3;
            int columnIndex = 2;
            string value = xls.GetCellValue(startRow, columnIndex) as string;
            string datastyle = "mass";
            string propName = "MassComposition";
            if (value.Contains("Wt"))
            {
                datastyle = "mass";
                propName = "MassComposition";
            }
            else if (value.Contains("Vol"))
            {
                datastyle = "volume";
                propName = "VolumeComposition";
            }
            else if (value.Contains("Mol"))
            {
                datastyle = "mole";
                propName = "MoleComposition";
            }
            IValvariaUnitDimension percentagedimension = unittable.FindDimension("Percent");
            IValvariaUnitValue percentageUnitvalue = null;
            foreach (var unitValue in percentagedimension.Values)
            {
                if(value.Contains(unitValue.Name))
                {
                    percentageUnitvalue = unitValue;
                    break;
                }
            }
            IValvariaComponentList complist = UnityContainer.Resolve<IValvariaComponentList>();
            int i = 0;
            while (true)
            {
                // Rows start at row 3, which firstRow holds. Column A is the component label and
                // column B the percentage. Rows with unknown components are skipped, and reading
                // stops at the first empty label.
                var gcdetail = xls.GetCellValue(firstRow + i, 1) as string;
                if (string.IsNullOrEmpty(gcdetail)) return;
                // The label is mapped to a component name first, because the sheet may carry a
                // prefixed or display form of it.
                string gcname = GetComponentName(complist, gcdetail);
                var comp = complist.FindComponent(gcname);
                if (comp == null)
                {
                    i++;
                    continue;
                }
                VALVARIAPropertyParameter parameter = new VALVARIAPropertyParameter {
                    PropertyName = propName,
                    ParameterObjectValue = gcname,
                    UnitValue = percentageUnitvalue.Name,
                    DimensionName = percentagedimension.Name
                };
                IValvariaPropertyInstance instance = null;
                // Instance matching follows the same rule as the other sheets: the last accepted
                // match wins, or else one is created.
                var foundPropertyList = table.Properties.PropertyInstancesForProperty(propName);
                foreach (var property in foundPropertyList)
                {
                    VALVARIAPropertyParameter tempparameter = VALVARIAUtility.GetPropertyParameterFromInstance(property, unittable.SISet);
                    if (VALVARIAUtility.IsTheSameProperty(parameter, tempparameter))
                    {
                        instance = property;
                    }
                }
                if (instance == null)
                {
                    instance = VALVARIAUtility.CreatePropertyInstanceFromPropertyParameter(table.Properties, unittable, parameter);
                }
                // Only numeric cells in column B are passed on; a text or empty cell leaves the
                // component unset and the scan moves to the next row.
                double? cellvalue = xls.GetCellValue(firstRow + i, 2) as double?;
                if (cellvalue.HasValue)
                {
                    assay.ChevronSetPureComponent(instance,comp,cellvalue.Value,true);
                }
                i++;
            }
        }
        /// <summary>
        /// Maps a sheet label to a component name. A colon cuts the label to the text two
        /// characters after it, skipping the colon and one following character, so 'X: Y' becomes
        /// 'Y'. The stripped text is matched, ignoring case, against each component's Name and
        /// DisplayName, and the whole label against its third display name; the first component
        /// matching any of them wins. With no match the stripped text is returned, and the caller
        /// skips the row when FindComponent then returns null.
        /// </summary>
        private string GetComponentName(IValvariaComponentList complist, string gcname)
        {
            int ipos = gcname.IndexOf(':');
            string origingcname = gcname;
            if (ipos >= 0)
                gcname = gcname.Substring(ipos + 2);
            foreach (var comp in complist.Components)
            {
                if (string.Equals(gcname, comp.Name, StringComparison.OrdinalIgnoreCase)) return comp.Name;
                if (string.Equals(gcname, comp.DisplayName, StringComparison.OrdinalIgnoreCase)) return comp.Name;
                if (string.Equals(origingcname, comp.HysysDisplayName, StringComparison.OrdinalIgnoreCase)) return comp.Name;
            }
            return gcname;
        }
        /// <summary>
        /// Returns the first cut whose lower and upper SI temperatures lie within TOL of IBP and
        /// FBP. With none, a cut is created with exactly those bounds and named WholeCrude, so
        /// later calls on the same table find it.
        /// </summary>
        private IValvariaCutDescription GetWholeCrudeCut(IValvariaPropertiesForCutsTable table)
        {
            IValvariaCutDescription foundCut = null;
            foreach (var cut in table.Cuts.Cuts)
            {
                if(Math.Abs(cut.LowerTemperature.ValueSI - VALVARIAPreDefineValue.IBP)<VALVARIAPreDefineValue.TOL && Math.Abs(cut.UpperTemperature.ValueSI-VALVARIAPreDefineValue.FBP)<VALVARIAPreDefineValue.TOL)
                {
                    foundCut = cut;
                    break;
                }
            }
            if(foundCut==null)
            {
                foundCut = table.Cuts.CreateCut();
                foundCut.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP;
                foundCut.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;
                foundCut.Name = "WholeCrude";
            }
            return foundCut;
        }
        /// <summary>
        /// Reads sheet 2, one property per column from column B until row 6 is empty, with rows 7
        /// to 11 giving dimension, unit, parameter unit, parameter unit value and numeric
        /// parameter. Row 12, column A names the temperature unit. From row 13, column A holds a
        /// temperature inside each cut with the property values beside it, and each value goes to
        /// the micro-cut containing that temperature.
        /// </summary>
        private void ParsePropertiesSheet(IValvariaAssay assay, IValvariaUnitTable unittable, XlsFile xls)
        {
            xls.ActiveSheet = 2;
            int startRow = 5;
            int parameterRow = 6;
            int dimensionRow = 7;
            int unitRow = 8;
            int parameterunitIndex = 9;
            int parameterunitvalueIndex = 10;
            int parameterValueIndex = 11;
            int startCutIndex = 13;
            int startWholeCutIndex = 2;

            var table = GetTable(assay);

            int tempUnitNameRow = 12;
            string tempvalue = xls.GetCellValue(tempUnitNameRow,1) as string;
            string tempUnitName = "C";
            // The label is matched by substring; anything not naming Celsius, Fahrenheit or Kelvin
            // selects R.
            if (tempvalue.Contains("Celsius")) tempUnitName = "C"; else if (tempvalue.Contains("Fahrenheit")) tempUnitName = "F";
            else if (tempvalue.Contains("Kelvin")) tempUnitName = "K"; else tempUnitName = "R";
            var temptUnitDimension = unittable.FindDimension("Temperature");
            var temptUnitValue = temptUnitDimension.FindValue(tempUnitName);

            int i = 0;
            while (true)
            {
                
                //Gets Property  
                string propertyname = xls.GetCellValue(parameterRow, startWholeCutIndex + i) as string;
                if (string.IsNullOrEmpty(propertyname)) return;
                string dimensionName = xls.GetCellValue(dimensionRow, startWholeCutIndex + i) as string;
                string unitstring = xls.GetCellValue(unitRow, startWholeCutIndex + i) as string;
                double? parameterValue = xls.GetCellValue(parameterValueIndex, startWholeCutIndex + i) as double?;
                string parameterunit = xls.GetCellValue(parameterunitIndex, startWholeCutIndex + i) as string;
                string parameterunitvalue = xls.GetCellValue(parameterunitvalueIndex, startWholeCutIndex + i) as string;

                VALVARIAPropertyParameter parameter = new VALVARIAPropertyParameter
                {
                    PropertyName = propertyname,
                    ParameterUnit = parameterunit,
                    ParameterUnitValue = parameterunitvalue,
                    ParameterValue = parameterValue,
                    UnitValue = unitstring,
                    DimensionName = dimensionName 
                };
                IValvariaPropertyInstance instance = null;
                var foundPropertyList = table.Properties.PropertyInstancesForProperty(propertyname);
                foreach (var property in foundPropertyList)
                {
                    VALVARIAPropertyParameter tempparameter = VALVARIAUtility.GetPropertyParameterFromInstance(property, unittable.SISet);
                    if (VALVARIAUtility.IsTheSameProperty(parameter, tempparameter))
                    {
                        instance = property;
                    }
                }
                if (instance == null)
                {
                    instance = VALVARIAUtility.CreatePropertyInstanceFromPropertyParameter(table.Properties, unittable, parameter);
                }
                //Also add to Raw Data table
                VALVARIAUtility.CreatePropertyInstanceFromPropertyParameter(assay.MergedRawData.Properties, unittable, parameter);
                if (instance != null)
                {
                    IValvariaUnitValue unitvalue = null;
                    if (!string.IsNullOrEmpty(unitstring) && instance.UnitDimension != null)
                        unitvalue = instance.UnitDimension.FindValue(unitstring);
                    else if (instance.UnitDimension != null)
                        unitvalue = unittable.SISet.GetUnitValueForDimension(instance.UnitDimensionName);

                    // The row scan for this column stops at the first row whose column A is not
                    // numeric. A temperature that falls in no cut is skipped, and an empty value
                    // cell writes nothing.
                    int j = 0;
                    while (true)
                    {
                        var cellvalue = xls.GetCellValue(startCutIndex + j, startWholeCutIndex + i) as double?;
                        var cutvalue = xls.GetCellValue(startCutIndex + j, 1) as double?;
                        if (!cutvalue.HasValue)
                        {
                            break;
                        }
                        IValvariaCutDescription cut = SearchCutByCentralPoint(table, temptUnitValue, cutvalue.Value);
                        if (cut != null)
                        {
                            if (cellvalue.HasValue)
                            {
                                IValvariaPropertyValue propertyvalue = GetValue(table, cut, instance);
                                if (unitvalue != null) propertyvalue.SetValueInUnits(cellvalue.Value, unitvalue); else propertyvalue.ValueSI = cellvalue.Value;
                            }
                        }
                        j++;
                    }
                }
                i++;
            }
        }

        /// <summary>
        /// Builds the assay from sheet 1 in the current case and returns null when B2 has no name.
        /// Description fields come from column B, rows 1 to 9, and row 17, column A names the
        /// temperature unit. From row 18, column A lists cut end temperatures in the order the cuts
        /// follow one another, with cumulative yields in columns B to D.
        /// </summary>
        private IValvariaAssay ParseDistillationSheet(IValvariaCaseManager cm, IValvariaUnitTable unittable, XlsFile xls)
        {
            xls.ActiveSheet = 1;
            string assayname = xls.GetCellValue(2, 2) as string;
            if (string.IsNullOrEmpty(assayname))
                return null;
            string terminalName = assayname;

            IValvariaAssay assay = null;
            int count = 1;
            while (true)
            {
                // The name comparison here is exact and case-sensitive, unlike the path check in
                // AddFiles.
                var searchItem = cm.CurrentCase.Assays.FirstOrDefault(a => string.Equals(a.Name, assayname));
                if (searchItem != null)
                {
                    // The suffix goes on the sheet name, so a case holding "Foo" and "Foo 1" yields
                    // "Foo 2". Description.Name keeps the unsuffixed sheet name.
                    assayname = terminalName + " " + count.ToString();
                    count++;
                    continue;
                }
                assay = cm.CurrentCase.CreateAssay(assayname);
                break;
            }
            assay.Description.Description = xls.GetCellValue(1, 2) as string;
            assay.Description.Name = terminalName;
            assay.Description.Country = xls.GetCellValue(4, 2) as string;
            assay.Description.LaboratoryName = xls.GetCellValue(5, 2) as string;
            assay.Description.SampleDateAsString = (string)xls.GetStringFromCell(6, 2);
            assay.Description.AssayDateAsString = (string)xls.GetStringFromCell(7, 2);
            assay.Description.CharacterizationNotes = xls.GetCellValue(9, 2) as string;
            int startRow = 17;
            string tempvalue = xls.GetCellValue(startRow, 1) as string;
            string tempUnitName = "C";
            if (tempvalue.Contains("Celsius")) tempUnitName = "C"; else if (tempvalue.Contains("Fahrenheit")) tempUnitName = "F";
            else if (tempvalue.Contains("Kelvin")) tempUnitName = "K"; else tempUnitName = "R";
            
            var table = GetTable(assay);
            var temptUnitDimension = unittable.FindDimension("Temperature");
            var temptUnitValue = temptUnitDimension.FindValue(tempUnitName);
            var percentageUnitDimension = unittable.FindDimension("Percent");
            List<IValvariaPropertyInstance> curInstance = new List<IValvariaPropertyInstance>();
            List<IValvariaUnitValue> curUnitValues = new List<IValvariaUnitValue>();
            // Up to three yield curves sit in columns B to D. Row 10 holds the property name and
            // row 12 its Percent unit. An existing instance is reused; otherwise one is created.
            // An empty column keeps its place (null) so entry k stays column B + k.
            for (int i = 0; i < 3; i++)
            {
                string propertyName = xls.GetCellValue(10,2+i) as string;

                //Gets Property  
                if(string.IsNullOrEmpty(propertyName))
                {
                    curInstance.Add(null);
                    curUnitValues.Add(null);
                    continue;
                }
                var foundPropertyList = table.Properties.PropertyInstancesForProperty(propertyName);
                // When several instances exist for the name, the first one is used, with no
                // parameter matching as on the other sheets.
                if(foundPropertyList.Count()>0)
                {
                    curInstance.Add(foundPropertyList.First());
                }
                else
                {
                    curInstance.Add(table.Properties.CreatePropertyInstance(propertyName));
                }

                //Gets Unit Name
                string unitstring = xls.GetCellValue(12, 2 + i) as string;

                //Associated with Unit Dimension
                curUnitValues.Add(percentageUnitDimension.FindValue(unitstring));
            }

            // Data starts one row below the unit label, at row 18.
            int j = 1;
            //Start Cut
            IValvariaCutDescription prevCut = null;
            while (true)
            {
                double? tempvalue1 = xls.GetCellValue(startRow+j, 1) as double?;
                if(tempvalue1.HasValue)
                {
                    double topFvt = tempvalue1.Value;
                    // A cut whose upper temperature lies within TOL of this row's value, in the
                    // sheet's unit, is reused; otherwise a new one is made. Its lower bound is IBP
                    // for the first row and the previous row's upper bound after that, so rows
                    // 100, 200, 300 give cuts IBP to 100, 100 to 200 and 200 to 300.
                    var cut = SearchCut(table, temptUnitValue, topFvt);
                    cut.UpperTemperature.SetValueInUnits(topFvt, temptUnitValue);
                    if (prevCut == null)
                    {
                        cut.LowerTemperature.SetValueInUnits(VALVARIAPreDefineValue.IBP, temptUnitValue);
                    }
                    else
                    {
                        double prevFvt = prevCut.UpperTemperature.GetValueInUnits(temptUnitValue);
                        cut.LowerTemperature.SetValueInUnits(prevFvt, temptUnitValue);
                    }
                    // Yields in the sheet are cumulative, so each cut gets the cumulative figure
                    // minus the values already stored for this property across the table, floored
                    // at zero. Example, with this cut's own value still empty: cumulative 12 and
                    // then 30 give 12 and 30 - 12 = 18, and a cumulative 25 after that gives 25 -
                    // 30, floored to 0.
                    for (int k = 0; k < 3; k++)
                    {
                        double? yieldTotal = xls.GetCellValue(startRow + j, 2+k) as double?;
                        if (yieldTotal.HasValue && curInstance[k] != null)
                        {
                            double fvalue = yieldTotal.Value;
                            var value = GetValue(table, cut, curInstance[k]);
                            var valueEnumerate = table.ValuesForProperty(curInstance[k]);
                            double valueSum = 0;
                            foreach (var cutwithvalue in valueEnumerate)
                            {
                                if (cutwithvalue.Value != null && cutwithvalue.Value.VType != PropertyValueType.Empty)
                                    valueSum += cutwithvalue.Value.GetValueInUnits(curUnitValues[k]);
                            }
                            double thisCutValue = fvalue - valueSum;
                            if (thisCutValue < 0) thisCutValue = 0;
                            value.SetValueInUnits(thisCutValue, curUnitValues[k]);
                        }
                    }
                    prevCut = cut;
                    j++;
                }
                else break;
            }
            return assay;
        }
        /// <summary>
        /// Returns the table cell for the cut and instance, creating it when absent, so callers get
        /// a cell to write into.
        /// </summary>
        public IValvariaPropertyValue GetValue(IValvariaPropertiesForCutsTable table,IValvariaCutDescription cut,IValvariaPropertyInstance pin)
        {
            IValvariaPropertyValue value = table[cut,pin];
            if (value == null)
                value = table.CreateAt(cut, pin);
            return value;
        }
        /// <summary>
        /// Matches on upper temperature only, within TOL after converting each cut's bound to the
        /// given unit, and the first match wins. A newly created cut gets no bounds here; the
        /// caller sets them.
        /// </summary>
        public IValvariaCutDescription SearchCut(IValvariaPropertiesForCutsTable table, IValvariaUnitValue unitvalue, double fvt)
        {
            IValvariaCutDescription topCut = null;
            
            //Searching for top cut
            foreach (var cut in table.Cuts.Cuts)
            {
                double tt = cut.UpperTemperature.GetValueInUnits(unitvalue);
                if (Math.Abs(tt - fvt) < VALVARIAPreDefineValue.TOL)
                {
                    topCut = cut;
                    break;
                }
            }
            if (topCut == null)
            {
                topCut = table.Cuts.CreateCut();
            }
            return topCut;
        }
        /// <summary>
        /// Finds the first cut whose bounds, converted to the given unit, contain the temperature
        /// with both ends inclusive, so a value on a boundary shared by two cuts goes to the one
        /// listed first. Returns null when no cut contains it.
        /// </summary>
        public IValvariaCutDescription SearchCutByCentralPoint(IValvariaPropertiesForCutsTable table, IValvariaUnitValue unitvalue, double cenfvt)
        {
            IValvariaCutDescription foundCut = null;

            //Searching for the cut that contains the point
            foreach (var cut in table.Cuts.Cuts)
            {
                double lowerT = cut.LowerTemperature.GetValueInUnits(unitvalue);
                double upperT = cut.UpperTemperature.GetValueInUnits(unitvalue);
                if (cenfvt <= upperT && cenfvt >= lowerT)
                {
                    foundCut = cut;
                    break;
                }
            }
            return foundCut;
        }
        /// <summary>
        /// The distillation and properties sheets write into this MicroCuts table, and the
        /// composition sheet takes its property instances from it, while the whole-crude sheet
        /// writes into MergedRawData.
        /// </summary>
        public IValvariaPropertiesForCutsTable GetTable(IValvariaAssay assay)
        {
            return assay.MicroCuts;
        }

        #region Validation #1

        /// <summary>
        /// ClearErrors removes the key and AddError creates one only while adding a message, so a
        /// present key always means at least one message.
        /// </summary>
        public bool HasErrors
        {
            get { return _errorsByPropertyName.Any(); }
        }

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private readonly Dictionary<string, List<string>> _errorsByPropertyName = new Dictionary<string, List<string>>();
    
        /// <summary>
        /// Returns null rather than an empty list for a property without errors, including a name
        /// never validated.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return _errorsByPropertyName.ContainsKey(propertyName) ? _errorsByPropertyName[propertyName] : null;
        }

        private void OnErrorsChanged(string propertyName)
        {
            if (ErrorsChanged != null)
                ErrorsChanged(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Clears the property's old errors, runs the rule for Source or Seller, records any
        /// message and re-queries ConvertCommand; any other name only clears. CallerMemberName
        /// would fill the name for a call without arguments, but every caller shown passes it.
        /// </summary>
        private void ValidateProperty([CallerMemberName] string propertyName = null)
        {
            ClearErrors(propertyName);
            string errorMessage = string.Empty;
            switch (propertyName)
            {
                case "Source":
                    errorMessage = RunAlphanumericValidationRule(Source);
                    break;
                case "Seller":
                    errorMessage = RunAlphanumericValidationRule(Seller);
                    break;
            }

            if (!string.IsNullOrEmpty(errorMessage))
            {
                AddError(propertyName, errorMessage);
            }
            ConvertCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// ErrorsChanged is raised only when errors existed, so revalidating a value that was
        /// already valid sends no notification from here.
        /// </summary>
        private void ClearErrors(string propertyName)
        {
            if (_errorsByPropertyName.ContainsKey(propertyName))
            {
                _errorsByPropertyName.Remove(propertyName);
                OnErrorsChanged(propertyName);
            }
        }
        
        /// <summary>
        /// A message already recorded for the property is not added twice and raises nothing.
        /// </summary>
        private void AddError(string propertyName, string error)
        {
            if (!_errorsByPropertyName.ContainsKey(propertyName))
            {
                _errorsByPropertyName.Add(propertyName, new List<string>());
            }

            if (!_errorsByPropertyName[propertyName].Contains(error))
            {
                _errorsByPropertyName[propertyName].Add(error);
                OnErrorsChanged(propertyName);
            }
        }

        /// <summary>
        /// A new rule instance is made for each call and validated with a null culture. A valid
        /// result maps to the empty string, which ValidateProperty treats as no error, and an
        /// invalid one maps to its ErrorContent text.
        /// </summary>
        private string RunAlphanumericValidationRule(string value)
        {
            ValidationRule validationRule = new AlphanumericValidationRule();
            var validationResult = validationRule.Validate(value, null);
            return validationResult.IsValid ? string.Empty : validationResult.ErrorContent.ToString(); 
        }

        /// <summary>
        /// Runs at construction, Source before Seller, and each call raises CanExecuteChanged.
        /// </summary>
        private void ValidateSourceAndSellerProperties()
        {
            ValidateProperty("Source");
            ValidateProperty("Seller");
        }

        #endregion
    }
}
