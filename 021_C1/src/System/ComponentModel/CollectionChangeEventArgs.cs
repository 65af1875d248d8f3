/*
 * Carries the kind of collection change and the affected element, both fixed when the arguments
 * are constructed.
 */
namespace System.ComponentModel
{
    internal class CollectionChangeEventArgs : EventArgs
    {
        public CollectionChangeAction Action { get; private set; }

        public object Element { get; private set; }

        public CollectionChangeEventArgs(CollectionChangeAction action, object element)
        {
            Action = action;
            Element = element;
        }
    }
}
