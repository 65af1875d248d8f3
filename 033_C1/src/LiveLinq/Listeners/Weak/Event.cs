/*
 * Provides a simple event whose subscribers are held as Subscription objects in a WeakCollection.
 * Subscribe returns the subscription as an IDisposable that removes it again. Trigger calls every
 * handler that has not been disposed. The non-generic Event adapts parameterless handlers by using
 * Unit as the payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Listeners.Weak
{
    class Event<T>
    {
        private class Subscription : IDisposable
        {
            public readonly Action<T> Handler;
            public bool IsDisposed;

            Event<T> _owner;

            public Subscription(Event<T> owner, Action<T> handler)
            {
                _owner = owner;
                Handler = handler;
            }

            public void Dispose()
            {
                // Disposing more than once does no harm: only the first call removes the
                // subscription.
                if (IsDisposed)
                    return;

                _owner._subscriptions.Remove(this);
                IsDisposed = true;
            }
        }

        private C1.LiveLinq.DataStructures.WeakCollection<Subscription> _subscriptions = null;

        [DoNotObfuscate, DoNotPrune]
        public IDisposable Subscribe(Action<T> handler)
        {
            var subscription = new Subscription(this, handler);

            // The collection is created on the first Subscribe; until then Trigger returns at
            // once.
            if (_subscriptions == null)
                _subscriptions = new C1.LiveLinq.DataStructures.WeakCollection<Subscription>();

            _subscriptions.Add(subscription);

            return subscription;
        }

        public void Trigger(T data)
        {
            if (_subscriptions == null)
                return; 

            // Looping over a copy lets handlers subscribe or dispose while Trigger runs. The
            // IsDisposed check skips subscriptions that an earlier handler disposed in the same
            // pass.
            foreach (var subscription in _subscriptions.ToList())
                if(!subscription.IsDisposed)
                    subscription.Handler(data);
        }
    }

    [DoNotPruneType, DoNotObfuscateType]
    class Event : Event<Unit> 
    { 
      public IDisposable Subscribe(Action handler)
      {
          return Subscribe(_ => handler());
      }
      public void Trigger()
      {
          Trigger(default(Unit));
      } 
    }
}
