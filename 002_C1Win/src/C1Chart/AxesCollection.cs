/*
 * Holds a chart area's three axes in fixed slots (X at 0, Y at 1, Y2 at 2) and exposes them
 * read-only. Callers look axes up by index or by name, removal throws, and SetAxes swaps axes in
 * both this list and the parent area. A nested designer editor saves the whole chart as a string
 * when editing starts and reloads it if the user cancels.
 */
namespace C1.Win.C1Chart
{
	using System;
	using System.Collections;
	using System.Drawing.Design;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using C1.Win.C1Chart.Designer;
	using System.Windows.Forms.Design;
	using System.Windows.Forms;
	
	/// <summary>
	/// Represents a collection of axes.
	/// </summary>
	[Editor(typeof(AxesCollection.ReadOnlyCollectionEditor), typeof(UITypeEditor))]
	public class AxesCollection : CollectionBase
	{
		private ChartArea m_parent;

		internal AxesCollection(ChartArea parent)
		{
			this.m_parent = parent;

			// The slot order set here (X, Y, Y2) is what both indexers and SetAxes rely on.
			Area area = Area.newAreaFromChartArea(this.m_parent);
			this.InnerList.AddRange(new Axis[] { area.AxisX,
												 area.AxisY,
												 area.AxisY2});
			// The list is never grown after this, so trimming leaves exactly the three slots.
			this.InnerList.TrimToSize();
			
		}

        /// <summary>
        /// Gets an axis at the specified index.
        /// </summary>
		public Axis this [int index]
		{
			get
			{
				return (Axis) this.InnerList[index];
			}
		}

        /// <summary>
        /// Gets an axis with the specified axis name.
        /// </summary>
		public Axis this[string AxisName]
		{
			get 
			{
				// Any other name, including null, keeps idx 0 and returns the X axis; for example
				// "Y2" gives 2 but "Z" or "Y 2" gives 0.
				int idx = 0;
				switch (AxisName)
				{
					case "X":
					case "x":
						idx = 0;
						break;
					case "Y":
					case "y":
						idx = 1;
						break;
					case "Y2":
					case "y2":
						idx = 2;
						break;
				}
				return this [idx];
			}
		}

		/// <summary>
        /// Removes all Axes from the collection.
		/// This method is not supported.
		/// </summary>
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new void Clear()
		{
			throw new NotSupportedException();
		}

		/// <summary>
        /// Removes the <see cref="Axis"/> at the specified index.
		/// This method is not supported.
		/// </summary>
		/// <exclude/>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public new void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		internal AxesCollectionForSerialization serialAxes ()
		{
			return new AxesCollectionForSerialization (this);
		}

		/// <summary>
		/// A null argument leaves that axis in place. Each non-null one replaces both the list slot
		/// and the matching parent property, so the two stay in step.
		/// </summary>
		internal void SetAxes (ChartAxis axisX, ChartAxis axisY, ChartAxis axisY2)
		{
			if (axisX != null)
			{
				this.InnerList[0] = axisX;
				m_parent.AxisX = axisX;
			}
			if (axisY != null)
			{
				this.InnerList[1] = axisY;
				m_parent.AxisY = axisY;
			}
			if (axisY2 != null)
			{
				this.InnerList[2] = axisY2;
				m_parent.AxisY2 = axisY2;
			}

			// Owners are reset on all three axes, not only the replaced ones, before the parent is
			// notified once.
			foreach (Axis axis in this)
				axis._axis._setOwner (m_parent);

			m_parent.NotifyChanges ();
		}
		
		/// <exclude/>
		public class ReadOnlyCollectionEditor : C1PreorderedReadOnlyCollectionEditor
		{
			protected C1Chart m_chart = null;

			public ReadOnlyCollectionEditor(Type type) : base(type)
			{
			}
			
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) 
			{
				
				if(value is AxesCollection)
				{
					AxesCollection coll = (AxesCollection) value;
					// The snapshot is taken before the base editor opens its form so that Cancel
					// has a state to go back to; with no chart nothing is saved.
					m_chart = coll.m_parent._chart;
					if (m_chart != null) {
						m_savedChart = m_chart.SaveChartToString ();
					}
				}

				return base.EditValue (context, provider, value);
			}
			
			protected override void OnCancelButtonClick(object sender, EventArgs e)
			{
				// Clearing the snapshot after reloading means a later cancel without a new edit
				// does not reload it again.
				if (m_chart != null && m_savedChart.Length > 0)
				{
					m_chart.LoadChartFromString (m_savedChart);
					m_savedChart = string.Empty;
				}
			}
		}
	}
}
