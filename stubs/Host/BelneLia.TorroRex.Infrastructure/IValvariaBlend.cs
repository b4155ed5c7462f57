// Stand-in for the host's blend interface: a blend is an assay made from source assays mixed in
// given fractions; the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// An assay blended from source assays.
    /// </summary>
    public interface IValvariaBlend : IValvariaAssay
    {
        /// <summary>
        /// Whether the fractions are weight fractions (true) or volume fractions (false).
        /// </summary>
        bool IsByWeight { get; set; }

        /// <summary>
        /// The source assays and their fractions, in the order they were added.
        /// </summary>
        IList<KeyValuePair<IValvariaAssay, double>> SourceAssays { get; }

        /// <summary>
        /// Adds a source assay with its fraction.
        /// </summary>
        void AddAssay(IValvariaAssay assay, double fraction);

        /// <summary>
        /// Removes every source assay.
        /// </summary>
        void ClearAssays();

        /// <summary>
        /// Blends the sources into this assay; false when there is nothing to blend.
        /// </summary>
        bool Blend();

        /// <summary>
        /// Blends the sources including their molecular characterization; false when there is
        /// nothing to blend.
        /// </summary>
        bool BlendMC();

        /// <summary>
        /// Names the blend and adds it to its case as an assay.
        /// </summary>
        void SaveAsAssay(string name);
    }
}
