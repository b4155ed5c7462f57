// Stand-in for Prism v1's SubscriptionToken: identifies one subscription to an event.
namespace Microsoft.Practices.Composite.Events
{
    /// <summary>
    /// Returned by Subscribe; passing it to Unsubscribe removes that subscription. Two tokens are
    /// equal only when they are the same object.
    /// </summary>
    public sealed class SubscriptionToken
    {
    }
}
