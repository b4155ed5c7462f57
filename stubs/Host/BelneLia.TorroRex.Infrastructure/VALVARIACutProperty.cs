// Stand-in for the host's cut property: a plain holder of what callers set and read.
namespace BelneLia.TorroRex.Infrastructure
{
    /// <summary>
    /// A plain cut property.
    /// </summary>
    public class VALVARIACutProperty : IValvariaCutProperty
    {
        /// <summary>
        /// The text describing the cut property.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Which kind of item the column shows.
        /// </summary>
        public ValvariaDescriptionItemType DescriptionItem { get; set; } = ValvariaDescriptionItemType.Property;

        /// <summary>
        /// The property instance.
        /// </summary>
        public IValvariaPropertyInstance Property { get; set; }

        /// <summary>
        /// True when the property is taken over the whole crude.
        /// </summary>
        public bool WholeCrude { get; set; }

        /// <summary>
        /// The cut's name.
        /// </summary>
        public string CutName { get; set; }

        /// <summary>
        /// The cut's lower bound as text.
        /// </summary>
        public string LowerBound { get; set; }

        /// <summary>
        /// The cut's upper bound as text.
        /// </summary>
        public string UpperBound { get; set; }
    }
}
