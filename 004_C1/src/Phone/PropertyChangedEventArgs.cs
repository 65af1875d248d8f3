using System;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Carries the old and new values of a property that has changed.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        public T OldValue { get; set; }

        public T NewValue { get; set; }
    }

    /// <summary>
    /// Carries the old and new values of a property that is about to change; a handler that sets
    /// <see cref="Cancel"/> keeps the old value.
    /// </summary>
    public class PropertyChangingEventArgs<T> : PropertyChangedEventArgs<T>
    {
        public bool Cancel { get; set; }
    }

#if FENNORA
    /// <summary>
    /// Data of a cancelable event, in the namespace that the controls use.
    /// </summary>
    public class CancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        public CancelEventArgs()
        {
        }

        public CancelEventArgs(bool cancel)
            : base(cancel)
        {
        }
    }

    public delegate void CancelEventHandler(object sender, CancelEventArgs e);
#endif
}
