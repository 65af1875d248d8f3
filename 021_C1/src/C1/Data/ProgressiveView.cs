using System;
using C1.Data.ClientDb;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Utils;
using C1.Data.ClientViews;

namespace C1.Data
{
	/// <summary>
	/// Represents a <see cref="ClientView{T}"/> that loads data asynchronously, yet sequentialy.
	/// </summary>
	/// <typeparam name="T">Type of entities in the view.</typeparam>
	public class ProgressiveView<T> : ClientView<T>, IProgressiveView
	{
		internal ProgressiveView(ProgressiveViewOp<T> rootOp)
			: base(rootOp)
		{}

		/// <summary>
		/// Determines how many items are loaded and viewed at one client step.
		/// </summary>
		/// <remarks>
		///	<para>
		/// Client view with LoadSize = 0 loads all data at one step.</para>
		/// <para>
		/// Setting LoadSize to 1 will load and display item by item - this obviously is not useful. However, setting it to even
		/// moderately low number (e.g. 20, 50, 100) can have very positive impact for more complex queries sent to server. For example
		/// when there's an intensive <see cref="ClientView{T}.Sorting"/> applied in the query, the server might often need a
		/// while to generate the first page. Using slices improves response time dramatically.
		/// </para>
		/// <para>
		/// This technique (progressive sequential loading) is applicable in situations where the error handling is a non-issue
		/// and where all returned items can directly be filtered and sorted without the need for server to provide more precise
		/// information for the client as a whole. In other words, the technique is applicable when view has no paging and no
		/// group summaries.
		/// </para>
		/// </remarks>
		public int LoadSize
		{
			// The value is read from and written to the root operator, so a change takes effect on
			// the next load.
			get { return ((ProgressiveViewOp<T>)(object)RootOp).LoadSize; }
			set { ((ProgressiveViewOp<T>)(object)RootOp).LoadSize = value; }
		}
	}
}
