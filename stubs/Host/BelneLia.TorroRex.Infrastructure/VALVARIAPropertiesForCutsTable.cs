// Stand-in for the host's table of property values by cut: a plain holder of what callers set
// and read.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain table of property values by cut and property instance.
    /// </summary>
    public class VALVARIAPropertiesForCutsTable : IValvariaPropertiesForCutsTable
    {
        private readonly List<IValvariaCutDescription> _cuts = new List<IValvariaCutDescription>();
        private readonly List<IValvariaPropertyInstance> _properties = new List<IValvariaPropertyInstance>();
        private readonly Dictionary<IValvariaCutDescription, Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue>> _values = new Dictionary<IValvariaCutDescription, Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue>>();

        /// <summary>
        /// The cuts of the table, in order.
        /// </summary>
        public IList<IValvariaCutDescription> Cuts
        {
            get { return _cuts; }
        }

        /// <summary>
        /// The property instances of the table, in order.
        /// </summary>
        public IList<IValvariaPropertyInstance> Properties
        {
            get { return _properties; }
        }

        /// <summary>
        /// The value of a cut and property instance, null when not set.
        /// </summary>
        public IValvariaPropertyValue this[IValvariaCutDescription cut, IValvariaPropertyInstance property]
        {
            get
            {
                Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue> row;
                IValvariaPropertyValue value;
                if (cut != null && _values.TryGetValue(cut, out row) && row.TryGetValue(property, out value))
                {
                    return value;
                }
                return null;
            }
            set
            {
                if (!_cuts.Contains(cut))
                {
                    _cuts.Add(cut);
                }
                if (!_properties.Contains(property))
                {
                    _properties.Add(property);
                }
                Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue> row;
                if (!_values.TryGetValue(cut, out row))
                {
                    row = new Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue>();
                    _values.Add(cut, row);
                }
                row[property] = value;
            }
        }

        /// <summary>
        /// The values of one cut, a pair per property instance; a value not set is null.
        /// </summary>
        public IEnumerable<KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>> ValuesForCut(IValvariaCutDescription cut)
        {
            List<KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>> result = new List<KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>>();
            foreach (IValvariaPropertyInstance property in _properties)
            {
                result.Add(new KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>(property, this[cut, property]));
            }
            return result;
        }
    }
}
