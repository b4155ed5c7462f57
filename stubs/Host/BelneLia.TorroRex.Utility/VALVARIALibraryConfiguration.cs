// Stand-in for the host's assay library configuration: the list of configured libraries (the
// host reads it from its settings; here the host side, or a test, adds them) and the lookup of a
// library's engine object in the library manager by name.
using System;
using System.Collections.Generic;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// The configured assay libraries.
    /// </summary>
    public static class VALVARIALibraryConfiguration
    {
        private static readonly List<LibraryConfig> _libraries = new List<LibraryConfig>();

        /// <summary>
        /// The configured libraries, built-in first as added.
        /// </summary>
        public static IList<LibraryConfig> Libraries
        {
            get { return _libraries; }
        }

        /// <summary>
        /// The names of the built-in libraries.
        /// </summary>
        public static IEnumerable<string> GetBuildInLibraryNames()
        {
            return _libraries.Where(l => l.IsBuiltIn).Select(l => l.Name).ToList();
        }

        /// <summary>
        /// The configuration of the library of that name, or null.
        /// </summary>
        public static LibraryConfig GetLibraryConfigByName(string name)
        {
            return _libraries.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The library manager's object of the library of that name, or null when the library is
        /// not configured or not loaded.
        /// </summary>
        public static IValvariaAssayLibrary GetEngineLibraryObjectByLibraryName(IValvariaAssayLibraryManager manager, string name)
        {
            LibraryConfig config = GetLibraryConfigByName(name);
            IValvariaAssayLibrary library;
            if (manager == null || config == null || !manager.UserLibraries.TryGetValue(config.FilePath, out library))
            {
                return null;
            }

            return library;
        }

        /// <summary>
        /// The text the screens show for the library of that name: its UIText, else its name; a
        /// name no library has is returned as it is.
        /// </summary>
        public static string GetUITextByLibraryName(string name)
        {
            LibraryConfig config = GetLibraryConfigByName(name);
            if (config == null)
            {
                return name;
            }
            return string.IsNullOrEmpty(config.UIText) ? config.Name : config.UIText;
        }

        /// <summary>
        /// The name of the library shown with that text; text no library shows is returned as it
        /// is.
        /// </summary>
        public static string GetLibraryNameByUIText(string uiText)
        {
            LibraryConfig config = _libraries.FirstOrDefault(l => string.Equals(GetUITextByLibraryName(l.Name), uiText));
            return config == null ? uiText : config.Name;
        }

        /// <summary>
        /// Whether some configured library is shown with that text.
        /// </summary>
        public static bool IsLibraryUIText(string uiText)
        {
            return _libraries.Any(l => string.Equals(GetUITextByLibraryName(l.Name), uiText));
        }
    }
}
