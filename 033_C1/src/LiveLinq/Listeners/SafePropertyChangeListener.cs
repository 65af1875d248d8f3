/*
 * Wraps another listener with reference counting, so the same item can be started several times
 * while the base listener sees only the first start and the matching last stop. Handlers added to
 * PropertyChanged are subscribed directly on the base listener rather than relayed.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.LiveLinq.Listeners
{
    class SafePropertyChangeListener<T> : PropertyChangeListener<T>
    {
        private PropertyChangeListener<T> _base;
        /// <summary>
        /// Counts outstanding StartListening calls per item; an item is present only while the base
        /// listener is listening to it.
        /// </summary>
        private Dictionary<T, int> _listenCount = new Dictionary<T, int>();

        public SafePropertyChangeListener(PropertyChangeListener<T> baseListener)
        {
            this._base = baseListener;
        }

        public override event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _base.PropertyChanged += value;
            }
            remove
            {
                _base.PropertyChanged -= value;
            }
        }

        public override void StartListening(T item)
        {
            if (item == null)
                return;

            int count;
            if(_listenCount.TryGetValue(item, out count))
                _listenCount[item] = count + 1;
            else
            {
                _listenCount[item] = 1;
                _base.StartListening(item);
            }
        }

        public override void StopListening(T item)
        {
            if (item == null)
                return;

            int count;
            // Example: after three starts, the first two stops lower the count to 2 and then 1,
            // and the third removes the entry and stops the base. An item that was never started
            // also reaches the else branch and is passed to the base.
            if (_listenCount.TryGetValue(item, out count) && count > 1)
                _listenCount[item] = count - 1;
            else
            {
                _listenCount.Remove(item);
                _base.StopListening(item);
            }
        }

        public override void Clear()
        {
            // Resets the base listener and all counts, so every item is forgotten no matter how
            // many starts it had.
            _base.Clear();
            _listenCount.Clear();
        }

        public override IEnumerable<string> GetListeningProperties()
        {
            return _base.GetListeningProperties();
        }
    }
}
