using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.IO;
using System.Xml;

using C1.Util.Localization;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Event arguments for the DataChanged event.
	/// </summary>
	public class ChartDataEventArgs : System.EventArgs
	{
		///<summary> Default constructor.</summary>
		public ChartDataEventArgs()
		{
		}
	} 

	/// <summary>
	/// Implements the ChartData class used in the ChartData property of 
	/// a ChartGroup object.  Use this class to contains X and Y data for series.
	/// You can also use this class to Save and Load series data.
	/// </summary>
	[ TypeConverter( typeof( C1.Win.C1ChartBase.c1ChartTypeConverter ) ) ]
	public class ChartData
	{
		private ChartGroup						m_group;
		internal Chart2DLayoutEnum				m_layout;
		/// <summary>
		/// Default hole marker. float.MaxValue is stored as a double, so a float value equal to
		/// float.MaxValue still compares equal after widening in IsHole(float).
		/// </summary>
		internal double							m_hole = float.MaxValue;
		internal bool							m_defaultSet;
		private ChartDataSeriesCollection		m_series;

		private ChartDataEventHandler			m_dataChanged;

		private ChartData( )
		{
			m_series = new ChartDataSeriesCollection( this );
		}

		/// <summary>
		/// Default constructor for ChartData.  This constructor sets the _group
		/// member variable to reference the parent ChartGroup object.
		/// </summary>
		/// <param name="group"></param>
		public ChartData( ChartGroup group )
		{
			m_series = new ChartDataSeriesCollection( this );
			m_group = group;
		}

		internal C1Chart _chart
		{
			get
			{
				return m_group._chart;
			}
		}
		internal ChartGroup _group
		{
			get
			{
				return m_group;
			}
		}

		internal bool _defaultSet
		{
			get
			{
				return m_defaultSet;
			}
			set
			{
				m_defaultSet = value;
			}
		}

		/// <summary>
		/// Fills in four sample series of five points each, once and only when the list is empty;
		/// m_defaultSet prevents a refill after the user deletes every series.
		/// </summary>
		internal void _setDefaultData( )
		{
			if ( m_series.Count == 0 && ! m_defaultSet )
			{
				m_defaultSet = true;
				float[] x = new float[ 5 ] { 1, 2, 3, 4, 5 };
				float[] y1 = new float[ 5 ] { 20, 22, 19, 24, 25 };
				float[] y2 = new float[ 5 ] { 8, 12, 10, 12, 15 };
				float[] y3 = new float[ 5 ] { 10, 16, 17, 15, 23 };
				float[] y4 = new float[ 5 ] { 16, 19, 15, 22, 18 };
				ChartDataSeries cds = m_series.AddNewSeries( );
				cds.X.CopyDataIn( x );
				cds.Y.CopyDataIn( y1 );
				cds = m_series.AddNewSeries( );
				cds.X.CopyDataIn( x );
				cds.Y.CopyDataIn( y2 );
				cds = m_series.AddNewSeries( );
				cds.X.CopyDataIn( x );
				cds.Y.CopyDataIn( y3 );
				cds = m_series.AddNewSeries( );
				cds.X.CopyDataIn( x );
				cds.Y.CopyDataIn( y4 );
				NotifyChanges( );
			}
		}

		internal ChartData setOwner( ChartGroup group )
		{
			this.m_group = group;
			return this;
		}

		/// <summary>
		/// This event is called after the data collection has been changed.  This
		/// can happen by changing the object(s) in the ChartDataSeriesCollection,
		/// or by calling LoadData.
		/// </summary>
		public event ChartDataEventHandler DataChanged
		{
			add
			{
				m_dataChanged += value;
			}
			remove
			{
				m_dataChanged -= value;
			}
		}

		/// <summary>
		/// This function is called after the data collection has been changed.  This
		/// can happen by setting some value in the ChartGroup.ChartData which uses this object.
		/// If a parent C1Chart exists, it will be invalidated.  
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnDataChanged( ChartDataEventArgs e )
		{
			// Subscribers run before the chart is invalidated.
			if ( m_dataChanged != null )
				m_dataChanged( this, e );
			if ( _chart != null )
				_chart.Invalidate( );
		}

		internal virtual void NotifyChanges( )
		{
			ChartDataEventArgs e = new ChartDataEventArgs( );
			OnDataChanged( e );
		}

		private float dtof( double d )
		{
			return C1ChartDataConverter._toFloat( d, true, false );
		}

		private double ftod( float f )
		{
			return C1ChartDataConverter._fromFloat( f, true, false );
		}

		/// <summary>
		/// This property specifes the type of data layout in X and Y.  Currently,
		/// only ArrayLayout is supported, which means that if Y is specified and
		/// X is not, X will be created with the same number of total points with
		/// the X = 0 + total points - 1.  For example, if Y has 5 points, then
		/// X = [ 0, 1, 2, 3, 4 ].
		/// </summary>
		[ 
		C1Description("Gets or sets the type of data layout.  (Currently not implemented)"),
		RefreshProperties(RefreshProperties.Repaint),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public Chart2DLayoutEnum Layout
		{
			get
			{
				return m_layout;
			}
			set
			{
				m_layout = value;
				NotifyChanges( );
			}
		}
		/// <summary>
		/// Gives 0 when there is no owning chart, so every series without a chart then gets the
		/// same symbol and colour index.
		/// </summary>
		internal int unique()
		{
			if ( _chart != null)
				return _chart.unique();
			return 0;
		}

		/// <summary>
		/// Longest point count across all series, excluded series included; the result is 0 when
		/// there are no series.
		/// </summary>
		internal int _getMaxPointCount( )
		{
			int nMax = 0;
			foreach ( ChartDataSeries cds in m_series )
			{
				if ( nMax < cds.m_cpdata.Count )
					nMax = cds.m_cpdata.Count;
			}
			return nMax;
		}

		/// <summary>
		/// This function can be used to determine whether the specified value indicates a hole 
		/// ( NaN, Infinity, or the Hole value that was defined ).
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public bool IsHole( float x )
		{
			// NaN, either infinity, or a value exactly equal to Hole counts as a hole.
			return ( float.IsNaN( x ) || float.IsInfinity( x ) || m_hole == (double)x );
		}

		/// <summary>
		/// This function can be used to determine whether the specified value indicates a hole 
		/// ( NaN, Infinity, or the Hole value that was defined ).
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		public bool IsHole( double x )
		{
			return ( double.IsNaN( x ) || double.IsInfinity( x ) || x == m_hole );
		}

		/// <summary>
		/// This function can be used to convert an object to double and 
		/// determine whether the specified value indicates a hole.
		/// ( NaN, Infinity, or the Hole value that was defined ).
		/// </summary>
		public bool IsHole( object o )
		{
			C1ChartDataConverter cdc = new C1ChartDataConverter( o );
			return IsHole( cdc.DoubleVal );
		}

		/// <summary>
		/// This function can be used to convert an object to double and
		/// use it to set the value that determines a hole.
		/// </summary>
		public void SetHole( object o )
		{
			C1ChartDataConverter cdc = new C1ChartDataConverter( o );
			this.Hole = cdc.DoubleVal;
		}

		/// <summary>
		/// This property sets the definition of a hole for all of the series data in this
		/// chart data.  Holes are ignored in calculating axis scaling.  Use
		/// NaN, Infinity, or the Hole value to specify a hole in data.
		/// </summary>
		[ 
		C1Description("Gets or sets the data hole value"),
		DefaultValue( float.MaxValue ),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public double Hole
		{
			get
			{
				return m_hole;
			}
			set
			{
				m_hole = value;
				NotifyChanges( );
			}
		}

		/// <summary>
		/// This property gets the collection of ChartDataSeries objects
		/// for the current ChartGroup.
		/// </summary>
		[ 
		C1Description("Gets the ChartDataSeriesCollection object for the current ChartGroup"),
		CollectionElementType( typeof( ChartDataSeries ) ),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		RefreshProperties(RefreshProperties.All)
		]
		public ChartDataSeriesCollection SeriesList
		{
			get
			{
				return m_series;
			}
		}

		/// <summary>
		/// Outputs max and min for X and Y, in the order max X, min X, max Y, min Y. In stacked
		/// mode each series is added onto one shared DataStacker, so series order matters and the
		/// extremes are those of the running totals. Non-stacked X stays NaN when no series gives a
		/// value.
		/// </summary>
		internal void getDataExtremes( ref double xx, ref double xn, ref double yx, ref double yn )
		{
			double _xx = double.MinValue;
			double _xn = double.MaxValue;
			double _yx = double.MinValue;
			double _yn = double.MaxValue;

			if ( m_group._isStacked )
			{
				// Stacked results stay at MinValue/MaxValue when every series is excluded, empty,
				// Bezier or all holes.
				yx = double.MinValue;
				xx = yx;
				yn = double.MaxValue;
				xn = yn;
				DataStacker ds = new DataStacker( );
				foreach ( ChartDataSeries cds in m_series )
				{
					if ( getStackedExtremes( ref ds, cds, ref _xx, ref _xn, ref _yx, ref _yn ) )
					{
						if ( _xx > xx )
							xx = _xx;
						if ( _xn < xn )
							xn = _xn;
						if ( _yx > yx )
							yx = _yx;
						if ( _yn < yn )
							yn = _yn;
					}
				}
			}
			else
			{
				xx = double.NaN;
				xn = double.NaN;
				yx = double.MinValue;
				yn = double.MaxValue;

				foreach ( ChartDataSeries cds in m_series )
				{
					if ( getExtremes( cds, ref _xx, ref _xn, ref _yx, ref _yn ) )
					{
						if ( ! IsHole( _xx ) )
						{
							if ( IsHole( xx ) || _xx > xx )
								xx = _xx;
						}
						if ( ! IsHole( _xn ) )
						{
							if ( IsHole( xn ) ||  _xn < xn )
								xn = _xn;
						}
						if ( ! IsHole( _yx ) )
						{
							if ( IsHole( yx ) || _yx > yx )
								yx = _yx;
						}
						if ( ! IsHole( _yn ) )
						{
							if ( IsHole( yn ) || _yn < yn )
								yn = _yn;
						}
					}
				}
				// No usable Y from any series gives the fallback range min 0 to max 1, so the axis
				// still has a non-empty span.
				if ( yx == double.MinValue && yn == double.MaxValue )
				{
					yx = 1;
					yn = 0;
				}
			} 
		}

		/// <summary>
		/// Like getDataExtremes, but when xpos or ypos is set, values less than or equal to zero
		/// are skipped on that axis, as a logarithmic scale needs. An axis with no accepted value
		/// comes back as 0..0.
		/// </summary>
		internal void getDataExtremesPos( ref double xmax, ref double xmin, ref double ymax, ref double ymin, bool xpos, bool ypos )
		{
			xmin = double.MaxValue;
			xmax = double.MinValue;
			ymin = double.MaxValue;
			ymax = double.MinValue;

			if ( m_group._isStacked )
			{
				DataStacker ds = new DataStacker();
				foreach ( ChartDataSeries cds in m_series )
				{
					FitTypeEnum ftyp = cds.FitType;
					if ( cds.Display != SeriesDisplayEnum.Exclude && cds.Length > 0 &&
						 ftyp != FitTypeEnum.Beziers )
					{
						PointLists pl = new PointLists( m_hole, cds.PointData.CopyDataOutPD( ) );
						// Holes are kept as zero in the first list so that stacked points stay
						// aligned by index with earlier series.
						pl.ZeroHolesEx = true;
						pl.makeLists( );
						PointD[] p_list = pl[ 0 ];
						if ( p_list.Length > 0 )
						{
							ds.StacksPoints(p_list, ( ftyp == FitTypeEnum.Spline ) );
							p_list = ds.PointDs;
							for ( int j = 0; j < p_list.Length; j++ )
							{
								if ( ! ( xpos && ( p_list[ j ].X <= 0 ) ) )
								{
									if ( p_list[ j ].X < xmin )
										xmin = p_list[ j ].X;
									if ( p_list[ j ].X > xmax )
										xmax = p_list[ j ].X;
								}
								if ( ! ( ypos && ( p_list[ j ].Y <= 0 ) ) )
								{
									if ( p_list[ j ].Y < ymin )
										ymin = p_list[ j ].Y;
									if ( p_list[ j ].Y > ymax )
										ymax = p_list[ j ].Y;
								}
							}
						}
					}
				}
			}
			else
			{
				foreach ( ChartDataSeries cds in m_series )
				{
					if ( cds.Display != SeriesDisplayEnum.Exclude && cds.Length > 0 )
					{
						PointD[] p_list = cds.PointData.CopyDataOutPD();
						double[] y1 = null;
						double[] y2 = null;
						double[] y3 = null;

						// HiLo, Candle and HiLoOpenClose also take Y1 into account, and Candle and
						// HiLoOpenClose take Y2 and Y3. Those arrays may be shorter than the points,
						// which is why each is checked against its own length.
						if ( _group.ChartType == Chart2DTypeEnum.HiLo || _group.ChartType == Chart2DTypeEnum.Candle || _group.ChartType == Chart2DTypeEnum.HiLoOpenClose )
							y1 = ( double[] ) cds.Y1.CopyDataOut( typeof( double[] ) );
						
						if ( _group.ChartType == Chart2DTypeEnum.Candle || _group.ChartType == Chart2DTypeEnum.HiLoOpenClose )
						{
							y2 = ( double[] ) cds.Y2.CopyDataOut( typeof( double[] ) );
							y3 = ( double[] ) cds.Y3.CopyDataOut( typeof( double[] ) );
						}
						for ( int j = 0; j < p_list.Length; j++ )
						{
							if ( ! ( IsHole( p_list[ j ].X ) ) )
							{
								if ( ! ( xpos && ( p_list[ j ].X <= 0 ) ) )
								{
									if ( p_list[ j ].X < xmin )
										xmin = p_list[ j ].X;
									if ( p_list[ j ].X > xmax )
										xmax = p_list[ j ].X;
								}
							}
							if ( ! ( IsHole( p_list[ j ].Y ) ) )
							{
								if ( ! ( ypos && ( p_list[ j ].Y <= 0 ) ) )
								{
									if ( p_list[ j ].Y < ymin )
										ymin = p_list[ j ].Y;
									if ( p_list[ j ].Y > ymax )
										ymax = p_list[ j ].Y;
								}
							}
							if ( y1 != null && j < y1.Length && ! IsHole( y1[ j ] ) )
							{
								if ( ! ( ypos && ( y1[ j ] <= 0 ) ) )
								{
									if ( y1[ j ] < ymin )
										ymin = y1[ j ];
									if ( y1[ j ] > ymax )
										ymax = y1[ j ];
								}
							}
							if ( y2 != null && j < y2.Length && ! IsHole( y2[ j ] ) )
							{
								if ( ! ( ypos && ( y2[ j ] <= 0 ) ) )
								{
									if ( y2[ j ] < ymin )
										ymin = y2[ j ];
									if ( y2[ j ] > ymax )
										ymax = y2[ j ];
								}
							}
							if ( y3 != null && j < y3.Length && ! IsHole( y3[ j ] ) )
							{
								if ( ! ( ypos && ( y3[ j ] <= 0 ) ) )
								{
									if ( y3[ j ] < ymin )
										ymin = y3[ j ];
									if ( y3[ j ] > ymax )
										ymax = y3[ j ];
								}
							}
						}
					}
				}
			}
			if ( xmin == double.MaxValue )  xmin = 0;
			if ( xmax == double.MinValue )  xmax = 0;
			if ( ymin == double.MaxValue )  ymin = 0;
			if ( ymax == double.MinValue )  ymax = 0;
		}

		/// <summary>
		/// Returns false only for excluded series. Otherwise the series' own extremes are returned
		/// as they are, and these may be holes, which the caller filters out.
		/// </summary>
		internal bool getExtremes( ChartDataSeries s, ref double xx, ref double xn, ref double yx, ref double yn )
		{
			xx = double.NaN;
			xn = double.NaN;
			yx = double.NaN;
			yn = double.NaN;

			if ( s.Display == SeriesDisplayEnum.Exclude )
				return false;

			xx = s.MaxX;
			xn = s.MinX;
			yx = s.MaxY;
			yn = s.MinY;
			return true;
		}

		/// <summary>
		/// Adds this series onto dataStack and reports the extremes of the stacked totals. An
		/// excluded, empty, all-hole or Bezier series returns false and leaves the stack unchanged.
		/// </summary>
		internal bool getStackedExtremes(ref DataStacker dataStack, ChartDataSeries s, ref double xx,
			ref double xn, ref double yx, ref double yn )
		{
			xx = double.MinValue;
			xn = double.MaxValue;
			yx = double.MinValue;
			yn = double.MaxValue;

			if ( s.Display == SeriesDisplayEnum.Exclude ||
				s.Length == 0 )
				return false;

			FitTypeEnum ft = s.FitType;
			if ( ft == FitTypeEnum.Beziers )
				return false; // can't do stacking on beziers right now.
			PointLists pl = new PointLists( m_hole, s.PointData.CopyDataOutPD() );
			pl.ZeroHolesEx = true;
			pl.makeLists( );
			PointD[] p_list = pl[ 0 ];
			if ( p_list.Length == 0 )  // all holes
				return false; 
			dataStack.StacksPoints( p_list, ( ft == FitTypeEnum.Spline ) );
			p_list = dataStack.PointDs;

			int nCount = p_list.Length;
			if ( nCount == 0 )
				return false;

			for ( int i = 0; i < nCount; i++ )
			{
				PointD d = p_list[ i ];
				if ( d.X > xx )
					xx = d.X;
				if ( d.X < xn )
					xn = d.X;
				if ( d.Y > yx )
					yx = d.Y;
				if ( d.Y < yn )
					yn = d.Y;
			}
			return true;
		}
		
		/// <summary>
		/// This function finds the maximum X value for the series data.
		/// </summary>
		[ 
		C1Description("Gets the maximum X value of all series"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public double MaxX
		{
			// NaN when no included series has a non-hole max. NaN is itself a hole, so the first
			// real value seeds the result.
			get
			{
				double maxx = double.NaN;
				double x;
				foreach ( ChartDataSeries cds in m_series )
				{
					if ( cds.Display != SeriesDisplayEnum.Exclude )
					{
						x = cds.MaxX;
						if ( !IsHole( x ) )
						{
							if ( IsHole( maxx ) )
								maxx = x;
							else if ( x > maxx )
								maxx = x;
						}
					}
				}
				return maxx;
			}
		}

		/// <summary>
		/// This function finds the minimum X value for the series data.
		/// </summary>
		[ 
		C1Description("Gets the minimum X value of all series"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public double MinX
		{
			get
			{
				double minx = double.NaN;
				double x;
				foreach ( ChartDataSeries cds in m_series )
				{
					if ( cds.Display != SeriesDisplayEnum.Exclude )
					{
						x = cds.MinX;
						if ( !IsHole( x ) )
						{
							if ( IsHole( minx ) )
								minx = x;
							else if ( x < minx )
								minx = x;
						}
					}
				}
				return minx;
			}
		}

		/// <summary>
		/// This function finds the maximum Y value for all series data.
		/// </summary>
		[ 
		C1Description("Gets the maximum Y value of all series"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public double MaxY
		{
			get
			{
				double maxy = double.NaN;
				// Stacked mode builds a fresh stacker and returns double.MinValue when nothing can
				// be stacked, not NaN.
				if ( m_group._isStacked )
				{
					maxy = double.MinValue;
					DataStacker ds = new DataStacker();
					foreach ( ChartDataSeries cds in m_series )
					{
						double xx=0, xn=0, yx=0, yn=0;
						if ( getStackedExtremes( ref ds, cds, ref xx, ref xn, ref yx, ref yn ) )
						{
							if ( yx > maxy )
								maxy = yx;
						}
					}
				}
				else
				{
					double y;
					foreach ( ChartDataSeries cds in m_series )
					{
						if ( cds.Display != SeriesDisplayEnum.Exclude )
						{
							y = cds.MaxY;
							if ( !IsHole( y ) )
							{
								if ( IsHole( maxy ) )
									maxy = y;
								else if ( y > maxy )
									maxy = y;
							}
						}
					}
				}
				return maxy;
			}
		}

		/// <summary>
		/// This function finds the minimum Y value for all series data.
		/// </summary>
		[ 
		C1Description("Gets the minimum Y value of all series"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public double MinY
		{
			get
			{
				double miny = double.NaN;
				if ( m_group._isStacked )
				{
					// Stacked mode returns double.MaxValue when nothing can be stacked.
					miny = double.MaxValue;
					DataStacker ds = new DataStacker();
					foreach ( ChartDataSeries cds in m_series )
					{
						double xx=0, xn=0, yx=0, yn=0;
						if ( getStackedExtremes( ref ds, cds, ref xx, ref xn, ref yx, ref yn ) )
						{
							if ( yn < miny )
								miny = yn;
						}
					}
				}
				else
				{
					double y;
					foreach ( ChartDataSeries cds in m_series )
					{
						if ( cds.Display != SeriesDisplayEnum.Exclude )
						{
							y = cds.MinY;
							if ( !IsHole( y ) )
							{
								if ( IsHole( miny ) )
									miny = y;
								else if ( y < miny )
									miny = y;
							}
						}
					}
				}
				return miny;
			}
		}
		
		/// <summary>
		/// This indexer property returns the ChartDataSeries object specified by the numeric index.
		/// </summary>
		[ 
		C1Description("Gets the specified ChartDataSeries by numeric index"),
		RefreshProperties(RefreshProperties.Repaint)
		]
		public ChartDataSeries this[int index]
		{
			get
			{
				return m_series[index];
			}
		}

		/// <summary>
		/// This function saves the chart to the specified file name.
		/// </summary>
		/// <param name="Filename"></param>
		public void SaveDataToFile( string Filename )
		{
			ChartDataSerializer s = new ChartDataSerializer( this );
			// File.Create overwrites an existing file. The stream is closed only through the
			// writer, so an exception during serialization leaves it open.
			FileStream fs = File.Create( Filename );
			Serializer sr = new Serializer( );
			sr.Formatting = System.Xml.Formatting.Indented;
			sr.Indentation = 2;
			XmlTextWriter writer;
			sr.Serialize( fs, s, null, out writer );
			writer.Close( );
		}

		/// <summary>
		/// This function loads the chart from the specified file name.
		/// </summary>
		/// <param name="Filename"></param>
		public void LoadDataFromFile( string Filename )
		{
			// An exception while deserializing leaves the stream open and keeps the current series
			// unchanged.
			FileStream fs = File.Open( Filename, FileMode.Open );
			Serializer sr = new Serializer( );
			ChartDataSerializer cds = ( ChartDataSerializer ) sr.Deserialize( fs, typeof( ChartDataSerializer ) );
			fs.Close( );
			// SetChartData clears the list again itself. This earlier clear already raises change
			// notifications before the file data is applied.
			this.SeriesList.Clear( );
			cds.SetChartData( this );
			NotifyChanges( );
		}
	} // class ChartData
} // namespace C1.Win.C1Chart
