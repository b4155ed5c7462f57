// Stand-in for the host's assay calculation engine interface: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The assay calculation engine.
    /// </summary>
    public interface IValvariaCalculateAssay
    {
        /// <summary>
        /// Fits a curve through the points (x, y) and gives its values at the working points;
        /// false when no curve could be fitted.
        /// </summary>
        bool GenerateCurve(List<double> x, List<double> y, List<double> workingX, out List<double> result);
    }
}
