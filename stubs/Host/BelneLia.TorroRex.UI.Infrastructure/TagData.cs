// Stand-in for the host's datum of a table model's tag: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// One named value of a tag.
    /// </summary>
    public class TagData
    {
        /// <summary>
        /// The datum's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The name of the value.
        /// </summary>
        public string DataName { get; set; }

        /// <summary>
        /// The value as text.
        /// </summary>
        public string DataValue { get; set; }
    }
}
