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

        /// <summary>
        /// The property instance shown by the row or column.
        /// </summary>
        public IValvariaPropertyInstance PropertyInstance { get; set; }

        /// <summary>
        /// The case the row's property is resolved in.
        /// </summary>
        public IValvariaCase Case { get; set; }

        /// <summary>
        /// The cut shown by the column.
        /// </summary>
        public IValvariaCutDescription CutDescription { get; set; }

        /// <summary>
        /// Where the value shown comes from.
        /// </summary>
        public VALVARIAGridDataSource Source { get; set; }
    }
}
