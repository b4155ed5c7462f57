// Stand-in for the host's unit dimension: a plain named list of units, the first one SI.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain unit dimension.
    /// </summary>
    public class VALVARIAUnitDimension : IValvariaUnitDimension
    {
        private readonly List<IValvariaUnitValue> _values;

        /// <summary>
        /// Creates a dimension with its units, the SI unit first.
        /// </summary>
        public VALVARIAUnitDimension(string name, params IValvariaUnitValue[] values)
        {
            Name = name;
            _values = new List<IValvariaUnitValue>(values);
        }

        /// <summary>
        /// The dimension's name, such as Temperature.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The units of the dimension, the SI unit first.
        /// </summary>
        public IEnumerable<IValvariaUnitValue> Values
        {
            get { return _values; }
        }

        /// <summary>
        /// The unit of that name (case-insensitive), or null.
        /// </summary>
        public IValvariaUnitValue FindValue(string name)
        {
            return _values.FirstOrDefault(v => string.Equals(v.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
