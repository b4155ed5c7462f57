// Stand-in for Prism v1's EventBase: the common base of the events an IEventAggregator hands out.
namespace Microsoft.Practices.Composite.Events
{
    /// <summary>
    /// Base class of every event kept by an <see cref="IEventAggregator"/>; the subscriptions
    /// themselves live in the typed event, CompositePresentationEvent&lt;TPayload&gt;.
    /// </summary>
    public abstract class EventBase
    {
    }
}
