/*
 * Writes crude assays out as text input files, one file per assay. RunCommand handles two
 * commands. "ExportInp" filters the selected assays by status, asks for a folder and hands the
 * rest to ExportAssay on a progress-window worker thread. "ExportLibraryToInp" copies each assay
 * of the first built-in library into the current case for a moment, writes it and removes the
 * copy. Both paths build the text with CreateInpStr, which prepares a cuts table, maps each cut to
 * its centroid percent and turns the table into distillation, gravity, viscosity and property
 * curves plus a property list. The distillation curve uses only the longest chain of adjoining
 * cuts that starts at the initial boiling point or ends at the final one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using Microsoft.Practices.Unity;
using System.IO;
using System.Text;
using BelneLia.TorroRex.UI.Infrastructure;
using System.Windows;
using System.Windows.Forms;
using BelneLia.TorroRex.Localization;
using BelneLia.TorroRex.Utility;
using System.Threading;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Handles the export commands on top of VALVARIABasicViewModel and adds a PropertyChanged
    /// event. It declares no fields besides that event. Each export works on locals and on objects
    /// resolved from UnityContainer.
    /// </summary>
    public class VALVARIAToPlusInpFileViewModel:
        VALVARIABasicViewModel, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name, and does nothing when there are no
        /// subscribers.
        /// </summary>
        void OnPropertyChanged(string property)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }


        /// <summary>
        /// Dispatches on the command name. A null or empty name, and any name other than the two
        /// handled here, does nothing. Only "ExportInp" reads args.
        /// </summary>
        public override void RunCommand(string commandname, object args)
        {
             if (string.IsNullOrEmpty(commandname))
                return;
            switch (commandname)
            {
                case "ExportInp":
                    List<IValvariaAssay> exportAssayList = args as List<IValvariaAssay>;
                    // args must be a non-empty List<IValvariaAssay>. Anything else does nothing.
                    if (null == exportAssayList || 0 == exportAssayList.Count)
                        return;
                    // Only assays whose status is AED29LIBR are exported. The others are removed
                    // from a copy, so the caller's selection stays as it was, and one message
                    // covers all of them.
                    exportAssayList = new List<IValvariaAssay>(exportAssayList);
                    // The assays to drop are gathered first and removed in a second loop, because
                    // removing items from exportAssayList while the foreach walks it would throw.
                    List<IValvariaAssay> cannotExportAssays = new List<IValvariaAssay>();
                    foreach (IValvariaAssay assay in exportAssayList)
                    {
                        if (assay.Description.Status != AED29OOBJ.AED29DESC_AED29DESC_Status.AED29LIBR)
                        {
                            cannotExportAssays.Add(assay);
                        }
                    }
                    //remove the cannot be exported assay
                    foreach (IValvariaAssay assay in cannotExportAssays)
                        exportAssayList.Remove(assay);

                    // The message is shown once when any assay was dropped, before the folder
                    // prompt. If every assay was dropped, the command ends right after it.
                    if (cannotExportAssays.Count > 0)
                        VALVARIAMessageService.HandleMessage(VALVARIABasicScreensResource.MessageExportIssue);
                    if (0 == exportAssayList.Count)
                        return;
                    //choose folder
                    FolderBrowserDialog dialog = new FolderBrowserDialog();
                    var result=dialog.ShowDialog();
                    // Only Cancel ends the command here. The trimmed SelectedPath is then used as
                    // the target folder.
                    if (result == System.Windows.Forms.DialogResult.Cancel)
                    {
                        return;
                    }
                    string folderName = dialog.SelectedPath.Trim();
                    // ExportInpParameter carries the filtered copy and the folder to the worker.
                    // ExportAssay checks for this type before it reads either one.
                    ExportInpParameter parameter = new ExportInpParameter();
                    parameter._assays = exportAssayList;
                    parameter._folder = folderName;
                    
                    //begin progress window
                    string message = VALVARIABasicScreensResource.MessageExportAssayToInp;
                    // The progress window is set up before the worker starts, and shown only after
                    // StartWorkThread and ShowStopButton(false). ExportAssay refreshes the window
                    // from the worker and closes it itself when it is done.
                    VALVARIAProgressWindowHelp.Initialize(null);
                    VALVARIAProgressWindowHelp.InitializeProgressWindow(message);
                    
                    //thread work
                    VALVARIAProgressWindowHelp.StartWorkThread(ExportAssay,parameter);
                    VALVARIAProgressWindowHelp.ShowStopButton(false);
                    VALVARIAProgressWindowHelp.ShowProgressWindow();
                    break;
                case "ExportLibraryToInp":
                    // This command works only when the document has a current case, because each
                    // library assay is copied into that case to get an assay object to export.
                    // With no case, nothing is asked and nothing is written.
                    var currentDoc = UnityContainer.Resolve<IValvariaDocument>();
                    var currentCase = currentDoc.GetCurrentCase();
                    if (null != currentCase)//export assay library to inp
                    {
                        //choose folder
                        FolderBrowserDialog dialogLib = new FolderBrowserDialog();
                        var resultLib = dialogLib.ShowDialog();
                        if (resultLib == System.Windows.Forms.DialogResult.Cancel)
                        {
                            return;
                        }
                        // folderName is the variable declared in the "ExportInp" section. All
                        // sections of a switch share one scope, and it is assigned here before any
                        // use.
                        folderName = dialogLib.SelectedPath.Trim();
                        var assayLibMgr = UnityContainer.Resolve<IValvariaAssayLibraryManager>();
                        // Only the first built-in library name is used. If there are no names, or
                        // no library object for that name, the command ends after the folder
                        // prompt without writing anything.
                        var libNames = VALVARIALibraryConfiguration.GetBuildInLibraryNames();
                        if (null == libNames || 0 == libNames.Count())
                            return;
                        var assayLib = VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(assayLibMgr, libNames.First());
                        if (null != assayLib)
                        {
                            List<string> assayNameList = assayLib.AssayNames.ToList();
                            foreach (string assayName in assayNameList)
                            {
                                // Each library assay is copied into the current case under its own
                                // name, so that CreateInpStr works on a case assay. The copy is
                                // removed at the end of the same pass, whether or not a file was
                                // written.
                                IValvariaAssay copyAssay = assayLib.CopyAssayToCase(assayName, currentCase, assayName);
                                string inpStr = CreateInpStr(copyAssay);
                                if (!string.IsNullOrEmpty(inpStr))
                                {
                                    // "/" becomes "-" and ".inp" is added. WriteAllText overwrites
                                    // an existing file of that name. Empty text from CreateInpStr
                                    // skips the write.
                                    string fileName = assayName.Replace("/","-") + ".inp";
                                    string filePath = Path.Combine(folderName, fileName);
                                    try
                                    {
                                        File.WriteAllText(filePath, inpStr);
                                    }
                                    catch(Exception ex)
                                    {
                                        // A failed write shows only the assay name in a message
                                        // box, and the loop goes on with the next assay.
                                        System.Windows.Forms.MessageBox.Show(assayName);
                                    }
                                }

                                //remove temp assay from current case
                                currentCase.RemoveAssay(copyAssay);
                            }
                         }
                    }
                    break;
                
                default:                    
                    break;
            }
        }
        /// <summary>
        /// Worker routine started through StartWorkThread with an ExportInpParameter. Assays are
        /// written one at a time. A failure for one assay, whether empty text or an exception from
        /// building or writing, is reported in the progress window and the loop moves on. Whatever
        /// the parameter, the method ends by showing the finished message at progress 1, waiting
        /// two seconds and closing the window.
        /// </summary>
        void ExportAssay(object parameter)
        {
            if (parameter is ExportInpParameter)    //full parameter
            {
                ExportInpParameter para = parameter as ExportInpParameter;
                foreach (IValvariaAssay assay in para._assays)
                {
                    // "/" becomes "-" in the file name, as in the library export, with an ".Inp"
                    // extension. An existing file of that name is overwritten.
                    string fileName = System.IO.Path.Combine(para._folder, assay.Name.Replace("/", "-") + ".Inp");

                    //export file
                    try
                    {
                        string content = CreateInpStr(assay);
                        // Empty text is what CreateInpStr returns when no cuts table could be
                        // built, so nothing is written for this assay.
                        if (string.IsNullOrEmpty(content))
                        {
                            string message=string.Format(VALVARIABasicScreensResource.MessageFailToExport,assay.Name);
                            //refresh the progress window
                            VALVARIAProgressWindowHelp.RefreshProgress(message, 0);
                            Thread.Sleep(200);//for user to see the message, if not the message will be covered by next loop
                        }
                        else
                        {
                            File.WriteAllText(fileName, content);
                            string message = VALVARIABasicScreensResource.MessageExportCurrentAssay
                                        + " " + assay.Name + " ... ";
                            //refresh the progress window
                            VALVARIAProgressWindowHelp.RefreshProgress(message, 0);
                            Thread.Sleep(200);//for user to see the message, if not the message will be covered by next loop
                        }
                    }
                    catch (Exception)
                    {
                        // Exceptions from CreateInpStr or WriteAllText get the same message as
                        // empty text, but without the 200 ms pause.
                        string message = string.Format(VALVARIABasicScreensResource.MessageFailToExport, assay.Name);
                            //refresh the progress window
                        VALVARIAProgressWindowHelp.RefreshProgress(message, 0);
                    }
                }
            }
            // This is also reached when parameter is not an ExportInpParameter, so the window
            // opened in RunCommand is closed in that case too.
            string msg = VALVARIABasicScreensResource.MessageExportFinished;
            VALVARIAProgressWindowHelp.RefreshProgress(msg, 1);
            System.Threading.Thread.Sleep(2000);
            VALVARIAProgressWindowHelp.CloseProgressWindow();
        }
        /// <summary>
        /// Builds the whole text of one file: fixed header and trailer lines around the assay data.
        /// The cuts table from GetDataTable feeds every curve. Without it the method returns an
        /// empty string, which both callers treat as failure. The header includes the local time of
        /// the call.
        /// </summary>
        string CreateInpStr(IValvariaAssay assay)
        {
            StringBuilder stringBuilder=new StringBuilder();
            stringBuilder.AppendLine(";");
            stringBuilder.AppendLine(";Input Summary created by Northwind Assay Management 7.0.0.389 at " + DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString());
            stringBuilder.AppendLine(";");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("DYNAMICS");
            stringBuilder.AppendLine("    DYNAMICS RESULTS = ON");
            // Parentheses become spaces, and then every space becomes "-". So "Light (Sweet)"
            // turns into "Light--Sweet-". This form is used for the title, the description and the
            // ASSAY line.
            string assayName = assay.Name.Replace("(", " ");
            assayName=assayName.Replace(")", " ");
            assayName = assayName.Replace(" ", "-");
            stringBuilder.AppendLine("TITLE '" + assayName + "'");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("IN-UNITS ENG SHORT-LENGTH=in");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("DEF-STREAMS CONVEN ALL");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("DESCRIPTION \"");
            stringBuilder.AppendLine("    Crude Assay Name: " + assayName);
            // Region and FromSource are written as stored. Only the name is rewritten.
            stringBuilder.AppendLine("    Geographic Source: " + assay.Description.Region);
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("    Distillation Curve Supplied: True Boiling Point (liquid volume basis)" + assayName);
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("    Property Curves Supplied: " + assayName );
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("    Source of Data: " + assay.Description.FromSource );
            stringBuilder.AppendLine("    \"");
            stringBuilder.AppendLine("DATABANKS 'APV100 PURE37' / 'APV100 AQUEOUS' / 'APV100 SOLIDS' &");
            stringBuilder.AppendLine("         / 'APV100 INORGANIC' / NOASPENPCD");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("PROP-SOURCES 'APV100 PURE37' / 'APV100 AQUEOUS' /  &");
            stringBuilder.AppendLine("        'APV100 SOLIDS' / 'APV100 INORGANIC'");
            stringBuilder.AppendLine("");
            bool isfromDistillation = IsDataFromDistillation(assay);
            IValvariaPropertiesForCutsTable cutsTable = GetDataTable(assay, isfromDistillation);
            if (null == cutsTable)
                return string.Empty;
            string distillationCurveType = string.Empty;
            // Centroid percents are computed once and shared by the viscosity, gravity and
            // property curves as their percent values.
            Dictionary<IValvariaCutDescription, double> centroidPercents = GetCentroidPercentKeyValuePairs(assay, cutsTable);
            // GetDistCurve also sets distillationCurveType through ref. It stays empty when the
            // table has no yield column, and then no distillation curve is written.
            List<KeyValuePair<double, double>> distCurve = GetDistCurve(assay, cutsTable, ref distillationCurveType);
            List<string> propertylist = new List<string>();
            // GetPropCurves must run before GetPropList. It fills propertylist with the output
            // name of every property whose curve has at least four points, and GetPropList writes
            // only those names.
            string propCurves = GetPropCurves(assay, cutsTable, centroidPercents, propertylist);
            string propList = GetPropList(assay, cutsTable, propertylist);
            
            stringBuilder.AppendLine("PETRO-PROP");
            stringBuilder.AppendLine(propList);
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("ADA-SETUP ");
            stringBuilder.AppendLine("    ADA-SETUP PROCEDURE=REL9 ");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("ASSAY " + assayName);
            stringBuilder.AppendLine("    IN-UNITS ENG SHORT-LENGTH=in ");
            stringBuilder.Append("    ASSAY-DATA API=");
            // The API value in ASSAY-DATA is the assay's bulk standard liquid density, converted
            // to the API unit of the Standard Density dimension.
            var densityProperty = assay.CreatePropertyInstance("StdLiquidDensity");
            var apivalue = assay.BulkProperty(densityProperty);
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            var standardApiValue = VALVARIAUtility.GetUnitValue(unitTable, "Standard Density", "API");
            // Written in the invariant culture, as every other number of the file.
            string standardDensity = apivalue.GetValueInUnits(standardApiValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
            stringBuilder.AppendLine(standardDensity);
            // The curve is left out when it has fewer than four points or there is no yield
            // column. It is built in a separate builder and added as one line.
            if (!string.IsNullOrEmpty(distillationCurveType) && distCurve.Count>=4)
            {
                StringBuilder strBuilderDist = new StringBuilder();
                strBuilderDist.Append("    DIST-CURVE " + distillationCurveType + " ");
                AppendCurvePoints(strBuilderDist, distCurve);
                stringBuilder.AppendLine(strBuilderDist.ToString());
            }
            stringBuilder.AppendLine("");
            List<KeyValuePair<double, double>> gravitycurve = GetGravCurve(assay, cutsTable, centroidPercents);
            // The gravity curve (API against cumulative percent) is written like the distillation
            // curve, when it has at least four points.
            if (gravitycurve.Count >= 4)
            {
                stringBuilder.Append("    API-CURVE ");
                AppendCurvePoints(stringBuilder, gravitycurve);
                stringBuilder.AppendLine("");
            }
            // The viscosity and property blocks are added even when they are empty, which then
            // leaves just a blank line.
            string viscCurve = GetViscCurves(assay, cutsTable, centroidPercents);
            stringBuilder.AppendLine(viscCurve);
            stringBuilder.AppendLine(propCurves);
            stringBuilder.AppendLine("SOLVE ");
            stringBuilder.AppendLine("    RUN-MODE MODE=SIM");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("FLOWSHEET ");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("EO-CONV-OPTI ");
            stringBuilder.AppendLine("");
            stringBuilder.AppendLine("STREAM-REPOR MOLEFLOW ");
            stringBuilder.AppendLine(";");
            stringBuilder.AppendLine(";");
            stringBuilder.AppendLine(";");
            stringBuilder.AppendLine(";");
            stringBuilder.AppendLine(";");
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Picks the table that the curves are built from. For OverWriteType -1, the assay's own
        /// property table is used. If that table has neither yield column, a CutYieldByVol instance
        /// is created on its properties, so later steps find a yield basis. Other assays use the
        /// table that MicroCuts.CopyTable returns. Both kinds then get a whole-crude row and are
        /// passed to assay.ReCut. The method returns null only when the library table is missing.
        /// </summary>
        IValvariaPropertiesForCutsTable GetDataTable(IValvariaAssay assay, bool bfromDistillationData)
        {
            IValvariaPropertiesForCutsTable cutsTable = null;
            if (-1 == assay.OverWriteType)//library assay
            {
                cutsTable = assay.GetAspenPlusPropertyTable();
                if (null == cutsTable)
                    return null;
                IEnumerable<IValvariaPropertyInstance> cutbyW = cutsTable.Properties.PropertyInstancesForProperty("CutYieldByWt");
                IEnumerable<IValvariaPropertyInstance> cutbyV = cutsTable.Properties.PropertyInstancesForProperty("CutYieldByVol");
                if (!cutbyW.Any() && !cutbyV.Any())
                {
                    cutsTable.Properties.CreatePropertyInstance("CutYieldByVol");
                }
            }
            else
            {
                cutsTable = assay.MicroCuts.CopyTable();
            }
            // The whole-crude row is added before ReCut runs, so it is already in the table.
            // GetPropBulkValue later reads bulk values from that row.
            AddWholeCrude(cutsTable);
            assay.ReCut(cutsTable);
            return cutsTable;
        }
        /// <summary>
        /// Adds a cut named "Whole Crude" from the predefined IBP to the predefined FBP, set in SI,
        /// unless IsWholeCrudeCut already matches some row. If CreateCut returns null, the table is
        /// left as it was.
        /// </summary>
        private static void AddWholeCrude(IValvariaPropertiesForCutsTable cutsTable)
        {
            bool hasWholeCrude = false;
            foreach (IValvariaCutDescription desRow in cutsTable.Cuts.Cuts)
            {
                if (VALVARIAUtility.IsWholeCrudeCut(desRow))
                    hasWholeCrude = true;
            }
            if (!hasWholeCrude)
            {
                IValvariaCutDescription newRow = cutsTable.Cuts.CreateCut();
                if (null != newRow)
                {
                    newRow.Name = "Whole Crude";
                    newRow.LowerTemperature.ValueSI = VALVARIAPreDefineValue.IBP;
                    newRow.UpperTemperature.ValueSI = VALVARIAPreDefineValue.FBP;
                }
            } 
        }

        /// <summary>
        /// Writes a curve's points, as every curve of the file is written: each point as percent,
        /// then value, with invariant-culture F5 so the decimal separator never follows the user's
        /// locale. After points 2, 5, 8 and so on, " &amp;" continues the line, and points 3, 6, 9
        /// open the next line with an eight-space indent. The first line therefore holds two points
        /// and each later line three. The " / " separator is left off after the last point, and
        /// the line is left open.
        /// </summary>
        private static void AppendCurvePoints(StringBuilder stringBuilder, List<KeyValuePair<double, double>> curve)
        {
            int pointNumber = 0;
            foreach (KeyValuePair<double, double> kvp in curve)
            {
                pointNumber++;
                if (pointNumber % 3 == 0)
                {
                    stringBuilder.Append("        ");
                }
                stringBuilder.Append(kvp.Value.ToString("F5",System.Globalization.CultureInfo.InvariantCulture) + " " + kvp.Key.ToString("F5",System.Globalization.CultureInfo.InvariantCulture));
                if (pointNumber != curve.Count)
                {
                    stringBuilder.Append(" / ");
                    if (pointNumber % 3 == 2)
                    {
                        stringBuilder.Append(" &");
                        stringBuilder.AppendLine("");
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the characterized distillation table has more cuts than the
        /// characterization table, or when the assay is a single stream. Otherwise it returns
        /// false.
        /// </summary>
        bool IsDataFromDistillation(IValvariaAssay assay)
        {
            bool isDist = false;
            if (assay.CharacterizedDistillation.Cuts.Length > assay.Characterization.Cuts.Length
                    || assay.IsSingleStream)
            {
                isDist = true;
            }
            return isDist;

        }
        /// <summary>
        /// Writes one KVISC-CURVE block per KinematicViscosity column. Each block is headed by the
        /// column's Parameter value in the Field unit set, written with one decimal in the
        /// invariant culture. Columns with fewer than four valid points are left out. The method
        /// returns an empty string when the Field unit set is missing.
        /// </summary>
        string GetViscCurves(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable,
            Dictionary<IValvariaCutDescription, double> centroidPercents)
        {
            List<KeyValuePair<double, double>> curveData = new List<KeyValuePair<double, double>>();
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");
            IValvariaUnitValue standApiValue = unitTable.FindDimension("Standard Density").FindValue("API");
            StringBuilder stringBuilder = new StringBuilder();
            if (null == enduserSet)//cant get by unit because pi.unit maybe is null
                return stringBuilder.ToString();
            // A table without KinematicViscosity columns gives an empty string.
            var kvisPropInsts = cutsTable.Properties.PropertyInstances.Where(f => string.Equals(f.Property.Name, "KinematicViscosity"));
            if(null == kvisPropInsts)//cant get
                    return stringBuilder.ToString();
            foreach (var pi in kvisPropInsts)
            {
                List<KeyValuePair<double, double>> curveData1 = GetViscCurve(assay, cutsTable, pi, centroidPercents);
           
                var unitPropKvp = PlusPropAndAAMPropMap.PlusPropAndAAMPropMapDic.FirstOrDefault(kvp => string.Equals(kvp.Value, pi.Property.Name));
                double refTemp = pi.Parameter.GetValueInUnitSet(enduserSet);
                string refTempStr = refTemp.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                if(curveData1.Count>=4)
                { 
                    stringBuilder.Append("    KVISC-CURVE " + refTempStr + " ");
                    AppendCurvePoints(stringBuilder, curveData1);
                    stringBuilder.AppendLine("");
                    stringBuilder.AppendLine(" ");
                }
            }
            return stringBuilder.ToString();
        }
        /// <summary>
        /// Builds the points of one viscosity column. X is the cut's value in the ft2/hr unit found
        /// among the property's own units, and Y is the cut's centroid percent. Cuts with no value
        /// or with the FEMPTY marker are skipped. A point is kept only when X is above zero and Y
        /// is at least zero. The method returns an empty list when the Field unit set is missing.
        /// </summary>
        List<KeyValuePair<double, double>> GetViscCurve(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable, IValvariaPropertyInstance pi,
            Dictionary<IValvariaCutDescription, double> centroidPercents)
        {
            List<KeyValuePair<double, double>> curveData = new List<KeyValuePair<double, double>>();
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");

            IValvariaUnitValue tempUnitVal = pi.Property.Units.FindValue("ft2/hr");
            if (null == enduserSet)
                return curveData;
            
            IValvariaUnitValue tempUVC = enduserSet.GetUnitValueForDimension("Temperature");
            IValvariaUnitValue percentUVC = enduserSet.GetUnitValueForDimension("Percent");

            double FBPTemperature = assay.FinalBoilingPoint.GetValueInUnits(tempUVC);
            bool firstItem = true;
            double prevFeedstockApi = 0;
            
            // firstItem stays true, so entries are taken by position in the order
            // GetCentroidPercentKeyValuePairs added them.
            for (int i = 0; i < centroidPercents.Count; i++)
            {
                Point tempPoint = new Point();
                KeyValuePair<IValvariaCutDescription, double> propkvp;
                if (firstItem)
                    propkvp = centroidPercents.ElementAt(i);
                else
                {
                    //build kvp from data dictionary
                    propkvp = centroidPercents.ElementAt(centroidPercents.Count - 1 - i);
                }
                IValvariaPropertyValue cutPropVal = cutsTable[propkvp.Key, pi];
                if (null == cutPropVal || cutPropVal.VType == ValvariaValueType.empty)
                    continue;
                tempPoint.X = cutPropVal.GetValueInUnits(tempUnitVal);
                if (tempPoint.X == VALVARIAPreDefineValue.FEMPTY)//value error                
                    continue;

                tempPoint.Y = propkvp.Value;
                
                if (tempPoint.Y >= 0 && tempPoint.X>0)
                    curveData.Add(new KeyValuePair<double, double>(tempPoint.X, tempPoint.Y));
             }
            return curveData;
        }
        /// <summary>
        /// Writes the PETRO-PROP list for the names GetPropCurves collected. Each name is mapped
        /// back to its internal property name through PlusPropAndAAMPropMapDic, and the first
        /// instance is taken. Repeats, such as one name per viscosity column, are kept once.
        /// EXTRAPOLATE is NO when ExtrapolationAboveRange is empty or "None", and YES otherwise.
        /// Two names give "    PETRO-PROP PROP-NAME=A EXTRAPOLATE=YES /  &amp;", then "
        /// PROP-NAME=B EXTRAPOLATE=NO ", then eight spaces. No names give an empty string.
        /// </summary>
        string GetPropList(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable, List<string> propertylist)
        {
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");

            StringBuilder stringBuilder = new StringBuilder();
            Dictionary<string, IValvariaPropertyInstance> propListDict = new Dictionary<string, IValvariaPropertyInstance>();
            //get distillation prop list
            foreach (string plusPropName in propertylist)
            {
                //search for value
                var instances = cutsTable.Properties.PropertyInstancesForProperty(PlusPropAndAAMPropMap.PlusPropAndAAMPropMapDic[plusPropName]);
                IValvariaPropertyInstance tempProp = null;
                // Every name in propertylist was taken from the keys of the same map, so the
                // dictionary lookup above finds it. A property with no instance in this table is
                // left out.
                if (instances.Any())
                    tempProp = instances.First();
                if (null != tempProp)
                {
                    if (!propListDict.ContainsKey(plusPropName))
                    {
                        propListDict.Add(plusPropName, tempProp);
                    }
                }
            }

            //write data to file
            if (propListDict.Any())
            {
                stringBuilder.Append("    PETRO-PROP ");
                int count = 0;
                foreach (KeyValuePair<string, IValvariaPropertyInstance> propKvp in propListDict)
                {
                    count++;
                    string extraValue = "YES";
                    if (string.IsNullOrEmpty(propKvp.Value.Property.ExtrapolationAboveRange)
                        || string.Equals("None",propKvp.Value.Property.ExtrapolationAboveRange))
                        extraValue = "NO";
                    string aPropstr = string.Format("PROP-NAME={0} EXTRAPOLATE={1} ",
                                                              propKvp.Key,
                                                              extraValue);
                    stringBuilder.Append(aPropstr);
                    if (count != propListDict.Count)
                        stringBuilder.Append("/  &");
                    stringBuilder.AppendLine("");
                    stringBuilder.Append("        ");
                }
            }

            return stringBuilder.ToString();
        }
        /// <summary>
        /// Writes a BULK-PROP line and a PROP-CURVE block for each mapped property column with at
        /// least four points. Density and yield columns are skipped, because they feed ASSAY-DATA,
        /// the API curve and the distillation curve. Properties without an entry in
        /// PlusPropAndAAMPropMapDic are skipped too. The output name is the first map key whose
        /// value is the internal name.
        /// </summary>
        string GetPropCurves(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable,
                                Dictionary<IValvariaCutDescription, double> centroidPercents,
            List<string> propertylist)
        {
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");

            StringBuilder stringBuilder = new StringBuilder();
            foreach (IValvariaPropertyInstance pi in cutsTable.Properties.PropertyInstances)
            {                
                if(string.Equals(pi.Property.Name,"StdLiquidDensity") || string.Equals(pi.Property.Name,"CutYieldByWt")
                    || string.Equals(pi.Property.Name,"CutYieldByVol") || string.Equals(pi.Property.Name,"CutYieldByMol"))
                {
                    continue;//skip this one, will generate it later
                }
                if( !PlusPropAndAAMPropMap.PlusPropAndAAMPropMapDic.ContainsValue(pi.Property.Name)) continue;//this property can not be(no data in plus)

                List<KeyValuePair<double, double>> curveData = GetPropCurve(assay, cutsTable, pi, centroidPercents);
                if (curveData.Count < 4) continue;
                var unitPropKvp = PlusPropAndAAMPropMap.PlusPropAndAAMPropMapDic.FirstOrDefault(kvp => string.Equals(kvp.Value, pi.Property.Name));
                // The name is recorded before the viscosity check. So viscosity appears in the
                // PETRO-PROP list while its curves are written by GetViscCurves, and with several
                // viscosity columns the name is recorded once per column.
                propertylist.Add(unitPropKvp.Key);
                if(string.Equals(pi.Property.Name,"KinematicViscosity")) { continue; }//special
                // BULK-PROP is written only when the whole-crude row gives a value, in the general
                // ("G") invariant format. The curve follows either way.
                double ? bulkValue = GetPropBulkValue(cutsTable, pi);
                if(bulkValue.HasValue)
                {
                    stringBuilder.AppendLine("    BULK-PROP " + unitPropKvp.Key + " " + bulkValue.Value.ToString("G",System.Globalization.CultureInfo.InvariantCulture));
                }
                 stringBuilder.Append("    PROP-CURVE " + unitPropKvp.Key + " ");
                AppendCurvePoints(stringBuilder, curveData);
                stringBuilder.AppendLine("");
                stringBuilder.AppendLine(" ");
            }

            return stringBuilder.ToString();
        }
        /// <summary>
        /// Reads a column's whole-crude value from the first row that IsWholeCrudeCut matches. The
        /// unit is the Field unit of the column's dimension, or feet for SmokePt and Penetration.
        /// Checking and converting the value is left to GetValidateValueByUnit. The method returns
        /// null when there is no Field unit set, when the column is null or when there is no
        /// whole-crude row.
        /// </summary>
        double? GetPropBulkValue(IValvariaPropertiesForCutsTable cutsTable,IValvariaPropertyInstance pi)
        {
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");
            if (null == enduserSet)
                return null;

            if (null == pi)
                return null;

            double? tempValue = null;
            //search for value
            foreach (IValvariaCutDescription desRow in cutsTable.Cuts.Cuts)
            {
                if (VALVARIAUtility.IsWholeCrudeCut(desRow))
                {
                    IValvariaPropertyValue tempValueInstance = cutsTable[desRow, pi];
                    IValvariaUnitValue tempUVC = null;
                    if (null != pi.UnitDimension)
                        tempUVC = enduserSet.GetUnitValueForDimension(pi.UnitDimensionName);
                    if (string.Equals(pi.Property.Name, "SmokePt")
                    || string.Equals(pi.Property.Name, "Penetration"))
                    {
                        tempUVC = pi.UnitDimension.FindValue("ft");
                    }
                    tempValue = VALVARIAUtility.GetValidateValueByUnit(tempValueInstance, pi, tempUVC);
                    break;
                }
            }
            return tempValue;

        }

        /// <summary>
        /// Builds one property's points: X is the cut's value and Y is the cut's centroid percent.
        /// Units are chosen as in GetPropBulkValue, except that a column with no dimension, or a
        /// Unitless one, uses ValueSI. Cuts with no value, the FEMPTY marker or NaN are skipped.
        /// For example, centroid percents 10 and 30 with values 0.2 and 0.8 give two points that
        /// AppendCurvePoints writes as "10.00000 0.20000 / 30.00000 0.80000".
        /// </summary>
        List<KeyValuePair<double, double>> GetPropCurve(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable,
            IValvariaPropertyInstance pi, Dictionary<IValvariaCutDescription, double> centroidPercents)
        {
            List<KeyValuePair<double, double>> curveData = new List<KeyValuePair<double, double>>();
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");
            if (null == enduserSet)
                return curveData;
            if (null == pi)
                return curveData;
            
            bool firstItem = true;
            double prevFeedstockApi = 0;
            double prevFeedstockRefI = 0;
            // As in GetViscCurve, firstItem stays true, so the points follow the insertion order
            // of centroidPercents.
            for (int i = 0; i < centroidPercents.Count; i++)
            {
                Point tempPoint = new Point();
                KeyValuePair<IValvariaCutDescription, double> propkvp;
                if (firstItem)
                    propkvp = centroidPercents.ElementAt(i);
                else
                {
                    //build kvp from data dictionary
                    propkvp = centroidPercents.ElementAt(centroidPercents.Count - 1 - i);
                }
                prevFeedstockRefI = prevFeedstockRefI + propkvp.Value;
                IValvariaPropertyValue cutPropVal = cutsTable[propkvp.Key, pi];
                if (null == cutPropVal || cutPropVal.VType == ValvariaValueType.empty)
                    continue;
                IValvariaUnitValue tempUnitVal = null;
                if (null != pi.UnitDimension)
                    tempUnitVal = enduserSet.GetUnitValueForDimension(pi.UnitDimensionName);
                if (string.Equals(pi.Property.Name, "SmokePt")
                || string.Equals(pi.Property.Name, "Penetration"))
                {
                    tempUnitVal = pi.UnitDimension.FindValue("ft");
                }
                if (null == pi.UnitDimension || string.Equals(pi.UnitDimension.Name, "Unitless"))
                {
                    tempPoint.X = cutPropVal.ValueSI;
                }
                else
                    tempPoint.X = cutPropVal.GetValueInUnits(tempUnitVal);

                if (tempPoint.X == VALVARIAPreDefineValue.FEMPTY || Double.IsNaN(tempPoint.X))//value error
                {
                    continue;
                }
                tempPoint.Y = propkvp.Value;
                
                if (tempPoint.Y >= 0)
                    curveData.Add(new KeyValuePair<double, double>(tempPoint.X, tempPoint.Y));

            }
            return curveData;
        }
        /// <summary>
        /// X is the cut's standard liquid density in API. With firstItem set, Y is each cut's
        /// centroid percent, as in GetPropCurve: 10, 25 and 40 give 10, 25 and 40.
        /// </summary>
        List<KeyValuePair<double, double>> GetGravCurve(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable,
            Dictionary<IValvariaCutDescription, double> centroidPercents)
        {
            List<KeyValuePair<double, double>> curveData = new List<KeyValuePair<double, double>>();
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");
            IValvariaUnitValue standApiValue = unitTable.FindDimension("Standard Density").FindValue("API");
            if (null == enduserSet)
                return curveData;
            // Without a StdLiquidDensity column the list stays empty, and CreateInpStr writes no
            // API-CURVE.
            var densityProp = cutsTable.Properties.PropertyInstances.FirstOrDefault(f => string.Equals(f.Property.Name, "StdLiquidDensity"));
            if (null == densityProp)
                return curveData;

            IValvariaUnitValue tempUVC = enduserSet.GetUnitValueForDimension("Temperature");
            IValvariaUnitValue percentUVC = enduserSet.GetUnitValueForDimension("Percent");

            double FBPTemperature = assay.FinalBoilingPoint.GetValueInUnits(tempUVC);
            bool firstItem = true;
            double prevFeedstockped = 0;
            double prevFeedstockpedI = 0;
            for (int i = 0; i < centroidPercents.Count; i++)
            {
                Point tempPoint = new Point();
                KeyValuePair<IValvariaCutDescription, double> propkvp;
                if (firstItem)
                    propkvp = centroidPercents.ElementAt(i);
                else
                {
                    //build kvp from data dictionary
                    propkvp = centroidPercents.ElementAt(centroidPercents.Count - 1 - i);
                }
                IValvariaPropertyValue cutPropVal = cutsTable[propkvp.Key, densityProp];
                if (null == cutPropVal || cutPropVal.VType == ValvariaValueType.empty)
                    continue;
                tempPoint.X = cutPropVal.GetValueInUnits(standApiValue);
                if (tempPoint.X == VALVARIAPreDefineValue.FEMPTY)//value error                
                    continue;
                // With firstItem held true, both outer branches give Y the cut's centroid percent,
                // and prevFeedstockped stays 0.
                if (0 == curveData.Count)
                {
                    if (firstItem)
                    {
                        tempPoint.Y = propkvp.Value;
                    }
                    else
                    {
                        tempPoint.Y = 100;//FBP, needs to accumulate the specific gravity
                        prevFeedstockped = propkvp.Value;//like using sp2
                    }
                }
                else
                {
                    if (firstItem)
                    {
                        tempPoint.Y = propkvp.Value;
                    }
                    else
                    {
                        tempPoint.Y = 100 - prevFeedstockped;
                        prevFeedstockped = prevFeedstockped + propkvp.Value;
                    }
                }
                if(tempPoint.Y >= 0)
                    curveData.Add(new KeyValuePair<double, double>(tempPoint.X, tempPoint.Y));
            }
            return curveData;
        }
        /// <summary>
        /// Maps each cut, other than the IBP-to-FBP one, to the centroid percent from
        /// assay.GetCentroidPercent. Results that are NaN, infinite or not positive are left out,
        /// so every stored value is above zero. If there is no Field unit set or no yield column,
        /// the map is empty, and then no viscosity, gravity or property curve gets any points.
        /// </summary>
        Dictionary<IValvariaCutDescription, double> GetCentroidPercentKeyValuePairs(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable)
        {
            Dictionary<IValvariaCutDescription, double> percentPropertyKeyValuePairs = new Dictionary<IValvariaCutDescription, double>();
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");
            if (null == enduserSet)
                return percentPropertyKeyValuePairs;
            IValvariaUnitValue tempUVC = enduserSet.GetUnitValueForDimension("Temperature");
            IValvariaUnitValue percentUVC = enduserSet.GetUnitValueForDimension("Percent");

            double FBPTemperature = assay.FinalBoilingPoint.GetValueInUnits(tempUVC);
            var vol = cutsTable.Properties.PropertyInstances.FirstOrDefault(f => string.Equals(f.Property.Name, "CutYieldByVol"));
            var weight = cutsTable.Properties.PropertyInstances.FirstOrDefault(f => string.Equals(f.Property.Name, "CutYieldByWt"));
            // isVol is true whenever a volume yield column exists, even when a weight column is
            // also present. prop only serves to require one of the two.
            bool isVol = false;
            IValvariaPropertyInstance prop = null;
            if (null != vol)
            {
                prop = vol;
                isVol = true;
            }
            if (null != weight)
            {
                prop = weight;
            }
            if (null == prop)
                return percentPropertyKeyValuePairs;
            foreach (IValvariaCutDescription bp in cutsTable.Cuts.Cuts)
            {
                // The whole cut is recognized by its bounds, in Field temperature units, each
                // lying within TOL of the predefined IBP and FBP.
                if ((Math.Abs(bp.LowerTemperature.GetValueInUnits(tempUVC) - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
                     && ((Math.Abs(bp.UpperTemperature.GetValueInUnits(tempUVC) - VALVARIAPreDefineValue.FBP)) < VALVARIAPreDefineValue.TOL))//skip if it's whole
                {
                }
                else
                {
                    double cent = assay.GetCentroidPercent(bp, isVol);
                    if (Double.IsNaN(cent) || Double.IsInfinity(cent) || cent <= 0)
                    {
                        continue;
                    }
                    percentPropertyKeyValuePairs.Add(bp, cent);
                }
            }

            return percentPropertyKeyValuePairs;
        }
        /// <summary>
        /// Builds the true-boiling-point curve. X is a cut's upper temperature in Field units, and
        /// Y is the cumulative yield percent. Yields come from the weight column when there is one,
        /// else from the volume column, and distillationcurvetype is set to TBPWT or TBPLV to
        /// match. An empty list is returned when there is no Field unit set, no yield column, no
        /// cut with a positive yield, or when the chosen yields add up to zero within TOL.
        /// </summary>
        List<KeyValuePair<double, double>> GetDistCurve(IValvariaAssay assay, IValvariaPropertiesForCutsTable cutsTable,ref string distillationcurvetype)
        {
            List<KeyValuePair<double, double>> curveData = new List<KeyValuePair<double, double>>();
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitSet enduserSet = unitTable.FindUnitSet("Field");
            if (null == enduserSet)
                return curveData;
            IValvariaUnitValue tempUVC = enduserSet.GetUnitValueForDimension("Temperature");
            IValvariaUnitValue percentUVC = enduserSet.GetUnitValueForDimension("Percent");

            double FBPTemperature = assay.FinalBoilingPoint.GetValueInUnits(tempUVC);
            IValvariaPropertiesForCutsTable distillationCuts = assay.CharacterizedDistillation;
            IValvariaPropertiesForCutsTable componentCuts = assay.CharacterizedComponents;
            double _prevFeedstockPercent = 0;

            var vol = cutsTable.Properties.PropertyInstances.FirstOrDefault(f => string.Equals(f.Property.Name, "CutYieldByVol"));
            var weight = cutsTable.Properties.PropertyInstances.FirstOrDefault(f => string.Equals(f.Property.Name, "CutYieldByWt"));
            bool isVol = false;

            IValvariaPropertyInstance prop = null;
            if (null != vol)
            {
                prop = vol;
                distillationcurvetype = "TBPLV";
                isVol = true;
            }
            if (null != weight)
            {
                prop = weight;
                distillationcurvetype = "TBPWT";
            }
            if (null == prop)
                return curveData;

            Dictionary<IValvariaCutDescription, double> FBPPercentPropertyKeyValuePairs = new Dictionary<IValvariaCutDescription, double>();
            List<IValvariaCutDescription> desList;
            // CollectAllCut fills the yield map and the cut list together, one entry per non-whole
            // cut with a positive yield.
            CollectAllCut(assay, isVol, prop.Property.Name, tempUVC, percentUVC, cutsTable,
                ref FBPPercentPropertyKeyValuePairs, out desList);

       
            double totalYield = 0;
            bool isIBPCut = false;
            if (desList.Count == 0)
                return curveData;
            CompareCutDescription cuttableCompare = new CompareCutDescription();
            // Sorting sets the order that RemoveOverLappingCuts walks: chains from IBP look
            // forward in the list, and chains to FBP look backward.
            desList.Sort(cuttableCompare);
            desList = RemoveOverLappingCuts(assay, desList, out isIBPCut);
            // The map is rebuilt in chain order, and cuts outside the chosen chain are dropped.
            // The loop below reads it by position.
            FBPPercentPropertyKeyValuePairs = GetCleanDesValuePair(FBPPercentPropertyKeyValuePairs, desList);
            if (FBPPercentPropertyKeyValuePairs == null || FBPPercentPropertyKeyValuePairs.Count == 0)
                return curveData;
            totalYield = FBPPercentPropertyKeyValuePairs.Sum(x => x.Value);
            if (Math.Abs(totalYield) <= VALVARIAPreDefineValue.TOL)
                return curveData;
            for (int i = 0; i < FBPPercentPropertyKeyValuePairs.Count; i++)
            {
                Point tempPoint = new Point();
                KeyValuePair<IValvariaCutDescription, double> FBPPercentPropertyKVP;
                // An IBP chain is walked from its first cut and its yields are summed, so yields
                // 10, 15 and 20 give Y values of 10, 25 and 45. An FBP chain is walked from its
                // last cut, which gets 100. Each earlier cut gets 100 minus the yields after it,
                // so the same yields give 100, 80 and 65.
                if (isIBPCut)
                    FBPPercentPropertyKVP = FBPPercentPropertyKeyValuePairs.ElementAt(i);
                else
                {
                    //build kvp from data dictionary
                    FBPPercentPropertyKVP = FBPPercentPropertyKeyValuePairs.ElementAt(FBPPercentPropertyKeyValuePairs.Count - 1 - i);
                }
                tempPoint.X = FBPPercentPropertyKVP.Key.UpperTemperature.GetValueInUnits(tempUVC);

                if (0 == curveData.Count)
                {
                    if (isIBPCut)
                    {
                        //ibp
                        tempPoint.Y = FBPPercentPropertyKVP.Value;
                    }
                    else
                    {
                        //fbp
                        tempPoint.Y = 100;//FBP, needs to accumulate the specific gravity
                        _prevFeedstockPercent = FBPPercentPropertyKVP.Value;//like using sp2
                    }
                }
                else
                {
                    if (isIBPCut)
                    {
                        tempPoint.Y = FBPPercentPropertyKVP.Value + curveData.Last().Value;
                    }
                    else
                    {
                        tempPoint.Y = 100 - _prevFeedstockPercent;
                        _prevFeedstockPercent = _prevFeedstockPercent + FBPPercentPropertyKVP.Value;
                    }
                }
                // If the yields past a cut add up to more than 100, its Y turns negative and the
                // point is dropped.
                if(tempPoint.Y>=0)
                     curveData.Add(new KeyValuePair<double, double>(tempPoint.X, tempPoint.Y));
            }
            // Reversing puts the points of an FBP chain in rising temperature, the same order as
            // in the IBP case.
            if (!isIBPCut)
                curveData.Reverse();
            return curveData;
        }
        /// <summary>
        /// For each non-whole cut, looks for the value in the column named propertyname. When that
        /// value converts to a positive finite number in Field percent units, it is recorded in the
        /// map and in the list. A second match for the same cut makes Dictionary.Add throw. The
        /// empty catch drops it, and because the list is added to after the map, both keep one
        /// entry per cut.
        /// </summary>
        private void CollectAllCut(IValvariaAssay assay, bool byVol,string propertyname, IValvariaUnitValue TempUVC, IValvariaUnitValue PercentUVC,
            IValvariaPropertiesForCutsTable cuttable,
            ref Dictionary<IValvariaCutDescription, double> FBPPercentPropertyKeyValuePairs, out List<IValvariaCutDescription> CutDesList)
        {
            CutDesList = new List<IValvariaCutDescription>();

            foreach (IValvariaCutDescription bp in cuttable.Cuts.Cuts)
            {
                if ((Math.Abs(bp.LowerTemperature.GetValueInUnits(TempUVC) - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
                    && ((Math.Abs(bp.UpperTemperature.GetValueInUnits(TempUVC) - VALVARIAPreDefineValue.FBP)) < VALVARIAPreDefineValue.TOL))//skip if it's whole
                {
                }
                else
                {
                    IEnumerable<KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>> kvps = cuttable.ValuesForCut(bp);
                    foreach (KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue> kvp in kvps)
                    {
                        if (null == kvp.Value || kvp.Value.VType == ValvariaValueType.empty)
                        {
                            continue;
                        }
                        string propName = kvp.Key.Property.Name;

                        try
                        {
                            bool ret = true;
                            if (propName.Equals(propertyname))
                            {
                                ret = false;
                            }
                            if (!ret)
                            {
                                double value = kvp.Value.GetValueInUnits(PercentUVC);
                                if (Double.IsNaN(value) || Double.IsInfinity(value) || value <= 0)
                                {
                                    continue;
                                }
                                FBPPercentPropertyKeyValuePairs.Add(bp, value);
                                CutDesList.Add(bp);
                            }

                        }
                        catch (Exception e)
                        {
                        }
                    }
                }
            }

        }
        

        /// <summary>
        /// Chooses the longest chain of cuts in which each cut's lower temperature meets the
        /// previous cut's upper temperature, within TOL, in Celsius. Heads are cuts whose lower
        /// bound is at the predefined IBP, or whose upper bound is at the predefined FBP.
        /// JointToIBP grows chains forward from each IBP head, and JointToFBP grows them backward
        /// from each FBP head. On a tie the first IBP chain wins, and an FBP chain replaces it only
        /// when it is strictly longer. With no heads, the result is an empty list and false.
        /// </summary>
        private List<IValvariaCutDescription> RemoveOverLappingCuts(IValvariaAssay assay, List<IValvariaCutDescription> DesList, out bool IsIBPCutHead)
        {
            var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            IValvariaUnitValue tempUV = unitTable.FindDimension("Temperature").FindValue("C");


            List<IValvariaCutDescription> IBPFBPDesList = new List<IValvariaCutDescription>();
            IsIBPCutHead = false;
            if (DesList == null || DesList.Count == 0)
            {
                return IBPFBPDesList;
            }
            double IBP = assay.InitialBoilingPoint.GetValueInUnits(tempUV);
            double FBP = assay.FinalBoilingPoint.GetValueInUnits(tempUV);
            List<IValvariaCutDescription> IBPCutHead = new List<IValvariaCutDescription>();
            List<IValvariaCutDescription> FBPCutHead = new List<IValvariaCutDescription>();
            foreach (IValvariaCutDescription cut in DesList)
            {
                double lTemp = cut.LowerTemperature.GetValueInUnits(tempUV);
                double uTemp = cut.UpperTemperature.GetValueInUnits(tempUV);
                if (Math.Abs(lTemp - VALVARIAPreDefineValue.IBP) < VALVARIAPreDefineValue.TOL)
                {
                    IBPCutHead.Add(cut);
                }
                if (Math.Abs(uTemp - VALVARIAPreDefineValue.FBP) < VALVARIAPreDefineValue.TOL)
                {
                    FBPCutHead.Add(cut);
                }
            }

            List<List<IValvariaCutDescription>> IBPCutLists = new List<List<IValvariaCutDescription>>();
            List<List<IValvariaCutDescription>> FBPCutLists = new List<List<IValvariaCutDescription>>();
            // Take a sorted list A (IBP to 100), B (100 to 200), C (100 to 150), D (200 to FBP)
            // with head A. B extends [A] to [A, B]. C meets A's end, but A is not last, so [A, C]
            // is forked. D extends [A, B] to [A, B, D]. The FBP chain from D also reaches [A, B,
            // D], and on that tie the IBP chain is kept.
            foreach (IValvariaCutDescription head in IBPCutHead)
            {
                List<IValvariaCutDescription> subCutList = new List<IValvariaCutDescription>();
                subCutList.Add(head);
                IBPCutLists.Add(subCutList);
                for (int i = DesList.IndexOf(head) + 1; i < DesList.Count; i++)
                {
                    IValvariaCutDescription cut = DesList[i];
                    JointToIBP(ref IBPCutLists, cut, head);
                }
            }
            foreach (IValvariaCutDescription head in FBPCutHead)
            {
                List<IValvariaCutDescription> subCutList = new List<IValvariaCutDescription>();
                subCutList.Add(head);
                FBPCutLists.Add(subCutList);
                for (int i = DesList.IndexOf(head) - 1; i >= 0; i--)
                {
                    IValvariaCutDescription cut = DesList[i];
                    JointToFBP(ref FBPCutLists, cut, head);
                }
            }
            int maxXCuts = 0;
            foreach (List<IValvariaCutDescription> cuts in IBPCutLists)
            {
                if (maxXCuts < cuts.Count)
                {
                    maxXCuts = cuts.Count;
                    IBPFBPDesList = cuts;
                    IsIBPCutHead = true;
                }
            }
            foreach (List<IValvariaCutDescription> cuts in FBPCutLists)
            {
                if (maxXCuts < cuts.Count)
                {
                    maxXCuts = cuts.Count;
                    IBPFBPDesList = cuts;
                    IsIBPCutHead = false;
                }
            }
            return IBPFBPDesList;
        }

        /// <summary>
        /// Offers one cut to every chain that starts with this head. Chain members are checked in
        /// order. If the cut's lower temperature meets the upper temperature of the last member,
        /// the cut is appended and that chain is done. If it meets an earlier member, a copy up to
        /// that member plus the cut is added as a new chain. The count is taken before the loop, so
        /// chains forked here are not offered the same cut again.
        /// </summary>
        private void JointToIBP(ref List<List<IValvariaCutDescription>> generallist, IValvariaCutDescription CutDesc, IValvariaCutDescription IBPCutHead)
        {
           var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            var currentCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
            IValvariaUnitValue tempUV=unitTable.FindDimension("Temperature").FindValue("C");
            double curLTemp = CutDesc.LowerTemperature.GetValueInUnits(tempUV);
            
            int generallistCount = generallist.Count;
            for (int i = 0; i < generallistCount; i++)
            {
                List<IValvariaCutDescription> oldlist = generallist[i];
                if (!oldlist.First().Equals(IBPCutHead))
                {
                    continue;
                }
                for (int index = 0; index < oldlist.Count; index++)
                {
                    IValvariaCutDescription oldCutDesc = oldlist[index];
                    double oldUTemp = oldCutDesc.UpperTemperature.GetValueInUnits(tempUV);
                    if (Math.Abs(oldUTemp - curLTemp) <= VALVARIAPreDefineValue.TOL)
                    {
                        if (index == oldlist.Count - 1)
                        {
                            oldlist.Add(CutDesc);
                            break;
                        }
                        List<IValvariaCutDescription> subCutList = CloneCutListIBP(oldlist, oldCutDesc);
                        subCutList.Add(CutDesc);
                        generallist.Add(subCutList);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the chain from its start through the given cut, including that cut.
        /// </summary>
        private List<IValvariaCutDescription> CloneCutListIBP(List<IValvariaCutDescription> oldlist, IValvariaCutDescription cut)
        {
            List<IValvariaCutDescription> subCutList = new List<IValvariaCutDescription>();
            foreach (IValvariaCutDescription bp in oldlist)
            {
                subCutList.Add(bp);
                if (bp.Equals(cut)) break;
            }
            return subCutList;
        }


        /// <summary>
        /// Mirror of JointToIBP for chains that end at this FBP head. Members are checked from the
        /// end. A cut whose upper temperature meets the first member's lower temperature is
        /// inserted in front. A match further in forks a copy from that member to the end, with the
        /// cut in front.
        /// </summary>
        private void JointToFBP(ref List<List<IValvariaCutDescription>> generallist, IValvariaCutDescription CutDesc, IValvariaCutDescription FBPCutHead)
        {
             var unitTable = UnityContainer.Resolve<IValvariaUnitTable>();
            var currentCase = UnityContainer.Resolve<IValvariaDocument>().GetCurrentCase();
            IValvariaUnitValue tempUV=unitTable.FindDimension("Temperature").FindValue("C");
            double curUTemp = CutDesc.UpperTemperature.GetValueInUnits(tempUV);
            int generallistCount = generallist.Count;
            for (int i = 0; i < generallistCount; i++)
            {
                List<IValvariaCutDescription> oldlist = generallist[i];
                if (!oldlist.Last().Equals(FBPCutHead)) continue;
                for (int index = oldlist.Count - 1; index >= 0; index--)
                {
                    IValvariaCutDescription oldCutDesc = oldlist[index];
                    double oldLTemp = oldCutDesc.LowerTemperature.GetValueInUnits(tempUV);
                    if (Math.Abs(oldLTemp - curUTemp) <= VALVARIAPreDefineValue.TOL)
                    {
                        if (index == 0)
                        {
                            oldlist.Insert(0, CutDesc);
                            break;
                        }
                        List<IValvariaCutDescription> subCutList = CloneCutListFBP(oldlist, oldCutDesc);
                        subCutList.Insert(0, CutDesc);
                        generallist.Add(subCutList);
                    }
                }
            }
        }
        /// <summary>
        /// Copies the chain from the given cut through its end. Walking backward and inserting at
        /// the front keeps the original order.
        /// </summary>
        private List<IValvariaCutDescription> CloneCutListFBP(List<IValvariaCutDescription> oldlist, IValvariaCutDescription cut)
        {
            List<IValvariaCutDescription> subCutList = new List<IValvariaCutDescription>();
            for (int i = oldlist.Count - 1; i >= 0; i--)
            {
                IValvariaCutDescription bp = oldlist[i];
                subCutList.Insert(0, bp);
                if (bp.Equals(cut)) break;
            }
            return subCutList;

        }

        /// <summary>
        /// Rebuilds the yield map in the order of desList, keeping only cuts on the chosen chain.
        /// Every cut in desList came from CollectAllCut, which also added it to oldDict, so each
        /// lookup finds its key.
        /// </summary>
        private Dictionary<IValvariaCutDescription, double> GetCleanDesValuePair(Dictionary<IValvariaCutDescription, double> oldDict, List<IValvariaCutDescription> desList)
        {
            Dictionary<IValvariaCutDescription, double> newDict = new Dictionary<IValvariaCutDescription, double>();
            foreach (IValvariaCutDescription des in desList)
            {
                newDict.Add(des, oldDict[des]);
            }
            return newDict;
        }
    }
}
