// Stand-in for the host's list of assay renames carried by the assay change event.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The new and old names of renamed assays, by assay id.
    /// </summary>
    public class VALVARIAAssayNameItemList
    {
        private readonly Dictionary<Guid, KeyValuePair<string, string>> _items = new Dictionary<Guid, KeyValuePair<string, string>>();

        /// <summary>
        /// Records an assay's new and old name.
        /// </summary>
        public void AddItem(Guid assayId, string newName, string oldName)
        {
            _items[assayId] = new KeyValuePair<string, string>(newName, oldName);
        }

        /// <summary>
        /// The new name (Key) and old name (Value) by assay id.
        /// </summary>
        public IDictionary<Guid, KeyValuePair<string, string>> Items
        {
            get { return _items; }
        }
    }
}
