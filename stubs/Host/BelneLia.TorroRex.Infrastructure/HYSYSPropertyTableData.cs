// Stand-in for the host's HYSYSPropertyTableData: the simulator's own property table, which gives
// some assay properties the label they are exported to planning CSV files under. The stand-in
// holds no such table, so it gives no label and callers fall back to their own map.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The simulator's property ids and labels.
    /// </summary>
    public class HYSYSPropertyTableData
    {
        /// <summary>
        /// Sets <paramref name="label"/> to the label the property instance is exported under, when
        /// the table has one; returns whether it had. The stand-in's table is empty.
        /// </summary>
        public bool FindHYSYSPropertyIDAndLabelForExportingAssayToPIMSCSVFile(IValvariaPropertyInstance propertyInstance, IValvariaAssay assay, ref string label)
        {
            return false;
        }
    }
}
