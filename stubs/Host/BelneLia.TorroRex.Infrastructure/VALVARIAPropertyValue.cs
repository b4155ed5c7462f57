// Stand-in for the host's property value: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain property value.
    /// </summary>
    public class VALVARIAPropertyValue : IValvariaPropertyValue
    {
        /// <summary>
        /// Creates a value.
        /// </summary>
        public VALVARIAPropertyValue(double value)
        {
            ValueInCurrentUnits = value;
        }

        /// <summary>
        /// The value in the property's current unit.
        /// </summary>
        public double ValueInCurrentUnits { get; set; }
    }
}
