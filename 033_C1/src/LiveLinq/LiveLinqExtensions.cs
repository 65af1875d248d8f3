/*
 * Internal extension helpers for live queries: they wrap key-selector failures with the failing
 * item, pick a list view of an observable source, compare sources, render sort keys as text, and
 * add pairs to tuple lists.
 */
namespace C1.LiveLinq
{
	using System; 
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using System.Text;
	using C1.LiveLinq.Collections; 
	using C1.LiveLinq.Collections.Adapters;
	using C1.LiveLinq.Optimization;
	using C1.LiveLinq.Optimization.Sources;

	static class LiveLinqExtensions
	{
		internal static TKey CallSafe<T, TKey>(this Func<T, TKey> keySelector, T item)
		{
			try
			{
				return keySelector(item);
			}
			catch (Exception ex)
			{
				// The rethrown exception names the item and keeps the selector's exception as its
				// inner exception.
				throw new InvalidOperationException(EMCommon.ExceptionInKeySelector.InvariantFormat(item), ex);
			}
		}



		internal static IList<T> GetMaterializedList<T>(this IObservableSource<T> source, LiveViews.ViewOrder order, bool enforceMaterialization)
		{
			// Unless forced, the source itself is reused if it is a generic list, or wrapped if it
			// is non-generic; otherwise it is materialized in the requested order.
			if (!enforceMaterialization)
			{
				var l = source as IList<T>;
				if (l != null)
					return l;

				var lc = source as IList;
				if (lc != null)
					return new ObservableListAdapter<T>(source);
			}

			return new MaterializedList<T, T>(source, IdentityFunction<T>.Delegate, IdentityFunction<T>.Delegate, Optimization.LogicalOperators.OperatorOrder.For(order));
		}



		internal static bool HasSameSourceAs(this object left, object right)
		{
			if (object.Equals(left, right))
				return true;

			// Unequal objects still share a source if the left one is a source provider that
			// reports so.
			var isp = left as ISourceProvider;
			return isp != null && isp.HasSameSourceAs(right);
		}



		internal static string KeysToString(IList<IKeyComponent> keys, bool forXml)
		{
			var builder = new StringBuilder();

			if (forXml)
				builder.Append("|");

			// The first key's parameter name stands for every key, so keys must be non-empty; two
			// keys give, for example, "x => x.A asc, x.B desc".
			builder.Append(keys[0].KeySelector.Parameters[0].Name)
				.Append(forXml ? "| " : " => ");

			for (int i = 0; i < keys.Count(); i++)
			{
				if (i > 0)
					builder.Append(", ");

				builder.Append(keys[i].KeySelector.Body);

				if (keys[i].Order == Order.Ascending)
					builder.Append(" asc");
				else if (keys[i].Order == Order.Descending)
					builder.Append(" desc");
			}

			return builder.ToString();
		}

		internal static void Add<T1, T2>(this IList<Tuple<T1, T2>> list, T1 item1, T2 item2)
		{
			list.Add(Tuple.Create(item1, item2));
		}
	}
}
