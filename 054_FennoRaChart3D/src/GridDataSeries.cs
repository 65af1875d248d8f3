/*
 * Turns a rectangular grid of heights into triangles for a 3D surface. ZData[ix, iy] sits at X =
 * Start.X + ix * Step.X and Y = Start.Y + iy * Step.Y, and ContourData, when its shape matches,
 * gives each point a separate coloring value; otherwise ZData serves for that too. Property
 * callbacks keep the bounds in _min and _max current. Render rebuilds _elements from the view's
 * render options and lets that collection project it, while RenderFloor and RenderCeil tesselate
 * into a throwaway list pinned to the bottom or top Z plane.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;

namespace FennoRa.Chart3D
{
	//------------------------------------------------------------------------
	//	3D surface
	//------------------------------------------------------------------------
	public class GridDataSeries : DependencyObject, IElement3D
	{
		/// <summary>
		/// Data bounds: X and Y from the grid extent, Z from valid ZData values, and _c from valid
		/// contour values; exposed through DataMin and DataMax.
		/// </summary>
		Point4D _min = new Point4D();
		Point4D _max = new Point4D();
		/// <summary>
		/// These four are overwritten from the view's render options on every tesselation that has
		/// ZData.
		/// </summary>
		internal double[] _contourLevels = null;
		internal IValueToBrush _valueConverter;
		internal C1Chart3D _chart;
		internal Chart3DType _charttype = Chart3DType.Surface;
		internal SurfaceMeshAppearance _mesh = SurfaceMeshAppearance.XY;
		/// <summary>
		/// Set by every data, start and step change; Render also sets it when the chart type
		/// differs from the one cached by the last tesselation.
		/// </summary>
		internal bool needTesselation = true;

		/// <summary>
		/// Holds the triangles of the last Render call; RenderFloor and RenderCeil leave it alone.
		/// </summary>
		private Element3DCollection _elements = new Element3DCollection();

		public GridDataSeries()
		{
			// Default brushes: near-white front faces, mid-grey back faces, light and dark grey
			// edges.
			Fill = new SolidColorBrush( Color.FromArgb( 255, 250, 250, 250 ) );
			BackFill = new SolidColorBrush( Color.FromArgb( 255, 180, 180, 180 ) );
			Stroke = new SolidColorBrush( Colors.LightGray );
			BackStroke = new SolidColorBrush( Colors.DarkGray );
		}

		#region dependency properties

		public static readonly DependencyProperty ZDataProperty =
			DependencyProperty.Register( "ZData", typeof( double[,] ), typeof( GridDataSeries ),
			new PropertyMetadata( null,
				new PropertyChangedCallback( OnZDataChanged ) ) );

		[System.ComponentModel.TypeConverter( typeof( Array2DConverter ) )]
		public double[,] ZData
		{
			get { return ( double[,] )GetValue( ZDataProperty ); }
			set { SetValue( ZDataProperty, value ); }
		}

		/// <summary>
		/// Grid size sets the X and Y extent, so all bounds are refreshed; UpdateZLimits also
		/// refreshes the contour bounds, since contour data falls back to ZData.
		/// </summary>
		static void OnZDataChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			GridDataSeries s = ( GridDataSeries )obj;
			s.UpdateXLimits();
			s.UpdateYLimits();
			s.UpdateZLimits();
			s.needTesselation = true;
		}

		public static readonly DependencyProperty ContourDataProperty =
			DependencyProperty.Register( "ContourData", typeof( double[,] ), typeof( GridDataSeries ),
			new PropertyMetadata( null,
				new PropertyChangedCallback( OnContourDataChanged ) ) );

		public double[,] ContourData
		{
			get { return ( double[,] )GetValue( ContourDataProperty ); }
			set { SetValue( ContourDataProperty, value ); }
		}

		/// <summary>
		/// Only the contour bounds move; a ContourData whose shape differs from ZData is ignored,
		/// and its bounds come from ZData.
		/// </summary>
		static void OnContourDataChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			GridDataSeries s = ( GridDataSeries )obj;
			s.UpdateContourLimits();
			s.needTesselation = true;
		}

		public static readonly DependencyProperty StartProperty =
			DependencyProperty.Register( "Start", typeof( Point ), typeof( GridDataSeries ),
			new PropertyMetadata( new Point( 0, 0 ),
				new PropertyChangedCallback( OnStartChanged ) ) );

		public Point Start
		{
			get { return ( Point )GetValue( StartProperty ); }
			set { SetValue( StartProperty, value ); }
		}

		/// <summary>
		/// Start and Step shift the X/Y extent only; heights are unaffected.
		/// </summary>
		static void OnStartChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			GridDataSeries s = ( GridDataSeries )obj;
			s.UpdateXLimits();
			s.UpdateYLimits();
			s.needTesselation = true;
		}

		public static readonly DependencyProperty StepProperty =
			DependencyProperty.Register( "Step", typeof( Point ), typeof( GridDataSeries ),
			new PropertyMetadata( new Point( 1, 1 ),
				new PropertyChangedCallback( OnStepChanged ) ) );

		public Point Step
		{
			get { return ( Point )GetValue( StepProperty ); }
			set { SetValue( StepProperty, value ); }
		}

		static void OnStepChanged( DependencyObject obj, DependencyPropertyChangedEventArgs args )
		{
			GridDataSeries s = ( GridDataSeries )obj;
			s.UpdateXLimits();
			s.UpdateYLimits();
			s.needTesselation = true;
		}

		public static readonly DependencyProperty FillProperty =
			DependencyProperty.Register( "Fill", typeof( Brush ), typeof( GridDataSeries ), null );
		public Brush Fill
		{
			get { return ( Brush )GetValue( FillProperty ); }
			set { SetValue( FillProperty, value ); }
		}

		public static readonly DependencyProperty BackFillProperty =
			DependencyProperty.Register( "BackFill", typeof( Brush ), typeof( GridDataSeries ), null );
		public Brush BackFill
		{
			get { return ( Brush )GetValue( BackFillProperty ); }
			set { SetValue( BackFillProperty, value ); }
		}

		public static readonly DependencyProperty StrokeProperty =
			DependencyProperty.Register( "Stroke", typeof( Brush ), typeof( GridDataSeries ), null );
		public Brush Stroke
		{
			get { return ( Brush )GetValue( StrokeProperty ); }
			set { SetValue( StrokeProperty, value ); }
		}

		public static readonly DependencyProperty BackStrokeProperty =
			DependencyProperty.Register( "BackStroke", typeof( Brush ), typeof( GridDataSeries ), null );
		public Brush BackStroke
		{
			get { return ( Brush )GetValue( BackStrokeProperty ); }
			set { SetValue( BackStrokeProperty, value ); }
		}

		#endregion

		#region implementation

		[System.ComponentModel.Browsable( false )]
		[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
		public string ZDataString
		{
			// Round trip through Array2DConverter: a null ZData reads as an empty string, and a
			// null or empty string sets ZData to null.
			get { return Array2DConverter.ToString( ZData ); }
			set { ZData = Array2DConverter.ToArray( value ); }
		}

		private void Tesselate( IView3D view, IList<IElement3D> elements )
		{
			// With no caller list the series rebuilds its own _elements; otherwise triangles are
			// appended to the caller's list and _elements is left as is.
			if ( elements == null )
			{
				_elements.Children.Clear();
				elements = _elements.Children;
			}
			if ( ZData != null )
			{
				// Has the same shape as ZData, so the corner indexing below stays in bounds.
				double[,] contourData = GetContourData();

				_valueConverter = view.RenderOptions[ "ColorValues" ] as ColorValues;
				_contourLevels = view.RenderOptions[ "ContourLevels" ] as double[];
				// ColorValues and ContourLevels become null when their entry is null or of another
				// type, but ChartType and SurfaceMeshAppearance are unboxed and must hold those
				// enum values.
				_charttype = ( Chart3DType )view.RenderOptions[ "ChartType" ];
				_mesh = ( SurfaceMeshAppearance )view.RenderOptions[ "SurfaceMeshAppearance" ];

				int nearCornerIndex = view.FarIndex;
				int farCornerIndex2 = view.FarIndex2;

				int xCount = ZData.GetLength( 0 );
				int yCount = ZData.GetLength( 1 );
				// One cell per pair of neighbouring rows and columns, so an n by m grid gives
				// (n-1)(m-1) cells with at most two triangles each; a single row or column draws
				// nothing.
				for ( int ix = 0; ix < xCount - 1; ix++ )
				{
					for ( int iy = 0; iy < yCount - 1; iy++ )
					{
						// z-order of the cell depends on the far corner
						double nearCornerValue = 0;
						// nearCornerValue is the cell's rank counted from the grid corner chosen
						// by FarIndex, and FarIndex pairs 0/1, 2/3, 4/5 and 6/7 share a corner.
						// For 0 or 1 on a 3 by 3 grid, cell (0,0) gets 2*3+2 = 8 and cell (1,1)
						// gets 1*3+1 = 4.
						switch ( nearCornerIndex )
						{
							case 0:
							case 1: nearCornerValue = ( xCount - ix - 1 ) * yCount + ( yCount - iy - 1 ); break;
							case 2:
							case 3: nearCornerValue = ( xCount - ix - 1 ) * yCount + iy; break;
							case 4:
							case 5: nearCornerValue = ix * yCount + ( yCount - iy - 1 ); break;
							case 6:
							case 7: nearCornerValue = ix * yCount + iy; break;
						}
						// change z-index insignificantly when view is rotated around z-axis, keeping order on each side
						double farCornerIndex1Delta = nearCornerValue;
						double farCornerIndex2Delta = nearCornerValue;

						// ZData's first index runs along X and its second along Y.
						double x0 = Start.X + ix * Step.X;
						double x1 = x0 + Step.X;
						double y0 = Start.Y + iy * Step.Y;
						double y1 = y0 + Step.Y;

						double value00 = ZData[ ix, iy ];
						double value01 = ZData[ ix + 1, iy ];
						double value11 = ZData[ ix + 1, iy + 1 ];
						double value10 = ZData[ ix, iy + 1 ];

						double contour00 = contourData[ ix, iy ];
						double contour01 = contourData[ ix + 1, iy ];
						double contour11 = contourData[ ix + 1, iy + 1 ];
						double contour10 = contourData[ ix, iy + 1 ];

						// Mean of the four corner contour values, given to each triangle as
						// ZCommon.
						double contour = 0.25 * ( contour00 + contour01 + contour11 + contour10 );

						Brush f = null, b = null;
						// Fill brushes are passed only for the plain and contour surface types;
						// other chart types get null fills here, while edge brushes are always
						// passed.
						if ( _charttype == Chart3DType.Surface || _charttype == Chart3DType.SurfaceContour )
						{
							f = Fill;
							b = BackFill;
						}
						// use different triangulation pattern (direction) to avoid gray appearance
						if ( Math.Abs( value00 - value11 ) <= Math.Abs( value01 - value10 ) )
						{
							// FarIndex picks which triangle gets the 0.01 nudge; for FarIndex 0,
							// 1, 6 or 7 FarIndex2 decides, and any other FarIndex2 value leaves
							// both halves equal.
							switch ( nearCornerIndex )
							{
								case 0:
								case 6: if ( farCornerIndex2 == 4 ) { farCornerIndex1Delta += 0.01; }
											else if ( farCornerIndex2 == 2 ) { farCornerIndex2Delta += 0.01; }
											break;
								case 1: 
								case 7: if ( farCornerIndex2 == 5 ) { farCornerIndex1Delta += 0.01; }
											else if ( farCornerIndex2 == 3 ) { farCornerIndex2Delta += 0.01; }
											break;
								case 2: farCornerIndex2Delta += 0.01;
											break;
								case 4: farCornerIndex1Delta += 0.01;
											break;
								case 3: farCornerIndex2Delta += 0.01;
											break;
								case 5: farCornerIndex1Delta += 0.01;
											break;
							}

							// A triangle is dropped when any of its corners is NaN or infinite, so
							// missing data leaves a hole of one or both halves of the cell.
							if ( IsValidNumber( value00 ) && IsValidNumber( value01 ) && IsValidNumber( value11 ) )
							{
								elements.Add( new Triangle3D()
								{
									Point1 = new Point4D( x0, y0, value00, contour00 ),
									Point2 = new Point4D( x1, y0, value01, contour01 ),
									Point3 = new Point4D( x1, y1, value11, contour11 ),
									Fill = f,
									BackFill = b,
									Stroke = Stroke,
									BackStroke = BackStroke,
									ZIndex = farCornerIndex1Delta,
									ZCommon = contour,
									DataSeries = this
								} );
							}

							if ( IsValidNumber( value11 ) && IsValidNumber( value10 ) && IsValidNumber( value00 ) )
							{
								elements.Add( new Triangle3D()
								{
									Point1 = new Point4D( x1, y1, value11, contour11 ),
									Point2 = new Point4D( x0, y1, value10, contour10 ),
									Point3 = new Point4D( x0, y0, value00, contour00 ),
									Fill = f,
									BackFill = b,
									Stroke = Stroke,
									BackStroke = BackStroke,
									ZIndex = farCornerIndex2Delta,
									ZCommon = contour,
									DataSeries = this
								} );
							}
						}
						else
						{
							// Mirrors the case above for the other diagonal; here FarIndex 2, 3, 4
							// and 5 consult FarIndex2.
							switch ( nearCornerIndex )
							{
								case 2: 
								case 4: if ( farCornerIndex2 == 0 ) { farCornerIndex1Delta += 0.01; }
											else if ( farCornerIndex2 == 6 ) { farCornerIndex2Delta += 0.01; }
											break;
								case 3: 
								case 5: if ( farCornerIndex2 == 1 ) { farCornerIndex1Delta += 0.01; }
											else if ( farCornerIndex2 == 7 ) { farCornerIndex2Delta += 0.01; }
											break;
								case 0: farCornerIndex1Delta += 0.01;
											break;
								case 6: farCornerIndex2Delta += 0.01;
											break;
								case 1: farCornerIndex1Delta += 0.01;
											break;
								case 7: farCornerIndex2Delta += 0.01;
											break;
							}
							if ( IsValidNumber( value10 ) && IsValidNumber( value00 ) && IsValidNumber( value01 ) )
							{
								elements.Add( new Triangle3D()
								{
									Point1 = new Point4D( x0, y1, value10, contour10 ),
									Point2 = new Point4D( x0, y0, value00, contour00 ),
									Point3 = new Point4D( x1, y0, value01, contour01 ),
									Fill = f,
									BackFill = b,
									Stroke = Stroke,
									BackStroke = BackStroke,
									ZIndex = farCornerIndex1Delta,
									ZCommon = contour,
									DataSeries = this
								} );
							}

							if ( IsValidNumber( value01 ) && IsValidNumber( value11 ) && IsValidNumber( value10 ) )
							{
								elements.Add( new Triangle3D()
								{
									Point1 = new Point4D( x1, y0, value01, contour01 ),
									Point2 = new Point4D( x1, y1, value11, contour11 ),
									Point3 = new Point4D( x0, y1, value10, contour10 ),
									Fill = f,
									BackFill = b,
									Stroke = Stroke,
									BackStroke = BackStroke,
									ZIndex = farCornerIndex2Delta,
									ZCommon = contour,
									DataSeries = this
								} );
							}
						}
					}
				}
			}
		}

		internal List<IElement3D> GetElement3DList()
		{
			if ( _elements != null )
			{
				return _elements.Children;
			}
			return null;
		}

		/// <summary>
		/// Tesselates on every call, replacing the contents of _elements, then lets that collection
		/// project the triangles.
		/// </summary>
		IList<Element3DProjection> IElement3D.Render( IView3D view )
		{
			if ( _charttype != ( Chart3DType )view.RenderOptions[ "ChartType" ] )
			{
				needTesselation = true;
			}
			Tesselate( view, null );
			return ( ( IElement3D )_elements ).Render( view );
		}

		internal void RenderFloor( IView3D view, UIElementCollection children, PlaneAppearance appearance )
		{
			List<IElement3D> elements = new List<IElement3D>();
			Tesselate( view, elements );
			int nearCornerIndex = view.FarIndex;
			// An odd FarIndex sets bottom; the floor projections are then inserted at the front of
			// children so they draw behind what is already there, and otherwise they are appended
			// on top.
			bool bottom = ( nearCornerIndex % 2 ) == 1;
			// Zone and ZoneContour select the zone chart types; any other appearance draws
			// contours.
			Chart3DType ct = Chart3DType.SurfaceContour;
			if ( appearance == PlaneAppearance.Zone ) ct = Chart3DType.SurfaceZone;
			else if ( appearance == PlaneAppearance.ZoneContour ) ct = Chart3DType.SurfaceZoneContour;

			int n = elements.Count;
			for ( int i = 0; i < n; i++ )
			{
				Triangle3D triangle = ( Triangle3D )elements[ i ];
				// Pins each triangle to the view's minimum Z through ZPlane and removes its fill
				// and stroke brushes before rendering it with ct.
				triangle.ZPlane = view.Min.Z;
				triangle.BackFill = triangle.Fill = null;
				triangle.BackStroke = triangle.Stroke = null;
				IList<Element3DProjection> projection = triangle.Render( view, ct );
				foreach ( Element3DProjection p in projection )
				{
					if ( bottom )
					{
						children.Insert( 0, p.RenderElement() );
					}
					else
					{
						children.Add( p.RenderElement() );
					}
				}
			}
		}

		internal void RenderCeil( IView3D view, UIElementCollection children, PlaneAppearance appearance )
		{
			List<IElement3D> elements = new List<IElement3D>();
			Tesselate( view, elements );
			int nearCornerIndex = view.FarIndex;
			// Mirrors RenderFloor: an even FarIndex puts the ceiling projections behind existing
			// children, and the triangles are pinned to the view's maximum Z.
			bool top = ( nearCornerIndex % 2 ) == 0;
			int n = elements.Count;
			Chart3DType ct = Chart3DType.SurfaceContour;
			if ( appearance == PlaneAppearance.Zone ) ct = Chart3DType.SurfaceZone;
			else if ( appearance == PlaneAppearance.ZoneContour ) ct = Chart3DType.SurfaceZoneContour;

			for ( int i = 0; i < n; i++ )
			{
				Triangle3D triangle = ( Triangle3D )elements[ i ];
				triangle.ZPlane = view.Max.Z;
				triangle.BackFill = triangle.Fill = null;
				triangle.BackStroke = triangle.Stroke = null;
				IList<Element3DProjection> projection = triangle.Render( view, ct );
				foreach ( Element3DProjection p in projection )
				{
					if ( top )
					{
						children.Insert( 0, p.RenderElement() );
					}
					else
					{
						children.Add( p.RenderElement() );
					}
				}
			}
		}

		bool IsValidNumber( double value )
		{
			// NaN and both infinities count as missing data, both for tesselation and for the
			// bounds.
			return !( double.IsNaN( value ) || double.IsInfinity( value ) );
		}

		private void UpdateZLimits()
		{
			// Falls back to 0..1 when ZData is null or holds no valid value; the float extremes
			// only mark that nothing was found.
			_min.Z = 0;
			_max.Z = 1;
			double min = float.MaxValue;
			double max = float.MinValue;
			if ( ZData != null )
			{
				int n = ZData.GetLength( 0 );
				int m = ZData.GetLength( 1 );
				for ( int x = 0; x < n; x++ )
				{
					for ( int y = 0; y < m; y++ )
					{
						double z = ZData[ x, y ];
						if ( IsValidNumber( z ) )
						{
							if ( z < min ) min = ZData[ x, y ];
							if ( z > max ) max = ZData[ x, y ];
						}
					}
				}
			}
			if ( min != float.MaxValue )
			{
				_min.Z = min;
			}
			if ( max != float.MinValue )
			{
				_max.Z = max;
			}
			// Contour data falls back to ZData, so a change in height can move the contour bounds
			// too.
			UpdateContourLimits();
		}
		private void UpdateXLimits()
		{
			_min.X = _max.X = Start.X;
			if ( ZData != null )
			{
				int n = ZData.GetLength( 0 );
				// Last grid line: Start.X 0, Step.X 0.5 and five entries along the first dimension
				// give a maximum of 2.
				_max.X += ( n - 1 ) * Step.X;
			}
		}

		private void UpdateYLimits()
		{
			_min.Y = _max.Y = Start.Y;
			if ( ZData != null )
			{
				int m = ZData.GetLength( 1 );
				_max.Y += ( m - 1 ) * Step.Y;
			}
		}

		private void UpdateContourLimits()
		{
			double min = float.MaxValue;
			double max = float.MinValue;
			// Unlike the Z bounds, _c has no default and keeps its previous values when no valid
			// data is found.
			double[,] data = GetContourData();
			if ( data != null )
			{
				int n = data.GetLength( 0 );
				int m = data.GetLength( 1 );
				for ( int x = 0; x < n; x++ )
				{
					for ( int y = 0; y < m; y++ )
					{
						double z = data[ x, y ];
						if ( IsValidNumber( z ) )
						{
							if ( z < min ) min = data[ x, y ];
							if ( z > max ) max = data[ x, y ];
						}
					}
				}
			}
			if ( min != float.MaxValue )
			{
				_min._c = min;
			}
			if ( max != float.MinValue )
			{
				_max._c = max;
			}
		}

		internal Point4D DataMin { get { return _min; } }
		internal Point4D DataMax { get { return _max; } }

		internal double[,] GetContourData()
		{
			// ContourData is used only when both arrays exist and both of their dimensions match;
			// otherwise ZData, which may be null, is returned.
			if ( ContourData != null 
				&& ZData != null 
				&& ContourData.GetLength( 0 ) == ZData.GetLength( 0 ) 
				&& ContourData.GetLength( 1 ) == ZData.GetLength( 1 ) )
			{
				return ContourData;
			}
			return ZData;
		}
		#endregion
	}
}
