/*
 * Gathers the legend's entries from each chart group's series lists and lays them out after an
 * optional centred title, in a row or a column. GetContentSize and Draw size each entry the same
 * way, so the measured size fits what is drawn. Draw also keeps each entry's rectangle in
 * m_entries, and SeriesFromCoord and RectFromSeries search only that list. Those lookups therefore
 * reflect the last Draw, and they find nothing until the legend has been drawn.
 */
using System;
using System.Collections;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// The legend of the chart: its title text, then one entry for each series shown in the
	/// legend, with the series' line and symbol beside its label.
	/// </summary>
	internal class ChartLegend : baseChartLegend
	{
		private C1.Win.C1ChartBase.LegendOrientationEnum m_orientation = C1.Win.C1ChartBase.LegendOrientationEnum.Auto;
		// the entries of the last layout: group, series and the rectangle of each
		private ArrayList m_entries = new ArrayList();

		private class Entry
		{
			internal int group, series;
			internal ChartDataSeries cds;
			internal Rectangle rect;
		}

		internal ChartLegend(baseChartStyle c1Style, C1Chart chart) : base(c1Style, chart)
		{
		}

		private C1Chart _chart
		{
			get { return m_owner as C1Chart; }
		}

		internal C1.Win.C1ChartBase.LegendOrientationEnum Orientation
		{
			get { return m_orientation; }
			set
			{
				m_orientation = value;
				NotifyChanges();
			}
		}

		internal void fromOther(ChartLegend other)
		{
			base.fromOther(other);
			m_orientation = other.m_orientation;
		}

		/// <summary>
		/// With Auto, a legend at North or South lays its entries out in a row and one at East or
		/// West in a column; Horizontal or Vertical overrides the compass.
		/// </summary>
		private bool horizontal
		{
			get
			{
				if (m_orientation == C1.Win.C1ChartBase.LegendOrientationEnum.Auto)
					return m_compass == C1.Win.C1ChartBase.CompassEnum.North || m_compass == C1.Win.C1ChartBase.CompassEnum.South;
				return m_orientation == C1.Win.C1ChartBase.LegendOrientationEnum.Horizontal;
			}
		}

		/// <summary>
		/// Walks the groups in order and then their series in order, so group and series are
		/// positions in those collections. Series with Display set to Hide are still listed; only
		/// those with LegendEntry off or Display set to Exclude are skipped. The list is empty when
		/// no chart owns the legend.
		/// </summary>
		private ArrayList collectEntries()
		{
			ArrayList list = new ArrayList();
			if (_chart == null)
				return list;
			ChartGroupsCollection groups = _chart.ChartGroups.ChartGroupsCollection;
			for (int gi = 0; gi < groups.Count; gi++)
			{
				ChartDataSeriesCollection sl = groups[gi].ChartData.SeriesList;
				for (int si = 0; si < sl.Count; si++)
				{
					ChartDataSeries s = sl[si];
					if (!s.LegendEntry || s.Display == SeriesDisplayEnum.Exclude)
						continue;
					Entry e = new Entry();
					e.group = gi;
					e.series = si;
					e.cds = s;
					list.Add(e);
				}
			}
			return list;
		}

		/// <summary>
		/// The sample box is twice as wide as the font is high: a font height of 13 gives 26 by 13.
		/// </summary>
		private Size swatch(Font f)
		{
			int h = f.Height;
			return new Size(2 * h, h);
		}

		/// <summary>
		/// Measures the title and the entries, in a row or a column.
		/// </summary>
		protected override Size GetContentSize(Graphics g, Size sz)
		{
			Font f = m_ChartStyle.Font;
			Size sw = swatch(f);
			Size frame = m_ChartStyle.GetFrameSize();
			int w = 0, h = 0;
			if (m_text.Length > 0)
			{
				SizeF ts = g.MeasureString(m_text, f);
				w = (int)Math.Ceiling(ts.Width);
				h = (int)Math.Ceiling(ts.Height) + 2;
			}
			int rowW = 0, colH = 0;
			foreach (Entry e in collectEntries())
			{
				SizeF ls = g.MeasureString(e.cds.Label, f);
				// Width is the swatch, a 4 pixel gap, the label and 6 pixels of padding. A swatch
				// of 26 and a label 40.2 wide give 26 + 4 + 41 + 6 = 77.
				int ew = sw.Width + 4 + (int)Math.Ceiling(ls.Width) + 6;
				int eh = Math.Max(sw.Height, (int)Math.Ceiling(ls.Height)) + 2;
				if (horizontal)
				{
					rowW += ew;
					colH = Math.Max(colH, eh);
				}
				else
				{
					rowW = Math.Max(rowW, ew);
					colH += eh;
				}
			}
			// Frame size and 4 pixels of padding are added. A negative requested dimension takes
			// the measured value; any other requested value is kept as given.
			w = Math.Max(w, rowW) + frame.Width + 4;
			h = h + colH + frame.Height + 4;
			return new Size(sz.Width < 0 ? w : sz.Width, sz.Height < 0 ? h : sz.Height);
		}

		public override void Draw(Graphics g, Rectangle r)
		{
			// Cleared first, so a hidden or empty legend answers no hit tests with rectangles left
			// from an earlier draw.
			m_entries.Clear();
			if (!m_visible || m_ChartStyle == null)
				return;
			Rectangle rc = _rect;
			if (rc.Width <= 0 || rc.Height <= 0)
				return;
			// the title goes through the style, the entries are drawn below it
			m_ChartStyle.DrawNoBorder(g, rc, null, null);
			Rectangle inner = m_ChartStyle.GetInnermostRect(rc);
			Font f = m_ChartStyle.Font;
			Size sw = swatch(f);
			int x = inner.X + 2, y = inner.Y + 2;
			using (Brush fore = new SolidBrush(m_ChartStyle.ForeColor))
			{
				if (m_text.Length > 0)
				{
					SizeF ts = g.MeasureString(m_text, f);
					g.DrawString(m_text, f, fore, inner.X + (inner.Width - ts.Width) / 2, y);
					y += (int)Math.Ceiling(ts.Height) + 2;
				}
				foreach (Entry e in collectEntries())
				{
					SizeF ls = g.MeasureString(e.cds.Label, f);
					// These sizes must match GetContentSize, or the entries outgrow the rectangle
					// the layout gave the legend.
					int ew = sw.Width + 4 + (int)Math.Ceiling(ls.Width) + 6;
					int eh = Math.Max(sw.Height, (int)Math.Ceiling(ls.Height)) + 2;
					// The swatch and the label are each centred vertically in the entry's height.
					drawSwatch(g, e, new Rectangle(x, y + (eh - sw.Height) / 2, sw.Width, sw.Height));
					g.DrawString(e.cds.Label, f, fore, x + sw.Width + 4, y + (eh - ls.Height) / 2);
					e.rect = new Rectangle(x, y, ew, eh);
					m_entries.Add(e);
					if (horizontal)
						x += ew;
					else
						y += eh;
				}
			}
			// The border is drawn last, over the entries.
			m_ChartStyle.DrawBorder(g, rc);
		}

		/// <summary>
		/// The sample of a series: a filled box for bars, areas and pies, else its line and symbol.
		/// </summary>
		private void drawSwatch(Graphics g, Entry e, Rectangle r)
		{
			// The chart type of the entry's own group picks the kind of sample.
			Chart2DTypeEnum type = _chart.ChartGroups.ChartGroupsCollection[e.group].ChartType;
			ChartDataSeries s = e.cds;
			if (type == Chart2DTypeEnum.Bar || type == Chart2DTypeEnum.Area || type == Chart2DTypeEnum.Pie)
			{
				using (Brush b = new SolidBrush(s.LineStyle.Color))
					g.FillRectangle(b, Rectangle.Inflate(r, -2, -2));
				return;
			}
			using (Pen pen = s.LineStyle._createPen())
			{
				if (pen != null)
					g.DrawLine(pen, r.Left, r.Top + r.Height / 2, r.Right, r.Top + r.Height / 2);
			}
			if (s.SymbolStyle.Shape != SymbolShapeEnum.None)
				new baseSymbolDraw(s.SymbolStyle.Shape, s.SymbolStyle.Color, Math.Min(s.SymbolStyle.Size, r.Height)).Draw(g, new Point(r.Left + r.Width / 2, r.Top + r.Height / 2));
		}

		/// <summary>
		/// The group and series of the legend entry under a point of the control.
		/// </summary>
		internal bool SeriesFromCoord(int x, int y, ref int groupIndex, ref int seriesIndex)
		{
			// The first rectangle that contains the point wins, and it reports that entry's group
			// and series positions.
			foreach (Entry e in m_entries)
			{
				if (e.rect.Contains(x, y))
				{
					groupIndex = e.group;
					seriesIndex = e.series;
					return true;
				}
			}
			return false;
		}

		internal Rectangle RectFromSeries(int groupIndex, int seriesIndex)
		{
			foreach (Entry e in m_entries)
				if (e.group == groupIndex && e.series == seriesIndex)
					return e.rect;
			// Empty when the series had no entry in the last Draw.
			return Rectangle.Empty;
		}
	}
}
