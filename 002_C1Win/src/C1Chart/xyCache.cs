using System;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// What the drawing of a group leaves for the label placing and hit testing that come after
	/// it: the positions of its data points and the way back from pixels to data.
	/// </summary>
	internal interface iPlotCache
	{
		PointD getChartDataPoint(int seriesIndex, int pointIndex);
		Point getChartDataPointPosition(int seriesIndex, int pointIndex);
		Point getCoordFromDataCoord(double x, double y);
		PointD getDataCoordFromCoord(int x, int y);
		bool getNearestDataPoint(int x, int y, CoordinateFocusEnum focus, out int seriesIndex, out int pointIndex, out int distance);
		Rectangle getRectFromDataIndex(int seriesIndex, int pointIndex);
		PointD getUnitRadialOffsets(int seriesIndex, int pointIndex);
		PointD getUnitOrthogonalOffsets(int seriesIndex, int pointIndex);
	}

	/// <summary>
	/// The plot cache of the groups drawn on X-Y axes: data and pixels are linked by the axes'
	/// scaling and translation, swapped when the chart is inverted.
	/// </summary>
	internal class xyCache : noCache
	{
		private bool m_inverted;
		private double m_xScale = 1, m_yScale = 1, m_xTrans, m_yTrans;

		internal xyCache(ChartPlot plotarea, ChartGroup group) : base(plotarea, group)
		{
		}

		internal void setScaling(bool inverted, double xScale, double yScale, double xTrans, double yTrans)
		{
			m_inverted = inverted;
			m_xScale = xScale;
			m_yScale = yScale;
			m_xTrans = xTrans;
			m_yTrans = yTrans;
		}

		private ChartAxis _axisX { get { return m_plotarea._chartarea.AxisX; } }
		private ChartAxis _axisY { get { return m_group.DrawingOrder == 0 ? m_plotarea._chartarea.AxisY : m_plotarea._chartarea.AxisY2; } }

		public override Point getCoordFromDataCoord(double x, double y)
		{
			if (_axisX.IsLogarithmic) x = x > 0 ? Math.Log10(x) : double.NaN;
			if (_axisY.IsLogarithmic) y = y > 0 ? Math.Log10(y) : double.NaN;
			if (double.IsNaN(x) || double.IsNaN(y))
				return nopoint;
			double px = x * m_xScale + m_xTrans, py = y * m_yScale + m_yTrans;
			return m_inverted ? new Point(CFTools.Round(py), CFTools.Round(px)) : new Point(CFTools.Round(px), CFTools.Round(py));
		}

		public override PointD getDataCoordFromCoord(int x, int y)
		{
			if (m_xScale == 0 || m_yScale == 0)
				return nopointd;
			double px = m_inverted ? y : x, py = m_inverted ? x : y;
			double dx = (px - m_xTrans) / m_xScale, dy = (py - m_yTrans) / m_yScale;
			if (_axisX.IsLogarithmic) dx = Math.Pow(10, dx);
			if (_axisY.IsLogarithmic) dy = Math.Pow(10, dy);
			return new PointD(dx, dy);
		}

		/// <summary>
		/// The data point as drawn: on a stacked chart, at the height of its stack.
		/// </summary>
		private PointD getDrawnPoint(int seriesIndex, int pointIndex)
		{
			PointD pd = getChartDataPoint(seriesIndex, pointIndex);
			if (isPoint(pd) && isStacked)
			{
				foreach (stackedPoint sp in m_stacks)
					if (sp.s == seriesIndex && sp.X == pd.X)
						return new PointD(sp.X, sp.Y);
			}
			return pd;
		}

		public override Point getChartDataPointPosition(int seriesIndex, int pointIndex)
		{
			PointD pd = getDrawnPoint(seriesIndex, pointIndex);
			return isPoint(pd) ? getCoordFromDataCoord(pd.X, pd.Y) : nopoint;
		}

		public override bool getNearestDataPoint(int x, int y, CoordinateFocusEnum focus, out int seriesIndex, out int pointIndex, out int distance)
		{
			seriesIndex = pointIndex = distance = -1;
			double best = double.MaxValue;
			for (int s = 0; s < _seriesList.Count; s++)
			{
				ChartDataSeries cds = getChartSeries(s);
				if (!isDisplayedSeries(cds))
					continue;
				for (int p = 0; p < cds.Length; p++)
				{
					Point pp = getChartDataPointPosition(s, p);
					if (!isPoint(pp))
						continue;
					double dx = pp.X - x, dy = pp.Y - y;
					if (m_inverted ? focus == CoordinateFocusEnum.YCoord : focus == CoordinateFocusEnum.XCoord) dy = 0;
					if (m_inverted ? focus == CoordinateFocusEnum.XCoord : focus == CoordinateFocusEnum.YCoord) dx = 0;
					double d = Math.Sqrt(dx * dx + dy * dy);
					if (d < best)
					{
						best = d;
						seriesIndex = s;
						pointIndex = p;
						distance = asInt(d);
					}
				}
			}
			return seriesIndex >= 0;
		}

		public override PointD getUnitRadialOffsets(int seriesIndex, int pointIndex)
		{
			Point p = getChartDataPointPosition(seriesIndex, pointIndex);
			if (!isPoint(p))
				return nopointd;
			Rectangle r = m_plotarea._rect;
			return getUnitOffsets(r.X + r.Width / 2.0, r.Y + r.Height / 2.0, p.X, p.Y);
		}

		public override PointD getUnitOrthogonalOffsets(int seriesIndex, int pointIndex)
		{
			// away from the value axis: up, or right when the chart is inverted
			return m_inverted ? new PointD(1.0, 0.0) : new PointD(0.0, -1.0);
		}
	}
}
