// Stand-in for the host's assay library manager interface: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Creates, loads and closes the user's assay libraries.
    /// </summary>
    public interface IValvariaAssayLibraryManager
    {
        /// <summary>
        /// The loaded user libraries by the full path of their file, in lower case.
        /// </summary>
        IDictionary<string, IValvariaAssayLibrary> UserLibraries { get; }

        /// <summary>
        /// Creates the library file name.aal in the folder; true when it was created.
        /// </summary>
        bool CreateUserLibrary(string folder, string name);

        /// <summary>
        /// Loads the library file name.aal of the folder into UserLibraries; true when loaded.
        /// </summary>
        bool LoadUserLibrary(string folder, string name);

        /// <summary>
        /// Sets the privilege information of the loaded library at the path; true when set.
        /// </summary>
        bool SetUserLibraryPrivilege(string path, string privilege);

        /// <summary>
        /// Drops the library file name.aal of the folder from UserLibraries.
        /// </summary>
        void RemoveUserLibrary(string folder, string name);
    }
}
