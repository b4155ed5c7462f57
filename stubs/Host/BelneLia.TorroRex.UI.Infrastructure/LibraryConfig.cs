// Stand-in for the host's assay library configuration entry: a plain holder of a library's name,
// file, kind and state, as the library screens read them.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// One configured assay library.
    /// </summary>
    public class LibraryConfig
    {
        /// <summary>
        /// The library's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The folder of the library's file.
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// The text shown for the library.
        /// </summary>
        public string UIText { get; set; }

        /// <summary>
        /// True for a library shipped with the program (read-only).
        /// </summary>
        public bool IsBuiltIn { get; set; }

        /// <summary>
        /// True once the library's file is loaded.
        /// </summary>
        public bool IsLoaded { get; set; }

        /// <summary>
        /// True when loading the library failed.
        /// </summary>
        public bool IsFail { get; set; }

        /// <summary>
        /// True when the library may only be read.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The library file's full path, as the library manager keys it (lower case).
        /// </summary>
        public string FilePath
        {
            get { return System.IO.Path.Combine(Folder ?? string.Empty, Name + ".aal").ToLowerInvariant(); }
        }

        /// <summary>
        /// Whether assays may be added to or removed from the library.
        /// </summary>
        public bool CanChange()
        {
            return !IsBuiltIn && !IsReadOnly;
        }
    }
}
