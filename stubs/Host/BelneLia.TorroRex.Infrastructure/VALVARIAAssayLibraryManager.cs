// Stand-in for the host's assay library manager. The host keeps each user library in an .aal
// file; this stand-in keeps plain VALVARIAAssayLibrary objects in memory under the lower-case
// full path of that file, without writing it.
using System.Collections.Generic;
using System.IO;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain library manager holding its libraries in memory.
    /// </summary>
    public class VALVARIAAssayLibraryManager : IValvariaAssayLibraryManager
    {
        private readonly Dictionary<string, VALVARIAAssayLibrary> _created = new Dictionary<string, VALVARIAAssayLibrary>();
        private readonly Dictionary<string, IValvariaAssayLibrary> _userLibraries = new Dictionary<string, IValvariaAssayLibrary>();

        /// <summary>
        /// The loaded user libraries by the full path of their file, in lower case.
        /// </summary>
        public IDictionary<string, IValvariaAssayLibrary> UserLibraries
        {
            get { return _userLibraries; }
        }

        /// <summary>
        /// Creates an empty library for name.aal in the folder; false, keeping the library, when
        /// one was created there already.
        /// </summary>
        public bool CreateUserLibrary(string folder, string name)
        {
            string path = LibraryPath(folder, name);
            if (_created.ContainsKey(path))
            {
                return false;
            }
            _created.Add(path, new VALVARIAAssayLibrary(path));
            return true;
        }

        /// <summary>
        /// Puts the library created for name.aal in the folder into UserLibraries; false when none
        /// was created.
        /// </summary>
        public bool LoadUserLibrary(string folder, string name)
        {
            string path = LibraryPath(folder, name);
            VALVARIAAssayLibrary library;
            if (!_created.TryGetValue(path, out library))
            {
                return false;
            }
            _userLibraries[path] = library;
            return true;
        }

        /// <summary>
        /// Sets the privilege information of the loaded library at the path; false when none is
        /// loaded there.
        /// </summary>
        public bool SetUserLibraryPrivilege(string path, string privilege)
        {
            IValvariaAssayLibrary library;
            VALVARIAAssayLibrary plain;
            if (!_userLibraries.TryGetValue(path.ToLowerInvariant(), out library) || (plain = library as VALVARIAAssayLibrary) == null)
            {
                return false;
            }
            plain.Privilege = privilege;
            return true;
        }

        /// <summary>
        /// Drops the library of name.aal in the folder from UserLibraries.
        /// </summary>
        public void RemoveUserLibrary(string folder, string name)
        {
            _userLibraries.Remove(LibraryPath(folder, name));
        }

        private static string LibraryPath(string folder, string name)
        {
            return Path.Combine(folder, name + ".aal").ToLowerInvariant();
        }
    }
}
