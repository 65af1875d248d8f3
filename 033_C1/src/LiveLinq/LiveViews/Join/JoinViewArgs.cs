/*
 * Carries the outer and inner join sides plus the update-target flag for join views. Clone copies
 * each side through its own Clone, while From and ToBinary convert to and from BinaryViewArgs;
 * From casts through object, so the binary args' sides must already be JoinSide instances with the
 * same key type.
 */
using System.Linq.Expressions;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Transformation;

namespace C1.LiveLinq.LiveViews.Join
{
	internal struct JoinViewArgs<TOuter, TInner, TKey>
	{
		#region Fields
		internal JoinSide<TOuter, TKey> Outer;
		internal JoinSide<TInner, TKey> Inner;
		internal bool IsUpdateTarget;
		#endregion

		internal JoinViewArgs<TOuter, TInner, TKey> Clone()
		{
			return new JoinViewArgs<TOuter, TInner, TKey>() { Outer = Outer.Clone(), Inner = Inner.Clone(), IsUpdateTarget = IsUpdateTarget };
		}

		internal static JoinViewArgs<TOuter, TInner, TKey> From(BinaryViewArgs<TOuter, TInner> args)
		{
			return new JoinViewArgs<TOuter, TInner, TKey>() { Outer = (JoinSide<TOuter, TKey>)(object)args.Outer, Inner = (JoinSide<TInner, TKey>)(object)args.Inner, IsUpdateTarget = args.IsUpdateTarget };
		}

		internal BinaryViewArgs<TOuter, TInner> ToBinary()
		{
			return new BinaryViewArgs<TOuter, TInner>() { Outer = Outer, Inner = Inner, IsUpdateTarget = IsUpdateTarget };
		}
	}
}
