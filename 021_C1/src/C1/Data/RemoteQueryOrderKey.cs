/*
 * Sort key that applies its selector and direction to a remote query through OrderBy, passing
 * useThenBy through.
 */
using System.Linq.Expressions;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;

namespace C1.Data
{
	internal class RemoteQueryOrderKey<T, TKey> : OrderKey<T, TKey>, IRemoteQueryOrderKey<T>
	{
		/// <summary>
		/// Wraps the lambda in a Function before delegating to the other constructor.
		/// </summary>
		public RemoteQueryOrderKey(LambdaExpression keySelector, bool ascending)
			: this(new Function<T,TKey>(keySelector), ascending)
		{
		}

		public RemoteQueryOrderKey(Function<T, TKey> keySelector, bool ascending)
			: base(keySelector, ascending)
		{}

		public IRemoteQuery<T> OrderBy(IRemoteQuery<T> query, bool useThenBy)
		{
			return query.OrderBy(KeySelector, Ascending, useThenBy);
		}
	}
}
