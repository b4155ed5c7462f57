// Stand-in for the host's unit table: the dimensions it is given, and their first units as the
// SI set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain unit table.
    /// </summary>
    public class VALVARIAUnitTable : IValvariaUnitTable, IValvariaUnitSet
    {
        private readonly List<IValvariaUnitDimension> _dimensions;

        /// <summary>
        /// Creates a table of the given dimensions, each with its SI unit first.
        /// </summary>
        public VALVARIAUnitTable(params IValvariaUnitDimension[] dimensions)
        {
            _dimensions = new List<IValvariaUnitDimension>(dimensions);
        }

        /// <summary>
        /// The dimension of that name (case-insensitive), or null.
        /// </summary>
        public IValvariaUnitDimension FindDimension(string name)
        {
            return _dimensions.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The set of SI units: each dimension's first unit.
        /// </summary>
        public IValvariaUnitSet SISet
        {
            get { return this; }
        }

        /// <summary>
        /// The SI unit of the named dimension, or null.
        /// </summary>
        public IValvariaUnitValue GetUnitValueForDimension(string dimensionName)
        {
            IValvariaUnitDimension dimension = FindDimension(dimensionName);
            return dimension == null ? null : dimension.Values.FirstOrDefault();
        }

        private readonly Dictionary<string, IValvariaUnitSet> _unitSets = new Dictionary<string, IValvariaUnitSet>();

        /// <summary>
        /// Makes <paramref name="unitSet"/> findable under <paramref name="name"/>.
        /// </summary>
        public void AddUnitSet(string name, IValvariaUnitSet unitSet)
        {
            _unitSets[name] = unitSet;
        }

        /// <summary>
        /// The unit set added under that name; "SI" gives the table's SI set; null otherwise.
        /// </summary>
        public IValvariaUnitSet FindUnitSet(string name)
        {
            IValvariaUnitSet unitSet;
            if (name != null && _unitSets.TryGetValue(name, out unitSet))
            {
                return unitSet;
            }
            return string.Equals(name, "SI") ? SISet : null;
        }
    }
}
