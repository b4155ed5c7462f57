// Stand-in for the host's description of one edit of a table cell, handed to a view model's
// commands (such as "ModifyValue"): a plain holder of what callers set and read.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// An edit of one cell of a named table.
    /// </summary>
    public class VALVARIATableEditData
    {
        /// <summary>
        /// The edited table's name, such as "BulkPropertyTable".
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// The edited row's index.
        /// </summary>
        public int RowIndex { get; set; }

        /// <summary>
        /// The edited column's index.
        /// </summary>
        public int ColIndex { get; set; }

        /// <summary>
        /// The new value as text.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// What the edit carries besides the value, such as a property parameter as JSON text.
        /// </summary>
        public string Tag { get; set; }
    }
}
