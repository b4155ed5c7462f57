// Stand-in for the host's service interface that imports an assay from a CRU file.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Imports an assay from a CRU file into a case.
    /// </summary>
    public interface IValvariaGetAssayFromCRUFile
    {
        /// <summary>
        /// Creates an assay in the case from the CRU file.
        /// </summary>
        void GetAssaysFromCRU(IValvariaCase valvariaCase, string fileName);
    }
}
