using System;
using System.Collections.Generic;
using System.Windows;

namespace FennoRa.Schedule
{
	/// <summary>
	/// Represents a covered element.
	/// </summary>
	public class CoveredElement : DependencyObject
	{
		private FrameworkElement _owner;
		/// <summary>
		/// Maps lane index to state: 1 busy, 0 free. Indices are kept dense from 0.
		/// </summary>
		private Dictionary<int, int> _lanes = new Dictionary<int, int>();

		/// <summary>
		/// Initializes a new instance of the CoverElement class.
		/// </summary>
		/// <param name="owner">
		/// The covered element.
		/// </param>
		public CoveredElement(FrameworkElement owner)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			_owner = owner;
		}

		/// <summary>
		/// Gets an element that owns the CoveredElement object.
		/// </summary>
		public FrameworkElement Owner
		{
			get { return _owner; }
		}

		internal void ClearLanes()
		{
			_lanes.Clear();
		}

		internal bool IsBusyLane(int laneNumber)
		{
			// Asking about an unknown lane grows the map up to that lane with free entries, so the
			// query changes TotalLanes.
			if (!_lanes.ContainsKey(laneNumber))
				AddLane(laneNumber);
			return _lanes[laneNumber] == 1;
		}

		internal bool SetBusyLane(int number)
		{
			if (IsBusyLane(number))
				return false;
			if (_lanes.ContainsKey(number))
				_lanes[number] = 1;
			else
			{
				// This branch is not reached because IsBusyLane has already added the key.
				for (int i = _lanes.Count - 1; i < number; i++)
					_lanes.Add(i, 0);
				_lanes.Add(number, 1);
			}
			return true;
		}

		internal void AddLane()
		{
			// Appends the next index; this assumes the keys run 0 to Count-1 with no gaps.
			_lanes.Add(_lanes.Count, 0);
		}

		internal void AddLane(int number)
		{
			// Fills every missing index up to and including number; it does nothing if number is
			// below Count.
			for (int i = _lanes.Count; i <= number; i++)
			{
				_lanes.Add(i, 0);
			}
		}

		internal int TotalLanes 
		{ 
			get { return _lanes.Count; } 
		}
	}
}
