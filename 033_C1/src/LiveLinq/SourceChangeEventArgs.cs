using System;

namespace C1.LiveLinq
{
    /// <summary>
    /// Tells the listeners of an observable source which item changed, how, and at which position
    /// (-1 when the source does not keep item positions).
    /// </summary>
    public class SourceChangeEventArgs<T> : EventArgs
    {
        /// <summary>
        /// The one instance for a change of the whole source; it carries no item.
        /// </summary>
        public static readonly SourceChangeEventArgs<T> Reset = new SourceChangeEventArgs<T>(default(T), SourceChangeType.Reset, -1);

        private object _details;

        public SourceChangeEventArgs(T item, SourceChangeType changeType, int ordinal)
        {
            Item = item;
            ChangeType = changeType;
            Ordinal = ordinal;
        }

        public T Item { get; private set; }

        public SourceChangeType ChangeType { get; private set; }

        public int Ordinal { get; private set; }

        /// <summary>
        /// What the source knows more about the change, such as the name of a changed property.
        /// </summary>
        internal virtual object Details
        {
            get { return _details; }
            set { _details = value; }
        }
    }
}
