/*
 * Adds a typed Value that hides the object one, and GetValue with an allowExceptions flag. It also
 * carries a settable expected-value factory and its source.
 */
using System;

namespace C1.LiveLinq.LiveViews.Aggregation
{
	internal interface IAggregationView<TResult> : IAggregationView
	{
		Func<object, TResult> ExpectedValueFactory
		{ get; set; }

		object ExpectedValueFactorySource
		{ get; set; }

		new TResult Value
		{ get; }

		TResult GetValue(bool allowExceptions);
	}
}
