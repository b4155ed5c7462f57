// Stand-in for the host's case interface: the members the module calls.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A case: the assays the user works on.
    /// </summary>
    public interface IValvariaCase
    {
        /// <summary>
        /// The case's identity.
        /// </summary>
        Guid uuid { get; }

        /// <summary>
        /// The assays of the case, in order.
        /// </summary>
        IList<IValvariaAssay> Assays { get; }

        /// <summary>
        /// Adds a new, empty assay of that name to the case and returns it.
        /// </summary>
        IValvariaAssay CreateAssay(string name);

        /// <summary>
        /// Removes the assay from the case.
        /// </summary>
        void RemoveAssay(IValvariaAssay assay);

        /// <summary>
        /// The units the case shows values in.
        /// </summary>
        IValvariaUnitSet CurrentUnits { get; set; }

        /// <summary>
        /// A new instance of the named property, or null when the case knows no such property.
        /// </summary>
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);
    }
}
