/*
 * Property binding for two-argument functions that records whether its source uses the outer
 * argument, the inner one, or both; DependParamOrdinal is 0 for outer-only, 1 for inner-only,
 * otherwise -1.
 */
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Transformation
{
	internal abstract class BinaryPropertyBinding : PropertyBinding
	{
		#region properties
		public bool DependsOnOuter { get; protected set; }
		public bool DependsOnlyOnOuter { get { return DependsOnOuter && !DependsOnInner; } }
		public bool DependsOnInner { get; protected set; }
		public bool DependsOnlyOnInner { get { return DependsOnInner && !DependsOnOuter; } }

		public override int DependParamOrdinal
		{
			get { return DependsOnlyOnOuter ? 0 : DependsOnlyOnInner ? 1 : -1; }
		}
		#endregion
	}
}
