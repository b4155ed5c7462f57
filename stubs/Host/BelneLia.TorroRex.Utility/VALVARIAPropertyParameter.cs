// Stand-in for the host's property parameter: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// A property's name with the unit it is shown in.
    /// </summary>
    public class VALVARIAPropertyParameter
    {
        /// <summary>
        /// The property's name.
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// The unit the value is shown in.
        /// </summary>
        public string UnitValue { get; set; }
    }
}
