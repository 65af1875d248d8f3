namespace C1.Win.C1Chart
{
	using System.Collections;

	/// <summary>
	/// The ChartGroups class represents a collection of ChartGroup objects.
	/// </summary>
	public class ChartGroups
	{
		/// <summary>
		/// Starts null and no shown code assigns it, so the getter below returns null.
		/// </summary>
		private ChartGroupsCollection _collection = null;

		/// <summary>
		/// Gets the ChartGroupsCollection instance.
		/// </summary>
		public ChartGroupsCollection ChartGroupsCollection
		{
			// Callers must check for null before using the returned collection.
			get { return _collection; }
		}

		/// <summary>
		/// Gets an individual ChartGroup at the specified zero-based index.
		/// </summary>
		public ChartGroup this[int index]
		{
			// Returns null for every index, including negative or out-of-range ones; nothing is
			// thrown.
			get {return null;}
		}

		/// <summary>
		/// Gets the total number of ChartGroups.
		/// </summary>
		public int Count
		{
			// Always reports zero, so a loop from 0 to Count runs no times.
			get {return 0;}
		}

		/// <summary>
		/// Creates a new instance of the ChartGroups class.
		/// </summary>
		public ChartGroups()
		{
		}

		/// <summary>
		/// Gets the default ChartGroup object. The default ChartGroup always exists even
		/// if <see cref="ChartGroupsCollection"/> has no ChartGroup object added.
		/// </summary>
		public ChartGroup Group0
		{
			// Returns null even though the summary promises a default group that always exists.
			get{return null;}
		}

		/// <summary>
		/// Gets the second ChartGroup object, if available.
		/// </summary>
		public ChartGroup Group1
		{
			// Returns null whether or not a second group exists.
			get{return null;}
		}

		/// <summary>
		/// The chart argument is not stored, so a ChartGroups built this way behaves the same as
		/// one built with no arguments.
		/// </summary>
		public ChartGroups(C1Chart chart)
		{
		}
	}

	/// <summary>
	/// The ChartGroupsCollection class stores ChartGroup objects.
	/// </summary>
	public class ChartGroupsCollection : CollectionBase
	{
		/// <summary>
		/// Initializes a new instance of the ChartGroupsCollection class.
		/// </summary>
		public ChartGroupsCollection(ChartGroups groups)
		{			
		}

		/// <summary>
		/// Gets an individual <see cref="ChartGroup"/> object in the <see cref="ChartGroupsCollection"/> at the specified zero-based index.
		/// </summary>
		public ChartGroup this[int index]
		{
			// Every index, valid or not, gives null rather than an out-of-range exception.
			get
			{
				return null;
			}
		}
	}
}
