// Stand-in for the host's HYSYS helpers. The host recalculates an assay's property table with
// the assay's HYSYS fluid package; without a simulator this stand-in fills the table from the
// assay's characterization, as GetAspenPlusPropertyTable copies it.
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
        /// Recalculates the assay's property table (RefSYSPropertyTable); the stand-in makes it a
        /// copy of the assay's characterization.
        /// </summary>
        public static void CalculatePropertyTable(IUnityContainer container, IValvariaAssay assay)
        {
            if (container == null || assay == null)
            {
                throw new ArgumentNullException(container == null ? "container" : "assay");
            }
            ((VALVARIAPropertiesForCutsTable)assay.RefSYSPropertyTable).Clear();
            assay.RefSYSPropertyTable.MergeAndOverwrite(assay.Characterization);
        }
    }
}
