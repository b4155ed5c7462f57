// Stand-in for the host's change notice that carries the old and the new value.
using System.ComponentModel;

namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// A property change with the value before and after it.
    /// </summary>
    public class PropertyChangedWithValueEventArgs : PropertyChangedEventArgs
    {
        /// <summary>
        /// A change of that property from the old to the new value.
        /// </summary>
        public PropertyChangedWithValueEventArgs(string propertyName, object oldValue, object newValue)
            : base(propertyName)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        /// <summary>
        /// The value before the change.
        /// </summary>
        public object OldValue { get; private set; }

        /// <summary>
        /// The value after the change.
        /// </summary>
        public object NewValue { get; private set; }
    }
}
