// Stand-in for the host's table of property values by cut: the members the module calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// Property values by cut and property instance.
    /// </summary>
    public interface IValvariaPropertiesForCutsTable
    {
        /// <summary>
        /// The cuts of the table, in order.
        /// </summary>
        IValvariaCutDescriptionList Cuts { get; }

        /// <summary>
        /// The property instances of the table, in order.
        /// </summary>
        IValvariaPropertyInstanceList Properties { get; }

        /// <summary>
        /// The value of a cut and property instance, null when not set.
        /// </summary>
        IValvariaPropertyValue this[IValvariaCutDescription cut, IValvariaPropertyInstance property] { get; set; }

        /// <summary>
        /// Creates the (empty) value of a cut and property instance, adding either to the table
        /// when it lacks them, and returns it.
        /// </summary>
        IValvariaPropertyValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance property);

        /// <summary>
        /// The values of one property instance, a pair per cut; a value not set is null.
        /// </summary>
        IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> ValuesForProperty(IValvariaPropertyInstance property);

        /// <summary>
        /// The values of one cut, a pair per property instance; a value not set is null.
        /// </summary>
        IEnumerable<KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>> ValuesForCut(IValvariaCutDescription cut);

        /// <summary>
        /// Copies every value of the other table into this one, over any value already here.
        /// </summary>
        void MergeAndOverwrite(IValvariaPropertiesForCutsTable other);

        /// <summary>
        /// A new table with the same cuts, instances and values.
        /// </summary>
        IValvariaPropertiesForCutsTable CopyTable();
    }
}
