using System.Collections.Generic;
using BelneLia.TorroRex.Infrastructure;

namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// What the .inp export's work thread is handed: the assays to write and the folder to write
    /// them into.
    /// </summary>
    public class ExportInpParameter
    {
        /// <summary>
        /// The assays to write, one "&lt;name&gt;.Inp" file each.
        /// </summary>
        public List<IValvariaAssay> _assays = new List<IValvariaAssay>();

        /// <summary>
        /// The folder the files are written into.
        /// </summary>
        public string _folder = string.Empty;
    }
}
