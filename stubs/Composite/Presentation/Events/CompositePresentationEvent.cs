// Stand-in for Prism v1's CompositePresentationEvent<TPayload>: the base class of the host's events.
// Subscribers are kept in subscription order; Publish calls each one still subscribed whose filter
// passes, on the thread its ThreadOption names.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    /// <summary>
    /// An event carrying a payload of type <typeparamref name="TPayload"/>, got from an
    /// <see cref="IEventAggregator"/>.
    /// </summary>
    public class CompositePresentationEvent<TPayload> : EventBase
    {
        #region Fields

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        #endregion

        #region Subscribe

        /// <summary>
        /// Subscribes <paramref name="action"/> on the publisher's thread.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        /// <summary>
        /// Subscribes <paramref name="action"/> on the thread <paramref name="threadOption"/> names.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            return Subscribe(action, threadOption, false, null);
        }

        /// <summary>
        /// Subscribes <paramref name="action"/> on the publisher's thread.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Subscribes <paramref name="action"/> on the thread <paramref name="threadOption"/> names.
        /// </summary>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
        {
            return Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);
        }

        /// <summary>
        /// Subscribes <paramref name="action"/>, called on the thread <paramref name="threadOption"/>
        /// names for each published payload that <paramref name="filter"/> (when given) accepts.
        /// </summary>
        /// <remarks>
        /// A weak subscription (<paramref name="keepSubscriberReferenceAlive"/> false) is kept here
        /// simply as a strong reference: the subscriber stays reachable until it unsubscribes.
        /// </remarks>
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            Subscription subscription = new Subscription(action, threadOption, filter, SynchronizationContext.Current);
            lock (_subscriptions)
            {
                _subscriptions.Add(subscription);
            }
            return subscription.Token;
        }

        #endregion

        #region Unsubscribe and Contains

        /// <summary>
        /// Removes the subscription that <paramref name="token"/> identifies, if it is still there.
        /// </summary>
        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Token == token);
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Removes the first subscription made with <paramref name="subscriber"/> (an equal
        /// delegate: same method on the same target), if there is one.
        /// </summary>
        public void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                int index = _subscriptions.FindIndex(s => s.Action.Equals(subscriber));
                RemoveAt(index);
            }
        }

        /// <summary>
        /// Whether the subscription that <paramref name="token"/> identifies is still there.
        /// </summary>
        public bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Exists(s => s.Token == token);
            }
        }

        /// <summary>
        /// Whether a subscription made with <paramref name="subscriber"/> is still there.
        /// </summary>
        public bool Contains(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
            {
                return _subscriptions.Exists(s => s.Action.Equals(subscriber));
            }
        }

        #endregion

        #region Publish

        /// <summary>
        /// Calls every subscriber, in subscription order, whose filter accepts
        /// <paramref name="payload"/>. One that unsubscribes before its turn is not called.
        /// </summary>
        public void Publish(TPayload payload)
        {
            Subscription[] snapshot;
            lock (_subscriptions)
            {
                snapshot = _subscriptions.ToArray();
            }

            foreach (Subscription subscription in snapshot)
            {
                if (!subscription.IsSubscribed)
                {
                    continue;
                }
                if (subscription.Filter != null && !subscription.Filter(payload))
                {
                    continue;
                }
                Deliver(subscription, payload);
            }
        }

        #endregion

        #region Private

        private void RemoveAt(int index)
        {
            if (index >= 0)
            {
                _subscriptions[index].IsSubscribed = false;
                _subscriptions.RemoveAt(index);
            }
        }

        private static void Deliver(Subscription subscription, TPayload payload)
        {
            switch (subscription.ThreadOption)
            {
                case ThreadOption.UIThread:
                    if (subscription.Context != null)
                    {
                        subscription.Context.Post(_ => subscription.Invoke(payload), null);
                    }
                    else
                    {
                        subscription.Invoke(payload);
                    }
                    break;
                case ThreadOption.BackgroundThread:
                    Task.Run(() => subscription.Invoke(payload));
                    break;
                default:
                    subscription.Invoke(payload);
                    break;
            }
        }

        /// <summary>
        /// One subscriber with its options.
        /// </summary>
        private sealed class Subscription
        {
            private volatile bool _isSubscribed = true;

            /// <summary>
            /// Keeps the subscriber's delegate and options.
            /// </summary>
            public Subscription(Action<TPayload> action, ThreadOption threadOption, Predicate<TPayload> filter, SynchronizationContext context)
            {
                Token = new SubscriptionToken();
                Action = action;
                ThreadOption = threadOption;
                Filter = filter;
                Context = context;
            }

            /// <summary>
            /// The token handed back by Subscribe.
            /// </summary>
            public SubscriptionToken Token { get; }

            /// <summary>
            /// The subscriber.
            /// </summary>
            public Action<TPayload> Action { get; }

            /// <summary>
            /// Where the subscriber is called.
            /// </summary>
            public ThreadOption ThreadOption { get; }

            /// <summary>
            /// The payload filter, or null for none.
            /// </summary>
            public Predicate<TPayload> Filter { get; }

            /// <summary>
            /// The SynchronizationContext current at subscription, or null.
            /// </summary>
            public SynchronizationContext Context { get; }

            /// <summary>
            /// False once unsubscribed; a delivery already queued is then skipped.
            /// </summary>
            public bool IsSubscribed
            {
                get { return _isSubscribed; }
                set { _isSubscribed = value; }
            }

            /// <summary>
            /// Calls the subscriber unless it has unsubscribed in the meantime.
            /// </summary>
            public void Invoke(TPayload payload)
            {
                if (_isSubscribed)
                {
                    Action(payload);
                }
            }
        }

        #endregion
    }
}
