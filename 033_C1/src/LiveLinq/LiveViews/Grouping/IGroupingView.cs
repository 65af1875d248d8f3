/*
 * Contract of a grouping view. It exposes its source argument, key selection, listener tracker,
 * element transformation and element property metadata. It also offers rebuild, maintenance,
 * initialization and source-log reset calls.
 */
using System.Linq.Expressions;

namespace C1.LiveLinq.LiveViews.Grouping
{
	internal interface IGroupingView<TSource, TKey, TElement>
	{
		ViewArgument<TSource> Source
		{ get; }

		TKey SelectKey(TSource item);

		ListenerTracker Listeners
		{ get; }

		void ResetSourceLogs();

		C1.LiveLinq.LiveViews.Transformation.UnaryTransformation<TSource, TElement> ElementTransformation
		{ get; }

		ViewRowPropertyDescriptorCollection ElementRowProperties
		{ get; }

		bool IsDeletedStateAvailable
		{ get; }

		PropertyDescriptorCollection ElementProperties
		{ get; }

		void RebuildRecursive();

		bool Maintain(bool force);

		void Rebuild();

		bool EnsureInitialized(bool build);

		void OnExpectedToBeLoaded();

		ViewRowPropertyDescriptor SourceKeyProperty
		{ get; set; }
	}
}
