using System;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Provides the base class for a generic collection of the CoverElement objects.
	/// </summary>
	public class CoverElementChunkCollection : C1.C1Schedule.C1ObservableCollection<CoverElementChunk>
	{
		private readonly CoverElement _owner;

		/// <summary>
		/// Initializes a new instance of the CoverElementChunkCollection class.
		/// </summary>
		/// <param name="owner">
		/// CoverElement that owns the CoverElementChunkCollection.
		/// </param>
		public CoverElementChunkCollection(CoverElement owner)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			_owner = owner;
		}

		/// <summary>
		/// Gets the CoverElementsPane the CoverElementChunkCollection belongs to.
		/// </summary>
		public CoverElement Owner
		{
			get { return _owner; }
		}

		#region CoverElementChunkCollection overrides

		protected override void InsertItem(int index, CoverElementChunk item)
		{
			// Setting the owner before inserting lets Add listeners see IsFirst and IsLast
			// correctly.
			item.SetOwner(this.Owner);
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			CoverElementChunk chunk = this[index];
			// Owner is cleared so the removed chunk reports neither first nor last.
			chunk.SetOwner(null);
			base.RemoveItem(index);
		}

		protected override void ClearItems()
		{
			for (int i = 0; i < this.Count; i++)
			{
				// Every chunk is detached before the Reset notice, since Reset carries no items
				// for listeners to clean up.
				this[i].SetOwner(null);
			}
			base.ClearItems();
		}

		protected override void SetItem(int index, CoverElementChunk item)
		{
			CoverElementChunk chunk = this[index];
			// The outgoing chunk is detached and the new one attached before Replace is raised.
			chunk.SetOwner(null);
			item.SetOwner(this.Owner);
			base.SetItem(index, item);
		}

		#endregion
	}
}
