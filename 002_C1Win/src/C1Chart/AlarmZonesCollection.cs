using System;
using System.Collections;
using C1.Util.Localization;
using C1.Win.C1Chart.Designer;
using System.ComponentModel;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// <para>The <b>AlarmZonesCollection</b> defines a collection containing zero or more <see cref="C1.Win.C1Chart.AlarmZone"/>
	/// objects.</para>
	/// <para>It inherits from <see cref="System.Collections.CollectionBase"/>.</para>
	/// </summary>
	[Editor(typeof(Editor),typeof(System.Drawing.Design.UITypeEditor))]
	public class AlarmZonesCollection : CollectionBase	
	{
		private ChartPlot m_plotarea;
		/// <summary>
		/// <para>Initializes a new instance of <see cref="C1.Win.C1Chart.AlarmZonesCollection"/>.</para>
		/// </summary>
		public AlarmZonesCollection()
		{
			m_plotarea = null;
		}

		internal AlarmZonesCollection(ChartPlot plotarea)
		{
			m_plotarea = plotarea;
		}

		internal void fromOther(AlarmZonesCollection other)
		{
			// Clear redraws the chart through OnClearComplete, and each added zone redraws it
			// again.
			this.Clear();
			foreach (AlarmZone zone in other)
			{
				// AddNewZone links and names the copy first; fromOther then copies the other
				// zone's settings onto it.
				AlarmZone newzone = this.AddNewZone();
				newzone.fromOther(zone);
			}
		}

		#region ** internal properties for AlarmZone.

		internal ChartPlot _parent
		{
			get { return m_plotarea; }
			set { m_plotarea = value; }
		}

		#endregion

		#region **private functions for AlarmZone.
		/// <summary>
		/// Tries "zone0", "zone1", ... and returns the first name no zone holds. With zones named
		/// zone0 and zone2, it returns "zone1".
		/// </summary>
		private string getUniqueName()
		{
			string zname = null;
			int n = 0;			
			do
			{
				zname = "zone" + n.ToString();
				n++;
			} while (this[zname] != null);

			return zname;
		}

		/// <summary>
		/// Notify changes
		/// </summary>
		internal void NotifyChanges()
		{
			// A collection with no plot never raises redraws.
			if (_parent != null)
			{
				_parent.NotifyChanges();
			}
		}
		#endregion

		#region ** instance indexers.
        /// <summary>
        /// Gets the specified <see cref="C1.Win.C1Chart.AlarmZone"/> from the collection by 
        /// numeric index.
		/// </summary>
        [RefreshProperties(RefreshProperties.Repaint)]
		[C1Description("Gets the specified AlarmZone from the collection by numeric index")]
		public AlarmZone this[int index]
		{
			get
			{
				return (AlarmZone) List[index];
			}
		}
		/// <summary>
        /// Gets the specified <see cref="C1.Win.C1Chart.AlarmZone"/> from the collection by name.
		/// </summary>
		[C1Description("Gets the specified AlarmZone from the collection by name")]
		public AlarmZone this[string name]
		{
			get
			{
				for (int n = 0; n < InnerList.Count; n++)
				{
					AlarmZone zone = (AlarmZone) InnerList[n];
					// Returns the first match; names made by getUniqueName do not repeat, but
					// names set elsewhere may.
					if (zone.Name == name)
						return zone;
				}
				return null;
			}
		}
		#endregion

		/// <summary>
		/// <para>Removes the specified AlarmZone from this collection.</para>
		/// </summary>
		public void Remove(AlarmZone azone)
		{
			List.Remove(azone);
		}

		private void _initZone(AlarmZone az)
		{
			// Only unlinked zones are named and linked. Zones copied in from this same plot keep
			// their current names.
			if (az != null && az._plotarea == null)
			{
				az._init(m_plotarea, this.getUniqueName());
			}
		}

		/// <summary>
		/// <para>Adds an additional AlarmZone to this collection.</para></summary>
		/// <returns>
		/// <para>The index of the new object.</para></returns>
		/// <param name="azone">
		/// <para>The AlarmZone object to add.</para></param>
		public int Add(AlarmZone azone)
		{
			return List.Add(azone);
		}

		/// <summary>
		/// <para>Inserts an AlarmZone object into this collection.</para>
		/// </summary>
		/// <param name="index">
		/// <para>The location where the new entry should be placed in
		/// the collection.</para></param>
		/// <param name="azone">
		/// <para>The AlarmZone object to add.</para></param>
		public void Insert(int index,AlarmZone azone)
		{
			List.Insert(index,azone);
		}

		/// <summary>
		/// <para>Constructs and adds a new AlarmZone to the collection .</para>
		/// </summary>
		/// <returns>
		/// <para>A reference to the newly created AlarmZone.</para></returns>
		public AlarmZone AddNewZone()
		{
			AlarmZone newobj = new AlarmZone();
			List.Add(newobj);
			return newobj;
		}

		/// <summary>
        /// <para>Constructs and inserts a new <see cref="C1.Win.C1Chart.AlarmZone"/> into the collection .</para>
		/// </summary>
		/// <param name="index">
		/// <para>The location where the new AlarmZone should be placed in
		/// the collection.</para></param>
		/// <returns>
		/// <para>A reference to the newly created AlarmZone.</para></returns>
		public AlarmZone InsertNewZone(int index)
		{
			AlarmZone newobj = new AlarmZone();
			this.Insert(index, newobj);
			return newobj;			
		}

		#region ** Collection Editor
		/// <summary>
        /// This class inherits from <see cref="C1.Win.C1Chart.Designer.C1CollectionEditor"/> and customizes the
		/// default designer.
		/// </summary>
		public class Editor : C1CollectionEditor
		{
			/// <summary>
            /// The chart that owns the edited collection.
			/// </summary>
			protected C1Chart m_chart;
			private AlarmZonesCollection m_azc;

			/// <summary>
			/// <para>Initializes a new instance of class <see cref="C1.Win.C1Chart.AlarmZonesCollection.Editor"/>.</para>
			/// </summary>
			/// <param name="type">A <see cref="System.Type"/> indicating the type of the collection</param>
			public Editor(Type type) : base(type)
			{
			}

			/// <summary>
			/// Determines whether multiple selection is allowed for this particular object types of the collection
			/// </summary>
			/// <returns>true - when multiple selection is allowed; false - otherwise</returns>
			protected override bool CanSelectMultipleInstances()
			{
				return false;
			}
			/// <summary>
			/// When overridden in a derived class, creates a new instance of the specified collection item type.
			/// </summary>
			/// <param name="itemType">The type of item to create.</param>
			/// <returns>A new instance of the specified object.</returns>
			protected override object CreateInstance(Type itemType)
			{
				if (itemType.Equals(typeof(AlarmZone)) && m_azc != null)
				{
					// Adds the zone to the edited collection at once, so it is named and linked to
					// the plot while the editor is still open.
					return m_azc.AddNewZone();
				}
				return base.CreateInstance(itemType);
			}

			protected override void OnEditObjectChanged(object value)
			{
				if (value is AlarmZonesCollection)
				{
					AlarmZonesCollection coll = (AlarmZonesCollection) value;
					coll.NotifyChanges();
				}
			}

			/// <summary>
			/// Edits the specified object value using the editor style indicated by the <see cref="GetEditStyle"/> method.
			/// </summary>
			/// <param name="context">An <see cref="System.ComponentModel.ITypeDescriptorContext"/> that can be used to gain additional context information.</param>
			/// <param name="provider">A service provider object through which editing services may be obtained.</param>
			/// <param name="value">The object to edit.</param>
			/// <returns>The new value of the object. If the value of the object has not changed, this should return the same object it was passed.</returns>
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				if (value is AlarmZonesCollection)
				{
					this.m_azc = (AlarmZonesCollection) value;
					// Requires the edited collection to have a plot; a collection made with the
					// public constructor has none, and this line would throw.
					this.m_chart = this.m_azc._parent._chart;
					if (m_chart != null)
					{
						// Snapshot of the whole chart, taken before editing, which Cancel
						// restores.
						this.m_savedChart = m_chart.SaveChartToString();
					}
				}
				object v = base.EditValue (context, provider, value);
				// Dropped after the dialog closes, so CreateInstance falls back to the base type
				// creation outside an edit session.
				m_azc = null;
				return v;
			}

			/// <summary>
			/// Occurs when Cancel button is pressed to restore the original collection.	
			/// </summary>
			/// <param name="sender"></param>
			/// <param name="e"></param>
			protected override void OnCancelButtonClick(object sender, EventArgs e)
			{
				// Restores only once per snapshot. Clearing the string afterwards makes a second
				// Cancel do nothing.
				if (m_chart != null && m_savedChart.Length > 0)
				{
					m_chart.LoadChartFromString(m_savedChart);
					m_savedChart = string.Empty;
				}
			}
			#region ** update Alarm Zone

			// update the alarm zones collection in accordance with the items in the list box.
			private void updateCollection()
			{
				if (m_azc != null && m_listbox != null)
				{
					try
					{
						int count = m_listbox.Items.Count;
						// The list box order is captured before clearing, because Clear and Add
						// each raise change notifications on the collection.
						AlarmZone[] zlist = new AlarmZone[count];
						for (int i = 0; i < count; i++)
						{
							object obj = m_listbox.Items[i];
							zlist[i] = (AlarmZone) TypeDescriptor.GetProperties(obj)["Value"].GetValue(obj);
						}
						// Clear fires OnClearComplete, which is distinct from OnRemoveComplete, so
						// the zones keep their plot link. Re-adding them then passes OnInsert,
						// because their plot matches, and keeps their names.
						m_azc.Clear();

						for (int i = 0; i < count; i++)
						{
							m_azc.Add(zlist[i]);
						}
 					}
					catch 
					{
					}
				}
			}

			/// <summary>
			/// Occurs when pressing the Up button
			/// </summary>
			protected override void DoUp()
			{
				// The base editor has already moved the item in the list box, and the collection
				// is rebuilt to match that order.
				updateCollection();
			}

			/// <summary>
			/// Occurs when pressing the Down button
			/// </summary>
			protected override void DoDown()
			{
				updateCollection();
			}

    	#endregion
		}
		#endregion

		#region ** events handling
		/// <summary>
		/// Initializes the zone before it is inserted into the collection.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		/// <exception cref="Exception">
		/// If adding an existing object
		/// </exception>
		protected override void OnInsert(int index, object value)
		{
			AlarmZone az = value as AlarmZone;
			// Rejects a zone already in this list, or one linked to a different plot than this
			// collection's. Both plots must be non-null for the plot test; && binds tighter than
			// ||, so the Contains check runs on its own.
			if (az != null && az._plotarea != null && m_plotarea != null && m_plotarea != az._plotarea || List.Contains(value) == true)
			{
				throw new Exception("The object already attached to the collection.");
			}		
			// Runs before the zone enters the list, so getUniqueName does not see it. A zone that
			// already has a plot keeps its name and link.
			_initZone((AlarmZone) value);
			base.OnInsert (index, value);
		}

		/// <summary>
		/// Occurs after an element has been inserted into the collection
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete (index, value);
			NotifyChanges();
		}

		/// <summary>
		/// Occurs after an element has been removed from the collection
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete (index, value);
			AlarmZone zone = value as AlarmZone;
			if (zone != null)
			{
				// Unlinks the removed zone, so it can later be added to any collection without the
				// plot test in OnInsert rejecting it.
				zone._plotarea = null;
			}
			NotifyChanges();
		}

		/// <summary>
		/// Occurs after the collection has been cleared
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			NotifyChanges();
		}

		/// <summary>
		/// Occurs after an element of the collection has been replaced
		/// </summary>
		/// <param name="index"></param>
		/// <param name="oldValue"></param>
		/// <param name="newValue"></param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete (index, oldValue, newValue);
			NotifyChanges();
		}
		#endregion

	}
}
