/*
 * Turns content changes of a collection into property-change notifications whose sender is the
 * collection itself. StartListening asks the subclass for an observable adapter, stores it in a
 * map keyed by the collection and hands it to one shared inner listener. That listener's events
 * come back through the constructor's handler, which maps the adapter back to its collection.
 * StopListening and Clear undo both the inner subscription and the map entry.
 */
using System.Collections.Generic;
using C1.LiveLinq.Utilities;
using System;

namespace C1.LiveLinq.Listeners.Collections
{
    internal abstract class CollectionContentListenerBase<TCollection, TElement> : PropertyChangeListener<TCollection>
    {
        /// <summary>
        /// Holds one adapter per collection being listened to; entries are added by StartListening
        /// and removed by StopListening or Clear.
        /// </summary>
        private Dictionary<TCollection, IObservableSource<TElement>> _map = new Dictionary<TCollection, IObservableSource<TElement>>();

        private ObservableSourceContentListener<IObservableSource<TElement>, TElement> _listener;

        public CollectionContentListenerBase()
        {
            _listener = new ObservableSourceContentListener<IObservableSource<TElement>, TElement>();
            _listener.PropertyChanged += (s, e) =>
            {
                // If the subclass cannot map the adapter back and returns null, the adapter itself
                // is reported as the sender.
                s = GetBaseCollection(s as IObservableSource<TElement>) ?? s;

                OnPropertyChanged(s, e);
            };
        }

        protected abstract TCollection GetBaseCollection(IObservableSource<TElement> adapter);
        protected abstract IObservableSource<TElement> CreateObservableSource(TCollection collection);

        public override void StartListening(TCollection collection)
        {
            // Listening to the same collection twice is refused with ArgumentException rather than
            // creating a second adapter.
            if (_map.ContainsKey(collection))
            {
                throw new ArgumentException();
            }
            else
            {
                var adapter = CreateObservableSource(collection);
                _map[collection] = adapter;
                _listener.StartListening(adapter);
            }
        }

        public override void StopListening(TCollection collection)
        {
            IObservableSource<TElement> adapter;
            // A collection that was never started is ignored.
            if (!_map.TryGetValue(collection, out adapter))
                return;

            _listener.StopListening(adapter);
            _map.Remove(collection);
        }

        public override void Clear()
        {
            _listener.Clear();
            _map.Clear();
        }

        public override IEnumerable<string> GetListeningProperties()
        {
            return _listener.GetListeningProperties();
        }
    }
}
