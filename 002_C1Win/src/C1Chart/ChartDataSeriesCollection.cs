using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using C1.Win.C1Chart.Designer;
using C1.Util.Localization;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// This class implements the collection object used to maintain the ChartDataSeries objects.
	/// Use this to access the ChartDataSeries objects in a ChartData file, by index.
	/// This collection also provides methods to add and remove ChartDataSeries objects.
	/// </summary>
	[ Editor( typeof( ChartDataSeriesCollection.Editor ), typeof( UITypeEditor ) ) ]
	public class ChartDataSeriesCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Owning ChartData; null when built with the default constructor, in which case
		/// NotifyChanges does nothing.
		/// </summary>
		internal ChartData	m_parent;

		/// <summary>
		/// Designer collection editor that works on the live series list of the chart group and
		/// restores the saved chart groups when editing is cancelled.
		/// </summary>
		public class Editor : C1CollectionEditor
		{
			protected C1Chart	m_chart;
			private ChartDataSeriesCollection cdsc;
			public Editor( Type type ) : base( type )
			{
			}

			protected override void OnEditObjectChanged( object value )
			{
				if ( value!=null && value is ChartDataSeriesCollection )
				{
					cdsc = (ChartDataSeriesCollection) value;
					cdsc.NotifyChanges( );
				}
			}

			public override object EditValue( ITypeDescriptorContext context,
							IServiceProvider provider, object value )
			{
				if ( value is ChartDataSeriesCollection )
				{
					cdsc = (ChartDataSeriesCollection ) value;
					m_chart = cdsc._parent._chart;
					int order = cdsc._parent._group.DrawingOrder;
					// The value handed in may be a different instance from the group's current
					// SeriesList, so the live list found through the group's DrawingOrder is
					// edited in its place.
					if ( ! object.ReferenceEquals( m_chart.ChartGroups[ order ].ChartData.SeriesList, cdsc ) )
					{
						cdsc = m_chart.ChartGroups[ order ].ChartData.SeriesList;
						value = cdsc;
					}
					// m_chart was already dereferenced in the lines above, so this check only
					// matters if the property returns null without throwing.
					if ( m_chart != null )
						m_savedChart = m_chart.SaveChartToString( );
				}

				// cdsc must stay set until the base dialog returns, because CreateInstance and
				// DestroyInstance use it while the dialog is open.
				object retValue = base.EditValue( context, provider, value );

				cdsc = null;

				return retValue;
			}

			protected override void OnCancelButtonClick ( object sender, EventArgs e)
			{
				if ( m_chart != null )
				{
					// An empty saved string means nothing was captured, so the current groups are
					// left as they are.
					if ( m_savedChart.Length > 0 )
						m_chart.LoadChartGroups( m_savedChart );
					m_savedChart = "";
				}
			}

			protected override object CreateInstance(Type itemType)
			{

				// New series are made through AddNewSeries so they get a unique name, symbol and
				// colours and join the live list at once.
				if ( itemType.Equals( typeof( ChartDataSeries) ) && ( cdsc != null ) )
				{
					return cdsc.AddNewSeries( );
				}
				else
				{
					return base.CreateInstance(itemType);
				}
				
			}

			public override UITypeEditorEditStyle GetEditStyle (
			ITypeDescriptorContext context)
			{
				// The drop-down editor is offered only when the collection is edited from its
				// ChartData; from any other owner the editor returns None.
				if ( ( context != null ) && ( context.Instance != null ) &&
					!( context.Instance is ChartData ) )
						return UITypeEditorEditStyle.None;
				return base.GetEditStyle(context);
			}

			protected override bool CanRemoveInstance(object inst)
			{
				return true;
			}

			protected override void DestroyInstance(object inst)
			{
				base.DestroyInstance (inst);
				// The base call does not take the series out of this collection, so it is removed
				// here, which also raises NotifyChanges.
				if ( ( cdsc != null ) && ( inst is ChartDataSeries ) )
					cdsc.Remove( (ChartDataSeries ) inst );
			}
		}

		/// <summary>
		/// This default constructor creates a ChartDataSeriesCollection that has no ChartData parent
		/// object.
		/// </summary>
		public ChartDataSeriesCollection( )
		{
			this.m_parent = null;
		}

		/// <summary>
		/// This constructor creates a ChartDataSeriesCollection that has the specifed ChartData object
		/// as as parent.
		/// </summary>
		/// <param name="parent"></param>
		public ChartDataSeriesCollection( ChartData parent )
		{
			this.m_parent = parent;
		}

		internal ChartData _parent
		{
			get
			{
				return m_parent;
			}
			set
			{
				this.m_parent = value;
			}
		}

		internal void NotifyChanges( )
		{
			if ( m_parent != null )
				m_parent.NotifyChanges( );
		}

		/// <summary>
		/// This indexer property returns the ChartDataSeries object specified by the numeric index.
		/// </summary>
		[
		C1Description("Gets the specified ChartDataSeries from the collection by numeric index"),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ChartDataSeries this[int index]
		{
			get
			{
				return (ChartDataSeries)this.InnerList[index];
			}
		}

		/// <summary>
		/// Maps a seed onto 1..len-1, so the value 0 of the enum is skipped. For example, with len
		/// 16 a seed of 20 gives 20 % 15 + 1 = 6. The type argument is not used, and len must be at
		/// least 2 or the modulo divides by zero.
		/// </summary>
		internal static int getEnumModulo( Type type, int  seed, int len )
		{
			int div = len;
			return (seed % (div - 1)) + 1;
		}

		/// <summary>
		/// Gives a series its parent, a unique label, a symbol shape and colours, touching only the
		/// values the user has not already set. This is called from Add and Insert and again from
		/// OnInsert, so every step has to be harmless when it runs twice.
		/// </summary>
		private void _initSeries( ChartDataSeries s )
		{
			if ( m_parent == null )
				return;

			int nCount = 0;
			bool bColorSet = (s.LineStyle.m_colorModified && s.SymbolStyle.m_colorModified);
	
			// A unique number is drawn only when the shape or a colour still needs a value, so
			// fully styled series do not use up numbers.
			if ( ! s.SymbolStyle.m_shapeModified || ! bColorSet )
				nCount = m_parent.unique();

			if ( s._parent == null )
				s._parent = m_parent;

			// m_labelchanged keeps a label the user cleared on purpose from being renamed.
			if ( s.Label.Length == 0 && ! s.m_labelchanged )
				s.m_label = m_parent._chart.ChartGroups.GetUniqueSeriesName( );

			if ( ! s.SymbolStyle.m_shapeModified )
			{
				s.SymbolStyle.m_shape = (SymbolShapeEnum)getEnumModulo( s.SymbolStyle.Shape.GetType( ), 
											nCount, 16 );
				
				s.SymbolStyle.m_shapeModified = true;
			}

			if ( ! bColorSet )
			{
				Color bkcolor = _parent._chart._chartarea._plotarea.Style.BackColor;
				Color lbkcolor = _parent._chart.m_legend.Style.BackColor;
				// Both modified flags are set inside the loop before the test, so the colour retry
				// branch is not reached and the loop runs once.
				while ( ! bColorSet )
				{
					if ( ! s.LineStyle.m_colorModified )
					{
						// The line colour is offset by 7 from the symbol colour so the two differ
						// for the same series.
						s.LineStyle.m_color = getColorByIndex( nCount + 7 );
						s.LineStyle.m_colorModified = true;
					}

					if ( ! s.SymbolStyle.m_colorModified )
					{
						s.SymbolStyle.m_color = getColorByIndex( nCount );
						s.SymbolStyle.m_colorModified = true;
					}

					if ( ( ! s.LineStyle.m_colorModified &&
						( s.LineStyle.Color.Equals( bkcolor ) || s.LineStyle.Color.Equals( lbkcolor ) ) ) ||
						( ! s.SymbolStyle.m_colorModified &&
						( s.SymbolStyle.Color.Equals( bkcolor ) || s.SymbolStyle.Color.Equals( lbkcolor ) ) ) )
					{
						nCount = m_parent.unique();
					}
					else
					{
						bColorSet = true;
						s.LineStyle.m_colorModified = true;
						s.SymbolStyle.m_colorModified = true;
					}
				}
			}
		}

		/// <summary>
		/// Picks a Color static property by reflection. The index is folded into 1..140, e.g. index
		/// 3 becomes (3 + 16) % 140 + 1 = 20. This relies on the order and count of properties that
		/// GetProperties returns for Color, and a negative index gives a negative position.
		/// </summary>
		internal static Color getColorByIndex( int index )
		{
			Color c = Color.Black;
			index = ( index + 16 ) % 140 + 1;
			c = ( Color ) c.GetType().GetProperties()[ index ].GetValue( null, null );
			return c;
		}

		/// <summary>
		/// This function removes the ChartDataSeries object from the collection.
		/// This function can also trigger an annotation update.
		/// </summary>
		/// <param name="s"></param>
		public void Remove( ChartDataSeries s )
		{
			InnerList.Remove( s );
			NotifyChanges( );
		}

		/// <summary>
		/// This function removes all ChartDataSeries objects from the collection.
		/// This function can trigger an annotation update.
		/// </summary>
		public void RemoveAll( )
		{
			// Working on InnerList skips the OnClear hooks, so NotifyChanges is called here
			// directly.
			InnerList.RemoveRange(0, Count);
			NotifyChanges( );
		}
		/// <summary>
		/// This function adds an already defined ChartDataSeries object to the collection.
		/// </summary>
		/// <param name="Series"></param>
		/// <returns></returns>
		public int Add( ChartDataSeries Series )
		{
			_initSeries( Series );
			// Going through List runs OnInsert, which calls _initSeries a second time.
			return List.Add(Series);
		}

		/// <summary>
		/// This function inserts an already created ChartDataSeries object and
		/// inserts it into the collection at the specifed position
		/// </summary>
		/// <param name="index"></param>
		/// <param name="Series"></param>
		public void Insert( int index, ChartDataSeries Series )
		{
			_initSeries( Series );
			List.Insert(index, Series);
		}

		/// <summary>
		/// This function creates a new ChartDataSeries object and
		/// inserts it into the collection.
		/// </summary>
		public ChartDataSeries AddNewSeries( )
		{
			ChartDataSeries s = new ChartDataSeries();
			this.Add(s);
			return s;
		}

		/// <summary>
		/// This function creates a ChartDataSeries object and inserts it
		/// into the collection at the specifed index position.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public ChartDataSeries InsertNewSeries( int index )
		{
			ChartDataSeries s = new ChartDataSeries();
			this.Insert(index, s);
			return s;
		}

		/// <summary>
		/// This function is called in the process of inserting a new ChartDataSeries object into
		/// the collection.  Overrides base method.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsert(int index, Object value)
		{
			// Series added through IList, for example by designer serialization, are initialised
			// here as well.
			_initSeries((ChartDataSeries)value);
			base.OnInsert(index, value);
		}

		/// <summary>
		/// This function is called to after a new ChartDataSeries object is inserted
		/// into the collection.  Overrides base method.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnInsertComplete(int index, Object value)
		{
			base.OnInsertComplete (index, value);
			NotifyChanges();
		}

		/// <summary>
		/// This method is called to after the entire collection is cleared.
		/// Overrides the base method.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete ();
			NotifyChanges();
		}

		/// <summary>
		/// This function is called to after a ChartDataSeries object is removed
		/// from the collection.  Overrides base method.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		protected override void OnRemoveComplete(int index, Object value)
		{
			base.OnRemoveComplete(index, value);
			NotifyChanges();
		}
		/// <summary>
		/// Returns the labels in collection order; the result is an empty array when there are no
		/// series.
		/// </summary>
		internal string[] getLabels( )
		{
			int i, n = Count;
			string[] sl = ( string[] ) Array.CreateInstance( typeof( string ), n );
			for ( i = 0; i < n; i++ )
				sl[ i ] = this[ i ].Label;
			return sl;
		}
	} // class ChartDataSeriesCollection


} // namespace C1.Win.C1Chart
