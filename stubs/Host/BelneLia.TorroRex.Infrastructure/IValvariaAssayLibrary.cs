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
