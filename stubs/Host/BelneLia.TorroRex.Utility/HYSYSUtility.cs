// Stand-in for the host's HYSYS helpers. The host recalculates an assay's property table with
// the assay's HYSYS fluid package; without a simulator this stand-in keeps the table the
// regression left and only checks its arguments.
using System;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Calculations through the assay's fluid package.
    /// </summary>
    public static class HYSYSUtility
    {
        /// <summary>
        /// Recalculates the assay's property table; the stand-in keeps the regression's table.
        /// </summary>
        public static void CalculatePropertyTable(IUnityContainer container, IValvariaAssay assay)
        {
            if (container == null || assay == null)
            {
                throw new ArgumentNullException(container == null ? "container" : "assay");
            }
        }
    }
}
