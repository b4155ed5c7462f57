using System;
using System.Collections.Generic;
using System.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using FlexCel.XlsAdapter;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// The work of the import assay screen: lists the assays of a workbook, imports the chosen
    /// ones into the current case and keeps the log of the import.
    /// </summary>
    public class VALVARIAImportAssayViewModel
    {
        #region Member Variables

        private IUnityContainer _container = null;
        private IEventAggregator _eventAggregator = null;
        private string _fileName = null;
        private List<string> _assayNames = new List<string>();
        private VALVARIADownloadLog _log = null;
        private bool _hasImportError = false;

        #endregion

        #region Constructor

        /// <summary>
        /// The view model reads and builds through the services of the container and announces
        /// the new assays on the event aggregator.
        /// </summary>
        public VALVARIAImportAssayViewModel(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The workbook opened, or null.
        /// </summary>
        public string FileName
        {
            get
            {
                return _fileName;
            }
        }

        /// <summary>
        /// The assays of the workbook, one per sheet after the first, in sheet order.
        /// </summary>
        public List<string> AssayNames
        {
            get
            {
                return _assayNames;
            }
        }

        /// <summary>
        /// The log of the last import; empty before one.
        /// </summary>
        public string LogText
        {
            get
            {
                return _log == null ? string.Empty : _log.Text;
            }
        }

        /// <summary>
        /// Whether a chosen sheet of the last import failed to read as an assay.
        /// </summary>
        public bool HasImportError
        {
            get
            {
                return _hasImportError;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the workbook and lists its assays.
        /// </summary>
        public void OpenWorkbook(string fileName)
        {
            IValvariaGetAssaysFromExcel reader = _container.Resolve<IValvariaGetAssaysFromExcel>();
            _assayNames = reader.GetAssaysNames(fileName);
            _fileName = fileName;
        }

        /// <summary>
        /// Imports the chosen assays (names as AssayNames gives them) of the open workbook into
        /// the current case, announces them, and returns them.
        /// </summary>
        public List<IValvariaAssay> ImportAssays(IEnumerable<string> chosenAssayNames)
        {
            // AssayNames lists the sheets after the first, in order, by the assay name in B1;
            // the reader takes the sheets to import by their sheet names.
            List<string> sheetNames = new List<string>();
            XlsFile xls = new XlsFile(_fileName);
            foreach (string assayName in chosenAssayNames)
            {
                int index = _assayNames.IndexOf(assayName);
                if (index >= 0)
                {
                    sheetNames.Add(xls.GetSheetName(index + 2));
                }
            }

            _log = new VALVARIADownloadLog();
            _log.AddLine("Importing " + _fileName);
            IValvariaGetAssaysFromExcel reader = _container.Resolve<IValvariaGetAssaysFromExcel>();
            Dictionary<int, List<DataTable>> assayTables = reader.GetAssaysFromExcel(_fileName, sheetNames, _log);
            _hasImportError = reader.HasImportError;

            IValvariaCase valvariaCase = _container.Resolve<IValvariaDocument>().GetCurrentCase();
            IValvariaBuildAssaysFromDataSet builder = _container.Resolve<IValvariaBuildAssaysFromDataSet>();
            List<IValvariaAssay> assays = builder.BuildAssays(valvariaCase, assayTables, _log);

            if (assays.Count > 0)
            {
                List<Guid> ids = new List<Guid>();
                foreach (IValvariaAssay assay in assays)
                {
                    ids.Add(assay.uuid);
                }

                _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.AddAssay, ids, valvariaCase.uuid));
            }

            return assays;
        }

        #endregion
    }
}
