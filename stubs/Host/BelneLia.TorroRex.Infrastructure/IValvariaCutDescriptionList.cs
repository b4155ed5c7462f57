// Stand-in for the host's list of the cuts of a table: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The cuts of a properties-for-cuts table, in order.
    /// </summary>
    public interface IValvariaCutDescriptionList
    {
        /// <summary>
        /// The cuts, in order.
        /// </summary>
        IEnumerable<IValvariaCutDescription> Cuts { get; }

        /// <summary>
        /// The number of cuts.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// The cut at the given 0-based index.
        /// </summary>
        IValvariaCutDescription this[int index] { get; }

        /// <summary>
        /// Adds a new cut, without name or temperatures, at the end and returns it.
        /// </summary>
        IValvariaCutDescription CreateCut();

        /// <summary>
        /// Removes the cut at that index.
        /// </summary>
        void RemoveCutAt(int index);

        /// <summary>
        /// Removes the cut.
        /// </summary>
        void RemoveCut(IValvariaCutDescription cut);
    }
}
