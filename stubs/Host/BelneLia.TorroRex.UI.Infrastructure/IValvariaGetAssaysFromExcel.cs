// Stand-in for the host's interface of the Excel assay reader, which the module implements and
// registers.
using System.Collections.Generic;
using System.Data;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Reads assays from the sheets of an Excel workbook.
    /// </summary>
    public interface IValvariaGetAssaysFromExcel
    {
        /// <summary>
        /// The tables of each sheet of the workbook that reads as an assay, by 1-based sheet index.
        /// </summary>
        Dictionary<int, List<DataTable>> GetAssaysFromExcel(string strFileName);

        /// <summary>
        /// The tables of each named sheet (each sheet when the list is null) that reads as an
        /// assay, by 1-based sheet index; sheets that do not are written to the log.
        /// </summary>
        Dictionary<int, List<DataTable>> GetAssaysFromExcel(string strFileName, List<string> importSheetNameList, VALVARIADownloadLog logFile);

        /// <summary>
        /// The names of the assays of the workbook, one per sheet after the first.
        /// </summary>
        List<string> GetAssaysNames(string strFileName);

        /// <summary>
        /// Whether a sheet failed to read as an assay.
        /// </summary>
        bool HasImportError { get; }
    }
}
