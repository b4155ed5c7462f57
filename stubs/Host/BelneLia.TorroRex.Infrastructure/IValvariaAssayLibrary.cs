// Stand-in for the host's assay library interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A library of assays, kept in a file.
    /// </summary>
    public interface IValvariaAssayLibrary
    {
        /// <summary>
        /// Whether the library holds an assay of that name.
        /// </summary>
        bool ContainsAssayName(string name);

        /// <summary>
        /// The names of the library's assays, in order.
        /// </summary>
        System.Collections.Generic.IList<string> AssayNames { get; }

        /// <summary>
        /// How many assays the library holds.
        /// </summary>
        int AssayCount { get; }

        /// <summary>
        /// The library assay of that name (case-insensitive), or null.
        /// </summary>
        IValvariaAssay this[string name] { get; }

        /// <summary>
        /// Copies the library assay into the case under the new name and returns the copy (null
        /// when the library has no such assay).
        /// </summary>
        IValvariaAssay CopyAssayToCase(string assayName, IValvariaCase targetCase, string newName);

        /// <summary>
        /// Adds a copy of the library assay to the target library under the new name.
        /// </summary>
        void CopyAssayToLibrary(string assayName, IValvariaAssayLibrary target, string newName);

        /// <summary>
        /// Removes the assay of that name from the library.
        /// </summary>
        void RemoveFromLibrary(string name);

        /// <summary>
        /// Adds the assay to the library under its name.
        /// </summary>
        void AddToLibrary(IValvariaAssay assay);

        /// <summary>
        /// Renames the library's assay of the first name to the second.
        /// </summary>
        void RenameAssayInLibrary(string oldName, string newName);

        /// <summary>
        /// Makes the library read-only.
        /// </summary>
        void MakeReadOnly();

        /// <summary>
        /// Finishes the library and closes it.
        /// </summary>
        void CloseOutLibrary();
    }
}
