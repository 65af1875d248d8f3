using System;
using System.Collections;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// A face of a 3D element that knows its series and point and its depth, so the faces can be
	/// sorted and drawn back to front.
	/// </summary>
	internal abstract class SortablePoly : IComparable
	{
		internal int _series;
		internal int _point;
		// the depth of the face: faces with a smaller value are drawn first
		internal double dist;
		internal Pen pen;
		internal Brush brush;

		public abstract double Distance(float x, float y);
		public abstract void Draw(Graphics g);
		public abstract PointF[] GetPointsOfPoly();

		/// <summary>
		/// The series (X) and point (Y) that the face belongs to.
		/// </summary>
		public Point GetIndex()
		{
			return new Point(_series, _point);
		}

		public int CompareTo(object obj)
		{
			return dist.CompareTo(((SortablePoly)obj).dist);
		}
	}

	/// <summary>
	/// The curved outer side of a 3D pie slice: the arc of the top face and the same arc lowered
	/// by the depth.
	/// </summary>
	internal class PieCylindricSide : SortablePoly
	{
		private PointF[] m_pts;

		internal PieCylindricSide(int series, int point, RectangleF rf, float start, float sweep, float offy)
		{
			_series = series;
			_point = point;
			int n = Math.Max(2, (int)Math.Ceiling(Math.Abs(sweep) / 5f) + 1);
			m_pts = new PointF[2 * n + 1];
			for (int i = 0; i < n; i++)
			{
				PointF p = IndexedPie.calcArcPoint(rf, start + sweep * i / (n - 1));
				m_pts[i] = p;
				m_pts[2 * n - 1 - i] = new PointF(p.X, p.Y + offy);
			}
			m_pts[2 * n] = m_pts[0];
		}

		public override double Distance(float x, float y)
		{
			if (baseChartUtils.IsOnPolygon(m_pts.Length, m_pts, x, y))
				return 0d;
			double ret = double.MaxValue;
			for (int i = 0; i < m_pts.Length - 1; i++)
				ret = Math.Min(ret, baseChartUtils.MinDistanceToSegment(m_pts[i].X, m_pts[i].Y, m_pts[i + 1].X, m_pts[i + 1].Y, x, y));
			return ret;
		}

		public override void Draw(Graphics g)
		{
			if (brush != null) CFGraphics.FillPolygon(g, brush, m_pts);
			if (pen != null) CFGraphics.DrawPolygon(g, pen, m_pts);
		}

		public override PointF[] GetPointsOfPoly()
		{
			return m_pts;
		}
	}

	/// <summary>
	/// The categories of a radar chart: the X values that the series share, each with the Y of
	/// every series there, summed over the series before it once stacked.
	/// </summary>
	internal class barPointList
	{
		internal class pSpec
		{
			internal int point;
			internal double yval;

			internal pSpec(int point, double yval)
			{
				this.point = point;
				this.yval = yval;
			}
		}

		internal class xSpec
		{
			internal double xval;
			internal pSpec[] series;

			internal pSpec getSeriesPSpec(int seriesIndex)
			{
				return seriesIndex >= 0 && seriesIndex < series.Length ? series[seriesIndex] : null;
			}
		}

		private ArrayList m_specs = new ArrayList();

		internal barPointList(ChartData cd)
		{
			int ns = cd.SeriesList.Count;
			SortedList byX = new SortedList();
			for (int s = 0; s < ns; s++)
			{
				ChartDataSeries cds = cd.SeriesList[s];
				PointD[] pts = cds.PointData.CopyDataOutPD();
				for (int p = 0; p < pts.Length; p++)
				{
					if (cds.IsHole(pts[p].X))
						continue;
					xSpec xs = (xSpec)byX[pts[p].X];
					if (xs == null)
					{
						xs = new xSpec();
						xs.xval = pts[p].X;
						xs.series = new pSpec[ns];
						byX.Add(pts[p].X, xs);
					}
					if (xs.series[s] == null)
						xs.series[s] = new pSpec(p, pts[p].Y);
				}
			}
			m_specs.AddRange(byX.Values);
		}

		internal int Count
		{
			get { return m_specs.Count; }
		}

		internal xSpec _xSpec(int index)
		{
			return (xSpec)m_specs[index];
		}

		internal xSpec getSpecWithValue(double x)
		{
			foreach (xSpec xs in m_specs)
				if (xs.xval == x)
					return xs;
			return null;
		}

		/// <summary>
		/// Adds to each series' value the values of the series before it in the same category.
		/// </summary>
		internal void stackValues()
		{
			foreach (xSpec xs in m_specs)
			{
				double sum = 0;
				foreach (pSpec ps in xs.series)
				{
					if (ps == null || double.IsNaN(ps.yval))
						continue;
					sum += ps.yval;
					ps.yval = sum;
				}
			}
		}
	}
}
