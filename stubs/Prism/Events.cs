// Stand-in for Prism (not served here): EventAggregator, PubSubEvent, PubSubEvent<T>, ThreadOption, SubscriptionToken (Prism.Events).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace Prism.Events
{
    /// <summary>
    /// EventAggregator keeps one event object per event type, created on the first GetEvent, and
    /// each event keeps its own subscription list. Publish drops subscribers whose weakly held
    /// target was collected, copies the list under the lock and invokes the rest outside it, so a
    /// handler can change subscriptions during Publish without affecting that round. Unlike Prism,
    /// PubSubEvent here has no Contains overload taking the subscriber delegate.
    /// </summary>
    public enum ThreadOption { PublisherThread, UIThread, BackgroundThread }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                    _events[typeof(TEventType)] = existing = new TEventType();
                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Unlike Prism's token, which is IDisposable and unsubscribes on Dispose, this one only
    /// carries a random Guid for equality, so a subscription ends only through Unsubscribe.
    /// </summary>
    public sealed class SubscriptionToken : IEquatable<SubscriptionToken>
    {
        private readonly Guid _token = Guid.NewGuid();
        public bool Equals(SubscriptionToken other) => other != null && _token == other._token;
        public override bool Equals(object obj) => Equals(obj as SubscriptionToken);
        public override int GetHashCode() => _token.GetHashCode();
    }

    // Holds the subscriber's delegate strongly, or only weakly (keepSubscriberReferenceAlive: false) as Prism does.
    internal class DelegateReference
    {
        private readonly Delegate _delegate;
        private readonly WeakReference _target;
        private readonly MethodInfo _method;
        private readonly Type _type;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || @delegate.Target == null) _delegate = @delegate;
            else { _target = new WeakReference(@delegate.Target); _method = @delegate.GetMethodInfo(); _type = @delegate.GetType(); }
        }

        public Delegate Target
        {
            get
            {
                if (_delegate != null) return _delegate;
                var target = _target.Target;
                return target == null ? null : _method.CreateDelegate(_type, target);
            }
        }

        public bool TargetEquals(Delegate other) => _delegate != null ? _delegate.Equals(other)
            : _target.Target == other.Target && _method.Equals(other.GetMethodInfo());
    }

    internal class Subscription
    {
        public SubscriptionToken Token = new SubscriptionToken();
        public DelegateReference Action;
        public DelegateReference Filter;
        public ThreadOption ThreadOption;
    }

    public abstract class EventBase
    {
        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        internal SubscriptionToken InternalSubscribe(Delegate action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Delegate filter)
        {
            var subscription = new Subscription
            {
                Action = new DelegateReference(action ?? throw new ArgumentNullException(nameof(action)), keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption
            };
            lock (_subscriptions) _subscriptions.Add(subscription);
            return subscription.Token;
        }

        internal void InternalPublish(object[] arguments)
        {
            List<Subscription> current;
            lock (_subscriptions)
            {
                _subscriptions.RemoveAll(s => s.Action.Target == null || (s.Filter != null && s.Filter.Target == null));
                current = _subscriptions.ToList();
            }
            foreach (var subscription in current)
            {
                var action = subscription.Action.Target;
                var filter = subscription.Filter?.Target;
                if (action == null || (subscription.Filter != null && filter == null)) continue;
                // The filter runs through DynamicInvoke, so an exception it throws reaches the
                // publisher wrapped in TargetInvocationException. This differs from the action
                // below and from Prism, which calls the predicate directly.
                if (filter != null && !(bool)filter.DynamicInvoke(arguments)) continue;
                Action invoke = () =>
                {
                    try { action.DynamicInvoke(arguments); }
                    catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                };
                switch (subscription.ThreadOption)
                {
                    case ThreadOption.UIThread: Xamarin.Forms.Device.BeginInvokeOnMainThread(invoke); break;
                    case ThreadOption.BackgroundThread: Task.Run(invoke); break;
                    default: invoke(); break;
                }
            }
        }

        internal void InternalUnsubscribe(Delegate action)
        {
            lock (_subscriptions)
            {
                var subscription = _subscriptions.FirstOrDefault(s => s.Action.TargetEquals(action));
                if (subscription != null) _subscriptions.Remove(subscription);
            }
        }

        public virtual void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions) _subscriptions.RemoveAll(s => s.Token.Equals(token));
        }

        public virtual bool Contains(SubscriptionToken token)
        {
            lock (_subscriptions) return _subscriptions.Any(s => s.Token.Equals(token));
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public virtual SubscriptionToken Subscribe(Action action, ThreadOption threadOption, bool keepSubscriberReferenceAlive)
            => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual void Publish() => InternalPublish(new object[0]);

        public virtual void Unsubscribe(Action subscriber) => InternalUnsubscribe(subscriber);
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action) => Subscribe(action, ThreadOption.PublisherThread);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption) => Subscribe(action, threadOption, false);

        public SubscriptionToken Subscribe(Action<TPayload> action, bool keepSubscriberReferenceAlive) => Subscribe(action, ThreadOption.PublisherThread, keepSubscriberReferenceAlive);

        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive) => Subscribe(action, threadOption, keepSubscriberReferenceAlive, null);

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
            => InternalSubscribe(action, threadOption, keepSubscriberReferenceAlive, filter);

        public virtual void Publish(TPayload payload) => InternalPublish(new object[] { payload });

        public virtual void Unsubscribe(Action<TPayload> subscriber) => InternalUnsubscribe(subscriber);
    }
}
