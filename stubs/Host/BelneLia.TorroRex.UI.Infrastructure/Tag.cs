// Stand-in for the host's tag of a table model's column or row: a plain holder of named data.
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A named list of data of a column or row.
    /// </summary>
    public class Tag
    {
        private readonly List<TagData> _tagDatas = new List<TagData>();

        /// <summary>
        /// The tag's name, such as "RowTag".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The tag's data, in order.
        /// </summary>
        public List<TagData> TagDatas
        {
            get { return _tagDatas; }
        }
    }
}
