// Stand-in for the host's interface of the service that lays out a built case as tables.
using System.Collections.Generic;
using System.Data;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Lays out the assays of a built case as header and content tables.
    /// </summary>
    public interface IValvariaDisplayBuiltCase
    {
        /// <summary>
        /// Adds a content table per assay to dsContentOfCase (transposed when isFlip) and gives
        /// the header cells per assay in lstHeaderOfCase.
        /// </summary>
        void DisplayBuiltCase(IValvariaCase valvariaCase, IValvariaUnitTable valvariaUnitTable,
            bool isFlip, ref List<Dictionary<int, List<string>>> lstHeaderOfCase, ref DataSet dsContentOfCase);

        /// <summary>
        /// The header and content tables of one assay.
        /// </summary>
        void GetHeaderAndContentOfAssay(IValvariaAssay assay, ref DataTable dtHeaderOfAssay, ref DataTable dtContentOfAssay);
    }
}
