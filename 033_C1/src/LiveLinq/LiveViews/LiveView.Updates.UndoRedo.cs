/*
 * Keeps a list of change-handler refs and calls each live one with a fixed sender when Trigger
 * runs. Disposing a ref clears its delegate and marks it, so later triggers skip it and Collect
 * may drop it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using C1.LiveLinq.DataStructures;

namespace C1.LiveLinq.LiveViews
{
    internal sealed class WeakChangeEvent<TEventData>
    {
        /// <summary>
        /// The alternative predicate treats disposed refs as collectable, so IsEmpty's Collect can
        /// remove them even though they were never passed to Remove.
        /// </summary>
        private readonly C1.LiveLinq.DataStructures.WeakCollection<ChangeHandlerRef<TEventData>> _handlers = new C1.LiveLinq.DataStructures.WeakCollection<ChangeHandlerRef<TEventData>> {
            AlternativeCollectionPredicate = p => p.Disposed,
        };
        private readonly object _sender;

        public bool IsEmpty
        {
            get {
                // Collect runs first so that refs it drops are not counted.
                this._handlers.Collect();
                return _handlers.Count == 0;
            }
        }

        public WeakChangeEvent(object sender)
        {
            _sender = sender;
        }

        public void Add(ChangeHandlerRef<TEventData> handler)
        {
            _handlers.Add(handler);
        }

        public ChangeHandlerRef<TEventData> Add(ChangeHandler<TEventData> changedHandler)
        {
            var handler = new ChangeHandlerRef<TEventData> {
                Changed = changedHandler,
            };
            this.Add(handler);
            return handler;
        }

        public bool Remove(ChangeHandlerRef<TEventData> handler)
        {
            return _handlers.Remove(handler);
        }

        public void Trigger(TEventData data)
        {
            // This uses Count without Collect, so disposed refs still in the list let execution go
            // on to the trampoline.
            if (_handlers.Count == 0) return;
            Threading.Trampoline.Current.EnsureRunning(() =>{
                // clone list to avoid outer modifications
                foreach (var rec in _handlers.ToArray()) {
                    // Null entries and disposed refs are skipped. The delegate is read once into a
                    // local before the null check.
                    if (rec != null && !rec.Disposed) {
                        var del = rec.Changed;
                        if (del != null) del(_sender, data);
                    }
                }
            });
        }
    }

    internal class ChangeHandlerRef<TEventData> : IDisposable
    {
        public ChangeHandler<TEventData> Changed;
        public bool Disposed;

        public void Dispose()
        {
            Changed = null;
            Disposed = true;
        }
    }
}
