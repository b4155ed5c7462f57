// Stand-in for the host grid's bound column: a column that reads its value under a binding key.
namespace BelneLia.TorroRex.GridControls.Bindings
{
    /// <summary>
    /// A grid column bound to the field of that key.
    /// </summary>
    public class BindingDataColumn : DataColumn
    {
        /// <summary>
        /// Creates a column bound to the field of that key.
        /// </summary>
        public BindingDataColumn(string bindingkey)
        {
            BindingKey = bindingkey;
        }

        /// <summary>
        /// The key of the bound field.
        /// </summary>
        public string BindingKey { get; private set; }
    }
}
