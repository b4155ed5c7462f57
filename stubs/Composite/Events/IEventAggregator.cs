// Stand-in for Prism v1's IEventAggregator: hands out one shared instance of each event type.
namespace Microsoft.Practices.Composite.Events
{
    /// <summary>
    /// Gives access to events by type, so publishers and subscribers need not know each other.
    /// </summary>
    public interface IEventAggregator
    {
        /// <summary>
        /// Returns the single instance of <typeparamref name="TEvent"/>, creating it on first use.
        /// </summary>
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }
}
