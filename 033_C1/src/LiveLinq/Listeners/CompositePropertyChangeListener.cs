/*
 * Combines several listeners into one: each call is forwarded to all of them in order, and their
 * events are merged into this listener's PropertyChanged. Each named property belongs to the first
 * listener that reports it, so the same name from later listeners is filtered out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Utilities;

namespace C1.LiveLinq.Listeners
{
    internal class CompositePropertyChangeListener<T> : PropertyChangeListener<T>
    {
        private readonly PropertyChangeListener<T>[] _listeners;

        public CompositePropertyChangeListener(params PropertyChangeListener<T>[] listeners)
        {
            Argument.NotNull(listeners, "listeners");
            
            _listeners = new PropertyChangeListener<T>[listeners.Length];
            listeners.CopyTo(_listeners, 0);

            _listeningProperties = new HashSet<string>[listeners.Length];
            for (int i = 0; i < listeners.Length; i++)
                _listeningProperties[i] = new HashSet<string>(listeners[i].GetListeningProperties().Where(p => !Enumerable.Range(0, i).Any(j => _listeningProperties[j].Contains(p))));
            
            for (int i = 0; i < listeners.Length; i++)
            {
                // Copies i so that each handler captures its own index instead of the shared loop
                // variable.
                int index = i;
                // A null property name always passes. A named one passes only if this listener
                // owns it, so in the example above the second listener's Item events are dropped.
                _listeners[i].PropertyChanged += (s, e) => { if (e.PropertyName == null || _listeningProperties[index].Contains(e.PropertyName)) OnPropertyChanged(s, e); };
            }
        }

        private readonly HashSet<string>[] _listeningProperties;

        public override void StartListening(T item)
        {
            for (int i = 0; i < _listeners.Length; i++)
                _listeners[i].StartListening(item);
        }

        public override void StopListening(T item)
        {
            for (int i = 0; i < _listeners.Length; i++)
                _listeners[i].StopListening(item);
        }

        public override void Clear()
        {
            for (int i = 0; i < _listeners.Length; i++)
                _listeners[i].Clear();
        }

        public override IEnumerable<string> GetListeningProperties()
        {
            return _listeningProperties.SelectMany(hs => hs);
        }
    }
}
