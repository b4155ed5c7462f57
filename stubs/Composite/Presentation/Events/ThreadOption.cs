// Stand-in for Prism v1's ThreadOption: where a subscriber of an event is called.
namespace Microsoft.Practices.Composite.Presentation.Events
{
    /// <summary>
    /// The thread on which a subscriber receives a published event.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>
        /// Called directly on the thread that publishes.
        /// </summary>
        PublisherThread,

        /// <summary>
        /// Posted to the SynchronizationContext current when subscribing (the UI thread's);
        /// called directly when there was none.
        /// </summary>
        UIThread,

        /// <summary>
        /// Called on a thread-pool thread.
        /// </summary>
        BackgroundThread
    }
}
