// Stand-in for the host's property instance: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain property instance.
    /// </summary>
    public class VALVARIAPropertyInstance : IValvariaPropertyInstance
    {
        /// <summary>
        /// Creates an instance of the property.
        /// </summary>
        public VALVARIAPropertyInstance(IValvariaProperty property)
        {
            Property = property;
        }

        /// <summary>
        /// The property definition.
        /// </summary>
        public IValvariaProperty Property { get; set; }
    }
}
