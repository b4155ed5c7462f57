// Stand-in for the host's grid column tag: a plain holder of what callers set and read.
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Describes what a grid column or cell shows.
    /// </summary>
    public class VALVARIADataTag
    {
        /// <summary>
        /// The kind of column.
        /// </summary>
        public VALVARIADataColumnType DataType { get; set; }

        /// <summary>
        /// The property, its unit and parameter shown by the column.
        /// </summary>
        public VALVARIAPropertyParameter PropertyParameter { get; set; }

        /// <summary>
        /// The units offered by the column.
        /// </summary>
        public IValvariaUnitTable UnitTable { get; set; }

        /// <summary>
        /// A caller's own marker, such as "Temperature" or "PureComponent".
        /// </summary>
        public object CustomizedObject { get; set; }
    }
}
