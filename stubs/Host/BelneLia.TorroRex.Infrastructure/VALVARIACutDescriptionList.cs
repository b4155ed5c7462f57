// Stand-in for the host's list of the cuts of a table: a plain list.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain list of cuts.
    /// </summary>
    public class VALVARIACutDescriptionList : IValvariaCutDescriptionList
    {
        private readonly List<IValvariaCutDescription> _cuts = new List<IValvariaCutDescription>();

        /// <summary>
        /// The cuts, in order.
        /// </summary>
        public IEnumerable<IValvariaCutDescription> Cuts
        {
            get { return _cuts; }
        }

        /// <summary>
        /// The number of cuts.
        /// </summary>
        public int Length
        {
            get { return _cuts.Count; }
        }

        /// <summary>
        /// The cut at the given 0-based index.
        /// </summary>
        public IValvariaCutDescription this[int index]
        {
            get { return _cuts[index]; }
        }

        /// <summary>
        /// Adds a new cut, without name or temperatures, at the end and returns it.
        /// </summary>
        public IValvariaCutDescription CreateCut()
        {
            VALVARIACutDescription cut = new VALVARIACutDescription();
            _cuts.Add(cut);
            return cut;
        }

        /// <summary>
        /// Adds the cut at the end unless the list holds it already.
        /// </summary>
        public void Add(IValvariaCutDescription cut)
        {
            if (!_cuts.Contains(cut))
            {
                _cuts.Add(cut);
            }
        }

        /// <summary>
        /// Removes every cut.
        /// </summary>
        public void Clear()
        {
            _cuts.Clear();
        }

        /// <summary>
        /// Removes the cut at that index; an index out of range removes nothing.
        /// </summary>
        public void RemoveCutAt(int index)
        {
            if (index >= 0 && index < _cuts.Count)
            {
                _cuts.RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes the cut.
        /// </summary>
        public void RemoveCut(IValvariaCutDescription cut)
        {
            _cuts.Remove(cut);
        }
    }
}
