/*
 * A read-only wrapper over an ObservableCollection whose change notifications can be held back
 * while changes are made and then raised once. Suppression nests through a counter. When the
 * outermost ResumeNotifications runs and something changed in the meantime, it raises a Reset, or
 * in single notification mode the one held change if exactly one occurred.
 */
using System.Collections.Specialized;
using System.Collections.ObjectModel;

namespace FennoRa.CollectionView
{ 
    // Needed to suppress change notifications from the base collection
    // and re-raise them as a single 'reset' notification later.

    internal class SuppressableReadOnlyObservableCollection<T>: ReadOnlyObservableCollection<T>
    {
        private int _suppressCounter;
        private bool _pendingNotifications;
        // single notification mode
        private bool _singleNotificationMode;
        private NotifyCollectionChangedEventArgs _singleNotificationArgs;
        public SuppressableReadOnlyObservableCollection(ObservableCollection<T> baseCollection)
            : base(baseCollection)
        {
        }
        public void SuppressNotifications()
        {
            SuppressNotifications(false);
        }
        /// <summary>
        /// The outermost call picks the mode; a nested call asking for normal mode turns single
        /// mode off, while a nested single-mode request can't turn it on.
        /// </summary>
        public void SuppressNotifications(bool singleNotificationMode)
        {
            if (_suppressCounter == 0)
            {
                _singleNotificationMode = singleNotificationMode;
                _singleNotificationArgs = null;
            }
            else if (!singleNotificationMode)
            {
                _singleNotificationMode = false;
            }
            
            _suppressCounter++;
        }
        
        public void ResumeNotifications()
        {
            // Suppression ends when the counter reaches zero or below; held changes are then
            // raised once, with the pending flag cleared before raising.
            if (--_suppressCounter <= 0)
            {
                if (_pendingNotifications)
                {
                    _pendingNotifications = false;
                    NotifyCollectionChangedEventArgs args;
                    if (_singleNotificationMode)
                    {
                        args = _singleNotificationArgs;
                        _singleNotificationArgs = null;
                        _singleNotificationMode = false;
                    }
                    else
                    {
                        args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
                    }
                    OnCollectionChanged(args);
                }
            }
        }

        public bool IsNotificationSuppressed
        {
            get
            {
                return _suppressCounter > 0;
            }
        }

        /// <summary>
        /// While suppressed, every change marks notifications pending. In single mode the first
        /// change's args are kept and a second change replaces them with a Reset; outside single
        /// mode nothing is kept, since ResumeNotifications then raises a Reset.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs args)
        {
            if (IsNotificationSuppressed)
            {
                _pendingNotifications = true;
                
                if (_singleNotificationMode)
                {
                    if (_singleNotificationArgs == null)
                    {
                        _singleNotificationArgs = args;
                    }
                    else
                    {
                        _singleNotificationArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset); 
                    }
                    return;
                }                
            }
            else
            {
                base.OnCollectionChanged(args);
            }
        }
    }
}
