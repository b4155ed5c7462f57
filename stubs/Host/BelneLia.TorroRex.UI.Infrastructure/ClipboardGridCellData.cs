// Stand-in for the host's clipboard form of copied grid cells: the copied records, one per row.
using System;
using System.Collections.ObjectModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Grid cells on the clipboard, under the format "ClipboardGridCellData".
    /// </summary>
    [Serializable]
    public class ClipboardGridCellData
    {
        /// <summary>
        /// The copied rows' values.
        /// </summary>
        public ObservableCollection<VALVARIADataRecord> DataRecords { get; set; } = new ObservableCollection<VALVARIADataRecord>();

        /// <summary>
        /// The copied text as the grid made it.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// The header lines put before the copied rows.
        /// </summary>
        public string Header { get; set; }
    }
}
