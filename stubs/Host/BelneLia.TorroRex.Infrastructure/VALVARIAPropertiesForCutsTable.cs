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
        private readonly VALVARIACutDescriptionList _cuts = new VALVARIACutDescriptionList();
        private readonly VALVARIAPropertyInstanceList _properties = new VALVARIAPropertyInstanceList();
        private readonly Dictionary<IValvariaCutDescription, Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue>> _values = new Dictionary<IValvariaCutDescription, Dictionary<IValvariaPropertyInstance, IValvariaPropertyValue>>();

        /// <summary>
        /// The cuts of the table, in order.
        /// </summary>
        public IValvariaCutDescriptionList Cuts
        {
            get { return _cuts; }
        }

        /// <summary>
        /// The property instances of the table, in order.
        /// </summary>
        public IValvariaPropertyInstanceList Properties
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
                _cuts.Add(cut);
                _properties.Add(property);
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
            foreach (IValvariaPropertyInstance property in _properties.PropertyInstances)
            {
                result.Add(new KeyValuePair<IValvariaPropertyInstance, IValvariaPropertyValue>(property, this[cut, property]));
            }
            return result;
        }

        /// <summary>
        /// Creates the (empty) value of a cut and property instance, adding either to the table
        /// when it lacks them, and returns it.
        /// </summary>
        public IValvariaPropertyValue CreateAt(IValvariaCutDescription cut, IValvariaPropertyInstance property)
        {
            VALVARIAPropertyValue value = new VALVARIAPropertyValue();
            this[cut, property] = value;
            return value;
        }

        /// <summary>
        /// The values of one property instance, a pair per cut; a value not set is null.
        /// </summary>
        public IEnumerable<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> ValuesForProperty(IValvariaPropertyInstance property)
        {
            List<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>> result = new List<KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>>();
            foreach (IValvariaCutDescription cut in _cuts.Cuts)
            {
                result.Add(new KeyValuePair<IValvariaCutDescription, IValvariaPropertyValue>(cut, this[cut, property]));
            }
            return result;
        }

        /// <summary>
        /// Copies every value of the other table (same cut and instance objects, values copied)
        /// into this one, over any value already here.
        /// </summary>
        public void MergeAndOverwrite(IValvariaPropertiesForCutsTable other)
        {
            foreach (IValvariaCutDescription cut in other.Cuts.Cuts)
            {
                foreach (IValvariaPropertyInstance property in other.Properties.PropertyInstances)
                {
                    IValvariaPropertyValue source = other[cut, property];
                    if (source == null)
                    {
                        continue;
                    }
                    IValvariaPropertyValue target = CreateAt(cut, property);
                    target.ValueSI = source.ValueSI;
                    target.VType = source.VType;
                }
            }
        }

        /// <summary>
        /// Removes every cut, property instance and value.
        /// </summary>
        public void Clear()
        {
            _cuts.Clear();
            _properties.Clear();
            _values.Clear();
        }

        /// <summary>
        /// A new table with the same cuts and instances, each value copied.
        /// </summary>
        public IValvariaPropertiesForCutsTable CopyTable()
        {
            VALVARIAPropertiesForCutsTable copy = new VALVARIAPropertiesForCutsTable();
            foreach (IValvariaCutDescription cut in _cuts.Cuts)
            {
                copy._cuts.Add(cut);
            }
            foreach (IValvariaPropertyInstance property in _properties.PropertyInstances)
            {
                copy._properties.Add(property);
            }
            copy.MergeAndOverwrite(this);
            return copy;
        }
    }
}
