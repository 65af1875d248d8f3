/*
 * Extension helpers for arrays, lists, dictionaries and observable collections, in two groups. The
 * low-level helpers shift, clear and swap elements, search with a remembered index hint, and fill
 * dictionaries on demand. The higher-level helpers keep one collection in step with a source that
 * raises CollectionChanged. SyncOnce and SyncOneWay mirror a source into a target. LiveWhere and
 * LivePage build read-only filtered or paged views through the nested LiveCollection.
 * SubscribeItems and ListenChanges hold a subscription for each element. Each live helper first
 * loads the current contents, then applies changes one by one and rebuilds fully on Reset and on
 * actions it does not handle individually.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Utils.Enumeration;
using C1.LiveLinq.Threading;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using C1.LiveLinq.Listeners.Weak;
using System.Windows;
using DebuggerDisplayAttribute = System.Diagnostics.DebuggerDisplayAttribute;
using C1.LiveLinq.Utils;

namespace C1
{
	[SmartAssembly.Attributes.DoNotObfuscateType]
	[SmartAssembly.Attributes.DoNotPruneType]
	static class CollectionExtensions
	{
		/// <summary>
		/// Copies run from the highest index down, so each element is read before its slot is
		/// overwritten; with index 0 and count 2 it copies array[2] to array[3], then array[1] to
		/// array[2], leaving array[0] unchanged.
		/// </summary>
		public static void ShiftRight<T>(this T[] array, int index, int count)
		{
			// Relies that there is one element reserved in array
			for (int i = index + count; i > index; i--)
			{
				array[i + 1] = array[i];
			}
		}
		/// <summary>
		/// Copies run from low to high, so each slot is vacated before the next element moves in;
		/// with index 1 and count 2 it copies array[1] to array[0], then array[2] to array[1].
		/// </summary>
		public static void ShiftLeft<T>(this T[] array, int index, int count)
		{
			// Relies that there is one element before reserved in array
			for (int i = index; i < index + count; i++)
			{
				array[i - 1] = array[i];
			}
		}
		public static void Clear<T>(this T[] array)
		{
			Clear(array, 0, array.Length);
		}
		/// <summary>
		/// Writes default(T) into count slots starting at startIndex; the one-argument overload
		/// clears the whole array this way.
		/// </summary>
		public static void Clear<T>(this T[] array, int startIndex, int count)
		{
			for (int i = startIndex; i < startIndex + count; i++)
			{
				array[i] = default(T);
			}
		}
		public static void Add<TKey, TValue>(this IList<KeyValuePair<TKey, TValue>> list, TKey key, TValue value)
		{
			list.Add(new KeyValuePair<TKey, TValue>(key, value));
		}
		public static void Swap<T>(this T[] array, int index1, int index2)
		{
			T tmp = array[index1];
			array[index1] = array[index2];
			array[index2] = tmp;
		}
		public static void Swap<T>(this List<T> array, int index1, int index2)
		{
			T tmp = array[index1];
			array[index1] = array[index2];
			array[index2] = tmp;
		}
		/// <summary>
		/// Stops at the first repeated key, so a sequence with an early duplicate is not enumerated
		/// to the end; an empty sequence counts as distinct.
		/// </summary>
		public static bool IsDistinct<T, TKey>(this IEnumerable<T> sequence, Func<T, TKey> keySelector)
		{
			var set = new HashSet<TKey>();
			foreach (T item in sequence)
			{
				TKey key = keySelector(item);
				if (!set.Add(key))
				{
					return false;
				}
			}
			return true;
		}
		public static bool IsDistinct<T>(this IEnumerable<T> sequence)
		{
			return sequence.IsDistinct(x => x);
		}
		/// <summary>
		/// True when the list holds each index 0..Count-1 exactly once, since n distinct values
		/// that all lie in [0, n) must cover that range. {2,0,1} passes, {0,0,2} fails on the
		/// duplicate, and {0,3,1} fails on the out-of-range 3.
		/// </summary>
		public static bool IsOneToOneMap(this IList<int> map)
		{
			return map.IsDistinct(IdentityFunction<int>.Delegate) && map.All(x => x >= 0 && x < map.Count);
		}
		/// <summary>
		/// lastUsedItem is a caller-held hint that is checked before the linear IndexOf. It is
		/// updated only on a hit, so a miss returns -1 and keeps the old hint.
		/// </summary>
		public static int FastIndexOf<T>(this IList<T> list, T item, ref int lastUsedItem)
		{
			if (lastUsedItem >= 0 && lastUsedItem < list.Count && EqualityComparer<T>.Default.Equals(item, list[lastUsedItem]))
			{
				return lastUsedItem;
			}
			else
			{
				int index = list.IndexOf(item);
				if (index != -1)
				{
					lastUsedItem = index;
				}
				return index;
			}
		}
		/// <summary>
		/// probableOrdinal is tried first and, when it matches, also becomes the new hint;
		/// otherwise the search falls back to the hint-based overload.
		/// </summary>
		public static int FastIndexOf<T>(this IList<T> list, T item, int probableOrdinal, ref int lastUsedItem)
		{
			if (probableOrdinal >= 0 && probableOrdinal < list.Count && EqualityComparer<T>.Default.Equals(item, list[probableOrdinal]))
			{
				return lastUsedItem = probableOrdinal;
			}
			else
			{
				return list.FastIndexOf(item, ref lastUsedItem);
			}
		}
		public static int FastLastIndexOf<T>(this List<T> list, T item, ref int lastUsedItem)
		{
			return list.FastLastIndexOf(item, list.Count - 1, list.Count, ref lastUsedItem);
		}
		/// <summary>
		/// Clamps the backward window so it fits the list: with 5 items, startIndex 9 and count 20
		/// become 4 and 5, covering indexes 0..4. The hint is accepted only if it lies inside that
		/// window.
		/// </summary>
		public static int FastLastIndexOf<T>(this List<T> list, T item, int startIndex, int count, ref int lastUsedItem)
		{
			if (startIndex >= list.Count)
			{
				startIndex = list.Count - 1;
			}
			if (count > startIndex + 1)
			{
				count = startIndex + 1;
			}
			if (lastUsedItem <= startIndex && lastUsedItem > startIndex - count && EqualityComparer<T>.Default.Equals(item, list[lastUsedItem]))
			{
				return lastUsedItem;
			}
			else
			{
				if (startIndex >= list.Count)
				{
					startIndex = list.Count - 1;
				}
				if (count > startIndex + 1)
				{
					count = startIndex + 1;
				}
				int index = list.LastIndexOf(item, startIndex, count);
				if (index != -1)
				{
					lastUsedItem = index;
				}
				return index;
			}
		}
		/// <summary>
		/// A missing key is added to the dictionary with the fallback value, so later lookups find
		/// that value stored.
		/// </summary>
		public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue)
		{
			return source.GetValue(key, _ => defaultValue);
		}
		public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, Func<TKey, TValue> defaultValueSource)
		{
			Argument.NotNull(source, "source");
			Argument.NotNull(defaultValueSource, "defaultValueSource");

			TValue value;
			if (source.TryGetValue(key, out value))
			{
				return value;
			}

			// The produced value is stored before it is returned, so defaultValueSource runs at
			// most once per key while the entry stays in the dictionary.
			return source[key] = defaultValueSource(key);
		}
		/// <summary>
		/// An out-of-range index yields false rather than an exception.
		/// </summary>
		public static bool SameItem<T>(this IList<T> list, T item, int index)
		{
			if (index < 0 || index >= list.Count)
			{
				return false;
			}
			return EqualityComparer<T>.Default.Equals(item, list[index]);
		}

		/// <summary>
		/// The array must have room for actualCount items from arrayIndex, or an OverflowException
		/// is thrown. The upper bound on arrayIndex is checked only when something will be copied,
		/// so a 3-element array accepts arrayIndex 3 with count 0.
		/// </summary>
		internal static void CheckCopyToArgs(this Array array, int arrayIndex, int actualCount)
		{
			Argument.NotNull(array, "array");
			Argument.NotLess(arrayIndex, 0, "arrayIndex");

			if (array.Length - arrayIndex < actualCount)
			{
				throw new OverflowException(EMCommon.Argument_ArrayIsTooSmall);
			}

			if (actualCount != 0 && array.Length > 0)
			{
				Argument.NotGreater(arrayIndex, array.Length - 1, "arrayIndex");
			}
		}

		/// <summary>
		/// Array.SetValue lets this fill an untyped Array whose element type accepts T.
		/// </summary>
		internal static void CopyToArray<T>(this ICollection<T> collection, Array array, int arrayIndex)
		{
			CheckCopyToArgs(array, arrayIndex, collection.Count);

			foreach (T item in collection)
			{
				array.SetValue(item, arrayIndex++);
			}
		}
		/// <summary>
		/// Reads the value before removing it, so the caller gets what was stored; a missing key
		/// returns false with value at its default.
		/// </summary>
		internal static bool Remove<TKey, TValue>(this IDictionary<TKey, TValue> map, TKey key, out TValue value)
		{
			if (!map.TryGetValue(key, out value))
			{
				return false;
			}

			return map.Remove(key);
		}
		/// <summary>
		/// Walks backward so that RemoveAt shifts only items already visited; returns how many
		/// items were removed.
		/// </summary>
		internal static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
		{
			int result = 0;
			for (int i = list.Count - 1; i >= 0; i--)
			{
				T x = list[i];
				if (match(x))
				{
					list.RemoveAt(i);
					result++;
				}
			}
			return result;
		}
		/// <summary>
		/// Makes dest hold exactly the distinct items of src, ignoring order; duplicates in src
		/// collapse into the set. An empty source clears dest and an empty dest is filled directly.
		/// Otherwise, items absent from src are removed and missing ones are added, so items
		/// present in both stay where they are.
		/// </summary>
		internal static void SyncOnce<T>(this ICollection<T> dest, IEnumerable<T> src)
		{
			var srcSet = src as ISet<T> ?? new HashSet<T>(src);
			Trampoline.Current.EnsureRunning(() =>
			{
				if (srcSet.Count == 0)
				{
					dest.Clear();
				}
				else if (dest.Count == 0)
				{
					foreach (T item in srcSet)
					{
						dest.Add(item);
					}
				}
				else
				{
					// order is not important => remove-add all (assumptively common) items
					var destList = dest as IList<T>;
					if (destList != null)
					{
						for (int i = destList.Count - 1; i >= 0; i--)
						{
							if (!srcSet.Contains(destList[i]))
							{
								destList.RemoveAt(i);
							}
						}
					}
					else
					{
						// Candidates are collected into a list first, so dest is not changed while
						// it is being enumerated.
						var removed = dest.Where(x => !srcSet.Contains(x)).ToList();
						foreach (T x in removed)
						{
							dest.Remove(x);
						}
					}

					foreach (T item in srcSet)
					{
						if (!dest.Contains(item))
						{
							dest.Add(item);
						}
					}
				}
			});
		}
		/// <summary>
		/// Copies source into target once, then keeps target in step until the returned IDisposable
		/// unsubscribes. scheduler decides where each change is applied and defaults to running it
		/// inline. With syncAsSet, target is kept as a set with no order guarantee; otherwise it
		/// mirrors the source sequence by position.
		/// </summary>
		internal static IDisposable SyncOneWay<T>(this INotifyCollectionChanged source, IList<T> target, Action<Action> scheduler = null, bool syncAsSet = true)
		{
			if (scheduler == null)
			{
				scheduler = f => f();
			}

			// In set mode, reset defers to SyncOnce; in sequence mode, it rebuilds target only
			// when the two item sequences differ.
			Action reset = delegate()
			{
				var items = ((IEnumerable)source).Cast<T>();
				if (syncAsSet)
				{
					SyncOnce(target, items);
				}
				else
				{
					if (!target.SequenceEqual(items))
					{
						target.Clear();
						foreach (T item in items)
						{
							target.Add(item);
						}
					}
				}
			};
			reset();

			var sync = new NotifyCollectionChangedEventHandler(delegate(object s, NotifyCollectionChangedEventArgs e)
			{
				scheduler(delegate()
				{
					// Add, Replace and Move are applied incrementally; Remove, Reset and any other
					// action go to default and resync fully.
					switch (e.Action)
					{
						case NotifyCollectionChangedAction.Add:
						case NotifyCollectionChangedAction.Replace:
						case NotifyCollectionChangedAction.Move:
							// Set mode removes old items by value wherever they sit. Sequence mode
							// removes OldItems.Count entries at OldStartingIndex, so it needs
							// target to be aligned with the source by position.
							if (e.OldItems != null)
							{
								if (syncAsSet)
								{
									target.RemoveAll(x => e.OldItems.Contains(x));
								}
								else
								{
									for (int i = 0; i < e.OldItems.Count; i++)
									{
										target.RemoveAt(e.OldStartingIndex);
									}
								}
							}
							if (e.NewItems != null)
							{
								// Min keeps the source position but never goes past the end of
								// target.
								int index = e.NewStartingIndex < 0 ? target.Count : Math.Min(e.NewStartingIndex, target.Count);
								foreach (T item in e.NewItems)
								{
									// In set mode, an item already present is skipped and index
									// does not advance; a negative NewStartingIndex appends.
									if (!syncAsSet || !target.Contains(item))
									{
										target.Insert(index++, item);
									}
								}
							}
							break;

						default:
							reset();
							break;
					}
				});
			});
			source.CollectionChanged += sync;

			return Disposable.Create(() => source.CollectionChanged -= sync);
		}
		/// <summary>
		/// Read-only view that its owner mutates through Writable, which casts the wrapped Items
		/// back to the ObservableCollection passed to the base constructor.
		/// </summary>
		class LiveCollection<T> : ReadOnlyObservableCollection<T>
		{
			internal EventWeakListenerManager Listeners = new EventWeakListenerManager();
			public LiveCollection()
				: base(new ObservableCollection<T>())
			{
			}
			/// <summary>
			/// Registers the handler through the weak listener manager, then calls it once with
			/// Reset, so the view is filled from the source before any later change arrives.
			/// </summary>
			public void Listen(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler, bool raiseReset = true)
			{
				Listeners.OnCollectionChanged(source, handler);
				handler(source, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}
			public ObservableCollection<T> Writable { get { return (ObservableCollection<T>)(object)Items; } }
		}
		/// <summary>
		/// The source must also be an IList, because new-item positions and Reset rebuilds read it
		/// by index.
		/// </summary>
		internal static ReadOnlyObservableCollection<T> LiveWhere<T>(this INotifyCollectionChanged source, Func<T, bool> predicate)
		{
			var result = new LiveCollection<T>();
			var sourceList = (IList)source;
			result.Listen(source, delegate(object s, NotifyCollectionChangedEventArgs e)
			{
				var items = result.Writable;
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					case NotifyCollectionChangedAction.Replace:
					case NotifyCollectionChangedAction.Move:
					case NotifyCollectionChangedAction.Remove:
						if (e.OldItems != null)
						{
							foreach (T item in e.OldItems)
							{
								items.Remove(item);
							}
						}
						if (e.NewItems != null)
						{
							// New items go before the first filtered item that follows them in the
							// source. With source a,b,c,d and only b failing the predicate, items
							// are a,c,d. Inserting x at 1 makes the source a,x,b,c,d; the scan
							// starts at 2, skips b (index -1), finds c at 1 and inserts x there,
							// giving a,x,c,d. If no successor is present, items are appended.
							int maxIndexBefore = e.NewStartingIndex + e.NewItems.Count;
							var successorIndexes = Enumerable.Range(maxIndexBefore, sourceList.Count - maxIndexBefore);
							int index = successorIndexes.Select(i => items.IndexOf((T)sourceList[i])).Where(i => i >= 0).DefaultIfEmpty(items.Count).First();
							foreach (T item in e.NewItems)
							{
								if (predicate(item))
								{
									items.Insert(index++, item);
								}
							}
						}
						break;

					case NotifyCollectionChangedAction.Reset:
						items.Clear();
						foreach (T item in sourceList)
						{
							if (predicate(item))
							{
								items.Add(item);
							}
						}
						break;

					default:
						break;
				}
			}, true);
			return result;
		}

		/// <summary>
		/// Shows source positions pageStart..pageEnd-1; for example, pageSize 10 and pageIndex 2
		/// give positions 20..29. Each change is expected to carry one item, as Ensure.That checks.
		/// </summary>
		internal static ReadOnlyObservableCollection<T> LivePage<T>(this INotifyCollectionChanged source, int pageSize, int pageIndex)
		{
			var result = new LiveCollection<T>();
			int pageStart = pageSize * pageIndex;
			int pageEnd = pageStart + pageSize;
			var sourceList = (IList)source;
			result.Listen(source, delegate(object s, NotifyCollectionChangedEventArgs e)
			{
				var items = result.Writable;
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					case NotifyCollectionChangedAction.Replace:
					case NotifyCollectionChangedAction.Move:
					case NotifyCollectionChangedAction.Remove:
						// A removal before the page shifts every page item left by one, which
						// drops the page's first item, hence the clamp to index 0.
						if (e.OldItems != null && e.OldStartingIndex < pageEnd && items.Count > 0)
						{
							Ensure.That(e.OldItems.Count == 1);
							int index = e.OldStartingIndex - pageStart;
							if (index < 0)
							{
								index = 0;
							}
							items.RemoveAt(index);
						}
						if (e.NewItems != null && e.NewStartingIndex < pageEnd)
						{
							Ensure.That(e.NewItems.Count == 1);
							// An insertion before the page shifts the item now at source position
							// pageStart into the page, so that item goes in at 0. After either
							// insert, extra items are trimmed from the end.
							if (e.NewStartingIndex >= pageStart)
							{
								items.Insert(e.NewStartingIndex - pageStart, (T)e.NewItems[0]);
							}
							else if (pageStart < sourceList.Count)
							{
								items.Insert(0, (T)sourceList[pageStart]);
							}
							while (items.Count > pageSize)
							{
								items.RemoveAt(items.Count - 1);
							}
						}
						// Refills from the source after a removal, so the page stays full while
						// the source has items beyond it.
						while (items.Count < pageSize && pageStart + items.Count < sourceList.Count)
						{
							items.Add((T)sourceList[pageStart + items.Count]);
						}
						break;

					case NotifyCollectionChangedAction.Reset:
						items.Clear();
						for (int i = pageStart; i < pageEnd && i < sourceList.Count; i++)
						{
							items.Add((T)sourceList[i]);
						}
						break;

					default:
						break; 
				}
			}, true);
			return result;
		}
		/// <summary>
		/// Keeps one subscription per current item in a dictionary keyed by the item. Reset
		/// disposes every stored subscription and subscribes the current items again, overwriting
		/// entries by key. Incremental changes subscribe the new items and dispose the
		/// subscriptions of old items. collectionChanged runs after the subscriptions are updated.
		/// </summary>
		internal static void SubscribeItems<T>(INotifyCollectionChanged collection, Func<T, IDisposable> subscribe, Action<NotifyCollectionChangedEventArgs> collectionChanged = null)
		{
			// note: Dictionary instead of WeakDictionary so that call of collectionChanged can still access values (e.g. BindSource on delete)
			var subscriptions = new Dictionary<T, IDisposable>();
			
			Action<IEnumerable> subscribeMany = delegate(IEnumerable items)
			{
				foreach (T item in items)
				{
					subscriptions[item] = subscribe(item);
				}
			};

			subscribeMany((IEnumerable)collection);
			collection.CollectionChanged += delegate(object s, NotifyCollectionChangedEventArgs e)
			{
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Reset:
						foreach (IDisposable subscription in subscriptions.Values)
						{
							subscription.Dispose();
						}
						subscribeMany((IEnumerable)collection);
						break;

					case NotifyCollectionChangedAction.Add:
					case NotifyCollectionChangedAction.Move:
					case NotifyCollectionChangedAction.Replace:
					case NotifyCollectionChangedAction.Remove:
						if (e.NewItems != null)
						{
							subscribeMany(e.NewItems);
						}
						if (e.OldItems != null)
						{
							foreach (T item in e.OldItems)
							{
								IDisposable subscription;
								if (subscriptions.Remove(item, out subscription))
								{
									subscription.Dispose();
								}
							}
						}
						break;
				}
				if (collectionChanged != null)
				{
					collectionChanged(e);
				}
			};
		}
		/// <summary>
		/// Each DependencyObject item gets one subscription per named property, merged into one
		/// IDisposable with Disposable.Concat. changeHandler runs on any of those property changes
		/// and on every collection change.
		/// </summary>
		internal static void ListenChanges(this INotifyCollectionChanged collection, Action changeHandler, params string[] dependencyProperties)
		{
			SubscribeItems<DependencyObject>(collection, x => dependencyProperties.Select(p => BindingObserver.Subscribe(x, p, changeHandler)).Aggregate<IDisposable>(Disposable.Concat), _ => changeHandler());
		}
	}
}
