/*
 * Filters a source view by comparing a key taken from each item with a filter key held in a
 * bindable dependency object. Changes to the key, the operator or case sensitivity all go through
 * UpdateCurrentFilter. It builds an item filter that GenerateQuery adds to the cache query, and it
 * rebuilds the live selection, whose predicate calls PassesFilter with the current key. Setting
 * the key to Unfiltered turns filtering off in both paths. The key container reaches its view only
 * through a weak reference, so a live binding does not keep the view alive.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using C1.Data.ClientDb;
using C1.Data.DataSource;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using SmartAssembly.Attributes;

namespace C1.Data.ClientViews
{
	/// <summary>
	/// An operation that filters a view.
	/// </summary>
	internal class FilteredViewOp<T> : UnaryClientViewOp<T>
	{
		/// <summary>
		/// Maps an item to its key. The body type is the filter key type, and the body and
		/// parameters are reused to build both filter predicates.
		/// </summary>
		internal readonly LambdaExpression _keySelector;
		private Func<T, object> _keySelectorFunc;

		/// <summary>
		/// Sentinel key: while FilterKey holds it, no filter is built and every item passes.
		/// </summary>
		public static readonly object Unfiltered = new UnfilteredKey();

		private class UnfilteredKey
		{
			public override string ToString()
			{
				return string.Format("FilterView<{0}>.Unfiltered", typeof(T).Name);
			}
		}

		#region FilterKeyContainer

		private class FilterKeyContainer : DependencyObject
		{
			private static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
				"Value",
				typeof(object),
				typeof(FilterKeyContainer),
				new PropertyMetadata(OnChanged));

			public object Value
			{
				get
				{
					return GetValue(ValueProperty);
				}
				set
				{
					SetValue(ValueProperty, value);
				}
			}

			internal WeakReference _owner;

			private static void OnChanged(DependencyObject obj, DependencyPropertyChangedEventArgs prop)
			{
				var key = (FilterKeyContainer)obj;

				// Once the view has been collected, the value is cleared instead of notifying
				// anyone.
				if (!key._owner.IsAlive)
				{
					key.ClearValue(ValueProperty);
					return;
				}

				var view = key._owner.Target as FilteredViewOp<T>;
				if (view != null)
				{
					view.OnFilterKeyChanged();
				}
			}

			/// <summary>
			/// Returns false and binds nothing when a path segment starts with the command prefix,
			/// or when an explicit Source has no instance property named by the first segment. A
			/// null binding clears the value and counts as success.
			/// </summary>
			internal bool Bind(Binding binding)
			{
				if (binding == null)
				{
					ClearValue(ValueProperty);
					return true;
				}

				if (binding.Path != null && !string.IsNullOrEmpty(binding.Path.Path))
				{
					var parts = binding.Path.Path.Split('.');
					if (parts.Length == 0)
					{
						return false;
					}

					if (parts.Any(path => path.StartsWith(DataSourceUtil.CommandPrefix)))
					{
						return false;
					}

					if (binding.Source != null)
					{
						var type = binding.Source.GetType();
						var prop = type.GetProperty(parts[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
						if (prop == null)
						{
							return false;
						}
					}
				}

				BindingOperations.SetBinding(this, ValueProperty, binding);
				return true;
			}
		}
		#endregion

		#region Item filter factory
		private struct FilterArgs
		{
			public object Key;
			public FilterOperator Op;
			public bool CaseSensitive;
		}

		/// <summary>
		/// Creates a factory that creates an IItemFilter instances taking filter settings as parameters.
		/// </summary>
		private Func<FilterArgs, IItemFilter<T>> CreateItemFilterFactory(LambdaExpression keySelector, Func<T, object> keySelectorFunc)
		{
			return ItemFilter.CreateFactory(
				(FilterArgs args) =>
				{
					// The expression applies the operator to the selector body, with the key as a
					// constant of the body type. If no expression can be built, the predicate is
					// the constant false and nothing passes.
					var selectorBody = ClientViewSourceHelper.ApplyFilterToExpression(
						keySelector.Body,
						args.Op,
						args.CaseSensitive,
						Expression.Constant(args.Key, keySelector.Body.Type));
					if (selectorBody == null)
					{
						selectorBody = Expression.Constant(false);
					}

					return Expression.Lambda<Func<T, bool>>(
						selectorBody,
						keySelector.Parameters);
				},
				(FilterArgs args) => (T item) =>
				{
					// The delegate form runs the compiled key selector on each item and compares
					// the result at run time.
					return ClientViewSourceHelper.ApplyFilterOperator(args.Op, args.CaseSensitive, keySelectorFunc(item), args.Key);
				});
		}

		/// <summary>
		/// Reads the key on every call, so the selection predicate follows key changes without
		/// needing a new predicate. CreateSelection finds this method by name, so renaming it
		/// breaks the selection.
		/// </summary>
		[DoNotObfuscate]
		internal bool PassesFilter(object value)
		{
			object key = GetCoercedFilterKey();
			if (key is UnfilteredKey)
			{
				return true;
			}

			return ClientViewSourceHelper.ApplyFilterOperator(Operator, IsCaseSensitive, value, key);
		}

		#endregion

		#region Selection view

		private ViewImpl<T> CreateSelection()
		{
			var keyValue = _keySelector.Body;
			// Builds item => this.PassesFilter((object)keyBody) over the selector's own
			// parameters; boxing the key lets one method handle every key type.
			var passesFilter = Expression.Call(Expression.Constant(this), "PassesFilter", null,
				Expression.Convert(keyValue, typeof(object))
			);

			var filterPredicate =
				Expression.Lambda<Func<T, bool>>(passesFilter, _keySelector.Parameters.ToArray());

			return new C1.LiveLinq.LiveViews.Selection.SelectionSetView<T>(Source.BaseOp.MakeUnaryViewArgs(), filterPredicate.ToFunc());
		}

		#endregion

		#region Ctor

		internal FilteredViewOp(ClientViewOperator<T> source, LambdaExpression keySelector, Func<T, object> keySelectorFunc)
			: this(source, keySelector, keySelectorFunc, new FilterKeyContainer())
		{
		}

		private FilteredViewOp(ClientViewOperator<T> source, LambdaExpression keySelector, Func<T, object> keySelectorFunc, FilterKeyContainer filterKey)
			: this(source, null, keySelector, keySelectorFunc, filterKey)
		{
			// Real is assigned only after the chained constructor has run, so that call skipped
			// Rebuild; this second call rebuilds the new selection.
			Real = CreateSelection();
			UpdateCurrentFilter();
		}

		private FilteredViewOp(ClientViewOperator<T> source, ViewImpl<T> baseOp, LambdaExpression keySelector, Func<T, object> keySelectorFunc, FilterKeyContainer filterKey)
			: base(source, baseOp)
		{
			_filterKey = filterKey;
			_filterKey._owner = new WeakReference(this);
			_keySelectorFunc = keySelectorFunc;
			_keySelector = keySelector;
			// The factory has to exist before UpdateCurrentFilter below, which calls it.
			_filterFactory = CreateItemFilterFactory(keySelector, keySelectorFunc);

			// With no key set yet, this builds a filter for a null key, or for the default value
			// of a value-type key. Only Unfiltered disables filtering.
			UpdateCurrentFilter();
		}
		#endregion

		#region Filter key

		public object FilterKey
		{
			get { return _filterKey.Value; }
			set { _filterKey.Value = value; }
		}

		private object GetCoercedFilterKey()
		{
			object key = FilterKey;

			// For an int key, a null key becomes 0, and items are compared against 0.
			if (key == null && FilterKeyType.IsValueType)
			{
				key = ReflectionExtensions.GetDefaultValue(FilterKeyType);
			}

			return key;
		}

		public Type FilterKeyType
		{
			get
			{
				return _keySelector.Body.Type;
			}
		}

		public bool BindFilterKey(Binding binding)
		{
			return _filterKey.Bind(binding);
		}

		private void OnFilterKeyChanged()
		{
			object key = GetCoercedFilterKey();

			// A key that doesn't fit the key type, other than Unfiltered, raises ArgumentException
			// naming both types.
			if (!ReflectionExtensions.IsValidValue(FilterKeyType, key)
				&& !(key is UnfilteredKey))
			{
				throw new ArgumentException(EMData.FilteredView_BadFilterKey.InvariantFormat(FilterKeyType, key.GetType()));
			}

			UpdateCurrentFilter();
		}
		#endregion
		#region Operator

		public FilterOperator Operator
		{
			get { return _op; }
			set
			{
				// An unchanged value returns early, so no query change or rebuild happens.
				if (_op == value)
				{
					return;
				}

				_op = value;
				UpdateCurrentFilter();
			}
		}

		public bool IsCaseSensitive
		{
			get { return _isCaseSensitive; }
			set
			{
				if (_isCaseSensitive == value)
				{
					return;
				}

				_isCaseSensitive = value;
				UpdateCurrentFilter();
			}
		}
		#endregion

		#region Item filtering
		private FilterOperator _op = FilterOperator.IsEqualTo;
		private bool _isCaseSensitive = false;
		private FilterKeyContainer _filterKey;
		private IItemFilter<T> _currentFilter;
		private Func<FilterArgs, IItemFilter<T>> _filterFactory;

		private void UpdateCurrentFilter()
		{
			object key = GetCoercedFilterKey();
			// Unfiltered gives a null filter, so GenerateQuery adds no Where clause.
			_currentFilter = key is UnfilteredKey ? null : _filterFactory(new FilterArgs { Key = key, Op = Operator, CaseSensitive = IsCaseSensitive });
			OnQueryChanged();
			// Real can still be null during construction.
			if (Real != null)
			{
				Rebuild();
			}
		}

		internal override ClientQuery<T> GenerateQuery()
		{
			var result = base.GenerateQuery();

			if (_currentFilter != null)
			{
				result = result.Where(_currentFilter);
			}

			return result;
		}
		#endregion

		#region ClientViewOperator Members
		public override ClientViewOperatorType ClientOpType
		{
			get { return ClientViewOperatorType.Filter; }
		}
		#endregion

		internal override View<T> CreateWrapper()
		{
			return new FilteredView<T>(this);
		}

		protected override ViewImpl<T> Clone(ViewImpl<T> baseOp)
		{
			// Each clone gets its own key container, so the clone starts unbound but with this view's
			// key, operator and case setting.
			var clone = new FilteredViewOp<T>(Source, baseOp, _keySelector, _keySelectorFunc, new FilterKeyContainer());
			// These fields are set directly, which skips the setters' rebuilds. Assigning
			// FilterKey notifies only when the value differs from the new container's default, so
			// the explicit UpdateCurrentFilter call is still needed.
			clone._op = _op;
			clone._isCaseSensitive = _isCaseSensitive;
			clone.FilterKey = FilterKey;
			clone.UpdateCurrentFilter();
			return clone;
		}
	}
}
