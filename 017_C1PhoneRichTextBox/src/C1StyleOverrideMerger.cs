/*
 * Combines the style ranges of several overrides into one sequence of ranges, each carrying every
 * style in force there. Each override's ranges become a stream of boundary points. GetStyles
 * repeatedly advances the stream with the earliest next boundary and emits the stretch up to it.
 * Change notices from the overrides are forwarded as the merger's own StylesChanged.
 */
namespace C1.Phone.RichTextBox {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using System.Windows;
	using C1.Phone.RichTextBox.Documents;
	using System.Collections.Specialized;

	public class C1StyleOverrideMerger : IStyleOverride {
		public C1StyleOverrideMerger() {
			// A Reset carries no old items, so handlers are detached from every item before the
			// collection is cleared.
			_overrides.CollectionChanging += (s,e) => {
				if (e.Action == NotifyCollectionChangedAction.Reset)
					foreach (IStyleOverride o in _overrides)
						o.StylesChanged -= OnStylesChanged;
			};

			_overrides.CollectionChanged += (s,e) => {
				if (e.OldItems != null)
					foreach (IStyleOverride o in e.OldItems.OfType<IStyleOverride>())
						o.StylesChanged -= OnStylesChanged;
				// Removing before adding keeps exactly one subscription per item, however often
				// this runs.
				foreach (IStyleOverride o in _overrides) {
					o.StylesChanged -= OnStylesChanged;
					o.StylesChanged += OnStylesChanged;
				}
			};
		}

		public Collection<IStyleOverride> Overrides { get { return _overrides; } }

		public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range) {

			var enumerables = _overrides.Select(o => new RangeStyleEnumerator(o.GetStyles(range)));
			var enumerators = enumerables.Where(e => e.MoveNext()).ToList();
			var current = range.Start;
			while (current < range.End && enumerators.Count > 0) {
				// Each stream's CurrentStyle is the style of the stretch leading to its next
				// boundary, so their merge is the style of current up to next. Example: with A
				// covering 0-10 and B covering 5-20, the boundaries 0, 5, 10 and 20 yield A for
				// 0-5, A plus B for 5-10, and B for 10-20.
				var nextEnumerator = enumerators.Min();
				var next = nextEnumerator.Current;
				if (next > current) {
					var style = enumerators.Aggregate(new C1TextElementStyle(), (accum, e) => { accum.Add(e.CurrentStyle); return accum; });
					if (style.Count > 0)
						yield return new C1RangeStyle(new C1TextRange(current, nextEnumerator.Current), style);
					current = nextEnumerator.Current;
				}

				if (!nextEnumerator.MoveNext())
					enumerators.Remove(nextEnumerator);
			}
		}

		public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
		/// <summary>
		/// Re-raises the notice with the merger as sender.
		/// </summary>
		private void OnStylesChanged(object sender, StyleOverrideChangeEventArgs e) {
			if(StylesChanged != null)
				StylesChanged(this, e);
		}

		/// <summary>
		/// Turns an override's ranges into boundary points: the first range's start, its end, the
		/// next start, and so on. After Reset nothing has been read yet, and the first MoveNext
		/// fetches the first start. While positioned at an end, the enumerator is inside a range
		/// and reports that range's style; otherwise it reports an empty style.
		/// </summary>
		private class RangeStyleEnumerator : IEnumerator<C1TextPointer>, IComparable<RangeStyleEnumerator> {
			public RangeStyleEnumerator(IEnumerable<C1RangeStyle> enumerable) {
				this.enumerable = enumerable;
				Reset();
			}

			public C1TextPointer Current {
				get {
					return isInside ? enumerator.Current.Range.End : enumerator.Current.Range.Start;
				}
			}

			public C1TextElementStyle CurrentStyle {
				get {
					return isInside ? enumerator.Current.Style : new C1TextElementStyle();
				}
			}

			object IEnumerator.Current {
				get { return Current; }
			}

			/// <summary>
			/// From an end, moves to the next range and reports whether one exists. From a start,
			/// moves to the same range's end and always succeeds.
			/// </summary>
			public bool MoveNext() {
				if(isInside) {
					isInside = false;
					return enumerator.MoveNext();
				}
				isInside = true;
				return true;
			}

			public void Reset() {
				enumerator = enumerable.GetEnumerator();
				isInside = true;
			}

			public void Dispose() {
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Orders streams by their next boundary, which Min relies on.
			/// </summary>
			public int CompareTo(RangeStyleEnumerator other) {
				return Current.CompareTo(other.Current);
			}

			private IEnumerable<C1RangeStyle> enumerable;
			private IEnumerator<C1RangeStyle> enumerator;
			private bool isInside;
		}

		private C1ObservableCollection<IStyleOverride> _overrides = new C1ObservableCollection<IStyleOverride>();
	}
}
