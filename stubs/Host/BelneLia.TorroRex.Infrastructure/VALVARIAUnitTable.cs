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
    }
}
