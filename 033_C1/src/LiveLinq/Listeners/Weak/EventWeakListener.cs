/*
 * Lets code listen to one event on many items without the subscription keeping the listener alive.
 * Each factory pairs a handler with an add action and a remove action, and yields a Listener that
 * keeps one Relay per item in a WeakDictionary. StartListening subscribes the relay's handler on
 * the first start and counts the later ones, StopListening unsubscribes when the count falls to
 * zero, and Clear or Dispose unsubscribes every item. A Relay forwards an event only while its
 * listener is alive, not disposed, and its own count is above zero. EventWeakListenerManager
 * gathers the listeners made for one owner, so one Clear detaches them all.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;
using C1.LiveLinq.DataStructures;

namespace C1.LiveLinq.Listeners.Weak
{
    /// <summary>
    /// Listens to one event on each item it is started on. The item's event holds only a relay
    /// that reaches this listener through a weak reference, and the items are held weakly, so
    /// neither keeps the other alive.
    /// </summary>
    internal abstract class EventWeakListener<T> : WeakListener<T>
    {
    }

    /// <summary>
    /// Factories of weak event listeners for the events that LiveLinq listens to.
    /// </summary>
    internal static class EventWeakListener
    {
        internal delegate EventWeakListener<T> Factory<T, TEventArgs>(EventHandler<TEventArgs> handler) where TEventArgs : EventArgs;

        /// <summary>
        /// The relay is wrapped in a PropertyChangedEventHandler because the event has that
        /// delegate type. Wrapping the same relay again for removal yields an equal delegate (same
        /// target and method), so -= takes off what += put on.
        /// </summary>
        public static readonly Factory<INotifyPropertyChanged, PropertyChangedEventArgs> NotifyPropertyChanged =
            handler => new Listener<INotifyPropertyChanged, PropertyChangedEventArgs>(handler,
                (item, relay) => item.PropertyChanged += new PropertyChangedEventHandler(relay),
                (item, relay) => item.PropertyChanged -= new PropertyChangedEventHandler(relay));

        public static readonly Factory<INotifyCollectionChanged, NotifyCollectionChangedEventArgs> CollectionChanged =
            handler => new Listener<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>(handler,
                (item, relay) => item.CollectionChanged += new NotifyCollectionChangedEventHandler(relay),
                (item, relay) => item.CollectionChanged -= new NotifyCollectionChangedEventHandler(relay));

        /// <summary>
        /// XObject.Changed already has the type EventHandler&lt;XObjectChangeEventArgs&gt;, so the
        /// relay is attached without wrapping.
        /// </summary>
        public static readonly Factory<XObject, XObjectChangeEventArgs> XObjectChanged =
            handler => new Listener<XObject, XObjectChangeEventArgs>(handler,
                (item, relay) => item.Changed += relay,
                (item, relay) => item.Changed -= relay);

        /// <summary>
        /// This is a generic method rather than a field because the element type is part of the
        /// event's argument type.
        /// </summary>
        public static EventWeakListener<T> ObservableSourceChanged<T, TElement>(EventHandler<SourceChangeEventArgs<TElement>> handler)
            where T : IObservableSource<TElement>
        {
            return new Listener<T, SourceChangeEventArgs<TElement>>(handler,
                (item, relay) => item.Changed += relay,
                (item, relay) => item.Changed -= relay);
        }

        /// <summary>
        /// The factory of listeners to the given event of T, whose handler type is EventHandler or
        /// EventHandler&lt;TEventArgs&gt;.
        /// </summary>
        public static Factory<T, TEventArgs> Prepare<T, TEventArgs>(EventInfo eventInfo) where TEventArgs : EventArgs
        {
            // Delegate.CreateDelegate rebinds the relay's target and method to the event's own
            // handler type. The remove action builds an equal delegate the same way, so
            // RemoveEventHandler finds the one that was added.
            var handlerType = eventInfo.EventHandlerType;
            return handler => new Listener<T, TEventArgs>(handler,
                (item, relay) => eventInfo.AddEventHandler(item, Delegate.CreateDelegate(handlerType, relay.Target, relay.Method)),
                (item, relay) => eventInfo.RemoveEventHandler(item, Delegate.CreateDelegate(handlerType, relay.Target, relay.Method)));
        }

        private sealed class Listener<T, TEventArgs> : EventWeakListener<T> where TEventArgs : EventArgs
        {
            private readonly EventHandler<TEventArgs> _handler;
            private readonly Action<T, EventHandler<TEventArgs>> _add;
            private readonly Action<T, EventHandler<TEventArgs>> _remove;
            private readonly WeakDictionary<T, Relay> _relays = new WeakDictionary<T, Relay>();

            public Listener(EventHandler<TEventArgs> handler, Action<T, EventHandler<TEventArgs>> add, Action<T, EventHandler<TEventArgs>> remove)
            {
                _handler = handler;
                _add = add;
                _remove = remove;
            }

            /// <summary>
            /// Starts are counted, so an item stays listened to until it is stopped as often.
            /// </summary>
            public override void StartListening(T source)
            {
                CheckDisposed();
                // A null item has no event to subscribe to, so it is ignored; StopListening
                // ignores null as well.
                if (source == null)
                    return;
                Relay relay;
                // A repeated start only raises the count. The item keeps one subscription, and the
                // handler runs once per event however often the item was started.
                if (_relays.TryGetValue(source, out relay))
                {
                    relay.Count++;
                    return;
                }
                relay = new Relay(this);
                _relays.Add(source, relay);
                _add(source, relay.Handler);
            }

            public override void StopListening(T source)
            {
                Relay relay;
                if (source == null || !_relays.TryGetValue(source, out relay))
                    return;
                // Example: for an item started twice, the first stop takes the count from 2 to 1
                // and keeps the subscription. The second takes it to 0, removes the entry and
                // unsubscribes.
                if (--relay.Count > 0)
                    return;
                _relays.Remove(source);
                _remove(source, relay.Handler);
            }

            public override void Clear()
            {
                foreach (var pair in _relays)
                {
                    // Zeroing the count makes the relay drop events from now on. This also covers
                    // entries whose key comes back null, which therefore cannot be unsubscribed.
                    pair.Value.Count = 0;
                    if (pair.Key != null)
                        _remove(pair.Key, pair.Value.Handler);
                }
                _relays.Clear();
            }

            protected override void Dispose(bool disposing)
            {
                // Other objects are touched only on explicit disposal, not on the finalizer path.
                if (disposing)
                    Clear();
                base.Dispose(disposing);
            }

            private sealed class Relay
            {
                /// <summary>
                /// The item's event list holds the relay, and this weak reference keeps the relay
                /// from holding its listener alive.
                /// </summary>
                private readonly WeakReference _owner;
                public readonly EventHandler<TEventArgs> Handler;
                public int Count = 1;

                public Relay(Listener<T, TEventArgs> owner)
                {
                    _owner = new WeakReference(owner);
                    // The handler is made once and used for both add and remove, so removal sees
                    // the same delegate that was added.
                    Handler = OnEvent;
                }

                private void OnEvent(object sender, TEventArgs e)
                {
                    var owner = (Listener<T, TEventArgs>)_owner.Target;
                    // A collected or disposed listener no longer hears the item.
                    if (owner != null && !owner.IsDisposed && Count > 0)
                        owner._handler(sender, e);
                }
            }
        }
    }

    /// <summary>
    /// Holds the weak listeners that one owner subscribed, so that Clear ends them all.
    /// </summary>
    internal class EventWeakListenerManager
    {
        private readonly System.Collections.Generic.List<IListener> _listeners = new System.Collections.Generic.List<IListener>();

        public void OnCollectionChanged(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler)
        {
            // Every call makes a new listener, so two calls for one source give two subscriptions,
            // and the handler then runs twice per event.
            Listen(EventWeakListener.CollectionChanged(handler), source);
        }

        public void OnXObjectChanged(XObject source, EventHandler<XObjectChangeEventArgs> handler)
        {
            Listen(EventWeakListener.XObjectChanged(handler), source);
        }

        private void Listen<T>(EventWeakListener<T> listener, T source)
        {
            listener.StartListening(source);
            _listeners.Add(listener);
        }

        public void Clear()
        {
            // Clearing a listener unsubscribes all of its items. The listeners are then dropped
            // from the list, not disposed.
            foreach (var listener in _listeners)
                listener.Clear();
            _listeners.Clear();
        }
    }

    /// <summary>
    /// The one value of an event that carries no data.
    /// </summary>
    internal struct Unit
    {
    }
}
