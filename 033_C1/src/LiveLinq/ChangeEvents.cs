/*
 * Converts LiveLinq source change events into standard NotifyCollectionChangedEventArgs, and
 * rewrites existing args so their items pass through a selector. Both methods work with one item
 * per event. ToCollectionChangedEventArgs builds single-item Add and Remove args, and Select fails
 * on Add, Remove or Replace args that do not carry exactly one item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace C1.LiveLinq
{
    internal static class ChangeEvents
    {
        internal static NotifyCollectionChangedEventArgs ToCollectionChangedEventArgs<T>(this SourceChangeEventArgs<T> e)
        {
            switch (e.ChangeType)
            {
                case SourceChangeType.Add:
                    return new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add, e.Item, e.Ordinal);

                // Modify has no collection-change equivalent, so callers receive null instead of
                // args for a modification.
                case SourceChangeType.Modify:
                    return null;

                case SourceChangeType.Remove:
                    return new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Remove, e.Item, e.Ordinal);

                case SourceChangeType.Reset:
                    return new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Reset);

                default:
                    // Any other enum value throws rather than producing args.
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Transforms the collection changed event args such that
        // the provided item selector is used for the outgoing values.
        internal static NotifyCollectionChangedEventArgs Select(NotifyCollectionChangedEventArgs e, Func<object, object> itemSelector)
        {
            // Items are projected lazily through itemSelector. Single then requires exactly one
            // item and throws InvalidOperationException for an empty or multi-item list.
            Func<IList, IEnumerable<object>> toItems = rows =>
                rows.Cast<object>().Select(itemSelector);

            Func<IList, object> toNewItem = rows => toItems(rows).Single();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    return new NotifyCollectionChangedEventArgs(
                        e.Action, toNewItem(e.NewItems), e.NewStartingIndex);

                case NotifyCollectionChangedAction.Remove:
                    return new NotifyCollectionChangedEventArgs(
                        e.Action, toNewItem(e.OldItems), e.OldStartingIndex);

                case NotifyCollectionChangedAction.Replace:
                    // Replace uses the new starting index as the single index for both the new and
                    // the old item.
                    return new NotifyCollectionChangedEventArgs(
                        e.Action, toNewItem(e.NewItems), toNewItem(e.OldItems), e.NewStartingIndex);

                default:
                    // Move, Reset and any other action return the same instance, without applying
                    // the selector to their items.
                    return e;
            }
        }
    }
}
