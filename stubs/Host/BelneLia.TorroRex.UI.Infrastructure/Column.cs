// Stand-in for the host's column of a table model: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// One column of a table model.
    /// </summary>
    public class Column
    {
        /// <summary>
        /// The header shown.
        /// </summary>
        public object Header { get; set; }

        /// <summary>
        /// The name of the type of the column's values.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// The name the column's values go under, such as "NewValue".
        /// </summary>
        public string Field { get; set; }

        /// <summary>
        /// Whether the column identifies the row.
        /// </summary>
        public bool IsKey { get; set; }

        /// <summary>
        /// Whether the column is shown.
        /// </summary>
        public bool IsVisible { get; set; }

        /// <summary>
        /// What the column carries, such as its kind.
        /// </summary>
        public Tag Tag { get; set; }
    
        /// <summary>
        /// Whether the column is frozen at the left.
        /// </summary>
        public bool IsFrozen { get; set; }

        /// <summary>
        /// The display format of the column's values, or null.
        /// </summary>
        public string Format { get; set; }
    }
}
