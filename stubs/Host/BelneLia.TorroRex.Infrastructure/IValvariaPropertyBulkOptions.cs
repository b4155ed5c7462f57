// Stand-in for the host's property match settings of an assay: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// How each property of an assay is matched in characterization.
    /// </summary>
    public interface IValvariaPropertyBulkOptions
    {
        /// <summary>
        /// The option of each property, by property name.
        /// </summary>
        Dictionary<string, BulkOption> PropertyOptions { get; }

        /// <summary>
        /// The property names in the order the assay lists them.
        /// </summary>
        IEnumerable<string> OrderedProperties();

        /// <summary>
        /// Matches every property by its cut values.
        /// </summary>
        void SetPropsToByCut();

        /// <summary>
        /// Matches every property by its whole-crude (bulk) value.
        /// </summary>
        void SetPropsToWholeCrude();
    }
}
