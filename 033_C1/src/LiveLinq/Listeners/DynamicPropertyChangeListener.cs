/*
 * Chooses a listener at run time from each item's actual type. It creates one through
 * PropertyChangeListener.CreateDefault the first time a type is seen and reuses it afterwards.
 * Events from these per-type listeners are raised again from this listener.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Utilities;

namespace C1.LiveLinq.Listeners
{
    class DynamicPropertyChangeListener<T> : PropertyChangeListener<T>
    {
        private Dictionary<Type, PropertyChangeListener<object>> _listeners = new Dictionary<Type,PropertyChangeListener<object>>();

        private PropertyChangeListener<object> GetListener(Type itemType)
        {
            PropertyChangeListener<object> listener;
            if (!_listeners.TryGetValue(itemType, out listener))
            {
                // The per-type listener is created with allowDynamic set to false; the handler
                // below is attached only once, when the listener is first cached.
                listener = PropertyChangeListener.CreateDefault(itemType, allowDynamic: false);
                _listeners[itemType]= listener;

                listener.PropertyChanged += (s, e) => OnPropertyChanged(GetSource(s), e); 
            }

            return listener;
        }

        private object GetSource(object item, bool remove = false)
        {
            var view = item;

            return view; 
        }

        public override void StartListening(T item)
        {
            // Null items have no type to dispatch on, so they are ignored here and in
            // StopListening.
            if (item == null)
                return;

            var source = item;

            GetListener(source.GetType()) .StartListening(source);
        }

        public override void StopListening(T item)
        {
            if (item == null)
                return;

            var source = GetSource(item, true);
            GetListener(source.GetType()).StopListening(source);
        }

        public override void Clear()
        {
            // Clears each cached per-type listener but leaves it in the dictionary for reuse.
            foreach (PropertyChangeListener<object> listener in _listeners.Values)
                listener.Clear();
        }

        public override IEnumerable<string> GetListeningProperties()
        {
            // Reports no property names; the per-type listeners' properties are not included.
            return Enumerable.Empty<string>();
        }
    }
}
