// Stand-in for the host's program environment: the paths the module writes to, under the
// user's application data folder.
using System;
using System.IO;

namespace BelneLia.TorroRex
{
    /// <summary>
    /// The program's files.
    /// </summary>
    public static class SystemEnvironment
    {
        /// <summary>
        /// The assay input template the input screen writes.
        /// </summary>
        public static string AssayTemplateFilePath
        {
            get
            {
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VALVARIA");
                Directory.CreateDirectory(folder);
                return Path.Combine(folder, "AssayTemplate.xml");
            }
        }
    }
}
