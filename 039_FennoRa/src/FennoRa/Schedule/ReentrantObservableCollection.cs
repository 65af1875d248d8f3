using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Allows reentrant modifications to the collection.
    /// </summary>
    /// <typeparam name="T">The collection type.</typeparam>
    public class ReentrantObservableCollection<T> : Collection<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Private fields
        /// <summary>
        /// Property name that bindings use for indexer changes.
        /// </summary>
        private const string IndexerName = "Item[]";

        private int _updateCounter; // Increased on BeginUpdate() and decreased on EndUpdate().
        /// <summary>
        /// Set by any notification suppressed during an update. Cleared only when the outermost
        /// EndUpdate reports it.
        /// </summary>
        private bool _hasDeferredChanges;

        private NotifyCollectionChangedEventHandler _collectionChanged;

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged
        {
            // Synchronized accessors lock on the instance while the handler list is changed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { _collectionChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { _collectionChanged -= value; }
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        protected event PropertyChangedEventHandler PropertyChanged;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { PropertyChanged += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { PropertyChanged -= value; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Increment the update counter.
        /// </summary>
        public void BeginUpdate()
        {
            _updateCounter++;
        }

        /// <summary>
        /// Decrement the update counter and, if the counter is equal to 
        /// zero notify observers about the collection and item count changes.
        /// </summary>
        public void EndUpdate()
        {
            // An unmatched EndUpdate is ignored, so the counter never goes negative.
            if (_updateCounter > 0)
            {
                _updateCounter--;

                // Only the outermost EndUpdate reports anything. Begin, Begin, Add, End leaves the
                // counter at 1 and stays silent; the final End raises one Count/Item[] change and
                // one Reset. If nothing changed meanwhile, nothing is raised.
                if (_updateCounter == 0 && _hasDeferredChanges)
                {
                    _hasDeferredChanges = false;

                    OnPropertyChanged();
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }

        /// <summary>
        /// Find if there is an update in progress.
        /// </summary>
        public bool InUpdate
        {
            get { return (_updateCounter > 0); }
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Raise the <see cref="CollectionChanged"/> event.
        /// 1) if the <see cref="_updateCounter"/> is positive, set the <see cref="_hasDeferredChanges"/> 
        /// flag instead and do not raise the event.
        /// 2) if the <see cref="_updateCounter"/> is equal to 0, there is no pending actions - 
        /// so the event is raised immediately.
        /// </summary>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // If there is an update in progress - do not notify 
            // about the change immediately.
            if (_updateCounter > 0)
            {
                _hasDeferredChanges = true;
                return;
            }

            // No reentrancy check is made, so a handler may modify the collection while this event
            // is being raised.
            if (_collectionChanged != null)
                _collectionChanged.Invoke(this, e);
        }

        /// <summary>
        /// Raise the <see cref="PropertyChanged"/> event for the count and indexer.
        /// </summary>
        private void OnPropertyChanged()
        {
            if (_updateCounter > 0)
            {
                _hasDeferredChanges = true;
                return;
            }

            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs("Count"));
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(IndexerName));
            }
        }

        private void OnPropertyChanged(string propName)
        {
            if (_updateCounter > 0)
            {
                _hasDeferredChanges = true;
                return;
            }

            if (PropertyChanged != null)
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Remove an item and notify about the needed changes.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            // Captured before removal because the Remove event carries the removed value and its
            // old index.
            T removedItem = this[index];

            base.RemoveItem(index);

            OnPropertyChanged();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Remove, removedItem, index));
        }

        /// <summary>
        /// Clear the collection and notify about the needed changes.
        /// </summary>
        protected override void ClearItems()
        {
            base.ClearItems();

            OnPropertyChanged();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Set an item and notify about the needed changes.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            // Count is unchanged by a replace, so only the indexer change is raised.
            T oldItem = this[index];

            base.SetItem(index, item);

            OnPropertyChanged(IndexerName);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Replace, item, oldItem, index));
        }

        /// <summary>
        /// Insert an item and notify about the needed changes.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);

            OnPropertyChanged();
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add, item, index));
        }
        #endregion

        #region Public virtual
        /// <summary>
        /// Move an item and notify subscribers about the changes.
        /// </summary>
        public void Move(int oldIndex, int newIndex)
        {
 	        MoveItem(oldIndex, newIndex);
        }

        /// <summary>
        /// Remove an item from one location and insert it to the other.
        /// </summary>
        protected virtual void MoveItem(int oldIndex, int newIndex)
        {
            T item = this[oldIndex];

            // The base methods are called so no separate Remove and Add notifications are raised,
            // only the single Reset below. Count does not change.
            base.RemoveItem(oldIndex);
            base.InsertItem(newIndex, item);

            OnPropertyChanged(IndexerName);
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
        #endregion
    }
}
