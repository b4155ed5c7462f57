// Stand-in for the arguments of the host's request for a grid's column widths.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// Asks the grid showing a view model for its column widths.
    /// </summary>
    public class VALVARIAGridBackUpColumnWidthEventArgs
    {
        /// <summary>
        /// The DataId of the view model whose grid is asked.
        /// </summary>
        public Guid VmId { get; set; }

        /// <summary>
        /// The widths by column index, filled by the grid that answers.
        /// </summary>
        public Dictionary<int, double> ColumnWidths { get; set; }
    }
}
