// Stand-in for the host's list of the property instances of a table: a plain list. The host
// takes a new instance's definition from its property list; this stand-in gives it a bare
// definition of that name (no unit dimension or parameter type but those VALVARIAProperty knows
// by name).
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain list of property instances.
    /// </summary>
    public class VALVARIAPropertyInstanceList : IValvariaPropertyInstanceList
    {
        private readonly List<IValvariaPropertyInstance> _instances = new List<IValvariaPropertyInstance>();

        /// <summary>
        /// The property instances, in order.
        /// </summary>
        public IEnumerable<IValvariaPropertyInstance> PropertyInstances
        {
            get { return _instances; }
        }

        /// <summary>
        /// The number of property instances.
        /// </summary>
        public int Length
        {
            get { return _instances.Count; }
        }

        /// <summary>
        /// The property instance at that position.
        /// </summary>
        public IValvariaPropertyInstance this[int index]
        {
            get { return _instances[index]; }
        }

        /// <summary>
        /// Adds a new instance of the named property at the end and returns it.
        /// </summary>
        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName)
        {
            VALVARIAPropertyInstance instance = new VALVARIAPropertyInstance(new VALVARIAProperty(propertyName));
            _instances.Add(instance);
            return instance;
        }

        /// <summary>
        /// The instances of the property of that name (case-insensitive), in order.
        /// </summary>
        public IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName)
        {
            return _instances.FindAll(i => i.Property != null && string.Equals(i.Property.Name, propertyName, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Adds the instance at the end unless the list holds it already.
        /// </summary>
        public void Add(IValvariaPropertyInstance instance)
        {
            if (!_instances.Contains(instance))
            {
                _instances.Add(instance);
            }
        }

        /// <summary>
        /// Removes every property instance.
        /// </summary>
        public void Clear()
        {
            _instances.Clear();
        }

        /// <summary>
        /// Removes the instance from the list.
        /// </summary>
        public void Remove(IValvariaPropertyInstance instance)
        {
            _instances.Remove(instance);
        }

        /// <summary>
        /// Creates an instance of the named property with the method (a bare definition, as
        /// CreatePropertyInstance(string)), and adds it.
        /// </summary>
        public IValvariaPropertyInstance CreatePropertyInstance(string propertyName, string method)
        {
            IValvariaPropertyInstance instance = CreatePropertyInstance(propertyName);
            instance.Method = method;
            return instance;
        }

        /// <summary>
        /// Removes the instance at the index.
        /// </summary>
        public void RemovePropertyInstanceAt(int index)
        {
            _instances.RemoveAt(index);
        }

        /// <summary>
        /// Removes the instance.
        /// </summary>
        public void RemovePropertyInstance(IValvariaPropertyInstance instance)
        {
            _instances.Remove(instance);
        }

        /// <summary>
        /// The index of the instance with that uuid, or -1.
        /// </summary>
        public int PropertyInstanceIndexForUUID(System.Guid uuid)
        {
            return _instances.FindIndex(i => i.uuid == uuid);
        }

        /// <summary>
        /// The index of the instance, or -1.
        /// </summary>
        public int IndexOf(IValvariaPropertyInstance instance)
        {
            return _instances.IndexOf(instance);
        }
    }
}
