/*
 * Subscribes to a collection's CollectionChanged event and forwards each change to a listener
 * reached only through a WeakReference. CreateIfNecessary returns null for a source that does not
 * raise the event. Once the listener has been collected, the next event calls Disconnect, which
 * unhooks the handler and clears both fields, so later Disconnect calls do nothing.
 */
using System;
using System.Collections.Specialized;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Forwards the CollectionChanged event of a collection to a listener it holds weakly, so that
    /// the collection does not keep the listener alive (the twin of WeakPropertyChangedListener).
    /// </summary>
    internal class WeakCollectionChangedListener
    {
        #region  Constructors

        private WeakCollectionChangedListener(INotifyCollectionChanged source, ICollectionChangedListener listener)
        {
            _source = source;
            // The source keeps this forwarder alive through the handler; only the listener is held
            // weakly.
            _source.CollectionChanged += new NotifyCollectionChangedEventHandler(CollectionChanged);
            _weakListener = new WeakReference(listener);
        }

        internal static WeakCollectionChangedListener CreateIfNecessary(object source, ICollectionChangedListener listener)
        {
            if (source is INotifyCollectionChanged)
                return new WeakCollectionChangedListener(source as INotifyCollectionChanged, listener);

            return null;
        }

        #endregion

        #region Internal methods

        internal void Disconnect()
        {
            if (_source != null)
            {
                // A new delegate of the same method and target matches the one added in the
                // constructor, so it is removed.
                _source.CollectionChanged -= new NotifyCollectionChangedEventHandler(CollectionChanged);
                _source = null;
                _weakListener = null;
            }
        }

        #endregion

        #region Event handlers

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Null after Disconnect, so a late event is dropped.
            if (_weakListener == null)
                return;

            ICollectionChangedListener listener = _weakListener.Target as ICollectionChangedListener;
            if (listener != null)
                listener.OnCollectionChanged(sender, e);
            else
                Disconnect();
        }

        #endregion

        #region data

        private INotifyCollectionChanged _source;
        private WeakReference _weakListener;
        #endregion
    }
}
