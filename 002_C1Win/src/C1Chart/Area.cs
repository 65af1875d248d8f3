using System;
using System.ComponentModel;
using System.Drawing;
using C1.Util.Localization;

using C1.Win.C1ChartBase;
using C1.Win.C1Chart;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Represents one axes and plotarea combination
	/// </summary>
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public class Area {	
		/// <summary>
		/// Wraps one ChartArea. The axis, plot, style and margin wrappers below are created on
		/// first use and then cached, so repeated gets return the same instance.
		/// </summary>
		internal Area(ChartArea area){m_area = area;}
		internal ChartArea _area{
			get{return m_area;}
		}

		/* Area variables
		*/
		internal ChartArea m_area;
		private PlotArea l_plotarea = null;
		private Axis l_axisx=null;
		private Axis l_axisy=null;
		private Axis l_axisy2=null;
		private Style l_style = null;
		private Margin l_margin = null;

		/// <summary>
		/// A null ChartArea gives a null Area rather than a wrapper around nothing.
		/// </summary>
		internal static Area newAreaFromChartArea(ChartArea area){
			if (area==null) return null;
			return new Area(area);
		}


		/* Area properties
		 */

		/// <summary>
		/// Gets the PlotArea object
		/// </summary>
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), C1Description("Gets the PlotArea object")]
		public PlotArea PlotArea{
			get{
				if (l_plotarea==null)
					l_plotarea = C1.Win.C1Chart.PlotArea.newPlotAreaFromChartPlot(m_area.PlotArea);
				return l_plotarea;
			}
		}
		/// <summary>
		/// Gets the Axis for x axis
		/// </summary>
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), C1Description("Gets the X axis")]
		public Axis AxisX{
			get{
				if (l_axisx==null){
					l_axisx = C1.Win.C1Chart.Axis.newAxisFromChartAxis(m_area.AxisX);
				}
				return l_axisx;
			}
		}
		/// <summary>
		/// Gets the Axis for Y axis
		/// </summary>
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), C1Description("Gets the Y axis")]
		public Axis AxisY{
			get{
				if (l_axisy==null){
					l_axisy = C1.Win.C1Chart.Axis.newAxisFromChartAxis(m_area.AxisY);
				}
				return l_axisy;
			}
		}
		/// <summary>
		/// Gets the Axis for Y2 axis
		/// </summary>
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), C1Description("Gets the Y2 axis")]
		public Axis AxisY2{
			get{
				if (l_axisy2==null){
					l_axisy2 = C1.Win.C1Chart.Axis.newAxisFromChartAxis(m_area.AxisY2);
				}
				return l_axisy2;
			}
		}
		/// <summary>
		/// Gets the AxesCollection of this Area. This collection contains the x, y and y2 axes
		/// </summary>
		[System.ComponentModel.RefreshProperties(RefreshProperties.Repaint), C1Description("Gets the axes collection. This collection contains the X, Y and Y2 axes")]
		public AxesCollection Axes{
			get{
				// Returned directly from the ChartArea with no cached wrapper.
				return m_area.Axes;
			}
		}

		/// <summary>
		/// Gets or sets the location of the ChartArea in chart control client coordinates. 
		/// Modifying this value will change LocationDefault
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),RefreshProperties(RefreshProperties.Repaint), C1Description("Gets or sets the location of the ChartArea in chart control client coordinates.  Modifying this value will change LocationDefault")]
		public Point Location{
			// LocationDefault holds -1 in any coordinate left to autopositioning. Each coordinate
			// is taken from LocationDefault unless it is -1, in which case the laid-out Location
			// fills it in. For example, LocationDefault (-1, 20) with Location (5, 8) gives (5,
			// 20). When both are -1 the laid-out Location is returned unchanged.
			get{
				int left = m_area.LocationDefault.X;
				int top = m_area.LocationDefault.Y;

				if (left != -1 || top != -1) {
					if (left == -1) {
						left = m_area.Location.X;
					}
					if (top == -1) {
						top = m_area.Location.Y;
					}
					return new Point(left,top);
				}	
				
				return m_area.Location;
			}
			set{m_area.Location = value;}
		}		

		/// <summary>
		/// Determine how to persist the Location property
		/// </summary>
		/// <returns>True if persistance should happen; otherwise false.</returns>
		public bool ShouldSerializeLocation() 
		{
			// Location is hidden from the designer serializer, so it is persisted only when
			// LocationDefault differs from the all-auto (-1, -1) value.
			return ShouldSerializeLocationDefault();
		}

		/// <summary>
		/// Resets the Location to its default value.
		/// </summary>
		public void ResetLocation()
		{
			// (-1, -1) is the autopositioning marker that the getter above tests for.
			m_area.Location = new Point(-1,-1);
		}

		/// <summary>
		/// Gets or sets the size of the ChartArea in chart control client coordinates.  
		/// Modifying this value will change SizeDefault.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),RefreshProperties(RefreshProperties.Repaint), C1Description("Gets or sets the size of the ChartArea in chart control client coordinates.  Modifying this value will change SizeDefault.")]
		public Size Size{
			// Same merge as Location, applied to width and height. SizeDefault (-1, 50) with a
			// laid-out Size of (200, 120) gives (200, 50).
			get{
				int left = m_area.SizeDefault.Width;
				int top = m_area.SizeDefault.Height;

				if (left != -1 || top != -1) {
					if (left == -1) {
						left = m_area.Size.Width;
					}
					if (top == -1) {
						top = m_area.Size.Height;
					}
					return new Size(left,top);
				}	
				
				return m_area.Size;
			}
			set{m_area.Size = value;}
		}	
		
		/// <summary>
		/// Determine how to persist the Size property
		/// </summary>
		/// <returns>True if persistance should happen; otherwise false.</returns>
		public bool ShouldSerializeSize() 
		{
			// Size is hidden from the designer serializer, so it follows SizeDefault's persistence
			// rule.
			return ShouldSerializeSizeDefault();
		}

		/// <summary>
		/// Resets the Size to its default value.
		/// </summary>
		public void ResetSize()
		{
			m_area.Size = new Size(-1,-1);
		}

		/// <summary>
		/// Gets or sets the margins of the ChartArea
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint), C1Description("Gets or sets the margins of the ChartArea")]
		public Margin Margins{
			get{
				if (l_margin==null) l_margin = Margin.newMarginFromBaseChartMargin(m_area.Margins);
				return l_margin;
			}
			// Copies the values into the existing margin object instead of replacing it, so the
			// cached wrapper stays valid. A null value throws when its m_margin is read.
			set{m_area.Margins.fromOther(value.m_margin);}
		}		
		/// <summary>
		/// Determine how to persist the Margins property
		/// </summary>
		/// <returns>True if persistance should happen; otherwise false.</returns>
		public bool ShouldSerializeMargins() 
		{
			return (m_area.Margins.isDefault==false);
		}
		/// <summary>
		/// Resets the Margins to their default values.
		/// </summary>
		public void ResetMargins()
		{
			m_area.Margins.Reset();
		}

		/// <summary>
		/// Gets or sets the default location of the ChartArea.  Negative values will allow autopositioning.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint), C1Description("Gets or sets the default location of the ChartArea.  Negative values will allow autopositioning.")]
		public Point LocationDefault{
			get{return m_area.LocationDefault;}
			set{m_area.LocationDefault = value;}
		}	

		/// <summary>
		/// Determine how to persist the LocationDefault property
		/// </summary>
		/// <returns>True if persistance should happen; otherwise false.</returns>
		public bool ShouldSerializeLocationDefault() 
		{
			// Returns false only when both coordinates are -1. A single fixed coordinate, such as
			// (-1, 30), is still persisted.
			Point ld = m_area.LocationDefault;
			if( ld.X == -1)
			{
				if( m_area.LocationDefault.Y == -1)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Resets the LocationDefault to its default value.
		/// </summary>
		public void ResetLocationDefault()
		{
			m_area.LocationDefault = new Point(-1,-1);
		}

		/// <summary>
		/// Gets or sets the default size of the ChartArea.  Negative values will allow autopositioning.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint), C1Description("Gets or sets the default size of the ChartArea.  Negative values will allow autopositioning.")]
		public Size SizeDefault{
			get{return m_area.SizeDefault;}
			set{m_area.SizeDefault = value;}
		}		

		/// <summary>
		/// Determine how to persist the SizeDefault property
		/// </summary>
		/// <returns>True if persistance should happen; otherwise false.</returns>
		public bool ShouldSerializeSizeDefault() 
		{
			// Returns false only when both width and height are -1.
			Size sd = m_area.SizeDefault;
			if( sd.Width == -1)
			{
				if( m_area.SizeDefault.Height == -1)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Resets the SizeDefault to its default value.
		/// </summary>
		public void ResetSizeDefault()
		{
			m_area.SizeDefault = new Size(-1,-1);
		}

		/// <summary>
		/// Gets the ChartArea style.  Inherits from the C1Chart style
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),RefreshProperties(RefreshProperties.Repaint), C1Description("Gets the ChartArea style. Inherits from the C1Chart style")]
		public Style Style{
			get{
				if( l_style == null)
					l_style = C1.Win.C1Chart.Style.newStyleFromBaseStyle(m_area.Style);
				return l_style;
			}
		}
		
		/// <summary>
		/// Determine how to persist the Style property
		/// </summary>
		/// <returns>True if persistance should happen; otherwise false.</returns>
		public bool ShouldSerializeStyle() 
		{
			// The style is written out only when this area has its own settings on top of the
			// inherited chart style.
			return m_area.Style.isSpecialized();
		}
		/// <summary>
		/// Resets the Style to its default value.
		/// </summary>
		public void ResetStyle()
		{
			// Drops this area's own style settings, so the inherited values apply again.
			m_area.Style.clearSpecialization();
		}
				
		/// <summary>
		/// Gets or sets the ChartArea visibility
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint), System.Xml.Serialization.XmlAttribute, DefaultValue(true),C1Description("Gets or sets the ChartArea visibility")]
		public bool Visible{
			get{return m_area.Visible;}
			set{m_area.Visible = value;}
		}	
		
		/// <summary>
		/// Gets or sets whether the x and y axes are inverted (swapped)
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint), C1Description("Gets or sets whether the X and Y axes are inverted (swapped)"), System.Xml.Serialization.XmlAttribute, DefaultValue(false)]
		public bool Inverted{
			get{return m_area.Inverted;}
			set{m_area.Inverted = value;}
		}		
	}	
}






namespace C1.Win.C1ChartBase {
	/// <summary>
	/// Helper class that constructs symbols.
	/// These are used as drawers for symbols in chart & legend.
	/// </summary>
	internal class baseSymbolDraw
	{
		/// <summary>
		/// Scale factors for the diagonal and triangle geometry. Constants avoid recomputing square
		/// roots on every draw.
		/// </summary>
		const float Sqrt2 = 1.4142135F;
		const float divSqrt2 = 0.70710677F;
		const float Sqrt3 = 1.7320508F;
		const float divSqrt3 = 0.57735026F;
		const float div3 = 1.0F/3.0F;
		private System.Drawing.Drawing2D.Matrix m_transform;

		private System.Drawing.Color m_color;
		private int m_size;
		private SymbolShapeEnum m_SymbolShape;

		// cache
		private int m_actualSize;
		 
		
		private System.Drawing.Brush m_brush;
		private System.Drawing.Pen m_pen;
		private System.Drawing.Point[] m_points;

		

		/// <summary>
		/// The matrix is cloned, so the caller may dispose its own copy. Dispose releases only this
		/// clone.
		/// </summary>
		private void init(SymbolShapeEnum type, System.Drawing.Color color, int size, System.Drawing.Drawing2D.Matrix transform)
		{
			m_SymbolShape = type;
			m_color = color;
			m_size = size;
			m_actualSize = size;

			if (transform == null) {
				m_transform = null;
			}
			else {
				m_transform = transform.Clone();
			}
			
		}

		/// <summary>
		/// Releases the cloned transform and the lazily created pen and brush. They are recreated
		/// on the next draw if the object is used again.
		/// </summary>
		public void Dispose()
		{
			if (m_transform != null) {
				m_transform.Dispose();
				m_transform = null;
			}

			if (m_brush != null) {
				m_brush.Dispose();
				m_brush = null;
			}

			if (m_pen != null) {
				m_pen.Dispose();
				m_pen = null;
			}
		}

		/// <summary>
		/// Creates a symbol with shape none and size 0
		/// </summary>
		public baseSymbolDraw()
		{
			init(SymbolShapeEnum.None, Color.Black, 0, null);
		}

		/// <summary>
		/// Creates a symbol with shape, size
		/// </summary>
		/// <param name="type"></param>
		/// <param name="color"></param>
		/// <param name="size"></param>
		public baseSymbolDraw(SymbolShapeEnum type, System.Drawing.Color color, int size)
		{
			init(type, color, size, null);
		}

		/// <summary>
		/// Creates a symbol with shape, size, and transformation
		/// </summary>
		/// <param name="type"></param>
		/// <param name="color"></param>
		/// <param name="size"></param>
		/// <param name="transform"></param>
		public baseSymbolDraw(SymbolShapeEnum type, System.Drawing.Color color, int size, System.Drawing.Drawing2D.Matrix transform)
		{
			init(type, color, size, transform);
		}

		internal int asInt(float fval)
		{
			return baseChartUtils.AsInt(fval);
		}

		internal int asInt(double fval)
		{
			return baseChartUtils.AsInt(fval);
		}

		public Color Color
		{
			get { return m_color; }
			set { 
					// The pen and brush carry the color, so they are dropped only on a real change
					// and rebuilt by drawPrep.
					if (m_color.Equals(value) == false) {
						if(m_brush != null) {
							m_brush.Dispose();
							m_brush = null;
						}
						if(m_pen != null) {
							m_pen.Dispose();
							m_pen = null;
						}
					}
					m_color = value; 
				}
		}
		
		public int Size
		{
			get { return m_size; }
			set { 
					// Cached offsets depend on size, so they are cleared and recomputed on the
					// next draw.
					if (m_size != value) {
						m_points = null; // force recalculation
						if(m_pen != null) {
							m_pen.Dispose();
							m_pen = null;
						}
					}
					m_size = value;
					m_actualSize = m_size; 
				}
		}
		public SymbolShapeEnum Type
		{
			get { return m_SymbolShape; }
			set {  
					// Each shape stores different offsets in the same m_points array, so a shape
					// change must clear it. Otherwise, for example, a cross would index a
					// two-point circle array.
					if (m_SymbolShape != value) {
						m_points = null;
					}
					m_SymbolShape = value; 
				}
		}
		public System.Drawing.Drawing2D.Matrix Transform
		{
			get { return m_transform; }
			set { 
					if (value == null) {
						m_transform = null;
					}
					else {
						// Cloned for the same ownership reason as in init. Offsets are cleared as
						// well.
						m_transform = value.Clone();
					}
					m_points = null;
				}
		}

		// Check if this symbol should be drawn at all
		// also prepare pen, brush
		private bool drawPrep(ref System.Drawing.PointF pf)
		{
			// The None shape draws nothing and creates no GDI objects.
			if (m_SymbolShape == SymbolShapeEnum.None) {
				return false;
			}

			if (m_pen == null) {
				m_pen = new System.Drawing.Pen(m_color);
			}
			if (m_brush == null) {
				m_brush = new System.Drawing.SolidBrush(m_color);
			}

			// The transform moves only the anchor point. The marker shape itself is drawn
			// untransformed at the moved position.
			if (m_transform != null) {
				System.Drawing.PointF[] fPoints = {pf};
				m_transform.TransformPoints(fPoints);
				pf = fPoints[0];
			}
			return true;
		}

		private System.Drawing.Point[] getAdjustedPoints(System.Drawing.PointF p)
		{
			// Works on a clone so the cached offsets are never shifted by the anchor position. The
			// anchor is rounded to whole pixels before it is added.
			System.Drawing.Point [] result = (System.Drawing.Point[])m_points.Clone();
			for (int i = 0; i < result.Length; i++) {
				result[i].X += (int)Math.Round(p.X,0);
				result[i].Y += (int)Math.Round(p.Y,0);
			}
			return result;
		}
		
		/// <summary>
		/// Draws a circle symbol
		/// </summary>
		internal void drawCircle(System.Drawing.Graphics g, System.Drawing.PointF p, bool fill)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results

					// Worked example for size 7: half is (7+1)>>1 = 4. The box starts at (-4, -4)
					// and is 8 by 8, and actualSize becomes 9.
					int m_halfSize = (m_size+1)>>1;
					// For ellipses the second point is a width and height, not a corner.
					m_points = new System.Drawing.Point[2]{new System.Drawing.Point(-m_halfSize, -m_halfSize),new System.Drawing.Point( m_halfSize + m_halfSize, m_halfSize + m_halfSize)};
					m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				// convert to parent coordsys
				int x = (int)Math.Round(p.X,0);
				int y = (int)Math.Round(p.Y,0);

				g.DrawEllipse(m_pen, m_points[0].X+x, m_points[0].Y+y, m_points[1].X, m_points[1].Y);
	               
				if (fill == true) {
					g.FillEllipse(m_brush, m_points[0].X+x, m_points[0].Y+y, m_points[1].X, m_points[1].Y);
				}
			}
		}

		/// <summary>
		/// Draws a square symbol
		/// </summary>
		internal void drawSquare(System.Drawing.Graphics g, System.Drawing.PointF p, bool fill)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results

					int m_halfSize = (m_size+1)>>1;
					// Same geometry as the circle. The second point is used as width and height
					// for the rectangle.
					m_points = new System.Drawing.Point[2]{new System.Drawing.Point(-m_halfSize, -m_halfSize),new System.Drawing.Point( m_halfSize + m_halfSize, m_halfSize + m_halfSize)};
					m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				// convert to parent coordsys
				int x = (int)Math.Round(p.X,0);
				int y = (int)Math.Round(p.Y,0);

				g.DrawRectangle(m_pen, m_points[0].X+x, m_points[0].Y+y, m_points[1].X, m_points[1].Y);
	               
				if (fill == true) {
					g.FillRectangle(m_brush, m_points[0].X+x, m_points[0].Y+y, m_points[1].X, m_points[1].Y);
				}
			}
		}

		/// <summary>
		/// Draws a diamond
		/// </summary>
		/// 0
		///   i0
		/// 1     3
		///   i1
		///  2
		internal void drawDiamond(System.Drawing.Graphics g, System.Drawing.PointF p, bool fill)
		{
			const int numPoints = 4;
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results
					// draw a square like polygon with the points at the mid
					int m_halfSize = (m_size+1)>>1;
					// Points run top, right, bottom, left, so the polygon closes into a diamond.
					// For size 7 the tips lie 4 pixels from the centre.
					m_points = new System.Drawing.Point[numPoints]{
						new System.Drawing.Point(0, -m_halfSize),
						new System.Drawing.Point( m_halfSize, 0),
						new System.Drawing.Point( 0, m_halfSize),
						new System.Drawing.Point( -m_halfSize, 0)
					};
					m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				System.Drawing.Point[] points = getAdjustedPoints(p);

				g.DrawPolygon(m_pen, points);
	               
				if (fill == true) {
					g.FillPolygon(m_brush, points);
				}
			}
		}

		/// <summary>
		/// Draws a vertical line symbol
		///  |
		///  i0
		///  |0
		///  |
		/// </summary>
		/// <param name="g"></param>
		/// <param name="p"></param>
		internal void drawVerticalLine(System.Drawing.Graphics g, System.Drawing.PointF p)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results

					int m_halfSize = (m_size+1)>>1;
					m_points = new System.Drawing.Point[2]{new System.Drawing.Point(0, -m_halfSize),new System.Drawing.Point( 0, m_halfSize)};
					m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				System.Drawing.Point[] points = getAdjustedPoints(p);
				CFGraphics.DrawLines(g, m_pen, points);
			}
		}

		/// <summary>
		/// Draws a horizontal line symbol
		///  -----
		///  1i0   2 
		///  -----
		/// </summary>
		internal void drawHorizontalLine(System.Drawing.Graphics g, System.Drawing.PointF p)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results

					int m_halfSize = (m_size+1)>>1;
					m_points = new System.Drawing.Point[2]{new System.Drawing.Point(-m_halfSize, 0),new System.Drawing.Point( m_halfSize, 0)};
					m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				System.Drawing.Point[] points = getAdjustedPoints(p);
				CFGraphics.DrawLines(g, m_pen, points);
			}
		}

		/// <summary>
		/// Draws a cross symbol
		///   |0
		/// 1i0 2
		///   |3
		/// 
		/// </summary>
		internal void drawCross(System.Drawing.Graphics g, System.Drawing.PointF p)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results
					int m_halfSize = (m_size+1)>>1;
					// Points 0 to 1 form the horizontal stroke and points 2 to 3 the vertical
					// stroke. They are drawn as pairs below.
					m_points = new System.Drawing.Point[4]{
						new System.Drawing.Point(-m_halfSize, 0),new System.Drawing.Point( m_halfSize, 0),
						new System.Drawing.Point(0, -m_halfSize),new System.Drawing.Point( 0, m_halfSize)
					};

					m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				System.Drawing.Point[] points = getAdjustedPoints(p);
				CFGraphics.DrawLine(g, m_pen, points[0], points[1]);
				CFGraphics.DrawLine(g, m_pen, points[2], points[3]);
			}
		}

		/// <summary>
		/// Draws a diagcross symbol
		///  \0  3/
		///    i 
		///  2/  \1
		/// </summary>
		internal void drawDiagCross(System.Drawing.Graphics g, System.Drawing.PointF p)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results
					// Each diagonal arm is shortened by 1/sqrt2 so the overall reach matches the
					// other shapes. For size 7: 4 × 0.7071 = 2.83, truncated to 2, so actualSize
					// is 5.
					int m_halfSize = (int)(((m_size+1)>>1)*divSqrt2);

					m_points = new System.Drawing.Point[4]{
						new System.Drawing.Point(-m_halfSize, -m_halfSize),new System.Drawing.Point( m_halfSize,  m_halfSize),
						new System.Drawing.Point(-m_halfSize, m_halfSize),new System.Drawing.Point(  m_halfSize, -m_halfSize)
					};

					m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				System.Drawing.Point[] points = getAdjustedPoints(p);
				CFGraphics.DrawLine(g, m_pen, points[0], points[1]);
				CFGraphics.DrawLine(g, m_pen, points[2], points[3]);
			}
		}

		/// <summary>
		/// Draws a star symbol
		///  \ |0 /
		/// 1\i| /2
		/// ---- 
		/// 3 /i| \4
		/// / |5  \
		/// </summary>
		internal void drawStar(System.Drawing.Graphics g, System.Drawing.PointF p)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results

						int m_halfSize = (m_size+1)>>1;
						// The diagonal arms use 1/sqrt2 of the half size, while the straight arms
						// use the full half size. The star therefore keeps the same bounding reach
						// as the cross.
						int m_halfSizef = asInt(m_halfSize*divSqrt2);
						m_points = new System.Drawing.Point[8]{
							new System.Drawing.Point(-m_halfSize, 0),new System.Drawing.Point( m_halfSize,  0),
							new System.Drawing.Point(0, -m_halfSize),new System.Drawing.Point( 0, m_halfSize),
							new System.Drawing.Point(-m_halfSizef, -m_halfSizef),new System.Drawing.Point( m_halfSizef,  m_halfSizef),
							new System.Drawing.Point(-m_halfSizef, m_halfSizef),new System.Drawing.Point(  m_halfSizef, -m_halfSizef)
						};

						m_actualSize = (m_halfSize<<1)+1; // adjust size not to have offset
				}

				System.Drawing.Point[] points = getAdjustedPoints(p);
					
					// Points are read in pairs: horizontal, vertical, then the two diagonals.
					CFGraphics.DrawLine(g, m_pen, points[0], points[1]);
					CFGraphics.DrawLine(g, m_pen, points[2], points[3]);
					CFGraphics.DrawLine(g, m_pen, points[4], points[5]);
					CFGraphics.DrawLine(g, m_pen, points[6], points[7]);
			}
		}

		/// <summary>
		/// Draws a triangle at p according to type
		///       0
		///       i0
		///       i0  Inverted
		///       i0
		///    1i0   2
		///          
		/// </summary>
		internal void drawTriangle(System.Drawing.Graphics g, System.Drawing.PointF p, bool fill, bool inverted)
		{
			if (drawPrep(ref p)) {
				if (m_points == null) { // prefetch results
						// The apex sits at twice this distance on one side of the centre and the
						// base at one times this distance on the other side. The total height is
						// therefore three times this value, which is the figure used for
						// actualSize.
						int m_halfSizeF = asInt(m_size*div3+0.5);
						int m_halfSize = asInt(m_size*divSqrt3+0.5);
						if (inverted) {
							// Negating the vertical offset mirrors the triangle so that the apex
							// points down.
							m_halfSizeF = -m_halfSizeF;
						}

						// The base half-width is size/sqrt3.
						m_points = new System.Drawing.Point[3]{
							new System.Drawing.Point(0, -(m_halfSizeF+m_halfSizeF)),
							new System.Drawing.Point(m_halfSize,  m_halfSizeF),
							new System.Drawing.Point(-m_halfSize, m_halfSizeF)

						};

						// For an inverted triangle m_halfSizeF is negative here, so its magnitude
						// is used.
						m_actualSize = 3*Math.Abs(m_halfSizeF)+1; // adjust size to have no offset
				}

				System.Drawing.Point[] points = getAdjustedPoints(p);
				
				g.DrawPolygon(m_pen, points);

				if (fill == true) {
					g.FillPolygon(m_brush, points);
				}
			}
		}

		/// <summary>
		/// Gets the actual size now determined by drawing routine (quality of symbol)
		/// </summary>
		internal int actualSize
		{
			get { return m_actualSize; }
		}

		/// <summary>
		/// Box, Dot, Tri and Diamond are the filled variants. Circle, Square and the Open shapes
		/// draw only the outline.
		/// </summary>
		public void Draw(Graphics g, PointF pf)
		{
			switch (m_SymbolShape)
			{
				case SymbolShapeEnum.None:
					break;
				case SymbolShapeEnum.Box:
					drawSquare(g, pf, true);
					break;
				case SymbolShapeEnum.Dot:
					drawCircle(g, pf, true);
					break;
				case SymbolShapeEnum.Circle:
					drawCircle(g, pf, false);
					break;
				case SymbolShapeEnum.Tri:
					drawTriangle(g, pf, true, false);
					break;
				case SymbolShapeEnum.InvertedTri:
					drawTriangle(g, pf, true, true);
					break;
				case SymbolShapeEnum.OpenTri:
					drawTriangle(g, pf, false, false);
					break;
				case SymbolShapeEnum.OpenInvertedTri:
					drawTriangle(g, pf, false, true);
					break;
				case SymbolShapeEnum.Square:
					drawSquare(g, pf, false);
					break;
				case SymbolShapeEnum.Star:
					drawStar(g, pf);
					break;
				case SymbolShapeEnum.OpenDiamond:
					drawDiamond(g, pf, false);
					break;
				case SymbolShapeEnum.Diamond:
					drawDiamond(g, pf, true);
					break;
				case SymbolShapeEnum.VerticalLine:
					drawVerticalLine(g, pf);
					break;
				case SymbolShapeEnum.HorizontalLine:
					drawHorizontalLine(g, pf);
					break;
				case SymbolShapeEnum.Cross:
					drawCross(g, pf);
					break;
				case SymbolShapeEnum.DiagCross:
					drawDiagCross(g, pf);
					break;
			}
		}

		public void Draw(Graphics g, Point p)
		{
			// The integer point is widened so both overloads share the same transform and rounding
			// path.
			PointF pf = new PointF(p.X, p.Y);
			Draw(g, pf);		
		}
	}	// end baseSymbolDraw
	
	/// <summary>
	/// Encapsulates the border of a chart style.
	/// This is the top-level version for use in C1Chart.
	/// </summary>
	/// <remarks>
	/// Use the higher-level C1.Win.C1Chart.StyleCollection object to access this object.
	/// </remarks>
	[TypeConverter(typeof(c1ChartTypeConverter))]
	public class baseChartBorder
	{
		
 
		/// <summary>
		/// Not for use.
		/// </summary>
		private baseChartBorder(){
			}
		internal baseChartBorder(baseChartStyle ownerStyle){
			m_ChartStyle = ownerStyle; 
			border = new C1.Util.Styles.Borders.Border();
			}
		/// <summary>
		/// An inheriting border creates no Border attribute of its own, so reads fall through to
		/// whatever the owner's style returns.
		/// </summary>
		internal baseChartBorder(baseChartStyle ownerStyle, bool inherits){
			m_ChartStyle = ownerStyle; 
			m_inherits=inherits;
			if (!inherits) border = new C1.Util.Styles.Borders.Border();
			}
		private baseChartStyle m_ChartStyle;

		private bool m_inherits;

		/// <summary>
		/// When the owner's border is not yet specialized, a new border is built from the current
		/// style, color and thickness and stored on this style. The edit that follows then changes
		/// this new instance.
		/// </summary>
		private void SpecializeBorder()
		{
			if (!m_ChartStyle._BorderSpecialized()){
				C1.Util.Styles.Borders.Border currentBorder=border;
				C1.Util.Styles.Borders.Border newBorder= C1.Util.Styles.Borders.AnyBorder.Create(currentBorder.BorderStyle, currentBorder.Color, currentBorder.Thickness);
				border=newBorder;
			}

		}
		internal bool inherits{
			get {return m_inherits;}
		}
		private System.Drawing.Color m_Color = System.Drawing.Color.Transparent;
		/// <summary>
		/// Caches the current border color in m_Color.
		/// </summary>
		internal void refreshBorderInternals(){
			m_Color = border.Color;
		}
		
		private C1.Util.Styles.Style c1Style{get{ return m_ChartStyle.utilStyle();}}

		private C1.Util.Styles.Borders.Border border
		{
			get{
				return (C1.Util.Styles.Borders.Border)c1Style.GetAttribute(C1.Util.Styles.StyleAttributesEnum.Border);
				}
			set
			{
				c1Style.SetAttribute(C1.Util.Styles.StyleAttributesEnum.Border, value);
				}
			}
		private void NotifyChange(string msg, object oldValue, object newValue)
		{
			c1Style.NotifyChange(msg, oldValue, newValue);
		}

		/// <summary>
		/// Converting the style keeps the other border values by passing the current border in.
		/// </summary>
		private void _borderFromBorderStyle(BorderStyleEnum bs){
			border = C1.Util.Styles.Borders.AnyBorder.NewStyleFromOldStyle((C1.Util.Styles.Borders.BorderStyleEnum)bs, border);
		}

		/// <summary>
		/// Sets or gets the format of the chart border.
		/// </summary>
		/// <seealso cref="Color"/>
		/// <seealso cref="Thickness"/>
		public BorderStyleEnum BorderStyle
		{
			get { return (BorderStyleEnum)border.BorderStyle; }
			set 
			{
				// None is handled by removing the explicit border rather than storing a None
				// border. Styles whose names begin with "Control" keep their default border. No
				// change notification is raised on this path.
				if (value == BorderStyleEnum.None){
					Reset();
					if (m_ChartStyle!=null && m_ChartStyle.getStyleName().StartsWith("Control")==false)
					{
						m_ChartStyle.ResetDefaultBorder();
					}
				}
				else
				{
					object oldValue;
					oldValue = border.BorderStyle;
					// The old value is captured before the border object is replaced, so the
					// notification reports the real previous style.
					_borderFromBorderStyle(value);
					c1Style.NotifyChange("BorderStyleEnum", oldValue, value);
				}
			}
		}
		/// <summary>
		/// Walks up the parent styles until it finds a non-transparent solid-brush color. If the
		/// attribute is missing or is not a SolidBrush, the cast throws and the walk stops with the
		/// last value, which starts as Transparent.
		/// </summary>
		private System.Drawing.Color _resolveColor(string cname){
			C1.Util.Styles.Style tempStyle= m_ChartStyle.utilStyle();
			System.Drawing.Color rslt=System.Drawing.Color.Transparent;
			do
			{
				try
				{
				rslt=((System.Drawing.SolidBrush)tempStyle.GetAttribute(cname)).Color;
				}
				catch (System.Exception)
				{
				break;
				}
				if (rslt!=System.Drawing.Color.Transparent) break;
				tempStyle=tempStyle.GetParent();
				}while (tempStyle!=null);
			
			return rslt;
		}
		/// <summary>
		/// Removes the explicit setting of the border.
		/// </summary>
		internal void Reset()
		{
			// Removing the attribute lets the value inherited from parent styles apply again.
			this.c1Style.RemoveAttribute("Border");
			}
		/// <summary>
		/// Sets the Color without affecting the owning style.
		/// </summary>
		/// <param name="clr">Border color.</param>
		internal void SetColorSilent(System.Drawing.Color clr)
		{
			// No specialization and no notification, so this changes whatever border instance the
			// style currently returns.
			border.Color = clr;

		}
		/// <summary>
		/// Sets the properties without affecting the owning style.
		/// </summary>
		/// <param name="clr">color</param>
		/// <param name="bs">style of border</param>
		/// <param name="th">Thickness of border</param>
		internal void SetPropsSilent(System.Drawing.Color clr, BorderStyleEnum bs, int th)
		{
			// Color and thickness are set on the current border before the style conversion, which
			// builds its new border from that border.
			border.Color = clr;
			border.Thickness = th;
			_borderFromBorderStyle(bs);
		}
		/// <summary>
		/// Gets or Sets the Color of the chart border.
		/// </summary>
		/// <seealso cref="BorderStyle"/>
		/// <seealso cref="Thickness"/>
		public System.Drawing.Color Color
		{
			get { return border.Color; }
			set 
			{
				object oldValue;
				// Notifies only on a real change, and specializes first so a shared border is not
				// altered.
				if (!border.Color.Equals(value)){
					oldValue = border.Color;
					SpecializeBorder();
					border.Color = value;
					c1Style.NotifyChange("BorderColor", oldValue, value);
				}
			}			
		}

		/// <summary>
		/// Gets or Sets the width of the chart border.
		/// </summary>
		/// <seealso cref="BorderStyle"/>
		/// <seealso cref="Color"/>
		public int Thickness
		{
			get { return border.Thickness; }
			set 
			{
				// Unlike Color, this notifies even when the thickness is unchanged.
				int oldValue = border.Thickness;
				SpecializeBorder();
				border.Thickness = value;
				c1Style.NotifyChange("BorderThickness", oldValue, value);
			}

		}
	}
	/// <summary>
	/// Provides information about a change to a ChartStyle.
	/// </summary>
	public class baseChartStyleEventArgs : System.EventArgs
	{
		/// <summary>
		/// The style that has been changed.
		/// </summary>
		public readonly baseChartStyle style;
		/// <summary>
		/// The name of the attribute on which the style operates.
		/// </summary>
		public readonly string attributeName = "";

		/// <summary>
		/// The previous AttributeValue
		/// </summary>
		public readonly object oldValue;
		/// <summary>
		/// The new AttributeValue.
		/// </summary>
		public readonly object newValue;

		/// <summary>
		/// Create a baseChartStyleEventArgs from a chart style.
		/// </summary>
		/// <param name="s">the style to parse</param>
		public baseChartStyleEventArgs(baseChartStyle s) {
			this.style = s;
		}
		/// <summary>
		/// Create a baseChartStyleEventArgs from a chart style and a named attribute.
		/// </summary>
		/// <param name="s">the style to operate on</param>
		/// <param name="attname">the name of the attribute</param>
		public baseChartStyleEventArgs(baseChartStyle s, string attname) {
			// attributeName stays empty when the single-argument constructor is used. oldValue and
			// newValue are set only by the StyleEventArgs constructor.
			this.style = s;
			this.attributeName = attname;
		}
		/// <summary>
		/// Create a baseChartStyleEventArgs from a chart, an named attribute, and raw .Net event arguments.
		/// </summary>
		/// <param name="s">The style to be operated on.</param>
		/// <param name="e">The EventArgs object from an event.</param>
		public baseChartStyleEventArgs(baseChartStyle s, C1.Util.Styles.StyleEventArgs e) {
			this.style = s;
			this.attributeName = e.attName;
			this.oldValue = e.oldValue;
			this.newValue = e.newValue;
		}	
	}
}
