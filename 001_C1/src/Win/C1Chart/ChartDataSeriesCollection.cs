namespace C1.Win.C1Chart
{
	using System.Collections;

	/// <summary>
	/// The ChartDataSeriesCollection class stores <see cref="ChartDataSeries"/> objects.
	/// </summary>
	public class ChartDataSeriesCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ChartDataSeriesCollection"/> class.
		/// </summary>
		public ChartDataSeriesCollection()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ChartDataSeriesCollection"/> class.
		/// </summary>
		/// <remarks>This constructor is provided for binary compatibility with <see cref="C1Chart"/> versions 2.0 and 1.0.</remarks>
		public ChartDataSeriesCollection(ChartData data)
		{
		}

		/// <summary>
		/// Gets an individual <see cref="ChartDataSeries"/> object in the <see cref="ChartDataSeriesCollection"/> at the specified zero-based index.
		/// </summary>
		public ChartDataSeries this[int index]
		{
			// Gives null for any index, even one that CollectionBase would reject.
			get
			{ 
				return null;
			}
		}
		
		/// <summary>
		/// Removes a specified <see cref="ChartDataSeries"/> object from the <see
		/// cref="ChartDataSeriesCollection"/>.
		/// </summary>
		/// <param name="value">The <see cref="ChartDataSeries"/> object to remove from the <see cref="ChartDataSeriesCollection"/>.</param>
		public void Remove(ChartDataSeries value)
		{			
		}

		/// <summary>
		/// Removes all <see cref="ChartDataSeries"/> objects from the <see
		/// cref="ChartDataSeriesCollection"/>.
		/// </summary>
		public void RemoveAll()
		{
		}

		/// <summary>
		/// Inserts a <see cref="ChartDataSeries"/> object into the <see
		/// cref="ChartDataSeriesCollection"/> at the specified index.
		/// </summary>
		/// <param name="index" >The zero-based index to insert value.</param>
		/// <param name="value">The <see cref="ChartDataSeries"/> object to insert.</param>
		public void Insert(int index, ChartDataSeries value)
		{
		}

		/// <summary>
		/// Passes straight through to the base hook. Any validation of inserted values would belong
		/// here, before the item goes into the list.
		/// </summary>
		protected override void OnInsert(int index, object value)
		{
			base.OnInsert(index, value);
		}

		/// <summary>
		/// Runs after the item is in the list, so it is the place for work that needs the insert to
		/// have finished.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
		}

		/// <summary>
		/// Runs once after Clear, not once per removed item, so per-item cleanup can't rely on it.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
		}

		/// <summary>
		/// Runs after one item is removed through Remove or RemoveAt; Clear goes through
		/// OnClearComplete instead.
		/// </summary>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
		}
	}
}
