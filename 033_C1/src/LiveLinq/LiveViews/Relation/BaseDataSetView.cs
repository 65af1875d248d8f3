/*
 * Unordered view over an observable source: it passes no order to the base, reports ViewType.Set,
 * and clones into another set view over the same source.
 */
using System;
using C1.LiveLinq.DataStructures;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.LiveViews.Relation
{
	[DoNotObfuscate]
	internal sealed class BaseDataSetView<T> : BaseDataView<T>
	{
		public BaseDataSetView(IObservableSource<T> source, bool isUpdateTarget)
			: base(source, null, isUpdateTarget)
		{ }

		public override ViewType Type
		{
			get { return ViewType.Set; }
		}

		internal override ViewImpl<T> Clone(bool isUpdateTarget)
		{
			return new BaseDataSetView<T>(_source, isUpdateTarget);
		}
	}
}
