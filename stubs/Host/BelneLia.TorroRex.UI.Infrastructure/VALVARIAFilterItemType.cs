// Stand-in for the host's kinds of item a picker filters.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The kind of item a picker filters.
    /// </summary>
    public enum VALVARIAFilterItemType
    {
        /// <summary>A group of items.</summary>
        Group,
        /// <summary>An item.</summary>
        Item
    }
}
