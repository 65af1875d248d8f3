using System;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Provides the base class for a generic collection of the CoveredElement objects.
	/// </summary>
	public class CoverElementCollection : C1ObservableKeyedCollection<object, CoverElement>
	{
		private readonly CoverElementsPane _owner;

		/// <summary>
		/// Initializes a new instance of the CoveredElementsCollection class.
		/// </summary>
		/// <param name="owner">
		/// CoverElementsPane that owns the CoveredElementsCollection.
		/// </param>
		public CoverElementCollection(CoverElementsPane owner)
		{
			// Chunks use the owner pane to build their data and template, so it is required.
			if (owner == null)
				throw new ArgumentNullException("owner");
			_owner = owner;
		}

		/// <summary>
		/// Gets the CoverElementsPane the CoveredElementsCollection belongs to.
		/// </summary>
		public CoverElementsPane Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets a CoverElement object by index.
		/// </summary>
		/// <param name="index">
		/// The index of the CoverElement object to get.
		/// </param>
		/// <returns>
		/// A CoverElement object.
		/// </returns>
		public new CoverElement this[int index]
		{
			// Read-only by index; changes go through Add, Remove and Clear so notifications fire.
			get { return base[index]; }
		}

		/// <summary>
		/// Gets the key of the specified element.
		/// </summary>
		/// <param name="item">
		/// The element from which to retrieve the key.
		/// </param>
		/// <returns>
		/// The key for the specified element.
		/// </returns>
		protected override object GetKeyForItem(CoverElement item)
		{
			// Items are keyed by their data object, so two CoverElements with the same data object
			// cannot both be added.
			return item.DataObject;
		}
	}
}
