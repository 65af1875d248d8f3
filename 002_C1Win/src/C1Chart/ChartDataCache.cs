/*
 * Implements coordinate caches for pie, polar and radar chart groups. Each one specialises noCache
 * to map between data values and screen pixels and to find the data point nearest to a pixel.
 * pieCache is filled by its owner through setRadius, setRadiusXY, setSlice and setSlice3d, and
 * then answers position, rectangle and hit-test queries from the stored slices. polarCache reads
 * its axis settings once in its constructor and converts angles and radii with them, so it
 * reflects the axes as they were when it was built. radarCache reuses that state but snaps angles
 * to the X axis major tick values, which act as spokes, and can take stacked values from a bar
 * point list.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Xml.Serialization;
using C1.Win.C1Chart;
using C1.Win.C1ChartBase;
using C1.Util.Localization;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// Holds one pie per data point, laid out in an m_rows by m_cols grid inside m_origin, with one
	/// slice per series. Slices live in a flat point-major array; each entry packs centre X and Y
	/// with the start angle (Width) and sweep angle (Height) in degrees, and RectangleF.Empty means
	/// the slice was never set.
	/// </summary>
	internal class pieCache : noCache
	{
		internal pieCache(ChartPlot plotarea, ChartGroup group, RectangleF origin, int nrows, int ncols, int nseries, int npoints)
			: base(plotarea, group)
		{
			m_origin = origin;
			m_rows = nrows;
			m_cols = ncols;
			m_series = nseries;
			m_points = npoints;

			// Every slice starts empty so that getRadialPosition can reject slices that were never
			// passed to setSlice.
			int size = m_series*m_points;
			m_slice = new RectangleF[size];
			for (int i = 0; i < size; i++)
				m_slice[i] = RectangleF.Empty;
		}

		private int m_rows;
		private int m_cols;
		private int m_series;
		private int m_points;
		private RectangleF m_origin = RectangleF.Empty;
		private double m_radius = 1;
		private double m_xradius;
		private double m_yradius;
		private bool is3d;

		private RectangleF[] m_slice;
		private SortablePolyList[] m_polylists;
		private SortablePolyList polyList;

		internal int getIndex(int series, int point)
		{
			if (series < 0 || series >= m_series)
				throw new ArgumentException("Invalid series index specified");

			if (point < 0 || point >= m_points)
				throw new ArgumentException("Invalid point index specified");

			// Point-major layout: with m_series = 3, series 1 of point 2 sits at 2*3+1 = 7.
			return point*m_series + series;
		}

		internal int getPoint(int index, out int series)
		{
			if (index < 0 || index >= (m_series*m_points))
				throw new ArgumentException("Invalid index specified");

			// Inverse of getIndex: index 7 with m_series = 3 gives point 7/3 = 2 and series 7-6 =
			// 1.
			int point = index/m_series;
			series = index - (m_series * point);
			return point;
		}

		internal void setRadius(double radius)
		{
			m_radius = radius;
		}

		internal void setRadiusXY(double xrad, double yrad)
		{
			m_xradius = xrad;
			m_yradius = yrad;
			// Supplying separate radii switches all later calculations to the elliptical 3D path;
			// nothing in this class sets the flag back to false.
			is3d = true;
		}

		internal void setSlice(int series, int point, double x, double y, double start, double angle)
		{
			int index = getIndex(series, point);
			// X and Y hold the slice centre, Width the start angle and Height the sweep.
			m_slice[index] = new RectangleD(x,y,start,angle).ToRectangleF();
		}

		private PointD getRadialPosition(int series, int point, bool unitOffsets)
		{
			int index = getIndex(series, point);
			RectangleF slice = m_slice[index];

			if (slice.Equals(RectangleF.Empty))
				throw new ArgumentException("Pie slice does not exist");

			double radius;
			PointD slicepoint;
			
			// Unit offsets give a direction from a zero origin with radius 1. Otherwise the result
			// is an absolute pixel position measured from the rounded slice centre.
			if (unitOffsets) 
			{
				radius = 1;
				slicepoint = new PointD(0,0);
			}
			else 
			{
				radius = m_radius;
				slicepoint = new PointD(slice.X, slice.Y);
				slicepoint.X = CFTools.Round(slicepoint.X);
				slicepoint.Y = CFTools.Round(slicepoint.Y);
			}

			// In 3D the start and end angles are mapped through convertAngle to the ellipse's
			// parametric angle. If the end wraps past zero it is moved up by a full turn so that
			// the midpoint lies inside the slice.
			if (is3d) 
			{
				// Calculate the middle of the slice

				// Angles where slice lies
				double start = slice.Width;
				start *= CFTools.DEG2RAD;

				double sum = slice.Width + slice.Height;
				sum *= CFTools.DEG2RAD;

				// The @slice angles need to be converted to allow for ang and scaling
				start = convertAngle(start);
				sum = convertAngle(sum);
				if (sum<start)
					sum += MathConsts.PI2;

				double ang = (start + sum)/2;

				if (unitOffsets) 
				{
					slicepoint.X += Math.Cos(ang);
					// Y is scaled by the ellipse's aspect ratio so the offset follows the
					// flattened pie, while X keeps unit length.
					slicepoint.Y += m_yradius/m_xradius * Math.Sin(ang);
				}
				else 
				{
					// Find outside edge of slice at middle point of slice
					slicepoint.X += m_xradius * Math.Cos(ang);
					slicepoint.Y += m_yradius * Math.Sin(ang);
				}
			}
			else 
			{
				// Mid-angle of a flat slice: a start of 30 and a sweep of 60 degrees give 60
				// degrees, which is converted to radians before taking the cosine and sine.
				double ang = (slice.Width + slice.Height/2f) * CFTools.DEG2RAD;
				slicepoint.X += radius * Math.Cos(ang);
				slicepoint.Y += radius * Math.Sin(ang);
			}

			return slicepoint;
		}

		public override Point getChartDataPointPosition(int seriesIndex, int pointIndex)
		{
			return getRadialPosition(seriesIndex, pointIndex, false).ToPoint();
		}

		public override PointD getUnitRadialOffsets(int seriesIndex, int pointIndex)
		{
			return getRadialPosition(seriesIndex, pointIndex, true);
		}
		public override PointD getUnitOrthogonalOffsets(int seriesIndex, int pointIndex)
		{
			return getUnitRadialOffsets(seriesIndex, pointIndex);
		}

		public override bool getNearestDataPoint(int x, int y, CoordinateFocusEnum focus, out int seriesIndex, out int pointIndex, out int distance)
		{
			seriesIndex = -1;
			pointIndex = -1;
			distance = -1;

			// Returns false only for an empty cache. Otherwise it returns true even when hitTest
			// finds no slice, and the indices and distance then stay at -1.
			if (m_series <= 0 || m_points <= 0) 
				return false;

			double dist = double.MaxValue;

			int index = hitTest(x,y,out dist);
			if (index >= 0) 
			{
				// If we've already hit the target, don't need to test rest of slice listing
				distance = (int)Math.Round(dist);
				pointIndex = getPoint(index, out seriesIndex);
			}
			return true;
		}

		internal int hitTest(double x, double y, out double distance)
		{
			int index = -1;
			distance = double.MaxValue;

			// Finds the grid cell the pixel falls in and clamps it to the grid, so clicks outside
			// the pie area still map to a pie on the edge.
			double blockw = m_origin.Width/m_cols;
			double blockh = m_origin.Height/m_rows;
			int blockcol, blockrow;

			blockcol = asInt((x-m_origin.X)/blockw);

			blockrow = asInt((y-m_origin.Y)/blockh);

			if (blockcol < 0) blockcol = 0;
			if (blockcol >= m_cols) blockcol = m_cols - 1;
			if (blockrow < 0) blockrow = 0;
			if (blockrow >= m_rows) blockrow = m_rows - 1;

			// The last grid row may be partly empty. If the cell has no pie, the code moves up a
			// row when the cell to its left is empty too. Otherwise it compares the pixel's
			// offsets inside the cell and moves up when the vertical offset is not larger than the
			// horizontal one, or left when it is. Example: with 3 columns and 5 points, row 1
			// column 2 gives poss 5; poss-1 = 4 exists, so the diagonal test picks pie 2 or pie 4.
			int poss = blockrow*m_cols+blockcol;
			if (poss >= m_points) 
			{
				if ((poss-1) >= m_points) 
					poss -= m_cols;
				else 
				{
					if ((y-(m_origin.Top+(blockrow*blockh))) <= (x-(m_origin.Left+(blockcol*blockw))))
						poss -= m_cols;
					else
						poss -= 1;
				}
			}
			
			// now that we've listed all the lines that could intersect the point, let's figure out which is closest.
			double distsq = m_radius*m_radius;

			// Only the m_series slices of the chosen pie are tested; they are contiguous in the
			// point-major array.
			int start = getIndex(0, poss);
			int end = start + m_series;
			for (int i = start; i < end; i++) 
			{
				double dist;

				if (is3d)
				{
					dist = testSlice3d(i, x, y);
					if (dist < distance) 
					{
						distance = dist;
						index = i;
					}
					// A distance of 0 means the pixel lies inside this 3D slice, so no other slice
					// can be closer.
					if (distance==0) break;
				}
				else 
				{
					// test this 2D slice for a match
					RectangleF test = m_slice[i];
					if (_data.IsHole(test.X) || _data.IsHole(test.Y))
						continue;

					double deltax = x - test.X;
					double deltay = y - test.Y;

					double distp = deltax*deltax + deltay*deltay;

					// Y is negated because screen Y grows downward, and the angle is brought into
					// the 0 to 360 range.
					double angle = (Math.Atan2(-deltay, deltax)*180/Math.PI)%360;
					if (angle < 0) angle += 360;

					// The slice angles are negated before the range test. The second clause
					// accepts pixels whose angle, plus a full turn, still lies before an end angle
					// that passes 360.
					double sang = -test.Width;
					double eang = -(test.Width+test.Height);

					if ((angle >=sang && angle <= eang) || (eang>=360 && (angle+360)<=eang)) 
					{
						// within range of slice (or overlaps 0 degree line

						// test for hit
						if (distp <= distsq)
						{
							// we've hit the slice!!!!
							distance = 0;
							index = i;
							break;
						}

						// keep track of closest point
						dist = Math.Sqrt(distp) - m_radius;

						// Inside the angular range but beyond the radius, the gap to the arc is
						// the centre distance minus the radius; a pixel 60 from the centre of a
						// radius-50 pie scores 10.
						if (dist < distance) 
						{
							distance = dist;
							index = i;
						}
						continue;
					} 

					
					// test the closest edges of the pie
					// -sang as we're now dealing with degrees CCW from horizontal line

					sang *= CFTools.DEG2RAD;
					// Outside the slice's angle range, the nearest part is one of its two straight
					// edges, each running from the centre to the rim at the start or end angle.
					// The minus sine again accounts for downward screen Y.
					eang *= CFTools.DEG2RAD;

					double sx = test.X + m_radius*Math.Cos(sang);
					double sy = test.Y - m_radius*Math.Sin(sang);
					double ex = test.X + m_radius*Math.Cos(eang);
					double ey = test.Y - m_radius*Math.Sin(eang);
				
					// min dist to segment
					dist = minDistanceToSegment(test.X, test.Y, sx, sy, x, y);
					if (dist < distance) 
					{
						distance = dist;
						index = i;
					}
				
					dist = minDistanceToSegment(test.X, test.Y, ex, ey, x, y);
					if (dist < distance) 
					{
						distance = dist;
						index = i;
					}
				}
			}

			// now check the 3d slice cache for a hit
			if (m_polylists != null && distance != 0 && poss < m_polylists.Length)
			{
				int tseries;
				int tpnt;
				double tdist;

				// When 3D polygons were cached for this pie and no exact hit was found, the
				// polygon list is asked for a nearer slice, with the current best distance as the
				// limit. If it reports one, its index and distance replace the current ones.
				if (m_polylists[poss].GetNearestDataPoint((int)x, (int)y, distance, out tseries, out tpnt, out tdist))
				{
					index = getIndex(tseries,tpnt);
					distance = tdist;
				}
			}

			return index;
		}


		public override Rectangle getRectFromDataIndex(int seriesIndex, int pointIndex)
		{
			Rectangle rect = Rectangle.Empty;
			int index = getIndex(seriesIndex,pointIndex);
			RectangleF point = m_slice[index];
			// Holes give Rectangle.Empty.
			if (_data.IsHole(point.X) || _data.IsHole(point.Y))
				return rect;

			// don't really have any logical equivalent to these numbers.
			rect.X = asInt(point.X);
			rect.Y = asInt(point.Y);
			rect.Width = asInt(point.Width);
			// Height ends up as the end angle: a start of 30 with a sweep of 60 gives Width 30 and
			// Height 90.
			rect.Height = rect.Width + asInt(point.Height);
			return rect;
		}

		// Convert angles to work with 3d pie and make cache more generic.
		internal double convertAngle(double angle, bool dir)
		{
			// In 3D, maps a circle angle in radians to the matching parametric angle on the pie's
			// ellipse via atan(ratio * tan(angle)). dir picks the ratio, y/x when true and x/y
			// when false. Because Atan covers only half a turn, wrapped angles above π/2 up to
			// 3π/2 get π added. Example with xradius 2, yradius 1 and dir false: π/4 becomes
			// atan(2) ≈ 1.107, and 3π/4 becomes atan(-2) + π ≈ 2.034. Flat pies get the angle back
			// unchanged.
			if (!is3d)
				return angle;

			// atan val determines direction
			double aval;

			if (dir) aval = (m_yradius/m_xradius);
			else aval = m_xradius/m_yradius;

			while(angle < 0)
				angle += MathConsts.PI2;

			while (angle>MathConsts.PI2)
				angle -= MathConsts.PI2;

			double result;
			result = Math.Atan(aval * Math.Tan(angle));

			if (angle > Math.PI/2 && angle <= Math.PI*3/2)
				result += Math.PI;

			while (result<0)
				result += MathConsts.PI2;

			return result;
		}

		internal double convertAngle(double angle)
		{
			return convertAngle(angle, false);
		}


		/// <summary>
		/// Returns the distance from a pixel to one elliptical slice: 0 when the pixel is inside
		/// it, and double.MaxValue for holes. Unlike the 2D test it uses the angle without negation
		/// and the ellipse radius in that direction, so the rim distance varies with the angle.
		/// </summary>
		private double testSlice3d(int i, double x, double y)
		{
			double distance = double.MaxValue;
			// test this slice for a match
			RectangleF test = m_slice[i];
			if (_data.IsHole(test.X) || _data.IsHole(test.Y))
				return distance;

			double deltax = x - test.X;
			double deltay = y - test.Y;

			double distp = deltax*deltax + deltay*deltay;

			double angle = Math.Atan2(deltay, deltax)*180/Math.PI;
			if (angle < 0) angle += 360;

			double sang = test.Width;
			double eang = test.Width+test.Height;
			double convang = convertAngle(angle * Math.PI/180);

			if ((angle >=sang && angle <= eang) || (eang>=360 && (angle+360)<=eang)) 
			{
				// within range of slice (or overlaps 0 degree line

				// Because only the boundaries of a 3d slice are drawn we don't need to 
				// test for clicks in the middle slice or go through the process converting 
				// the slice

				double dx = m_xradius*Math.Cos(convang);
				// Ellipse radius along the pixel's direction, found from the converted parametric
				// angle.
				double dy = m_yradius*Math.Sin(convang);
				double dsqr = dx*dx+dy*dy;

				// test for hit
				if (distp <= dsqr)
				{
					// we've hit the slice!!!!
					distance = 0;
				}
				else 
				{
					// keep track of closest point
					double calc = Math.Sqrt(distp) - Math.Sqrt(dsqr);
			
					if (calc < distance) 
					{
						distance = calc;
					}
				}
			} 
			else 
			{
				// test the closest edges of the pie
				sang *= CFTools.DEG2RAD;
				eang *= CFTools.DEG2RAD;
				// The edge endpoints use converted angles so that they land on the elliptical rim.
				sang = convertAngle(sang);
				eang = convertAngle(eang);
				double sx = test.X + m_xradius*Math.Cos(sang);
				double sy = test.Y + m_yradius*Math.Sin(sang);
				double ex = test.X + m_xradius*Math.Cos(eang);
				double ey = test.Y + m_yradius*Math.Sin(eang);
				
				// min dist to segment
				double n = minDistanceToSegment(test.X, test.Y, sx, sy, x, y);
				if (n < distance) 
				{
					distance = n;
				}
				n = minDistanceToSegment(test.X, test.Y, ex, ey, x, y);
				if (n < distance) 
				{
					distance = n;
				}
			}
			return distance;
		}

		internal void setSlice3d(int pnt, SortablePolyList plist)
		{
			// The per-point polygon array is created on first use, and a point index beyond the
			// pie count is ignored.
			if (m_polylists == null)
				m_polylists = new SortablePolyList[m_points];

			if (pnt < m_points) 
				m_polylists[pnt] = plist;
		}

		public override int get3DPolyCount()
		{
			if (m_polylists != null)
			{
				// Rebuilds one flat list from all per-point polygon lists on each call.
				// get3DPolyDataIndex and get3DPoly therefore see polygons only as of the last
				// get3DPolyCount call, and before any call they return Point.Empty and null.
				if (polyList == null)
					polyList = new SortablePolyList();
				else
					polyList.Clear();

				for (int i = 0; i < m_polylists.Length; i++)
					if (m_polylists[i] != null)
						polyList.AddRange(m_polylists[i].ToArray(typeof(SortablePoly)));
			
				return polyList.Count;
			}
			return 0;
		}

		public override Point get3DPolyDataIndex(int i)
		{
			if (polyList != null && i >= 0 && i < polyList.Count)
			{
				return polyList[i].GetIndex();
			}
			return Point.Empty;
		}

		public override PointF[] get3DPoly(int i)
		{
			if (polyList != null && i >= 0 && i < polyList.Count)
			{
				return polyList[i].GetPointsOfPoly();
			}
			return null;
		}
	}

	/// <summary>
	/// Maps data values to polar pixel positions: X is an angle around m_center, and Y is a radius
	/// measured from the Y axis minimum (or maximum when the axis is reversed) and multiplied by
	/// m_scale. Axis settings are read once here, so later axis changes need a new cache.
	/// </summary>
	internal class polarCache : noCache
	{
		internal polarCache(ChartPlot plotarea, ChartGroup group)
			: base(plotarea, group)
		{ 
			ChartAxis axis;

			// An X axis that is not reversed gives -1, which flips the sine term so that angles
			// increase counterclockwise on a screen whose Y grows downward; a reversed axis gives
			// 1 and clockwise angles.
			axis = _xaxis;

			// save factor for calculating negative angle
			if (axis.Reversed) m_xfactor = 1.0;
			else m_xfactor = -1.0;

			// offets circular properties:
			m_circ = axis._circular;
			m_circStart = axis._circularStart;
			m_center = new PointD(axis._circularCenterF);
			m_degrees = axis._circularDegrees;
			m_scale = axis.Scaling;
			
			axis = _yaxis;
			m_yrev = axis.Reversed;
			// Radius is measured from Min normally and from Max when reversed, so the start of the
			// axis always sits at the centre.
			if (m_yrev)
				m_yoffset = axis.Max;
			else 
				m_yoffset = axis.Min;

			// vertical clipping limits
			m_ymin = axis.Min;
			m_ymax = axis.Max;
		}


		protected Circular m_circ;
		protected double m_yoffset;
		protected double m_circStart;
		protected bool m_degrees;
		protected bool m_yrev;
		protected double m_xfactor = 1;

		protected PointD m_center = PointD.Empty;
		protected double m_scale = 1;

		// vertical clipping limits
		protected double m_ymax = double.NaN;
		protected double m_ymin = double.NaN;

		internal ChartAxis _xaxis {
			get { return m_plotarea._chartarea.AxisX; }
		}

		internal ChartAxis _yaxis {
			get { return m_plotarea._chartarea.AxisY; }
		}

		public override Point getCoordFromDataCoord(double x, double y)
		{
			Point point = nopoint;

			// Values outside the current Y axis range give nopoint.
			if (y < _yaxis.Min || y > _yaxis.Max)
				return point;

			double angle = m_circ._toRadians(x + m_circStart);

			double yy;
			if (m_yrev)
				yy = m_yoffset - y;
			else 
				yy = y - m_yoffset;

			// Example: Y Min 0, y = 5, angle 0, m_scale 10 and centre (100, 100) give the pixel
			// (150, 100).
			point.X = (int)Math.Round(yy * Math.Cos(angle) * m_scale + m_center.X);
			point.Y = (int)Math.Round(yy * Math.Sin(angle) * m_xfactor * m_scale + m_center.Y);

			return point;
		}

		public override PointD getDataCoordFromCoord(int x, int y)
		{
			double PI2 = Math.PI*2;
			double dx = x - m_center.X;
			double dy = y - m_center.Y;
			double dist = Math.Sqrt(dx*dx+dy*dy);
			if (dist != 0) 
			{
				// Builds a unit direction vector; dividing dy by m_xfactor undoes the flip used in
				// the forward mapping. A pixel at the centre yields angle 0.
				dx = dx/dist;
				dy = dy/(dist*m_xfactor);
			}
			else 
			{
				dx = dy = 0;
			}
			double angle = Math.Atan2(dy,dx);

			// account for start angle:
			angle -= m_circ.GetStartRadians();

			// get angle in equivalent circular range
			angle = angle%PI2;
			if (angle < 0) angle+=PI2;

			// if we're working with degrees, return angle in degrees
			if (m_degrees)
				angle = m_circ._degreesFromRadians(angle);

			// The radial distance is converted back through the scale and the axis offset,
			// inverting getCoordFromDataCoord.
			dist /= m_scale;
			if (m_yrev)
				dist = m_yoffset - dist;
			else 
				dist += m_yoffset;

			return new PointD(angle,dist);
		}

		public virtual PointD getStackedChartDataValue(int seriesIndex, int pointIndex, PointD pf)
		{
			// stacked point at X data coordinate with associated Y value 

			// loop through all stacked points
			int count = m_stacks.Count;
			int i;
			// Linear search for the stacked entry with the same series and X value. pointIndex
			// plays no part in the match, and a missing entry yields nopointd.
			for (i=0;i<count;i++)
			{
				stackedPoint spt = m_stacks[i];
				if (spt.s == seriesIndex && spt.X == pf.X) 
				{
					pf.Y = spt.Y;
					break;
				}
			}
			if (i == count) 
			{
				// X value is not in the stack so return an zero point
				return nopointd;
			}
			return pf;
		}

		public override Point getChartDataPointPosition(int seriesIndex, int pointIndex)
		{
			// absolute coordinates from data coords point in series:
			PointD pd = getChartDataPoint(seriesIndex, pointIndex);
			if (isPoint(pd) == false)
				return nopoint;

			if (isStacked) 
				pd = getStackedChartDataValue(seriesIndex, pointIndex, pd);

			// Clips against the Y limits captured at construction, whereas getCoordFromDataCoord
			// checks the current axis.
			if (pd.Y < m_ymin || pd.Y > m_ymax)
				return nopoint;

			return getCoordFromDataCoord(pd.X, pd.Y);
		}

		public override PointD getUnitRadialOffsets(int seriesIndex, int pointIndex)
		{
			PointD pd = getChartDataPointPositionD(seriesIndex, pointIndex);
			return noCache.getUnitOffsets(m_center.X, m_center.Y, pd.X, pd.Y);
		}
		public override PointD getUnitOrthogonalOffsets(int seriesIndex, int pointIndex)
		{
			return getUnitRadialOffsets(seriesIndex, pointIndex);
		}

		private double distanceToPoint(int x, int y, CoordinateFocusEnum focus, int seriesIndex, int pointIndex)
		{
			double distance = Double.MaxValue;
			PointD mydata = nopointd;
			PointD testdata = nopointd;

			// XCoord compares only angles and YCoord only radii, both in data units, while
			// XandYCoord uses pixel distance. The units of the returned distance therefore depend
			// on focus.
			switch (focus) 
			{
				case CoordinateFocusEnum.XCoord:
					mydata = getDataCoordFromCoord(x, y);
					testdata = getChartDataPoint(seriesIndex, pointIndex);
					distance = Math.Abs(testdata.X - mydata.X);
					break;

				case CoordinateFocusEnum.YCoord:
					mydata = getDataCoordFromCoord(x, y);
					testdata = getChartDataPoint(seriesIndex, pointIndex);
					if (isStacked)
						testdata = getStackedChartDataValue(seriesIndex, pointIndex, testdata);

					distance = Math.Abs(testdata.Y - mydata.Y);
					break;

				case CoordinateFocusEnum.XandYCoord:
					// get the nearest point to specified coordinates - only used with certain chart types.
					// we'll use simple absolute coordinates for this comparison
					testdata = getChartDataPointPositionD(seriesIndex, pointIndex);
					mydata.X = testdata.X - x;
					mydata.Y = testdata.Y - y;
					// get absolute distance to center
					distance = Math.Sqrt(mydata.X*mydata.X + mydata.Y*mydata.Y);
					break;
			}
			return distance;
		}

		public override bool getNearestDataPoint(int x, int y, CoordinateFocusEnum focus, out int seriesIndex, out int pointIndex, out int distance)
		{
			bool rv = false;
			seriesIndex = -1;
			pointIndex = -1;
			distance = -1;
			double shortest = double.MaxValue;
			double dist = 0;
			ChartDataSeries ds;

			int ns = _seriesList.Count;
			for (int s=0; s<ns; s++) 
			{
				ds = _seriesList[s];
				PointD[] extPoints = ds.PointData.CopyDataOutPD();
				
				int np = extPoints.Length;

				for (int p=0; p<np; p++) 
				{
					PointD point = extPoints[p];

					// Holes are skipped, and the strict comparison keeps the first of several
					// equally near points.
					if (ds.IsHole(point.X) || ds.IsHole(point.Y))
						continue;

					dist = distanceToPoint(x, y, focus, s, p);
					if (dist < shortest) 
					{
						seriesIndex = s;
						pointIndex = p;
						shortest = dist;
						rv = true;
					}
				}
			}
			// rv stays false when no point scored below double.MaxValue, for example with no
			// series or only holes, and all outputs then stay at -1.
			if (rv) 
			{
				distance = (int)Math.Round(shortest);
			}
			return rv;
		}
	}

	/// <summary>
	/// A polar cache whose angular positions are the X axis major tick values, one spoke each, with
	/// the first spoke a quarter turn in. Stacked values come from a bar point list when one is
	/// set.
	/// </summary>
	internal class radarCache : polarCache
	{
		protected double[] m_majorTickValues;
		protected barPointList m_bpl;

		internal radarCache(ChartPlot plotarea, ChartGroup group)
			: base(plotarea, group)
		{
			// Tick values are captured once, and spokes are spaced evenly by tick index rather
			// than by numeric value.
			m_majorTickValues = _xaxis.getMajorTickValues();
		}

		internal void setBarPointList (barPointList bpl) 
		{
			m_bpl = bpl;
		}

		protected override bool isStacked
		{
			get { return m_bpl != null; }
		}

		public override Point getCoordFromDataCoord(double x, double y)
		{
			Point point = nopoint;
			if (y < _yaxis.Min || y > _yaxis.Max)
				return point;

			// first we need to locate the exact angle
			int ntv = m_majorTickValues.Length;
			// X must equal a tick value exactly; any other value, including one between ticks,
			// yields nopoint.
			int i=0;
			for (i=0;i<ntv;i++)
				if (x == m_majorTickValues[i]) break;

			if (i >= ntv)
				return point;
		
			// take care of offsets:
			x = m_circ._circularMax;
			// Spoke angle in circular units: a quarter of the full range plus an equal share per
			// tick. With _circularMax 360 and 4 ticks, tick 1 lands at 90 + 90 = 180.
			x = 0.25*x + i * x/ntv;

			double angle = m_circ._toRadians(x + m_circStart);

			double yy;
			if (m_yrev) 
				yy = m_yoffset - y;
			else 
				yy = y - m_yoffset;

			// Both terms are negated relative to polarCache, which pairs with the negations in
			// getDataCoordFromCoord.
			point.X = (int)Math.Round(-(m_xfactor)*yy * Math.Cos(angle) * m_scale + m_center.X);
			point.Y = (int)Math.Round(-(yy * Math.Sin(angle) * m_scale) + m_center.Y);
			return point;
		}

		public override PointD getDataCoordFromCoord(int x, int y)
		{
			double PI2 = Math.PI*2;
			double dx = x - m_center.X;
			double dy = y - m_center.Y;
			double dist = Math.Sqrt(dx*dx+dy*dy);

			if (dist != 0)
			{
				// Mirrors the negations of the forward mapping; the start angle and the quarter
				// turn are removed afterwards.
				dx = dx/(-dist*m_xfactor);
				dy = dy/(-dist);
			}
			else
			{
				dx = dy = 0;
			}

			double angle = Math.Atan2(dy,dx);

			// account for start angle:
			angle -= m_circ.GetStartRadians();

			// remove another 90 degrees as we start at the top of the chart for the radar:
			angle -= Math.PI/2;

			// get angle in equivalent circular range
			angle = angle%PI2;
			if (angle < 0) angle+=PI2;


			// Snaps the angle to the nearest spoke. dAngle is one spoke's share of the turn, and
			// the next spoke wins when it is closer. For the last spoke the neighbour is the full
			// turn, which wraps to spoke 0: with 4 spokes and i at the last spoke, an angle of 5.9
			// radians is 0.38 from 2π but 1.19 from spoke 3, so spoke 0 is chosen.
			int ntv = m_majorTickValues.Length;
			double dAngle = PI2/ntv;
			int i = asInt(angle/dAngle);
			
			// find closest tick angle
			if (i<(ntv-1)) 
			{
				if (Math.Abs(angle-i*dAngle) > Math.Abs((i+1)*dAngle - angle)) 
					i++;
			} 
			else 
			{
				if (Math.Abs(angle-i*dAngle)>Math.Abs(PI2-angle)) i = 0;
			}
			
			// The radius is converted back through the scale and the axis offset as in polarCache,
			// while the X result is the snapped tick value itself.
			dist /= m_scale;
			if (m_yrev)
				dist = m_yoffset - dist;
			else 
				dist += m_yoffset;
			
			// round off to nearest tick value:
			PointD pt = new PointD(m_majorTickValues[i],dist);

			return pt;
		}

		public override PointD getStackedChartDataValue(int seriesIndex, int pointIndex, PointD pf)
		{
			// Stacked lookup through the bar point list: the X value must have an entry, and that
			// entry's record for this series must belong to the same point index; otherwise the
			// result is nopointd.
			barPointList.xSpec xSpec = m_bpl.getSpecWithValue(pf.X);

			if (xSpec == null)
				return nopointd;

			barPointList.pSpec spec = xSpec.getSeriesPSpec(seriesIndex);
			if (spec == null || spec.point != pointIndex)
				return nopointd;

			pf.Y = spec.yval;
			return pf;
		}

		public override Point getChartDataPointPosition(int seriesIndex, int pointIndex)
		{
			// Without a bar point list, the base polar path handles positioning.
			if (m_bpl == null)
				return base.getChartDataPointPosition(seriesIndex, pointIndex);

			// absolute coordinates from data coords point in series:
			PointD pd = getChartDataPoint(seriesIndex, pointIndex);
			if (isPoint(pd) == false)
				return nopoint;
			
			if (isStacked)
				pd = getStackedChartDataValue(seriesIndex, pointIndex, pd);

			if (pd.Y < m_ymin || pd.Y > m_ymax)
				return nopoint;

			return getCoordFromDataCoord(pd.X, pd.Y);
		}

	}
}
