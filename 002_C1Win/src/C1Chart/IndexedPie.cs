/*
 * Builds and hit-tests the polygon pieces of a three-dimensional pie chart, and supplies the 2D
 * base class for plot caches. IndexedPie normalizes a slice's angles when it is constructed and
 * precomputes depth values from the sines of those angles. createPolygons then turns the slice
 * into up to two flat end caps and up to two curved side pieces, and each piece carries one of
 * those depth values in dist. SortablePolyList collects the pieces, drops empty slots, and reports
 * which series and point lie nearest a given position. IndexedPoly and IndexedPolyList do the same
 * for plain polygons. noCache holds the data lookups shared by plot caches, lazily collects
 * stacked points, and returns defaults for the 3D-only queries.
 */
using System;
using System.Collections;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
    /// <summary>
    /// Defines one single pie-slice on a pizza-chart. (three dimensional pie)
    /// A charting library internal class.
    /// </summary>
    internal class IndexedPie
    {
        /// <summary>
        /// Angles are in degrees. After the constructor runs, sweep is never negative and start is
        /// never negative. A start of 360 or more is left as it is.
        /// </summary>
        internal float start, sweep;
        internal Rectangle rect;
        internal RectangleF rectf;
        internal Pen pen;
        internal Brush brush;
        /// <summary>
        /// This holds the same object as brush when that brush is a SolidBrush, and null otherwise,
        /// so only solid brushes can be recolored.
        /// </summary>
        private SolidBrush sbr;
        internal int series;
        internal int point;
        /// <summary>
        /// This is the brush's color captured at construction, so RestoreBrushColor can undo
        /// ChangeBrushColor. It stays Empty for brushes that are not solid.
        /// </summary>
        internal Color clr = Color.Empty;
        /// <summary>
        /// This is the depth of the slice as a whole: -1 when it spans 270 or 630, +1 when it spans
        /// 90 or 450, and otherwise the sine of the middle angle. distSta and distEnd are the sines
        /// of the start and end angles.
        /// </summary>
        double dist = 0;
        double distSta = 0;
        double distEnd = 0;
        /// <summary>
        /// This recolors the brush object itself, so every holder of the same brush sees the
        /// change. It does nothing for brushes that are not solid.
        /// </summary>
        internal void ChangeBrushColor(Color c)
        {
            if (sbr != null)
                sbr.Color = c;
        }

        internal void RestoreBrushColor()
        {
            if (sbr != null)
                sbr.Color = clr;
        }

        /// <summary>
        /// The constructor captures the drawing objects and indices, normalizes the angles, and
        /// precomputes the three depth values that createPolygons later copies onto the pieces it
        /// builds.
        /// </summary>
        internal IndexedPie(int s, int pnt, Pen p, Brush br, Rectangle r, float st, float sw)
        {
            series = s;
            point = pnt;
            pen = p;
            brush = br;
            sbr = null;
            if (brush is SolidBrush)
            {
                sbr = (SolidBrush)brush;
                clr = sbr.Color;
            }
            start = st;
            sweep = sw;
            rect = r;
            
            dist = 0;

            // A negative sweep is turned around its far end. For example, st=100 and sw=-40 become
            // start 60 and sweep 40, the same arc.
            if (sweep < 0)
            {
                start += sweep;
                sweep = -sweep;
            }
            // Adding 360 keeps the angle the same while moving start into a non-negative range,
            // which the threshold checks below depend on.
            while (start < 0)
                start += 360;

            float end = start + sweep;
           
            // The 90 and 450 checks run after the 270 and 630 checks, so a slice covering both
            // gets +1. For example, 60..100 covers 90, which gives +1.
            if (start <= 270 && end >= 270)
                dist = -1;
            if (start <= 630 && end >= 630)
                dist = -1;
            if (start <= 90 && end >= 90)
                dist = +1;
            if (start <= 450 && end >= 450)
                dist = +1;
            // This branch runs only when no extreme angle lies inside the slice. For example,
            // start 330 with sweep 60 gives end 390, and dist becomes sin(360°), about 0.
            if (dist == 0)
            {
                double angle = start + sweep / 2.0f;
                dist = (float)Math.Sin(angle * baseChartUtils.toRadian);
            }
            distSta = (float)Math.Sin(start * baseChartUtils.toRadian);
            distEnd = (float)Math.Sin(end * baseChartUtils.toRadian);
        }

        /// <summary>
        /// returns the point on the ellipse defined by r at position givenb by the angle
        /// </summary>
        public static PointF calcArcPoint(RectangleF rf, float angle)
        {
            // The point returned is where a ray from the center at the given angle in degrees
            // meets the ellipse inscribed in rf.
            float w2 = (float)rf.Width / 2f;
            float h2 = (float)rf.Height / 2f;
            float rangle = (float)(angle * baseChartUtils.toRadian);
            // The polar angle is converted to the ellipse's parametric angle using tan(t) =
            // (w2/h2)·tan(angle). For example, with w2=100, h2=50 and 45°, t = atan(2) ≈ 63.4°,
            // which gives the offset (44.7, 44.7), on the 45° ray.
            float a = w2 / h2;
            double inter = Math.Atan(a * Math.Tan(rangle));
            // Math.Atan only returns values between -π/2 and π/2, so radian angles in (π/2, 3π/2]
            // are moved to the opposite half.
            if (rangle > Math.PI / 2 && rangle <= 3 * Math.PI / 2)
                inter += Math.PI;
            PointF cnt = new PointF((float)rf.X + w2, (float)rf.Y + h2);
            PointF ret = new PointF(
                cnt.X + w2 * (float)Math.Cos(inter),
                cnt.Y + h2 * (float)Math.Sin(inter));

            return ret;
        }

        /// <summary>
        /// creates the plygons that form the front surfaces of a slice of a pie chart
        /// and the end caps. Also returns the cylindric side
        /// </summary>
        public SortablePoly[] createPolygons(RectangleF rf, float start, float sweep, float offy)
        {
            // The depth offset is snapped to a whole pixel, like the rounded center and edge
            // points below, so adjacent pieces share exact coordinates.
            offy = baseChartUtils.AsInt(offy);

            // There are five slots, but at most four get filled: two caps and two side pieces.
            // Unused slots stay null, and SortablePolyList.AddRange skips them.
            SortablePoly[] rslt = new SortablePoly[5];
            int count = 0;

            // The parameters hide the start and sweep fields and are normalized here the same way
            // the constructor normalizes the fields. The dist, distSta and distEnd values still
            // come from the constructor's angles.
            if (sweep < 0)
            {
                start += sweep;
                sweep = -sweep;
            }
            while (start < 0)
                start += 360;

            float end = start + sweep;
            float xWidth = (float)CFTools.Round(rf.Width*.5);
            float yHeight = (float)CFTools.Round(rf.Height * .5);
            float rsw = (float)(start * baseChartUtils.toRadian);
            float rew = (float)(end * baseChartUtils.toRadian);
            float a = xWidth / yHeight;
            // This computes the same parametric-angle conversion as calcArcPoint, but against the
            // rounded half sizes, giving the rim points at the start and end angles.
            double inter = Math.Atan(a * Math.Tan(rsw));
            if (rsw > Math.PI / 2 && rsw <= 3 * Math.PI / 2)
                inter += Math.PI;
            double inter2 = Math.Atan(a * Math.Tan(rew));
            if (rew > Math.PI / 2 && rew <= 3 * Math.PI / 2)
                inter2 += Math.PI;
            PointF cnt = new PointF((float)CFTools.Round(rf.X + xWidth), (float)CFTools.Round(rf.Y + yHeight));
            PointF start2 =
                new PointF((float)CFTools.Round(cnt.X + xWidth * Math.Cos(inter)),
                (float)CFTools.Round(cnt.Y + yHeight * Math.Sin(inter)));
            PointF end2 =
                new PointF((float)CFTools.Round(cnt.X + xWidth * Math.Cos(inter2)),
                (float)CFTools.Round(cnt.Y + yHeight * Math.Sin(inter2)));
            // Each cap is a closed quad: center, center lowered by offy, rim point lowered, rim
            // point, and back to center. Repeating the center lets IndexedPoly.Distance treat the
            // last edge as a segment.
            PointF[] polyPts = new PointF[5];
            polyPts[0] = cnt;
            polyPts[1] = new PointF(cnt.X, cnt.Y + offy);
            polyPts[2] = new PointF(start2.X, start2.Y + offy);
            polyPts[3] = start2;
            polyPts[4] = cnt;
            PointF[] polyPtE = new PointF[5];
            polyPtE[0] = cnt;
            polyPtE[1] = new PointF(cnt.X, cnt.Y + offy);
            polyPtE[2] = new PointF(end2.X, end2.Y + offy);
            polyPtE[3] = end2;
            polyPtE[4] = cnt;
            // The start cap is only emitted when the start angle lies strictly between 90 and 270.
            if (start > 90 && start < 270)
            {
                IndexedPoly p = new IndexedPoly(series, point, polyPts);
                p.dist = distSta;
                p.pen = pen;
                p.brush = brush;
                rslt[count++] = p;
            }
            // The end cap is emitted when the end angle is in (270, 450), below 90, or above 630.
            if (end > 270 && end < 450 || end < 90 || end > 450+180)
            {
                IndexedPoly p = new IndexedPoly(series, point, polyPtE);
                p.dist = distEnd;
                p.pen = pen;
                p.brush = brush;
                rslt[count++] = p;
            }


            // Only the part of the rim within the 0..180 range gets a curved side. A slice lying
            // wholly within 180..360 gets none.
            if (start + sweep <= 180)
            {
                PieCylindricSide cs = new PieCylindricSide(series, point,rf, start, sweep, offy);
                cs.dist = dist;
                cs.pen = pen;
                cs.brush = brush;
                rslt[count++] = cs;

            }
            else if (start > 180 && start + sweep > 540)
            {
                // A slice that starts past 180 and ends past 540 wraps all the way through the
                // next 0..180 range, so the whole range is drawn.
                PieCylindricSide cs = new PieCylindricSide(series, point, rf, 0, 180, offy);
                cs.dist = dist;
                cs.pen = pen;
                cs.brush = brush;
                rslt[count++] = cs;
            }
            else
            {
                // Otherwise, the part from start up to 180 and the part past 360 are built
                // separately. For example, start 150 with sweep 240 gives sides 150..180 and
                // 0..30, each with a dist of sin(165°) or sin(15°), about 0.26. It also gets both
                // caps, for four entries in total.
                if (start < 180 && start + sweep > 180)
                {
                    PieCylindricSide cs1 = new PieCylindricSide(series, point, rf, start, 180 - start, offy);
                    if (start > 90)
                    {
                        // When start is past 90, the slice's own dist may be +1, so this piece
                        // uses the sine of its own midpoint instead.
                        cs1.dist = (float)Math.Sin((start + (180 - start) * .5f) * baseChartUtils.toRadian);
                    }
                    else
                        cs1.dist = dist;
                    cs1.pen = pen;
                    cs1.brush = brush;
                    rslt[count++] = cs1;
                }
                if (end > 360)
                {
                    PieCylindricSide cs2 = new PieCylindricSide(series, point, rf, 0, start + sweep - 360, offy);
                    if (start + sweep < 450)
                    {
                        // When the wrapped piece ends before 450, it uses the sine of its own
                        // midpoint, (end-360)/2. Otherwise it keeps the slice's dist.
                        cs2.dist = (float)Math.Sin((start + sweep - 360) * .5f * baseChartUtils.toRadian);
                    }
                    else
                        cs2.dist = dist;
                    cs2.pen = pen;
                    cs2.brush = brush;
                    rslt[count++] = cs2;
                }
            }
            return rslt;
        }


    }

    /// <summary>
    /// A charting library internal class.
    /// Defines a list used to store list of SortablePoly.
    /// </summary>
    internal class SortablePolyList : ArrayList
    {
        /// <summary>
        /// This is a read-only typed view of the base list. A stored item that is not a
        /// SortablePoly makes the cast throw.
        /// </summary>
        public SortablePoly this[int index]
        {
            get { return (SortablePoly)base[index]; }
        }

        /// <summary>
        /// Null entries are skipped, so the padded array from createPolygons can be passed straight
        /// in.
        /// </summary>
        public void AddRange(SortablePoly[] pls)
        {
            foreach (SortablePoly p in pls)
            {
                if (p != null)
                    Add(p);
            }
        }

        /// <summary>
        /// Returns true if a point is inside a polygon of indexed point
        /// provides the series and point index if true
        /// </summary>
        public bool GetNearestDataPoint(double x, double y, double minDist, out int seriesIndex, out int pointIndex, out double distance)
        {
            // The method scans every piece and keeps the nearest one closer than minDist. On a
            // tie, the earlier piece wins because the comparison is strict. When nothing
            // qualifies, it returns false with -1 in all three outputs.
            bool ret = false;
            double dist;
            seriesIndex = -1;
            pointIndex = -1;
            distance = -1;
            foreach (SortablePoly p in this)
            {
                dist = p.Distance((float)x, (float)y);
                // Lowering minDist to each accepted distance makes later pieces qualify only when
                // they are strictly closer.
                if (dist < minDist)
                {
                    ret = true;
                    minDist = dist;
                    distance = baseChartUtils.AsInt(dist);
                    seriesIndex = p._series;
                    pointIndex = p._point;
                    // The method stops at the first piece whose distance rounds to 0, which
                    // includes any piece that contains the position.
                    if (distance == 0)
                        return ret;
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// A charting library internal class.
    /// Defines a list used to store list of IndexedPie.
    /// </summary>
    internal class IndexedPieList : ArrayList
    {
        /// <summary>
        /// This is a read-only typed view that casts each stored item to IndexedPie.
        /// </summary>
        public IndexedPie this[int index]
        {
            get { return (IndexedPie)base[index]; }
        }
    }

    /// <summary>
    /// A charting library internal class.
    /// Defines a polygon with source information (point/series index)
    /// </summary>
    internal class IndexedPoly : SortablePoly
    {
        /// <summary>
        /// These are the vertices of the polygon, in drawing order. The polygon is only closed for
        /// Distance when the last point repeats the first.
        /// </summary>
        internal PointF[] pts;
        internal IndexedPoly(int s, int p, PointF[] ps)
        {
            _series = s;
            _point = p;
            pts = ps;
        }

        /// <summary>
        /// create a polygon from points
        /// </summary>
        internal IndexedPoly(PointF[] ps)
        {
            pts = ps;
        }

        /// <summary>
        /// create a polygon from integer points
        /// </summary>
        internal IndexedPoly(Point[] ps)
        {
            // Integer points are copied one by one into float points. The constructors that take
            // only points leave the series and point indices at their defaults.
            pts = new PointF[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                pts[i] = new PointF(ps[i].X, ps[i].Y);
            }
        }

        /// <summary>
        /// A polygon with no point array never contains anything. The inside test itself is left to
        /// baseChartUtils.IsOnPolygon.
        /// </summary>
        internal bool Contains(float x, float y)
        {
            if (pts == null)
                return false;
            else
                return baseChartUtils.IsOnPolygon(pts.Length, pts, x, y);
        }

        /// <summary>
        /// The distance is 0 inside the polygon. Outside, it is the smallest distance to any
        /// consecutive edge. Fewer than two points gives double.MaxValue.
        /// </summary>
        public override double Distance(float x, float y)
        {
            if (Contains(x, y))
                return 0.0d;
            double ret = double.MaxValue;
            for (int i = 0; i < pts.Length - 1; i++)
            {
                double d = baseChartUtils.MinDistanceToSegment(pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y, x, y);
                if (d < ret) ret = d;
            }
            return ret;
        }
        /// <summary>
        /// The fill is drawn before the outline so the outline stays on top. Each step runs only
        /// when its brush or pen is set.
        /// </summary>
        public override void Draw(Graphics g)
        {
            if (brush != null) CFGraphics.FillPolygon(g, brush, pts);
            if (pen != null) CFGraphics.DrawPolygon(g, pen, pts);
        }
        
        public override PointF[] GetPointsOfPoly()
        {
            return pts;
        }
    }

    /// <summary>
    /// A charting library internal class.
    /// Defines a list used to store list of IndexedPoly.
    /// </summary>
    internal class IndexedPolyList : ArrayList
    {
        public IndexedPolyList() { }
        public IndexedPolyList(int capacity) : base(capacity) { }
        public IndexedPoly this[int index]
        {
            get { return (IndexedPoly)base[index]; }
        }

        /// <summary>
        /// The array goes unfiltered to ArrayList.AddRange, so unlike SortablePolyList.AddRange,
        /// null entries are added too.
        /// </summary>
        public void AddRange(IndexedPoly[] pls)
        {
            base.AddRange(pls);
        }

        /// <summary>
        /// Returns true if x, y neares point is one of polygon in this collection 
        /// provides the series and point index if true
        /// </summary>
        public bool GetNearestDataPoint(int x, int y, double minDist, out int seriesIndex, out int pointIndex, out int distance)
        {
            // The search and its early stop work as in SortablePolyList.GetNearestDataPoint, but
            // take integer coordinates and report an integer distance.
            bool ret = false;
            double dist;
            seriesIndex = -1;
            pointIndex = -1;
            distance = -1;
            foreach (IndexedPoly p in this)
            {
                dist = p.Distance(x, y);
                if (dist < minDist)
                {
                    ret = true;
                    minDist = dist;
                    distance = baseChartUtils.AsInt(dist);
                    seriesIndex = p._series;
                    pointIndex = p._point;
                    if (distance == 0)
                        return ret;
                }
            }
            return ret;
        }
    }

    /// <summary>
    /// A charting library internal class.
    /// Base class for 2D implementation of iPlotCache interface.
    /// </summary>
	internal abstract class noCache : iPlotCache
	{
        /// <summary>
        /// A stacked point holds the series index with an X and Y value.
        /// </summary>
        public class stackedPoint
        {
            public int s;
            public double X;
            public double Y;
            private void _init(int series, double xval, double yval)
            {
                s = series;
                X = xval; Y = yval;
            }
            public stackedPoint() { }
            public stackedPoint(int series, double xval, double yval) 
            {
                _init(series, xval, yval);
            }
            public stackedPoint(int series, PointF pf)
            {
                _init(series, pf.X, pf.Y);
            }
            public stackedPoint(int series, PointD pf)
            {
                _init(series, pf.X, pf.Y);
            }
        }
        public class stPoints : System.Collections.ArrayList
        {
            public stackedPoint this[int index]
            {
                get { return (stackedPoint)base[index]; }
            }
        }

        /// <summary>
        /// This stays null until addStackedPoint is first called. isStacked reports whether that
        /// has happened.
        /// </summary>
        protected stPoints m_stacks;
        internal ChartGroup m_group;
        internal ChartPlot m_plotarea;

        internal noCache(ChartPlot plotarea, ChartGroup group)
		{
            m_plotarea = plotarea;
            m_group = group;
		}

		#region internal helpers
        /// <summary>
        /// Each access goes through the group, so these helpers reflect the group's current data.
        /// </summary>
        internal ChartData _data { get { return m_group.ChartData; } }
        internal ChartDataSeriesCollection _seriesList { get { return _data.SeriesList; } }
        internal ChartDataSeries getChartSeries(int seriesIndex) { return _seriesList[seriesIndex]; }
        internal bool isPoint(Point p) { return PointD.isPoint(p); }
        internal bool isPoint(PointD pd) { return PointD.isPoint(pd); }
        internal Point nopoint { get { return PointD.nopoint; } }
        internal PointD nopointd { get { return PointD.nopointd; } }
        internal int intDiv(int num, int dvr) { return baseChartUtils.IntDiv(num, dvr); }
        internal int asInt(float fval) { return baseChartUtils.AsInt(fval); }
        internal int asInt(double fval) { return baseChartUtils.AsInt(fval); }
        internal int half(int num) { return baseChartUtils.Half(num); }
        internal PointF asPointF(Point p) { return new PointF(p.X, p.Y); }
        /// <summary>
        /// Only series set to DisplayAll or ExcludeHoles count as shown. Any other Display value
        /// hides the series from data lookups.
        /// </summary>
        internal bool isDisplayedSeries(ChartDataSeries s) { return s.Display == SeriesDisplayEnum.DisplayAll || s.Display == SeriesDisplayEnum.ExcludeHoles; }
        
        #endregion 

        #region iPlotCache implementation (common parts)
        protected virtual bool isStacked { get { return m_stacks != null;}}

        /// <summary>
        /// Add a stacked point - arrays should be resetted
        /// </summary>
        public void addStackedPoint(int series, PointD pd) { 
            // The list is created lazily, so a cache that never stacks keeps m_stacks null and
            // isStacked false. The list is never cleared here.
            if (m_stacks == null)
                m_stacks = new stPoints(); 
            m_stacks.Add(new stackedPoint(series, pd));
        }

        /// <summary>
        /// This returns nopointd for an out-of-range series or point index, a hidden series, or a
        /// value that is a hole. Otherwise it returns the first two entries of the extended point
        /// data.
        /// </summary>
        public virtual PointD getChartDataPoint(int seriesIndex, int pointIndex)
        {
            PointD pntd = nopointd;
            if (seriesIndex < 0 || seriesIndex >= _seriesList.Count)
                return pntd;

            ChartDataSeries dataSeries = getChartSeries(seriesIndex);
            if (isDisplayedSeries(dataSeries))
                if (pointIndex >= 0 && pointIndex < dataSeries.PointData.Length)
                {
                    double[] da = dataSeries.getExtendedPointData(pointIndex);
                    pntd = new PointD(da[0], da[1]);
                    if (dataSeries.IsHole(pntd.X) || dataSeries.IsHole(pntd.Y))
                        pntd = nopointd;
                }
            return pntd;
        }
		/// <summary>
		/// These are the 2D defaults: no pixel position, no data coordinate, and no offsets.
		/// Derived caches override the ones they support.
		/// </summary>
		public virtual Point getCoordFromDataCoord(double x, double y) { return nopoint; }
        public virtual PointD getDataCoordFromCoord(int x, int y) { return nopointd; }
        public virtual Point getChartDataPointPosition(int seriesIndex, int pointIndex) { return nopoint; }
        public virtual PointD getUnitRadialOffsets(int seriesIndex, int pointIndex) { return nopointd; }
        public virtual PointD getUnitOrthogonalOffsets(int seriesIndex, int pointIndex) { return nopointd; }
        public virtual bool getNearestDataPoint(int x, int y, CoordinateFocusEnum focus, out int seriesIndex, out int pointIndex, out int distance)
        {
            seriesIndex = -1;
            pointIndex = -1;
            distance = -1;
            return false;
        }
        /// <summary>
        /// The rectangle is a square of symbol size centered on the point's pixel position, and
        /// Empty when there is no position. With integer division, a size of 7 gives a square
        /// starting 3 pixels left of and above the point.
        /// </summary>
        public virtual Rectangle getRectFromDataIndex(int seriesIndex, int pointIndex)
        {
            Rectangle r = Rectangle.Empty;
            Point p = getChartDataPointPosition(seriesIndex, pointIndex);
            if (isPoint(p)){
                int sz = m_group.ChartData.SeriesList[seriesIndex].SymbolStyle.Size;
                r = new Rectangle(p.X - (sz / 2), p.Y - (sz / 2), sz, sz); 
            }
            return r;
        }

        /// <summary>
        /// This returns the direction from one point to another, scaled to length 1. For example,
        /// (0,0) to (3,4) gives (0.6, 0.8). Coincident points give 0/0, so both components are NaN.
        /// </summary>
        public static PointD getUnitOffsets(double xFrom, double yFrom, double xTo, double yTo)
        {
            PointD pd = new PointD(xTo - xFrom, yTo - yFrom);
            Double leng = Math.Sqrt(pd.X * pd.X + pd.Y * pd.Y);
            pd.X /= leng;
            pd.Y /= leng;
            return pd;
        }
        #endregion

        #region internal extensions
        /// <summary>
        /// This is a double-precision wrapper around the integer pixel position, for callers that
        /// compute in doubles.
        /// </summary>
        public virtual PointD getChartDataPointPositionD(int seriesIndex, int pointIndex)
        {
            return new PointD(getChartDataPointPosition(seriesIndex, pointIndex));
        }
        #endregion

        #region 2D only methods
        /// <summary>
        /// Returns the shortest distance between a point and a segment.
        /// </summary>
        public double minDistanceToSegment(double x1, double y1, double x2, double y2, double xp, double yp)
        {
            return baseChartUtils.MinDistanceToSegment(x1, y1, x2, y2, xp, yp);
        }
        /// <summary>
        /// returns always 0, 3d only method
        /// </summary>
        public virtual int get3DPolyCount() { return 0; }
        /// <summary>
        /// returns always empty point, 3d only method
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public virtual Point get3DPolyDataIndex(int i) { return Point.Empty; }
        /// <summary>
        /// returns always null, 3d only method
        /// </summary>
        public virtual PointF[] get3DPoly(int i) { return null; }
        #endregion
    }
}
