// Stand-in for the host grid's row: the members the module calls.
using System;

namespace BelneLia.TorroRex.GridControls
{
    /// <summary>
    /// A grid row.
    /// </summary>
    public class DataRow
    {
        /// <summary>
        /// The data type of a text column.
        /// </summary>
        public static readonly Type StringType = typeof(string);
    }
}
