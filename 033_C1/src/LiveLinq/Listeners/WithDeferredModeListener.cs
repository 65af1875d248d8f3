/*
 * Wraps another listener so that an item implementing IWithDeferredMode has listener tracking
 * suspended while it is being started or stopped. Clear and the PropertyChanged event go straight
 * to the base listener.
 */
using System;
using System.ComponentModel;

namespace C1.LiveLinq.Listeners
{
    internal class WithDeferredModeListener<T> : IPropertyChangeListener<T>
    {
        private IPropertyChangeListener<T> _base;

        public WithDeferredModeListener(IPropertyChangeListener<T> baseListener)
        {
            _base = baseListener;
        }
    
        private void WithoutChangingListeners(T row, Action<T> action)
        {
            var deferred = row as IWithDeferredMode;
            if (deferred != null)
                deferred.SuspendListenerTracking();
            try
            {
                action(row);
            }
            finally
            {
                // Resuming happens in finally, so tracking is restored even when the base call
                // throws; items without IWithDeferredMode run the action unchanged.
                if (deferred != null)
                    deferred.ResumeListenerTracking();
            }
        }

        public void StartListening(T item)
        {
            WithoutChangingListeners(item, _base.StartListening);
        }

        public void StopListening(T item)
        {
            WithoutChangingListeners(item, _base.StopListening);
        }

        public void Clear()
        {
            // Clear is not wrapped, so no item's tracking is suspended while the base clears.
            _base.Clear();
        }

        public event PropertyChangedEventHandler PropertyChanged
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
    }
}
