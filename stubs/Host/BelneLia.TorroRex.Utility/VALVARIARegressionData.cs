// Stand-in for the host's regression data handed to the regression editor over a grid cell: a
// plain holder of the parameter the editor edits.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The parameter the regression editor edits.
    /// </summary>
    public class VALVARIARegressionData
    {
        /// <summary>
        /// The molecular characterization parameter.
        /// </summary>
        public IValvariaAssayMCParamBase Param { get; set; }
    }
}
