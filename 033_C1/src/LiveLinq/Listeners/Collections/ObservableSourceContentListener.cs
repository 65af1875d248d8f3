/*
 * Listens to IObservableSource objects through a weak event listener and reports each source
 * change as a PropertyChanged event with a null property name. The null name signals that the
 * whole content may have changed rather than one named property.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Listeners.Weak;
using C1.LiveLinq.Utilities;

namespace C1.LiveLinq.Listeners.Collections
{
    internal class ObservableSourceContentListener<T, TElement> : PropertyChangeListener<T> where T : IObservableSource<TElement>
    {
        public ObservableSourceContentListener()
        {
            _changed = EventWeakListener.ObservableSourceChanged<T,TElement>(OnSourceChanged);
        }

        private EventWeakListener<T> _changed;

        private void OnSourceChanged(object sender, SourceChangeEventArgs<TElement> e)
        {
            // One shared args instance serves every notification, and the change details in e are
            // not passed on.
            OnPropertyChanged(sender, NullProperty);
        }

        static readonly PropertyChangedEventArgs NullProperty = new PropertyChangedEventArgs(null);
        public override void StartListening(T item)
        {
            _changed.StartListening(item);
        }

        public override void StopListening(T item)
        {
            _changed.StopListening(item);
        }

        public override void Clear()
        {
            _changed.Clear();
        }

        /// <summary>
        /// Count and Item are reported as the covered properties, even though this listener's own
        /// events carry a null name.
        /// </summary>
        public override IEnumerable<string> GetListeningProperties()
        {
            yield return "Count";
            yield return "Item";
        }
    }
}
