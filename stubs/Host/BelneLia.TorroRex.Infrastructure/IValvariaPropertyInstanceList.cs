// Stand-in for the host's list of the property instances of a table: the members the module
// calls.
using System.Collections.Generic;

namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// The property instances of a table, in order.
    /// </summary>
    public interface IValvariaPropertyInstanceList
    {
        /// <summary>
        /// The property instances, in order.
        /// </summary>
        IEnumerable<IValvariaPropertyInstance> PropertyInstances { get; }

        /// <summary>
        /// The number of property instances.
        /// </summary>
        int Length { get; }

        /// <summary>
        /// The property instance at that position.
        /// </summary>
        IValvariaPropertyInstance this[int index] { get; }

        /// <summary>
        /// Adds a new instance of the named property at the end and returns it.
        /// </summary>
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName);

        /// <summary>
        /// The instances of the property of that name, in order.
        /// </summary>
        IEnumerable<IValvariaPropertyInstance> PropertyInstancesForProperty(string propertyName);

        /// <summary>
        /// Removes the instance from the list.
        /// </summary>
        void Remove(IValvariaPropertyInstance instance);

        /// <summary>
        /// Creates an instance of the named property measured with the method, and adds it.
        /// </summary>
        IValvariaPropertyInstance CreatePropertyInstance(string propertyName, string method);

        /// <summary>
        /// Removes the instance at the index.
        /// </summary>
        void RemovePropertyInstanceAt(int index);

        /// <summary>
        /// Removes the instance.
        /// </summary>
        void RemovePropertyInstance(IValvariaPropertyInstance instance);

        /// <summary>
        /// The index of the instance with that uuid, or -1.
        /// </summary>
        int PropertyInstanceIndexForUUID(System.Guid uuid);

        /// <summary>
        /// The index of the instance, or -1.
        /// </summary>
        int IndexOf(IValvariaPropertyInstance instance);
    }
}
