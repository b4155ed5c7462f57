// Stand-in for the host's interface of the builder of assays from imported tables, which the
// module implements and registers.
using System.Collections.Generic;
using System.Data;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.Utility;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Builds assays into a case from the tables an import read.
    /// </summary>
    public interface IValvariaBuildAssaysFromDataSet
    {
        /// <summary>
        /// Creates an assay in the case for each entry of the tables, as IValvariaGetAssaysFromExcel
        /// gives them, writes what fails to the log, and returns the assays created.
        /// </summary>
        List<IValvariaAssay> BuildAssays(IValvariaCase valvariaCase, Dictionary<int, List<DataTable>> assayTables, VALVARIADownloadLog logFile);
    }
}
