using System;
using System.ComponentModel;
using System.Linq;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Listens to PropertyChanged events.  Listens weakly so that the original object
    /// is garbage collected when it goes out of scope.
    /// </summary>
    internal class WeakPropertyChangedListener
    {
        #region  Constructors

        // private constructor - called from CreateIfNecessary
        private WeakPropertyChangedListener(INotifyPropertyChanged source, IPropertyChangedListener listener)
        {
            _source = source;
            _source.PropertyChanged += new PropertyChangedEventHandler(PropertyChanged);
            // The source keeps this wrapper alive through its event. The listener is held only
            // weakly, so it can still be collected.
            _weakListener = new WeakReference(listener);
        }

        // create an instance if the source implements the right interface.
        internal static WeakPropertyChangedListener CreateIfNecessary(object source, IPropertyChangedListener listener)
        {
            // Sources that do not implement INotifyPropertyChanged get no wrapper; null is
            // returned.
            if (source is INotifyPropertyChanged)
                return new WeakPropertyChangedListener(source as INotifyPropertyChanged, listener);

            return null;
        }

        #endregion

        #region Internal methods

        // forget about the original listener.
        internal void Disconnect()
        {
            if (_source != null)
            {
                // Removes the handler added in the constructor, since delegates match by target
                // and method.
                _source.PropertyChanged -= new PropertyChangedEventHandler(PropertyChanged);
                _source = null;
                _weakListener = null;
            }
        }


        // the source of the events
        internal INotifyPropertyChanged Source
        {
            // Null once Disconnect has run.
            get { return _source; }
        }
        #endregion

        #region Event handlers

        // the PropertyChanged handler.  It calls the original listener
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Ignores calls that arrive after Disconnect.
            if (_weakListener == null)
                return;
 
            // if we have a live listener, call it
            IPropertyChangedListener listener = _weakListener.Target as IPropertyChangedListener;
            // A collected listener makes the wrapper detach from the source instead of forwarding.
            if (listener != null)
                listener.OnPropertyChanged(sender, e);
            else
 
                // otherwise disconnect
                Disconnect();
        }

        #endregion

        #region data

        private INotifyPropertyChanged _source;
        private WeakReference _weakListener;
        #endregion
    }
}
