namespace BelneLia.TorroRex.BasicScreens
{
    /// <summary>
    /// Wraps a value as a list item. The item shows, and converts to text as, its value, so that
    /// a combo box item can be read back with ToString().
    /// </summary>
    public class ObjectWrapper
    {
        /// <summary>
        /// Wraps the value.
        /// </summary>
        public ObjectWrapper(object value)
        {
            Value = value;
        }

        /// <summary>
        /// The wrapped value.
        /// </summary>
        public object Value { get; private set; }

        /// <summary>
        /// The value's text; empty for a null value.
        /// </summary>
        public override string ToString()
        {
            return Value == null ? string.Empty : Value.ToString();
        }
    }
}
