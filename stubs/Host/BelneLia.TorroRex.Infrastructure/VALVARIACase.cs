// Stand-in for the host's case: a plain list of assays, and the property definitions it creates
// property instances from.
using System;
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain case.
    /// </summary>
    public class VALVARIACase : IValvariaCase
    {
        private readonly Guid _uuid = Guid.NewGuid();
        private readonly List<IValvariaAssay> _assays = new List<IValvariaAssay>();

        /// <summary>
        /// The case's identity, new for each case.
        /// </summary>
        public Guid uuid
        {
            get { return _uuid; }
        }

        /// <summary>
        /// The property definitions the case knows; none when null.
        /// </summary>
        public IValvariaPropertyList PropertyList { get; set; }

        /// <summary>
        /// The assays of the case, in order.
        /// </summary>
        public IList<IValvariaAssay> Assays
        {
            get { return _assays; }
        }

        /// <summary>
        /// Adds a new, empty assay of that name to the case and returns it.
        /// </summary>
        public IValvariaAssay CreateAssay(string name)
        {
            VALVARIAAssay assay = new VALVARIAAssay(name);
            _assays.Add(assay);
            return assay;
        }

        /// <summary>
        /// Removes the assay from the case.
        /// </summary>
        public void RemoveAssay(IValvariaAssay assay)
        {
            _assays.Remove(assay);
        }

        /// <summary>
        /// The units the case shows values in.
        /// </summary>
        public IValvariaUnitSet CurrentUnits { get; set; }

        /// <summary>
        /// A new instance of the named property of PropertyList, or null when it has none.
        /// </summary>
        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            IValvariaProperty property = PropertyList == null ? null : PropertyList.Find(propertyName);
            return property == null ? null : new VALVARIAPropertyInstance(property);
        }
    }
}
