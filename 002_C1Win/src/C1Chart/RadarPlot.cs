/*
 * Draws a chart group's data as a radar chart: each X position becomes a spoke at an equal angle,
 * and each series a polygon whose vertex distance from the center is its Y value. barPointList
 * lines up each series' values by X position and can stack them, and a stacked list is handed to
 * the radarCache set as the group's _plotCache. Filled charts paint one polygon per series with an
 * optional outline pen, while unfilled ones draw line-style outlines and symbols, all clipped to
 * the ellipse of the X axis's _circularRect.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart{
	[TypeConverter(typeof(c1ChartTypeConverter))]
	class RadarPlot : c1DataDraw{
		public RadarPlot(ChartPlot plotarea, ChartGroup group):base(plotarea,group){}
		internal Chart2DTypeEnum _chType{
			get{
				return m_group.ChartType;
			}
		}
		#region radar charts
		/// <summary>
		/// used to draw the data for the polarplot when the plot type is radar
		/// </summary>
		/// <param name="g">the graphics object on which to draw</param>
		/// <param name="r">plot drawing region (usually the plot's rectangle)</param>
		public override void DrawData(Graphics g, Rectangle r){
			m_group._plotCache = null;
			if (!m_plotarea.Visible) return;
			// loop thru the list drawing the 2d data

			ChartData cd = m_group.ChartData;
			ChartAxis ax_x = _chartarea.AxisX;
			ChartAxis ax_y = _chartarea.AxisY;

			// The ellipse region is the default clip throughout. Symbol drawing swaps in the plot
			// rectangle and then restores this region, which is disposed after the final
			// ResetClip.
			Region dataRegion = CFGraphics.CreateEllipseRegion(ax_x._circularRect);
            g.Clip = dataRegion;

			radarCache rc = new radarCache(m_plotarea, m_group);
			m_group._plotCache = rc;

			int cnt = cd.SeriesList.Count;
			if(cnt>0){
				double xscaling = ax_x.Scaling;
				double yscaling = ax_y.Scaling;
				double xtranslation = ax_x.Translation;
				double ytranslation = ax_y.Translation;
				MatrixD mtx = getNewMatrixD(xscaling, yscaling, xtranslation, ytranslation, false);

				double yMax = ax_y.Max, yMin = ax_y.Min;
				bool xRev = ax_x.Reversed, yRev = ax_y.Reversed;
				bool fill = m_group.Radar.Filled;

				barPointList bpl = new barPointList(cd);
				if(m_group.Stacked){
					bpl.stackValues();
					rc.setBarPointList(bpl);
				}

				int numPnts = bpl.Count;
				// Spokes divide the circular maximum evenly, e.g. 360 with 8 positions gives 45
				// degrees each, and all angles are offset a quarter turn past the axis start.
				double angleStep = ax_x._circular._toRadians(ax_x._circularMax / numPnts);
				double ang = ax_x._circular.GetStartRadians() + Math.PI/2;

				PointD[] unlinkedData = new PointD[numPnts];

				// Series are drawn from last to first, so earlier series end up on top.
				for(int idx=cd.SeriesList.Count-1; idx >= 0; idx--) {
					ChartDataSeries cds = cd.SeriesList[idx];
					if(cds.PointData.Length == 0) continue;
					if(cds.Display != SeriesDisplayEnum.Draw && cds.Display != SeriesDisplayEnum.ExcludeHoles) continue;

					//===========================================================
					// prepare for drawing
					//
					CFPen dspen=null;
					// Filled charts with outlining use the outline color instead of the series
					// line style, and symbols are only created when the chart is not filled.
					if(fill && _outline)
						dspen = new CFPen(_outlineColor);
					else
						dspen = cds.LineStyle._createCFPen(_chart.m_osBmp);
					Brush br=null;
					if(fill)
						br = new SolidBrush(cds.LineStyle.Color);
					baseSymbolDraw bsd = null;
					if(cds.SymbolStyle.Shape != SymbolShapeEnum.None && ! fill){
						bsd = new baseSymbolDraw(cds.SymbolStyle.Shape,
							cds.SymbolStyle.Color, cds.SymbolStyle.Size,
							null); // null should be mtx but the symbol shape graphics-path is already flipped...
					}

					int jdx, realPnts=0;
					// A position with no value for this series is set to nopointd and dropped by
					// the NaN test when points are compacted. In a filled chart that keeps holes,
					// a hole is placed at Min (Max when reversed), pulling the polygon to the
					// center.
					for(jdx=0;jdx<numPnts;jdx++){
						barPointList.xSpec bx = bpl._xSpec(jdx);
						barPointList.pSpec ps = bx.getSeriesPSpec(idx);
						if(ps == null){
							unlinkedData[jdx] = PointD.nopointd;
							continue;
						}
						unlinkedData[jdx].X = jdx * angleStep;
						if(fill && cds.Display != SeriesDisplayEnum.ExcludeHoles && cds.IsHole(ps.yval)){
							if(yRev)
								unlinkedData[jdx].Y = yMax;
							else
								unlinkedData[jdx].Y = yMin;
						}else{
							unlinkedData[jdx].Y = ps.yval;
						}
						realPnts++;
					}
					PointD[] pnts = new PointD[realPnts];
					int kdx = 0;
					for(jdx=0;jdx<numPnts;jdx++){
						if(! double.IsNaN(unlinkedData[jdx].X)){
							pnts[kdx].X = unlinkedData[jdx].X;
							pnts[kdx].Y = unlinkedData[jdx].Y;
							kdx++;
						}
					}
					// When the hole value is zero, an X of exactly zero (the first spoke) is
					// nudged to Double.Epsilon so it no longer equals the hole value.
					if(cd.Hole == 0){
						for(kdx=0;kdx<pnts.Length;kdx++){
							if(pnts[kdx].X == 0) pnts[kdx].X = Double.Epsilon;
						}
					}
					PointLists pl = new PointLists(cd.Hole, pnts,
						cds.Display == SeriesDisplayEnum.ExcludeHoles, false);

					bool hole1start = false;
					bool hole2end = false;
					PointD pntStart = PointD.nopointd, pntEnd = pntStart;
					//===========================================================
					//
					// now cycle through the point lists and draw them
					foreach (PointD[] pnts_ in pl) {
						int icnt = pnts_.Length;
						bool[] clipflgs = new bool[icnt];
						clipflgs.Initialize();
						bool pntOutside = false;

						// This is the same conversion as the polar plot, except that a reversed X
						// axis mirrors X instead of Y. pntOutside compares absolute values, so
						// e.g. -20 with Max 10 also counts as outside.
						for(jdx=0;jdx<icnt;jdx++){
							double x = pnts_[jdx].X + ang, y;
							if(yRev){
								y = yMax - pnts_[jdx].Y;
							}else{
								y = pnts_[jdx].Y - yMin;
							}
							if(! pntOutside){
								if(yRev)
									pntOutside = Math.Abs(pnts_[jdx].Y) < yMin;
								else
									pntOutside = Math.Abs(pnts_[jdx].Y) > yMax;
							}
							clipflgs[jdx] = pnts_[jdx].Y > yMax || pnts_[jdx].Y < yMin;
							if(y < 0) y = 0;
							pnts_[jdx].X = y * Math.Cos(x);
							if(xRev) pnts_[jdx].X = -pnts_[jdx].X;
							pnts_[jdx].Y = -(y * Math.Sin(x));
						}

						// In unfilled charts, this records the first point of the first
						// multi-point segment and the last point of the latest one, each with its
						// outside-range flag.
						if(icnt > 1 && double.IsNaN(pntStart.X) && ! fill){
							pntStart.X = pnts_[0].X;
							pntStart.Y = pnts_[0].Y;
							hole1start = clipflgs[0];
						}
						if(icnt > 1 && ! fill){
							pntEnd.X = pnts_[icnt-1].X;
							pntEnd.Y = pnts_[icnt-1].Y;
							hole2end = clipflgs[icnt-1];
						}
						PointF[] fpnts = mtx.TransformDPointsToFPoints(pnts_);

						// Each segment is filled first, then outlined as a closed polygon or, when
						// any point is outside, through the circle-clipped path.
						if(fpnts.Length > 1){
							if(fill){
								CFGraphics.FillPolygon(g, br, fpnts);
							}
							if(dspen != null){
								if(pntOutside){
									CFGraphics.DrawLinesClippedByCircle(g, dspen, fpnts, ax_x._circularCenter, ax_x._circularRect.Width/2, true);
								}else{
									CFGraphics.DrawPolygon(g, dspen, fpnts);
								}
							}
						}
						if(bsd != null){
							Region clr = new Region(m_plotarea._rect);
							g.Clip = clr;

							for(jdx=0;jdx<fpnts.Length;jdx++){
								if(! clipflgs[jdx])
									bsd.Draw(g, fpnts[jdx]);
							}
							g.Clip = dataRegion;
							clr.Dispose();
						}
					}

					// When the recorded start and end points differ, symbols are drawn again at
					// both, skipping any that lies outside Min..Max.
					if(! fill && ! double.IsNaN(pntStart.X)){
						if(! pntStart.Equals(pntEnd)){
							PointF fstart = mtx.TransformDPointToFPoint(pntStart);
							PointF fend = mtx.TransformDPointToFPoint(pntEnd);
							if(bsd != null){
								Region clr = new Region(m_plotarea._rect);
								g.Clip = clr;

								if(! hole1start) bsd.Draw(g, fstart);
								if(! hole2end) bsd.Draw(g, fend);
								g.Clip = dataRegion;
								clr.Dispose();
							}
						}
					}

					if(bsd != null){
						bsd.Dispose(); bsd=null;
					}

					if( dspen != null) dspen.Dispose();
				}
				mtx.Dispose();
			}

			g.ResetClip();
			dataRegion.Dispose();
		}
		#endregion
	}
}
