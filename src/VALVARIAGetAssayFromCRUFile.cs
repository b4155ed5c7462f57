/*
 * Imports a CRU file into the current case as a new assay while a progress window is shown.
 * GetAssaysFromCRU stores the file name and case, sets up the window, starts ImportCRU on a work
 * thread and shows the window. ImportCRU checks and parses the file, builds a unique assay name,
 * creates the assay and has the shared VALVARIACruAssayCreator fill it. Only on success does the
 * close call receive ReportAndPublishAddAssayEvent, which reports, refreshes the case model,
 * navigates, publishes an add-assay event and posts a status message. Every read of ValvariaCase
 * re-resolves the document's current case.
 */
namespace BelneLia.TorroRex.BasicScreens
{
    using BelneLia.TorroRex.Infrastructure;
    using BelneLia.TorroRex.Localization;
    using BelneLia.TorroRex.UI.Infrastructure;
    using BelneLia.TorroRex.Utility;
    using BelneLia.Visualisation.CommonShell;
    using Infragistics.Windows.DataPresenter;
    using Infragistics.Windows.DataPresenter.Events;
    using Microsoft.Practices.Composite;
    using Microsoft.Practices.Composite.Events;
    using Microsoft.Practices.Composite.Presentation.Events;
    using Microsoft.Practices.Unity;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Provides utility methods for file.
    /// </summary>
    public class VALVARIAGetAssayFromCRUFile : IValvariaGetAssayFromCRUFile
    {
        #region Private fields

        /// <summary>
        /// Used to resolve the document, and the engine in the test helper. ValvariaCase cannot be
        /// read until this is set.
        /// </summary>
        private IUnityContainer _container = null;
        private IEventAggregator _eventAggregator = null;
        /// <summary>
        /// Starts as an empty string, not null, because the FileName setter calls Equals on the
        /// stored value.
        /// </summary>
        private string _fileName = string.Empty;
        private IValvariaCase _valvariaCase = null;
        private IValvariaAssay _valvariaAssay = null;
        /// <summary>
        /// Created once in the constructor and reused for every import. The same object builds the
        /// assay in ImportCRU and reports on it in the close callback.
        /// </summary>
        private VALVARIACruAssayCreator _assayCreator;

        #endregion

        #region Variables

        /// <summary>
        /// Gets or sets the unity container manage all the services.
        /// </summary>
        public IUnityContainer UnityContainer
        {
            get { return this._container; }
            set { this._container = value; }
        }

        /// <summary>
        /// Gets or sets the event manager the publish all the events.
        /// </summary>
        public IEventAggregator EventAggregator
        {
            get { return this._eventAggregator; }
            set { this._eventAggregator = value; }
        }

        /// <summary>
        /// Gets or sets the file name of the cru file
        /// </summary>
        private string FileName
        {
            get
            {
                return this._fileName;
            }

            set
            {
                // Equals here is an ordinal comparison, so names differing only in case still
                // replace the stored value.
                if (!this._fileName.Equals(value)) this._fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the IValvariaCase instance.
        /// </summary>
        private IValvariaCase ValvariaCase
        {
            get
            {
                // Resolves on every read, so each use of ValvariaCase can see a different current
                // case. The stored field is returned unchanged only when no document is resolved.
                IValvariaDocument doc = this._container.Resolve<IValvariaDocument>();
                if (doc != null)
                {
                    // Overwrites any case set earlier, including the one passed to
                    // GetAssaysFromCRU. A null current case is stored as null.
                    this._valvariaCase = doc.GetCurrentCase();
                }

                return this._valvariaCase;
            }

            set
            {
                this._valvariaCase = value;
            }
        }

        /// <summary>
        /// Gets or sets get VALVARIACruAssayCreator.
        /// </summary>
        private VALVARIACruAssayCreator AssayCreator
        {
            get
            {
                return this._assayCreator;
            }

            set
            {
                this._assayCreator = value;
            }
        }

        /// <summary>
        /// Gets or sets the Assay created.
        /// </summary>
        private IValvariaAssay ValvariaAssay
        {
            get
            {
                return this._valvariaAssay;
            }

            set
            {
                this._valvariaAssay = value;
            }
        }
        #endregion

        #region constructor

        /// <summary>
        /// Initializes a new instance of the class <see cref="VALVARIAGetAssayFromCRUFile"/>
        /// </summary>
        /// <param name="container">The unity container manage all the services.</param>
        /// <param name="eventAggregator">The event manager the publish all the events.</param>
        public VALVARIAGetAssayFromCRUFile(IUnityContainer container, IEventAggregator eventAggregator)
        {
            this.UnityContainer = container;
            this.EventAggregator = eventAggregator;
            // Must come after the two assignments above, because the creator is built from the
            // UnityContainer and EventAggregator properties.
            this.AssayCreator = new VALVARIACruAssayCreator(this.UnityContainer, this.EventAggregator);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Create an assay using the CRU file.
        /// </summary>
        /// <param name="valvariaCase">The Hydrocarbon Case instance</param>
        /// <param name="fileName">The CRU file name.</param>
        public void GetAssaysFromCRU(IValvariaCase valvariaCase, string fileName)
        {
            // Both values must be stored before StartWorkThread, because ImportCRU reads them on
            // the work thread.
            this.FileName = fileName;            
            this.ValvariaCase = valvariaCase;

            string progressMsg = VALVARIABasicScreensResource.TextImportCruHeader;
            // The helper and the window are set up before the work thread starts, so ImportCRU's
            // progress refreshes come after this setup.
            VALVARIAProgressWindowHelp.Initialize(null);
            VALVARIAProgressWindowHelp.InitializeProgressWindow(progressMsg);

            // ImportCRU runs on the work thread; the window is shown only after that thread has
            // been started.
            VALVARIAProgressWindowHelp.StartWorkThread(ImportCRU);
            VALVARIAProgressWindowHelp.ShowProgressWindow();
        }

        #endregion

        #region Import CRU

        /// <summary>
        /// Work-thread body. Every early return closes the progress window without creating an
        /// assay, and only the full path passes the reporting callback to CloseProgressWindow.
        /// </summary>
        private void ImportCRU()
        {
            // A missing file closes the window with an empty callback and shows no message.
            if (!File.Exists(this.FileName))
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow(() => { });
                return;
            }

            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.TextParsingCruFile);
            // A null result from the parser is treated as a file in the wrong format. The window
            // is closed first, then the warning is shown from the work thread.
            VALVARIACruData cruData = VALVARIACruParser.ParseCRUFile(this.FileName);
            if (cruData == null)
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow(() => { });
                MessageBox.Show(
                                string.Format(VALVARIABasicScreensResource.TextFileNotInRightFormat, this.FileName),
                                VALVARIAShellResource.Shell_ProductName,
                                MessageBoxButton.OK,
                                MessageBoxImage.Warning);
                return;
            }

            // Adds a fixed 2000 ms pause to every import that parses successfully, before the
            // assay name is read.
            System.Threading.Thread.Sleep(2000);

            string assayName = VALVARIACruParser.GetAssayName(cruData);
            // A null or empty name ends the import silently: no message and no assay.
            if (string.IsNullOrEmpty(assayName))
            {
                VALVARIAProgressWindowHelp.CloseProgressWindow(() => { });
                return;
            }

            // Makes the parsed name unique within the case. This read of ValvariaCase resolves the
            // document's current case again.
            string uniqueAssayName = VALVARIAUtility.GetUnrepeatedAssayName(this.ValvariaCase, assayName);
            VALVARIAProgressWindowHelp.RefreshProgress(VALVARIABasicScreensResource.TextCreateCharacterizeCruAssay);

            // The assay is stored in the field so the close callback can publish it. The
            // ValvariaCase read here resolves the current case again.
            this.ValvariaAssay = VALVARIACreateAssayService.CreateAssay(this.ValvariaCase, uniqueAssayName);
            // The creator fills the assay from the parsed data, here on the work thread. Its
            // Report call happens later, in the close callback.
            this.AssayCreator.BuildAssayFromCru(this.ValvariaCase, this.ValvariaAssay, cruData);

            VALVARIAProgressWindowHelp.CloseProgressWindow(ReportAndPublishAddAssayEvent);
        }

        private void ReportAndPublishAddAssayEvent()
        {
            // Saves the current override cursor and forces the arrow while Report runs. The saved
            // value is put back right after.
            Cursor saveCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Arrow;

            this.AssayCreator.Report();
            Mouse.OverrideCursor = saveCursor;

            // update case model.
            IValvariaDocument doc = this.UnityContainer.Resolve<IValvariaDocument>();

            // When the document or its case model is missing, the tree refresh is skipped and the
            // remaining steps still run.
            if (doc != null)
            {
                IValvariaViewModel caseModel = doc.GetCurrentCaseModel();
                if (caseModel != null)
                    caseModel.UpdateChildren();
            }

            // Navigation happens before the add-assay event is published and before the status
            // message is posted.
            VALVARIAUtility.NavigateToAssaysSummary(this.UnityContainer, this.EventAggregator);

            // ValvariaAssay is set on the only path that passes this callback, but the check also
            // covers a null result from CreateAssay.
            if (this.ValvariaAssay != null)
                this.PublishAddCruAssayEvent(this.ValvariaAssay);

            this.ShowStatusMessage(VALVARIAShellResource.Status_ImportFromExcelCompleted);            
        }

        /// <summary>
        /// The event carries a one-element id list and the case id. ValvariaCase resolves the
        /// current case again here. When no case is available, no event is published.
        /// </summary>
        private void PublishAddCruAssayEvent(IValvariaAssay valvariaAssay)
        {
            List<Guid> list = new List<Guid>();
            list.Add(valvariaAssay.uuid);
            
            if (this.ValvariaCase != null)
            {
                // The case id comes from another fresh ValvariaCase read, made after the null
                // check above.
                VALVARIAAssayChangeEventArgs args = new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.AddAssay, list, this.ValvariaCase.uuid);
                this.EventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(args);
            }
        }

        /// <summary>
        /// Show status message in status bar.
        /// </summary>
        /// <param name="message">The message tobe shown.</param>
        public void ShowStatusMessage(string message)
        {
            //Set status bar message
            this.EventAggregator.GetEvent<UpdateStatusTextEvent>().Publish(new UpdateStatusTextEventArgs()
            {
                Text = message,
                TextForeground = System.Windows.Media.Brushes.Blue
            });
        }
        #endregion

        #region  Test Engine

        /// <summary>
        /// Fits a curve through 25 sample points between 300 and 1100 and reads it at 75 working
        /// temperatures: 11, 60, 110, 200, 250, then 300 to 2025 in steps of 25. Only results
        /// inside the sampled range are kept.
        /// </summary>
        private void TestEngineMethod()
        {
            IValvariaCalculateAssay engine = _container.Resolve<IValvariaCalculateAssay>();
            Dictionary<double, double> dic = new Dictionary<double, double>();
            
            List<double> workingTemperatures = new List<double>();
            workingTemperatures.Add(11.0);
            workingTemperatures.Add(60.0);
            workingTemperatures.Add(110.0);
            workingTemperatures.Add(200.0);
            workingTemperatures.Add(250.0);
            workingTemperatures.Add(300.0);
            workingTemperatures.Add(325.0);
            workingTemperatures.Add(350.0);
            workingTemperatures.Add(375.0);
            workingTemperatures.Add(400.0);
            workingTemperatures.Add(425.0);
            workingTemperatures.Add(450.0);
            workingTemperatures.Add(475.0);
            workingTemperatures.Add(500.0);
            workingTemperatures.Add(525.0);
            workingTemperatures.Add(550.0);
            workingTemperatures.Add(575.0);
            workingTemperatures.Add(600.0);
            workingTemperatures.Add(625.0);
            workingTemperatures.Add(650.0);
            workingTemperatures.Add(675.0);
            workingTemperatures.Add(700.0);
            workingTemperatures.Add(725.0);
            workingTemperatures.Add(750.0);
            workingTemperatures.Add(775.0);
            workingTemperatures.Add(800.0);
            workingTemperatures.Add(825.0);
            workingTemperatures.Add(850.0);
            workingTemperatures.Add(875.0);
            workingTemperatures.Add(900.0);
            workingTemperatures.Add(925.0);
            workingTemperatures.Add(950.0);
            workingTemperatures.Add(975.0);
            workingTemperatures.Add(1000.0);
            workingTemperatures.Add(1025.0);
            workingTemperatures.Add(1050.0);
            workingTemperatures.Add(1075.0);
            workingTemperatures.Add(1100.0);
            workingTemperatures.Add(1125.0);
            workingTemperatures.Add(1150.0);
            workingTemperatures.Add(1175.0);
            workingTemperatures.Add(1200.0);
            workingTemperatures.Add(1225.0);
            workingTemperatures.Add(1250.0);
            workingTemperatures.Add(1275.0);
            workingTemperatures.Add(1300.0);
            workingTemperatures.Add(1325.0);
            workingTemperatures.Add(1350.0);
            workingTemperatures.Add(1375.0);
            workingTemperatures.Add(1400.0);
            workingTemperatures.Add(1425.0);
            workingTemperatures.Add(1450.0);
            workingTemperatures.Add(1475.0);
            workingTemperatures.Add(1500.0);
            workingTemperatures.Add(1525.0);
            workingTemperatures.Add(1550.0);
            workingTemperatures.Add(1575.0);
            workingTemperatures.Add(1600.0);
            workingTemperatures.Add(1625.0);
            workingTemperatures.Add(1650.0);
            workingTemperatures.Add(1675.0);
            workingTemperatures.Add(1700.0);
            workingTemperatures.Add(1725.0);
            workingTemperatures.Add(1750.0);
            workingTemperatures.Add(1775.0);
            workingTemperatures.Add(1800.0);
            workingTemperatures.Add(1825.0);
            workingTemperatures.Add(1850.0);
            workingTemperatures.Add(1875.0);
            workingTemperatures.Add(1900.0);
            workingTemperatures.Add(1925.0);
            workingTemperatures.Add(1950.0);
            workingTemperatures.Add(1975.0);
            workingTemperatures.Add(2000.0);
            workingTemperatures.Add(2025.0);

            dic.Add(300.0, 0.8);
            dic.Add(325.0, 0.872);
            dic.Add(350.0, 0.956);
            dic.Add(375.0, 1.046);
            dic.Add(400.0, 1.145);
            dic.Add(425.0, 1.279);
            dic.Add(450.0, 1.469);
            dic.Add(475.0, 1.711);
            dic.Add(500.0, 1.973);
            dic.Add(525.0, 2.296);
            dic.Add(550.0, 2.775);
            dic.Add(575.0, 3.376);
            dic.Add(600.0, 4.025);
            dic.Add(625.0, 4.674);
            dic.Add(650.0, 5.517);
            dic.Add(675.0, 6.609);
            dic.Add(700.0, 8.042);
            dic.Add(750.0, 11.708);
            dic.Add(800.0, 20.06);
            dic.Add(850.0, 33.013);
            dic.Add(900.0, 57.757);
            dic.Add(950.0, 99.887);
            dic.Add(1000.0, 173.82);
            dic.Add(1050.0, 305.86);
            dic.Add(1100.0, 542.242);            

            List<double> result = new List<double>();
            // The out parameter replaces the list created above. result[i] is read with the same
            // index as workingTemperatures[i].
            if (engine.GenerateCurve(dic.Keys.ToList(), dic.Values.ToList(), workingTemperatures, out result))
            {
                Dictionary<double, double> dicApi = new Dictionary<double, double>();
                for (int i = 0; i < workingTemperatures.Count; i++)
                {
                    // Keys.First() and Keys.Last() give 300 and 1100 for the order the keys were
                    // added. For example, 11 is skipped, while 300, at index 5, keeps result[5].
                    if (workingTemperatures[i] < dic.Keys.First() || workingTemperatures[i] > dic.Keys.Last())
                    {
                        continue;
                    }

                    dicApi.Add(workingTemperatures[i], result[i]);
                }
            }
        }

        /// <summary>
        /// Flattens parsed CRU data into a table whose columns are all strings. Row order is: a
        /// header row repeating the column names, a date row, then for each datum a "$" marker row,
        /// each property's row and one row per non-null pair.
        /// </summary>
        private DataTable ViewDataInCru(VALVARIACruData cruData)
        {
            DataTable table = new DataTable();

            #region
            string strColCode = "Code";
            string strColDigit = "Digit";
            string strColGCYield = "GCYield";
            string strColDescription = "Description";
            string strColParaValue = "ParaValue";
            string strColParaStringValue = "ParaStringValue";
            string strColParaUnit = "ParaUnit";
            string strColXValue = "X.Value";
            string strColXUnit = "X.Unit";
            string strColXValueType = "X.ValueType";
            string strColYValue = "Y.Value";
            string strColYUnit = "Y.Unit";
            string strColYValueType = "Y.ValueType";
            string strPlaceholder = "-";
            #endregion

            #region
            table.Columns.Add(strColCode, typeof(string));
            table.Columns.Add(strColDigit, typeof(string));
            table.Columns.Add(strColGCYield, typeof(string));
            table.Columns.Add(strColDescription, typeof(string));
            table.Columns.Add(strColParaValue, typeof(string));
            table.Columns.Add(strColParaStringValue, typeof(string));
            table.Columns.Add(strColParaUnit, typeof(string));
            table.Columns.Add(strColXValue, typeof(string));
            table.Columns.Add(strColXUnit, typeof(string));
            table.Columns.Add(strColXValueType, typeof(string));
            table.Columns.Add(strColYValue, typeof(string));
            table.Columns.Add(strColYUnit, typeof(string));
            table.Columns.Add(strColYValueType, typeof(string));
            #endregion

            #region
            // The header is stored as an ordinary data row, which the string-typed columns allow.
            DataRow dataRow = table.NewRow();
            dataRow[strColCode] = strColCode;
            dataRow[strColDigit] = strColDigit;
            dataRow[strColGCYield] = strColGCYield;
            dataRow[strColDescription] = strColDescription;
            dataRow[strColParaValue] = strColParaValue;
            dataRow[strColParaStringValue] = strColParaStringValue;
            dataRow[strColParaUnit] = strColParaUnit;
            dataRow[strColXValue] = strColXValue;
            dataRow[strColXUnit] = strColXUnit;
            dataRow[strColXValueType] = strColXValueType;
            dataRow[strColYValue] = strColYValue;
            dataRow[strColYUnit] = strColYUnit;
            dataRow[strColYValueType] = strColYValueType;
            table.Rows.Add(dataRow);
            #endregion

            dataRow = table.NewRow();
            // Only the first column is set. DateTime.ToString uses the current culture's format.
            dataRow[0] = cruData.DateTime.ToString();
            table.Rows.Add(dataRow);

            foreach (VALVARIACruDatum datum in cruData.Data)
            {
                dataRow = table.NewRow();
                // Marks where a datum starts, for example "$" followed by the enum name of its
                // ValueType.
                dataRow[0] = "$" + datum.ValueType.ToString();
                table.Rows.Add(dataRow);
                foreach (VALVARIACruProperty property in datum.Properties)
                {
                    dataRow = table.NewRow();
                    dataRow[strColCode] = property.Code;
                    dataRow[strColDigit] = property.Digit;
                    // GCYield and ParameterValue are doubles placed in string columns; the
                    // DataTable converts them on assignment.
                    dataRow[strColGCYield] = property.GCYield;
                    dataRow[strColDescription] = property.Description;
                    dataRow[strColParaValue] = property.ParameterValue;
                    dataRow[strColParaStringValue] = property.ParameterStringValue;
                    dataRow[strColParaUnit] = property.ParameterUnit;
                    table.Rows.Add(dataRow); 
                    foreach (VALVARIACruPropertyValuePair pair in property.PropertyValuePairs)
                    {
                        // Null pairs produce no row. Non-null pairs each add one row under their
                        // property's row.
                        if (pair == null)
                        {
                            continue;
                        }

                        // In a pair row, the Code and ParaStringValue cells are left unset, so
                        // they hold DBNull. The other descriptive cells get "-".
                        dataRow = table.NewRow();
                        dataRow[strColDigit] = strPlaceholder;
                        dataRow[strColGCYield] = strPlaceholder;
                        dataRow[strColDescription] = strPlaceholder;
                        dataRow[strColParaValue] = strPlaceholder;
                        dataRow[strColParaUnit] = strPlaceholder;
                        // When X or Y is null its three cells stay DBNull, so a one-sided pair
                        // still gets a row.
                        if (pair.X != null)
                        {
                            dataRow[strColXValue] = pair.X.Value;
                            dataRow[strColXUnit] = pair.X.Unit;
                            dataRow[strColXValueType] = pair.X.ValueType.ToString();
                        }

                        if (pair.Y != null)
                        {
                            dataRow[strColYValue] = pair.Y.Value;
                            dataRow[strColYUnit] = pair.Y.Unit;
                            dataRow[strColYValueType] = pair.Y.ValueType.ToString();
                        }
                        table.Rows.Add(dataRow); 
                    }
                }
            }

            return table;            
        }
        #endregion
    }
}
