using System;
using System.Linq;
using System.Windows.Controls;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Listens to ItemsChanged events.  Listens weakly so that the original object
    /// is garbage collected when it goes out of scope.  (If it only listened in
    /// the traditional way, it would keep the original object alive as long as the
    /// event existed.)
    /// </summary>
    internal class WeakItemsChangedListener
    {
        #region Constructors

        // private constructor - called from CreateIfNecessary
        private WeakItemsChangedListener(ItemContainerGenerator source, IItemsChangedListener listener)
        {
            _source = source;
            // The generator holds this wrapper strongly, but the listener only weakly. The wrapper
            // therefore lives until Disconnect runs.
            _source.ItemsChanged += new ItemContainerGenerator.ItemsChangedEventHandler(ItemsChanged);
            _weakListener = new WeakReference(listener);
        }

        // create an instance if the source is of the right type
        internal static WeakItemsChangedListener CreateIfNecessary(object source, IItemsChangedListener listener)
        {
            // Any other source type yields null, so callers must accept a null result.
            if (source is ItemContainerGenerator)
                return new WeakItemsChangedListener(source as ItemContainerGenerator, listener);

            return null;
        }

        #endregion


        #region Internal methods

        // forget about the original listener.
        internal void Disconnect()
        {
            if (_source != null)
            {
                // A new delegate over the same target and method matches the one added in the
                // constructor, so it removes that subscription.
                _source.ItemsChanged -= new ItemContainerGenerator.ItemsChangedEventHandler(ItemsChanged);
                _source = null;
                _weakListener = null;
            }
        }

        #endregion

        #region Event handlers

        // the ItemsChanged handler.  It calls the original listener
        private void ItemsChanged(object sender, ItemsChangedEventArgs e)
        {
            // After Disconnect the reference is cleared, so a late call does nothing.
            if (_weakListener == null)
                return;
            // if we have a live listener, call it
            IItemsChangedListener listener = _weakListener.Target as IItemsChangedListener;
            // If the listener has been collected, the wrapper unhooks itself from the generator on
            // the next event.
            if (listener != null)
                listener.OnItemsChanged(sender, e);
            else
                // otherwise disconnect
                Disconnect();
        }

        #endregion

        #region Data
        private ItemContainerGenerator _source;
        private WeakReference _weakListener;
        #endregion
    }
}
