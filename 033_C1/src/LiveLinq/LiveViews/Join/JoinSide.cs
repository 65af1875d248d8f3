/*
 * Pairs one side of a join, a view argument, with the function that extracts each item's join key.
 * Errors thrown by that function are rethrown as InvalidOperationException naming the item.
 */
using System;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Join
{
	internal class JoinSide<T, TKey> : ViewArgument<T>
	{
		RowFunction<T, TKey> _rowKeySelector;

		public Function<T, TKey> KeySelector { get; private set; }

		public Func<T, TKey> AsDelegate()
		{
			return KeySelector.AsDelegate();
		}

		public RowFunction<T, TKey> RowKeySelector
		{
			// Built from KeySelector on first read and then reused. KeySelector is set only in the
			// constructor, so the cached value stays in step with it.
			get { return _rowKeySelector ?? (_rowKeySelector = new RowFunction<T, TKey>(KeySelector)); }
		}

		public JoinSide(ViewImpl<T> view, Function<T, TKey> keySelector)
			: base(view.DestroyOrder())
		{
			KeySelector = keySelector;
		}

		public TKey SelectKey(T item)
		{
			var func = AsDelegate();
			// Any exception from the selector becomes an InvalidOperationException whose message
			// is formatted with the item, and the original is kept as the inner exception.
			try
			{
				return func(item);
			}
			catch (Exception ex)
			{
				throw new InvalidOperationException(
					EMCommon.ExceptionInKeySelector.InvariantFormat(item), ex);
			}
		}

		public TKey SelectKey(ViewRow<T> row)
		{
			return SelectKey(row.Item);
		}

		public JoinSide<T, TKey> Clone()
		{
			return new JoinSide<T, TKey>(View, KeySelector);
		}

		protected override ViewArgument<T> CloneCore(ViewImpl<T> view)
		{
			return new JoinSide<T, TKey>(view, KeySelector);
		}

		public bool DoesKeySelectorPreserveRefToArg()
		{
			return KeySelector.DoesFuncPreserveRefToArg(View.ResultInfo);
		}
	}
}
