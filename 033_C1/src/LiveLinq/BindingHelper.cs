/*
 * Data-binding support: the generic BindingHelper<T> wraps an IDataBindableList<T> and keeps its
 * sort state, while the static BindingHelper raises change notifications and offers WPF binding
 * and view utilities. Sorting runs from CreateComparer, which builds one comparer per key, through
 * BuildComparer, which merges them, into ApplySort, which stores the result in SortItemComparer
 * and quick-sorts List.Items between BeginSort and EndSort. IsSorted and Resort both read that
 * stored comparer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Utils;
using SmartAssembly.Attributes;
using System.Globalization;
using C1.LiveLinq.Metadata;

namespace C1.LiveLinq
{
	// class which helps with implementations of IDataBindableList<T>
	internal class BindingHelper<T>
	{
		public IDataBindableList<T> List { get; private set; }

		/// <summary>
		/// Assumes the wrapped list also implements ICollection&lt;T&gt;; otherwise the cast throws
		/// InvalidCastException.
		/// </summary>
		public int Count { get { return ((ICollection<T>)List).Count; } }

		protected BindingHelper(IDataBindableList<T> list)
		{
			List = list;
		}

		internal static IComparer<T> CreateComparer(Func<T, object> sortKeySelector,
            Type sortKeyType,
			ListSortDirection direction)
		{
			// Ascending maps to true; keys of different runtime types are ordered by their type
			// names rather than failing.
			return PropertyDescriptorExtensions.CreateItemComparer(
                sortKeySelector,
				sortKeyType,
				direction == ListSortDirection.Ascending,
				PropertyDescriptorExtensions.DifferentTypeComparison.CompareTypeNames);
		}

		/// <summary>
		/// Empty input returns null, meaning no sort; one comparer is used as is; two or more are
		/// chained in order by CompositeComparer.
		/// </summary>
		protected IComparer<T> BuildComparer(IEnumerable<IComparer<T>> subComparers)
		{
			var compList = subComparers.ToArray();

			if (compList.Length == 0)
				return null;

			return compList.Length == 1
				? compList.First() as IComparer<T>
				: new ComparerExtensions.CompositeComparer<T>(compList);
		}

        /// <summary>
        /// Reapplies the stored comparer, e.g. after items changed; does nothing when the list is
        /// unsorted.
        /// </summary>
        public void Resort()
        {
            if (SortItemComparer != null)
                ApplySort(SortItemComparer);
        }

        internal void ApplySort(IComparer<T> sortItemComparer)
        {
            // A null comparer only clears the sort state; the current item order is left as it is.
            if (sortItemComparer == null)
            {
                SortItemComparer = null;
                return;
            }

            List.BeginSort();

            // The finally makes EndSort run even if the comparer throws, so BeginSort is always
            // matched.
            try
            {
                SortItemComparer = sortItemComparer;
                Algorithms.QuickSort<T>(List.Items, SortItemComparer);
            }
            finally
            {
                List.EndSort();
            }
        }

        // needed since we have to know whether the List was ordered by this bindinghelper
		public IComparer<T> SortItemComparer { get; protected set; }

        public bool IsSorted { get { return SortItemComparer != null; } }

		public virtual bool IsFiltered { get { return false; } }

		public virtual bool SupportsFiltering { get { return false; } }

		public virtual bool PassesFilter(T item)
		{
			return true;
		}

		public virtual void RemoveFilter()
		{
		}
	}

	[DoNotObfuscateType, DoNotPruneType]
    internal static class BindingHelper
    {
        /// <summary>
        /// Cached event args shared by every raise; "Item[]" is the property name WPF listens to
        /// for indexer changes.
        /// </summary>
        private static readonly PropertyChangedEventArgs itemsChanged = new PropertyChangedEventArgs("Item[]");
        private static readonly PropertyChangedEventArgs countChanged = new PropertyChangedEventArgs("Count");
        public static void RaiseNotifyPropertyChanged(PropertyChangedEventHandler handler, object sender, SourceChangeType changeType)
        {
            if (handler == null) return;

            handler(sender, BindingHelper.itemsChanged);

            // A Modify change keeps the item count, so only additions, removals and other change
            // types also announce Count.
            if (changeType != SourceChangeType.Modify)
            {
                handler(sender, BindingHelper.countChanged);
            }
        }

        public static void RaiseNotifyPropertyChanged<T>(PropertyChangedEventHandler handler, object sender,
            SourceChangeEventArgs<T> e)
        {
            RaiseNotifyPropertyChanged(handler, sender, e.ChangeType);
        }

        internal static Binding CloneBinding(Binding binding)
        {
            Binding clone;

            if (binding.Path == null)
            {
                clone = new Binding();
            }
            else
            {
                clone = new Binding(binding.Path.Path);
            }

            clone.Mode = binding.Mode;
            clone.Converter = binding.Converter;
            // A missing culture is replaced by the culture current at clone time, so the clone
            // does not follow later culture changes.
            clone.ConverterCulture = binding.ConverterCulture ?? CultureInfo.CurrentCulture;
            clone.ConverterParameter = binding.ConverterParameter;
            clone.NotifyOnValidationError = binding.NotifyOnValidationError;

            // Source is assigned only when set, leaving the clone's Source at its default
            // otherwise.
            if (binding.Source != null)
                clone.Source = binding.Source;

            clone.ValidatesOnExceptions = binding.ValidatesOnExceptions;
            clone.ValidatesOnDataErrors = binding.ValidatesOnDataErrors;
            clone.ValidatesOnNotifyDataErrors = binding.ValidatesOnNotifyDataErrors;
            clone.UpdateSourceTrigger = binding.UpdateSourceTrigger;

            return clone;
        }

        /// <summary>
        /// Meant for a using block around an operation that may move the view's current item;
        /// disposing restores it.
        /// </summary>
        internal static IDisposable PreserveCurrentItem(this ICollectionView view)
        {
            // With no current item there is nothing to restore, so a no-op disposable is returned.
            if (view.IsCurrentAfterLast || view.IsCurrentBeforeFirst)
            {
                return Disposable.Empty;
            }

            var item = view.CurrentItem;
            var pos = view.CurrentPosition;

            return Disposable.Create(() =>
                    {
                        // Tries to return to the same object first; if it is null or no longer in
                        // the view, it falls back to the saved position index.
                        if (item == null || !view.MoveCurrentTo(item))
                        {
                            view.MoveCurrentToPosition(pos);
                        }
                    });
        }
    }
}
