// Stand-in for the host's assay library. The host keeps a library in its file; this stand-in keeps
// it in memory: its assays by name, in order, its privilege, and whether it is read-only and
// closed. It copies an assay into a case or another library as a new assay holding the same
// description and cut values.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain assay library held in memory.
    /// </summary>
    public class VALVARIAAssayLibrary : IValvariaAssayLibrary
    {
        private readonly List<string> _names = new List<string>();
        private readonly List<IValvariaAssay> _assays = new List<IValvariaAssay>();

        /// <summary>
        /// Creates an empty library for the file at the path.
        /// </summary>
        public VALVARIAAssayLibrary(string path)
        {
            Path = path;
        }

        /// <summary>
        /// The library's file.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// The names of the library's assays, in the order they were added.
        /// </summary>
        public IList<string> AssayNames
        {
            get { return _names.AsReadOnly(); }
        }

        /// <summary>
        /// The library's assay of that name, or null.
        /// </summary>
        public IValvariaAssay this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index < 0 ? null : _assays[index];
            }
        }

        /// <summary>
        /// The privilege information set through the library manager, or null.
        /// </summary>
        public string Privilege { get; set; }

        /// <summary>
        /// Whether MakeReadOnly was called.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// Whether CloseOutLibrary was called.
        /// </summary>
        public bool IsClosed { get; private set; }

        /// <summary>
        /// Whether the library holds an assay of that name (case-insensitive).
        /// </summary>
        public bool ContainsAssayName(string name)
        {
            return IndexOf(name) >= 0;
        }

        /// <summary>
        /// Adds the assay to the library under its name.
        /// </summary>
        public void AddToLibrary(IValvariaAssay assay)
        {
            _names.Add(assay.Name);
            _assays.Add(assay);
        }

        /// <summary>
        /// Renames the library's (last added) assay of the first name to the second, unless the
        /// library holds the second name already (names stay unique); the assay object keeps its
        /// own name.
        /// </summary>
        public void RenameAssayInLibrary(string oldName, string newName)
        {
            int index = _names.FindLastIndex(n => string.Equals(n, oldName, StringComparison.OrdinalIgnoreCase));
            if (index >= 0 && !ContainsAssayName(newName))
            {
                _names[index] = newName;
            }
        }

        /// <summary>
        /// The number of assays in the library.
        /// </summary>
        public int AssayCount
        {
            get { return _names.Count; }
        }

        /// <summary>
        /// Copies the library assay into the case: a new case assay of the new name, given the
        /// library assay's description and cut data (values copied), and marked as from a library.
        /// </summary>
        public IValvariaAssay CopyAssayToCase(string assayName, IValvariaCase targetCase, string newName)
        {
            IValvariaAssay source = this[assayName];
            if (source == null || targetCase == null)
            {
                return null;
            }

            IValvariaAssay copy = targetCase.CreateAssay(newName);
            CopyContents(source, copy);
            copy.IsFromLibrary = true;
            return copy;
        }

        /// <summary>
        /// Adds a copy of the library assay to the target library under the new name.
        /// </summary>
        public void CopyAssayToLibrary(string assayName, IValvariaAssayLibrary target, string newName)
        {
            IValvariaAssay source = this[assayName];
            if (source == null || target == null)
            {
                return;
            }

            VALVARIAAssay copy = new VALVARIAAssay(newName);
            CopyContents(source, copy);
            target.AddToLibrary(copy);
        }

        /// <summary>
        /// Gives the copy the source's description and cut data (values copied).
        /// </summary>
        private static void CopyContents(IValvariaAssay source, IValvariaAssay copy)
        {
            VALVARIAAssayDescription from = source.Description as VALVARIAAssayDescription;
            VALVARIAAssayDescription to = copy.Description as VALVARIAAssayDescription;
            if (from != null && to != null)
            {
                foreach (System.Reflection.PropertyInfo info in typeof(VALVARIAAssayDescription).GetProperties())
                {
                    if (info.CanRead && info.CanWrite && info.Name != "Name" && info.GetIndexParameters().Length == 0)
                    {
                        info.SetValue(to, info.GetValue(from));
                    }
                }

                foreach (ValvariaDescriptionItemType item in System.Enum.GetValues(typeof(ValvariaDescriptionItemType)))
                {
                    to.SetDescriptionItemText(item, from.GetDescriptionItemText(item));
                }
            }

            copy.MicroCuts.MergeAndOverwrite(source.MicroCuts);
            copy.MergedRawData.MergeAndOverwrite(source.MergedRawData);
            copy.DistillationData.MergeAndOverwrite(source.DistillationData);
            copy.ComponentData.MergeAndOverwrite(source.ComponentData);
            copy.Characterization.MergeAndOverwrite(source.Characterization);
        }

        /// <summary>
        /// Removes the assay of that name from the library.
        /// </summary>
        public void RemoveFromLibrary(string name)
        {
            int index = IndexOf(name);
            if (index >= 0)
            {
                _names.RemoveAt(index);
                _assays.RemoveAt(index);
            }
        }

        /// <summary>
        /// Makes the library read-only.
        /// </summary>
        public void MakeReadOnly()
        {
            IsReadOnly = true;
        }

        /// <summary>
        /// Finishes the library and closes it.
        /// </summary>
        public void CloseOutLibrary()
        {
            IsClosed = true;
        }

        private int IndexOf(string name)
        {
            return _names.FindIndex(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
