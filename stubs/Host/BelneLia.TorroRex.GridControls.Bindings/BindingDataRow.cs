// Stand-in for the host grid's bound row: a row showing one item of the table's items source.
namespace BelneLia.TorroRex.GridControls.Bindings
{
    /// <summary>
    /// A grid row bound to one data item.
    /// </summary>
    public class BindingDataRow : DataRow
    {
        /// <summary>
        /// The item the row shows, such as a VALVARIADataRecord.
        /// </summary>
        public object DataItem { get; set; }
    }
}
