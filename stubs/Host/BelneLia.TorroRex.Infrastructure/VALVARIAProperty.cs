// Stand-in for the host's property definition: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain property definition.
    /// </summary>
    public class VALVARIAProperty : IValvariaProperty
    {
        /// <summary>
        /// Creates a property with the given name.
        /// </summary>
        public VALVARIAProperty(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The property's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The property's output format, such as "0.00".
        /// </summary>
        public string OutputFormat { get; set; }
    }
}
