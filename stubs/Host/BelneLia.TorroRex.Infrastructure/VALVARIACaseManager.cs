// Stand-in for the host's case manager: holds the current case and makes plain cases.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain case manager.
    /// </summary>
    public class VALVARIACaseManager : IValvariaCaseManager
    {
        /// <summary>
        /// The case the program works on, or null.
        /// </summary>
        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// Makes a new, empty case.
        /// </summary>
        public IValvariaCase NewCase()
        {
            return new VALVARIACase();
        }
    
        private readonly System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, IValvariaAssay>> _exported =
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, IValvariaAssay>>();

        /// <summary>
        /// Writes the names of the exported assays to the file, one a line, and keeps the assays
        /// for the import: the stand-in's case files hold the assays in memory.
        /// </summary>
        public void ExportCase(IValvariaCase valvariaCase, string filePath, System.Collections.Generic.List<string> assayNames, string password)
        {
            ExportCase(valvariaCase, filePath, assayNames, true, password);
        }

        /// <summary>
        /// Writes the names of the exported assays to the file, one a line (unless the file is
        /// there and not to be overwritten), keeping the assays for the import.
        /// </summary>
        public void ExportCase(IValvariaCase valvariaCase, string filePath, System.Collections.Generic.List<string> assayNames, bool overwrite, string password)
        {
            if (!overwrite && System.IO.File.Exists(filePath))
            {
                return;
            }
            System.Collections.Generic.Dictionary<string, IValvariaAssay> assays = new System.Collections.Generic.Dictionary<string, IValvariaAssay>();
            foreach (string name in assayNames)
            {
                IValvariaAssay assay = valvariaCase.FindAssay(name);
                if (assay != null)
                {
                    assays[name] = assay;
                }
            }
            System.IO.File.WriteAllLines(filePath, assays.Keys);
            _exported[System.IO.Path.GetFullPath(filePath)] = assays;
        }

        /// <summary>
        /// The exported assay of that name, placed in the case at the index.
        /// </summary>
        public IValvariaAssay ImportAssayValues(IValvariaCase valvariaCase, string assayName, string filePath, int index)
        {
            IValvariaAssay assay = FindExported(assayName, filePath);
            if (assay == null)
            {
                return null;
            }
            if (!valvariaCase.Assays.Contains(assay))
            {
                valvariaCase.Assays.Insert(System.Math.Max(0, System.Math.Min(index, valvariaCase.Assays.Count)), assay);
            }
            return assay;
        }

        /// <summary>
        /// The exported assay of that name, added to the case at the index.
        /// </summary>
        public IValvariaAssay ImportCaseGuid(IValvariaCase valvariaCase, string assayName, string filePath, int index, bool newId)
        {
            return ImportAssayValues(valvariaCase, assayName, filePath, index);
        }

        private IValvariaAssay FindExported(string assayName, string filePath)
        {
            System.Collections.Generic.Dictionary<string, IValvariaAssay> assays;
            IValvariaAssay assay;
            if (filePath == null || !_exported.TryGetValue(System.IO.Path.GetFullPath(filePath), out assays) || !assays.TryGetValue(assayName, out assay))
            {
                return null;
            }
            return assay;
        }
    }
}
