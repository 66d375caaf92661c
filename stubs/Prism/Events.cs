// Stand-in for Prism's event aggregator (Prism.Events): events looked up by type, publish reaching every subscriber.
using System;
using System.Collections.Generic;

namespace Prism.Events
{
    /// <summary>
    /// Hands out one event object per event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> events = new Dictionary<Type, object>();

        /// <summary>
        /// The first call for a type creates its event; later calls return the same one.
        /// </summary>
        public TEvent GetEvent<TEvent>() where TEvent : new()
        {
            lock (events)
            {
                if (!events.TryGetValue(typeof(TEvent), out object ev))
                {
                    ev = new TEvent();
                    events.Add(typeof(TEvent), ev);
                }
                return (TEvent)ev;
            }
        }
    }

    /// <summary>
    /// Returned by Subscribe; disposing it removes the subscription.
    /// </summary>
    public sealed class SubscriptionToken : IDisposable
    {
        private Action remove;

        internal SubscriptionToken(Action remove)
        {
            this.remove = remove;
        }

        public void Dispose()
        {
            remove?.Invoke();
            remove = null;
        }
    }

    /// <summary>
    /// Holds the handlers of one event. Handlers are kept alive by the event and called on the
    /// publishing thread, in the order they subscribed.
    /// </summary>
    internal sealed class Subscribers<TAction> where TAction : class
    {
        private readonly List<TAction> actions = new List<TAction>();

        public SubscriptionToken Add(TAction action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            lock (actions)
            {
                actions.Add(action);
            }
            return new SubscriptionToken(() =>
            {
                lock (actions)
                {
                    actions.Remove(action);
                }
            });
        }

        /// <summary>
        /// A copy is taken so that a handler may subscribe or unsubscribe while the event runs.
        /// </summary>
        public TAction[] Snapshot()
        {
            lock (actions)
            {
                return actions.ToArray();
            }
        }
    }

    /// <summary>
    /// An event without a payload.
    /// </summary>
    public class PubSubEvent
    {
        private readonly Subscribers<Action> subscribers = new Subscribers<Action>();

        public SubscriptionToken Subscribe(Action action)
        {
            return subscribers.Add(action);
        }

        public void Publish()
        {
            foreach (var action in subscribers.Snapshot())
            {
                action();
            }
        }
    }

    /// <summary>
    /// An event carrying a payload of type T.
    /// </summary>
    public class PubSubEvent<T>
    {
        private readonly Subscribers<Action<T>> subscribers = new Subscribers<Action<T>>();

        public SubscriptionToken Subscribe(Action<T> action)
        {
            return subscribers.Add(action);
        }

        public void Publish(T payload)
        {
            foreach (var action in subscribers.Snapshot())
            {
                action(payload);
            }
        }
    }
}
