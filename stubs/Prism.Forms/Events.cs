// Stands in for Prism.Events (Prism): the event aggregator and its PubSubEvent / PubSubEvent<T> events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The handler runs on the thread that publishes.</summary>
        PublisherThread,
        /// <summary>The handler runs through Device.BeginInvokeOnMainThread.</summary>
        UIThread
    }

    public interface IEventAggregator
    {
        TEvent GetEvent<TEvent>() where TEvent : EventBase, new();
    }

    /// <summary>One instance of each event type.</summary>
    internal class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEvent GetEvent<TEvent>() where TEvent : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEvent), out var found))
                    _events[typeof(TEvent)] = found = new TEvent();
                return (TEvent)found;
            }
        }
    }

    /// <summary>
    /// Keeps its subscribers weakly, as Prism does: a handler on an object that has been collected is dropped
    /// (handlers on static methods and on lambdas that capture nothing stay).
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        internal void Add(Delegate handler, ThreadOption threadOption)
        {
            lock (_subscriptions)
                _subscriptions.Add(new Subscription(handler, threadOption));
        }

        internal void Remove(Delegate handler)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Matches(handler));
        }

        /// <summary>Runs each live handler, through the given call, on the thread its subscription asked for.</summary>
        internal void Run<THandler>(Action<THandler> call) where THandler : Delegate
        {
            List<(Delegate Handler, ThreadOption ThreadOption)> live;
            lock (_subscriptions)
            {
                live = _subscriptions.Select(s => (s.Handler(), s.ThreadOption)).ToList();
                _subscriptions.RemoveAll(s => s.Target != null && !s.Target.IsAlive);
            }

            foreach (var (handler, threadOption) in live.Where(l => l.Handler != null))
            {
                if (threadOption == ThreadOption.UIThread)
                    Device.BeginInvokeOnMainThread(() => call((THandler)handler));
                else
                    call((THandler)handler);
            }
        }

        private class Subscription
        {
            private readonly Type _type;
            private readonly MethodInfo _method;

            public Subscription(Delegate handler, ThreadOption threadOption)
            {
                _type = handler.GetType();
                _method = handler.Method;
                Target = handler.Target == null ? null : new WeakReference(handler.Target);
                ThreadOption = threadOption;
            }

            public WeakReference Target { get; }

            public bool Matches(Delegate handler) => _method == handler.Method && Target?.Target == handler.Target;

            public ThreadOption ThreadOption { get; }

            /// <summary>The handler again, or null once its object has been collected.</summary>
            public Delegate Handler()
            {
                if (Target == null) return Delegate.CreateDelegate(_type, _method);
                var target = Target.Target;
                return target == null ? null : Delegate.CreateDelegate(_type, target, _method);
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public void Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            Add(action, threadOption);
        }

        public void Publish()
        {
            Run<Action>(handler => handler());
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            Add(action, threadOption);
        }

        public void Unsubscribe(Action<TPayload> subscriber) => Remove(subscriber);

        public void Publish(TPayload payload)
        {
            Run<Action<TPayload>>(handler => handler(payload));
        }
    }
}
