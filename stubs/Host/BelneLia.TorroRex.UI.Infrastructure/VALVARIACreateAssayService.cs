// Stand-in for the host's service that creates an assay in a case: the case creates it.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Creates assays in a case.
    /// </summary>
    public static class VALVARIACreateAssayService
    {
        /// <summary>
        /// Creates an assay of that name in the case and returns it.
        /// </summary>
        public static IValvariaAssay CreateAssay(IValvariaCase valvariaCase, string name)
        {
            return valvariaCase.CreateAssay(name);
        }
    }
}
