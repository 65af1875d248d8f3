using System;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews
{
	// used to run the same functionality for 1-argument functions on viewRows
	// (it converts it to a 1-argument function on the items)
	internal class RowFunction<T, TResult> :Function<ViewRow<T>, TResult>
	{
		// the original (1-arg) version of the function
		public Function<T, TResult> Original
		{
			get;
			private set;
		}

		/// <summary>
		/// Identity is decided by the item function alone.
		/// </summary>
		public override bool IsIdentityFunction(bool allowConversion)
		{
			return Original.IsIdentityFunction(allowConversion);
		}

		/// <summary>
		/// Must be static because it runs inside the base constructor call, before Original is
		/// assigned.
		/// </summary>
		private static System.Linq.Expressions.Expression<Func<ViewRow<T>, TResult>> ChangeArgType(
			System.Linq.Expressions.Expression<Func<T, TResult>> lambda)
		{
			var body = Lambda.ExtractBody(lambda, ViewRow<T>.ItemProperty);
			
			return Lambda.Function<ViewRow<T>, TResult>(body, ViewRow<T>.Parameter);
		}

		public RowFunction(Function<T, TResult> lambda)
			:base(ChangeArgType(lambda.Expression))
		{
			Original = lambda;
		}

		/// <summary>
		/// The delegate bypasses the rebuilt row expression and calls the original item function on
		/// row.Item.
		/// </summary>
		protected override Func<ViewRow<T>, TResult> Compile()
		{
			var compiled = Original.AsDelegate();
			// The compiled item delegate is fetched once; each call only reads row.Item.
			return row => compiled(row.Item);
		}
	}

	// used to run the same functionality for 2-argument functions on viewRows
	// (it converts it to a 2-argument function on the items)
	internal class RowFunction<T1, T2, TResult> :Function<ViewRow<T1>, ViewRow<T2>, TResult>
	{
		// the original (2-arg) version of the function
		public Function<T1, T2, TResult> Original
		{
			get;
			private set;
		}

		private static System.Linq.Expressions.Expression<Func<ViewRow<T1>, ViewRow<T2>, TResult>> ChangeArgType(
			System.Linq.Expressions.Expression<Func<T1, T2, TResult>> lambda)
		{
			var body = Lambda.ExtractBody(lambda, ViewRow<T1>.ItemProperty, ViewRow<T2>.ItemProperty);

			return Lambda.Function<ViewRow<T1>, ViewRow<T2>, TResult>(body, ViewRow<T1>.Parameter, ViewRow<T2>.Parameter);
		}

		/// <summary>
		/// There is no Compile or IsIdentityFunction override here, so both come from the base
		/// class rather than from Original.
		/// </summary>
		public RowFunction(Function<T1, T2, TResult> lambda)
			:base(ChangeArgType(lambda.Expression))
		{
			Original = lambda;
		}
	}
}
