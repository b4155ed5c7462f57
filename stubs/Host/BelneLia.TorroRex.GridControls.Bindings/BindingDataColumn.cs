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

        /// <summary>
        /// The path the column's cells bind to in a record, such as "[3]".
        /// </summary>
        public string BindingPath
        {
            get { return BindingKey; }
        }

        /// <summary>
        /// Whether edits in the column are written back to the item.
        /// </summary>
        public System.Windows.Data.BindingMode BindingMode
        {
            get { return (System.Windows.Data.BindingMode)_bindingMode; }
            set { _bindingMode = (int)value; }
        }

        private int _bindingMode;

        /// <summary>
        /// BindingMode as its number, set without loading WPF.
        /// </summary>
        internal int BindingModeNumber
        {
            set { _bindingMode = value; }
        }

        /// <summary>
        /// Whether the user may sort by the column.
        /// </summary>
        public bool CanSorting { get; set; }

        /// <summary>
        /// How the cells' content is aligned.
        /// </summary>
        public System.Windows.HorizontalAlignment CellContentHorizontalAlignment
        {
            get { return (System.Windows.HorizontalAlignment)_cellContentHorizontalAlignment; }
            set { _cellContentHorizontalAlignment = (int)value; }
        }

        private int _cellContentHorizontalAlignment;

        /// <summary>
        /// CellContentHorizontalAlignment as its number, set without loading WPF.
        /// </summary>
        internal int CellContentHorizontalAlignmentNumber
        {
            set { _cellContentHorizontalAlignment = value; }
        }
    }
}
