using System;
using System.Collections;

namespace C1.Win.C1Chart
{
	//============================================================================
	/// <summary>
	/// Collection of Axis objects. Provides read-only access to Axes.
	/// You cannot insert new or remove existing Axes, although
	/// you can modify the existing Axes.
	/// </summary>
	public class AxesCollection : CollectionBase
	{
		private ChartArea m_parent;

		//--------------------------------------------------------------------------
		internal AxesCollection( ChartArea parent)
		{
			m_parent = parent;
			// Builds a wrapper area around the parent chart area only to take its three axis
			// objects; the wrapper itself is not kept.
			Area dummy = Area.newAreaFromChartArea(m_parent);

			// Order is fixed: index 0 is X, 1 is Y, 2 is Y2. SetAxes and the name indexer both
			// depend on it.
			InnerList.AddRange(new Axis[] {dummy.AxisX, dummy.AxisY, 
											  dummy.AxisY2});
			InnerList.TrimToSize();
		}

		public Axis this[int index]	
		{
			get
			{
				return (Axis)(InnerList[index]);
			}
		}

		public Axis this[string AxisName]
		{
			get
			{
				// An unrecognized name, including an empty string, falls through and returns the X
				// axis at index 0 rather than throwing.
				int index = 0;
				switch(AxisName)
				{
					case "X":
					case "x":
						index = 0;
						break;
					case "Y":
					case "y":
						index = 1;
						break;
					case "Y2":
					case "y2":
						index = 2;
						break;
				}

				return this[index];
			}
		}

		//--------------------------------------------------------------------------
		public void Clear()
		{
			throw new NotSupportedException();
		}

        public void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

		//--------------------------------------------------------------------------
		internal AxesCollectionForSerialization serialAxes()
		{
			return new AxesCollectionForSerialization(this);
		}

		//--------------------------------------------------------------------------
		internal void SetAxes( ChartAxis axisX, ChartAxis axisY, ChartAxis axisY2)
		{
			// A null argument leaves that axis unchanged, so callers can replace one or two axes
			// at a time.
			if (axisX != null)
			{
				InnerList[0] = Axis.newAxisFromChartAxis(axisX);
				m_parent.AxisX = axisX;
			}
			if (axisY != null)
			{
				InnerList[1] = Axis.newAxisFromChartAxis(axisY);
				m_parent.AxisY = axisY;
			}
			if (axisY2 != null)
			{
				InnerList[2] = Axis.newAxisFromChartAxis(axisY2);
				m_parent.AxisY2 = axisY2;
			}

            // even if only some axes are set, all three axis objects
            // belonging to this collection need their owner set.
            foreach (Axis axis in this)
            {
                axis._axis._setOwner(m_parent);
            }
            // Raised once after all three slots are updated, so listeners never see a
            // half-replaced set of axes.
            m_parent.NotifyChanges();
		}

    }
}
