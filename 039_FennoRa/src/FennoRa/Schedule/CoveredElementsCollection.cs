using System.Collections.Generic;
using System.Windows;
using C1.C1Schedule;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Provides the base class for a generic collection of the CoveredElement objects.
	/// </summary>
	public class CoveredElementsCollection : C1ObservableKeyedCollection<FrameworkElement, CoveredElement>
	{
		internal void ClearLanes()
		{
			// Clears lane state of each covered cell; shared wrappers are cleared for every
			// element that uses them.
			for (int i = 0; i < Count; i++)
				this[i].ClearLanes();
		}

		internal int GetFreeLane()
		{
			// A lane is free only if no covered cell marks it busy; with no cells, TotalLanes is
			// -1 and the scan is skipped.
			int total = TotalLanes;
			int result = -1;
			for (int i = 0; i < total; i++)
			{
				bool trueEmpty = true;
				for (int j = 0; j < Count; j++)
				{
					if (this[j].IsBusyLane(i))
					{
						trueEmpty = false;
						break;
					}
				}
				if (trueEmpty)
				{
					result = i;
					break;
				}
			}
			if (result == -1)
			{
				// With no free lane, one lane is added to every cell and that new index is used.
				result = total;
				for (int j = 0; j < Count; j++)
				{
					this[j].AddLane();
				}
			}
			for (int j = 0; j < Count; j++)
			{
				this[j].SetBusyLane(result);
			}
			return result;
		}

		/// <summary>
		/// Gets the key of the specified covered element.
		/// </summary>
		/// <param name="item">
		/// The covered element from which to retrieve the key.
		/// </param>
		/// <returns>
		/// The key for the specified covered element.
		/// </returns>
		protected override FrameworkElement GetKeyForItem(CoveredElement item)
		{
			return item.Owner;
		}

		internal ICollection<FrameworkElement> Elements
		{
			// Exposes the keys of the lookup dictionary, which KeyedCollection creates only once
			// items exist.
			get { return this.Dictionary == null ? new List<FrameworkElement>() : (ICollection<FrameworkElement>)this.Dictionary.Keys; }
		}

		internal int TotalLanes
		{
			get
			{
				int max = -1;
				for (int i = 0; i < Count; i++)
				{
					int lanes = this[i].TotalLanes;
					if (lanes > max)
						max = lanes;
				}
				return max;
			}
		}

		/// <summary>
		/// Compares only as sets by count and membership; order is ignored and duplicates in coll
		/// are not detected.
		/// </summary>
		internal bool IsEqualCollection(System.Collections.Generic.IList<FrameworkElement> coll)
		{
			if (Count == coll.Count)
			{
				foreach (CoveredElement element in Items)
				{
					if (!coll.Contains(element.Owner))
						return false;
				}
				return true;
			}

			return false;
		}
	}
}
