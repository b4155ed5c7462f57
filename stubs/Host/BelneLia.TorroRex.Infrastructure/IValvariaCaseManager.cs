// Stand-in for the host's case manager interface: the members the module calls.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Holds the open case and makes new ones.
    /// </summary>
    public interface IValvariaCaseManager
    {
        /// <summary>
        /// The case the program works on, or null.
        /// </summary>
        IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// Makes a new, empty case.
        /// </summary>
        IValvariaCase NewCase();
    
        /// <summary>
        /// Writes the named assays of the case to a case file.
        /// </summary>
        void ExportCase(IValvariaCase valvariaCase, string filePath, System.Collections.Generic.List<string> assayNames, bool overwrite, string password);

        /// <summary>
        /// Exports the named assays of the case into a case file, replacing a file of that name.
        /// </summary>
        void ExportCase(IValvariaCase valvariaCase, string filePath, System.Collections.Generic.List<string> assayNames, string password);

        /// <summary>
        /// Takes the values of the named assay of a case file into the case's assay of that name,
        /// at the index, and returns it; null when the file has no such assay.
        /// </summary>
        IValvariaAssay ImportAssayValues(IValvariaCase valvariaCase, string assayName, string filePath, int index);

        /// <summary>
        /// Adds the named assay of a case file to the case at the index and returns it; null when
        /// the file has no such assay.
        /// </summary>
        IValvariaAssay ImportCaseGuid(IValvariaCase valvariaCase, string assayName, string filePath, int index, bool newId);
    }
}
