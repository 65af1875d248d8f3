/*
 * Draws a chart group's data and alarm zones on a polar plot, where each point's X is an angle and
 * its Y a distance from the center. DrawAlarmZones turns each visible zone's X and Y extents into
 * a sector polygon, then fills and outlines it. DrawData converts each displayed series to
 * Cartesian points, optionally stacking them first, and draws lines and symbols. It also replaces
 * the group's _plotCache with a new polarCache that collects stacked points.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart{
	[TypeConverter(typeof(c1ChartTypeConverter))]
	class PolarPlot : c1DataDraw{
		public PolarPlot(ChartPlot plotarea, ChartGroup group):base(plotarea,group){}
		internal Chart2DTypeEnum _chType{
			get{
				return m_group.ChartType;
			}
		}
		#region alarm zones
		/// <summary>
		/// supports drawing the alarm zones
		/// </summary>
		/// <param name="g"></param>
		/// <param name="r"></param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public override void DrawAlarmZones(Graphics g, Rectangle r){
			ChartAxis ax_x = _chartarea.AxisX;
			// Alarm zones are only drawn when the X axis is polar.
			if(ax_x._isPolar){
				AlarmZonesCollection azc = m_plotarea.AlarmZones;
				int cnt = azc.Count;
				if(cnt > 0){
					double y, y2, minx, maxx;

					ChartAxis ax_y = _chartarea.AxisY;
					y = ax_y.Min;
					y2 = ax_y.Max;

					minx = ax_x.Min;
					maxx = ax_x.Max;

					// dxSign sets the sweep direction of every arc and of the sector's end point:
					// -1 normally, +1 when the X axis is reversed.
					double dxSign;
					if(ax_x.Reversed)
						dxSign = 1.0;
					else
						dxSign = -1;


					bool yreversed = ax_y.Reversed;
					double yscaling = ax_y.Scaling;

					Region clipReg = g.Clip;
					double temp;

					// Zones are visited from last to first, so earlier zones in the collection are
					// painted over later ones.
					for(int idx=cnt-1; idx >= 0; idx--){
						AlarmZone az = azc[idx];
						if(az.Visible){
							Brush br = az._getBrush();
							Pen pn = az._getPen();
							if(br != null && pn != null){
								// The extents hold start and end values rather than sizes:
								// X..Width is the angular range and Y..Height the radial range,
								// both in axis units.
								RectangleD rd = az._extents;
								temp = 0;
								// If both X values are zero, the zone spans the whole X axis. A
								// start greater than its end is swapped, e.g. X 90 and Width 30
								// become 30 and 90, and the subtraction below turns Width into the
								// span 60.
								if(rd.Left == 0 && rd.Width == 0){
									rd.X = minx;
									rd.Width = maxx;
								}else if(rd.Left > rd.Width){
									temp = rd.Width;
									rd.Width = rd.X;
									rd.X = temp;
								}
								rd.Width -= rd.X;
								// The radial range is normalized the same way, with all-zero
								// meaning the full Y axis, but Height stays an end value.
								if(rd.Top == 0 && rd.Height == 0){
									rd.Y = y;
									rd.Height = y2;
								}else if(rd.Top > rd.Height){
									temp = rd.Height;
									rd.Height = rd.Y;
									rd.Y = temp;
								}
								// A zone lying entirely below Min or entirely above Max is
								// skipped. Its brush and pen are disposed here because continue
								// bypasses the disposal at the end of the loop.
								if((rd.Y < y && rd.Height < y) || (rd.Y > y2 && rd.Height > y2)){
									if(br != null) br.Dispose(); if(pn != null) pn.Dispose();
									continue;
								}
								if(rd.Height > y2) rd.Height = y2;
								if(rd.Y > y2) rd.Y = y2;
								// The start angle is offset by the axis circular start. On a
								// non-degree axis, start and span are converted, since the
								// end-point math below treats them as degrees.
								double angStart = rd.X + ax_x._circularStart;
								double angAngle = rd.Width;
								if(! ax_x._circularDegrees){
									angStart = ax_x._circular._toDegrees(angStart);
									angAngle = ax_x._circular._toDegrees(angAngle);
								}
								

								// A span beyond one turn is capped at 360, which is later treated
								// as a full circle.
								if(angAngle > 360) angAngle = 360;

								// Radii are in pixels. With Y not reversed, outer is (end - Min) *
								// Scaling and inner is (start - Min) * Scaling, or 0 below Min.
								// E.g. Min 0, Scaling 20 and range 2..6 give inner 40 and outer
								// 120. A reversed Y axis measures from Max, so the range end gives
								// the inner radius.
								double outerSize=0, innerSize=0;
								if(yreversed){
									innerSize = (y2-rd.Height) * yscaling;
									outerSize = yscaling;
									if(rd.Y < y)
										outerSize *= y2 - y;
									else
										outerSize *= y2 - rd.Y;
								}else{
									outerSize = (rd.Height - ax_y.Min) * yscaling;
									innerSize = 0;
									if(rd.Y >= y)
										innerSize = (rd.Y - y) * yscaling;
								}
								// An inner radius past the full plot radius (Max - Min) * Scaling
								// leaves nothing to draw, so the zone is skipped; otherwise the
								// outer radius is clamped to that value.
								if(innerSize > (y2-y)*yscaling){
									if(br != null) br.Dispose(); if(pn != null) pn.Dispose();
									continue;
								}
								if(outerSize > (y2-y)*yscaling) outerSize = (y2-y)*yscaling;
								if(outerSize > 0){
									rd.Width = outerSize * 2;
									rd.Height = rd.Width;
									rd.X = ax_x._circularCenter.X - rd.Width/2;
									rd.Y = ax_x._circularCenter.Y - rd.Width/2;

									// this is the outer arc
									Point[] outerPnts = CFGraphics.ArcToPointsF(ax_x._circularCenter, (float)(outerSize), (float)(dxSign * angStart), (float)(dxSign * angAngle));

									bool isFullCircle = angAngle == 360;

									// After advancing to the end angle, xo/yo is the sector's end
									// point on the outer arc. xi/yi is the matching point at the
									// inner radius, found by scaling the outer offset by innerSize
									// / outerSize; with no inner radius it is the center.
									angStart += angAngle;
									double radians = angStart * Math.PI / 180;
									double xo = outerSize*Math.Cos(radians), yo = dxSign*outerSize*Math.Sin(radians);
									double xi = xo*innerSize/outerSize, yi = yo*innerSize/outerSize;
									xo += ax_x._circularCenter.X;
									yo += ax_x._circularCenter.Y;
									xi += ax_x._circularCenter.X;
									yi += ax_x._circularCenter.Y;

									Point[] fpnts = null;

									// With an inner radius, the polygon is an annular sector:
									// outer arc, its end point, the inner end point, then the
									// inner arc swept back from the end angle to the start.
									if(innerSize > 0){
										double si = outerSize - innerSize, width = si*2;
										rd.X += si;
										rd.Y += si;
										rd.Width -= width;
										rd.Height -= width;

										// this is the inner arc
										Point[] innerPnts = CFGraphics.ArcToPointsF(ax_x._circularCenter, (float)innerSize, (float)(dxSign * angStart), (float)(dxSign * -angAngle));

										fpnts = new Point[outerPnts.Length + 2 + innerPnts.Length];
										Array.Copy(outerPnts, 0, fpnts, 0, outerPnts.Length);
										fpnts[outerPnts.Length] = (new PointD(xo, yo)).ToPoint();
										fpnts[outerPnts.Length+1] = (new PointD(xi, yi)).ToPoint();
										Array.Copy(innerPnts, 0, fpnts, outerPnts.Length+2, innerPnts.Length);
									}else if(isFullCircle){
										fpnts = outerPnts;
									}else{
										fpnts = new Point[outerPnts.Length + 2];
										Array.Copy(outerPnts, 0, fpnts, 0, outerPnts.Length);
										fpnts[outerPnts.Length] = (new PointD(xo, yo)).ToPoint();
										fpnts[outerPnts.Length+1] = (new PointD(xi, yi)).ToPoint();
									}
									g.FillPolygon (br, fpnts);
									g.DrawPolygon (pn, fpnts);
								}
							}
							// Brush and pen are disposed for every visible zone, even when only
							// one of them was created.
							if(br != null) br.Dispose(); if(pn != null) pn.Dispose();
						}
					}
					g.ResetClip();
				}
			}
		}
		#endregion
		#region data drawing
		/// <summary>
		/// used to draw the data for the polarplot when the plot type is polar
		/// </summary>
		/// <param name="g">the graphics object on which to draw</param>
		/// <param name="r">plot drawing region (usually the plot's rectangle)</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		public override void DrawData(Graphics g, Rectangle r){
			// The cache is cleared first, so a hidden plot area leaves no stale cache, and a fresh
			// polarCache is installed before any series is processed.
			m_group._plotCache = null;
			if (!m_plotarea.Visible) return;
			// loop thru the list drawing the 2d data

			ChartData cd = m_group.ChartData;
			ChartAxis ax_x = _chartarea.AxisX;
			ChartAxis ax_y = _chartarea.AxisY;

			g.ResetClip();

			polarCache pc = new polarCache(m_plotarea, m_group);
			m_group._plotCache = pc;

			int cnt = cd.SeriesList.Count;
			if(cnt>0){
				double xscaling = ax_x.Scaling;
				double yscaling = ax_y.Scaling;
				double xtranslation = ax_x.Translation;
				double ytranslation = ax_y.Translation;
				MatrixD mtx = getNewMatrixD(xscaling, yscaling, xtranslation, ytranslation, false);
				DataStacker stacker = null;
				if(m_group.Stacked) stacker = new DataStacker();

				// dx is incremented before any skip, so it always equals the series' position in
				// SeriesList, which is the index passed to addStackedPoint.
				int dx = -1;

				double yMax = ax_y.Max, yMin = ax_y.Min;
				bool xRev = ax_x.Reversed, yRev = ax_y.Reversed;
				foreach (ChartDataSeries cds in cd.SeriesList) {
                    dx++;
					if(cds.PointData.Length == 0) continue;
					if(cds.Display != SeriesDisplayEnum.Draw && cds.Display != SeriesDisplayEnum.ExcludeHoles) continue;
					CFPen dspen = cds.LineStyle._createCFPen(_chart.m_osBmp);
					baseSymbolDraw bsd = null;
					if(cds.SymbolStyle.Shape != SymbolShapeEnum.None){
						bsd = new baseSymbolDraw(cds.SymbolStyle.Shape,
							cds.SymbolStyle.Color, cds.SymbolStyle.Size,
							null); // null should be mtx but the symbol shape graphics-path is already flipped...
					}
					PointLists pl = new PointLists(cd.Hole, cds.PointData.CopyDataOutPD());
					pl.ExcludeHoles = (cds.Display == SeriesDisplayEnum.ExcludeHoles);
					pl.WithIndex = false;
					// When stacked, holes are zeroed and flagged, and the first point list is
					// added to the stacker's running totals, which accumulate across series. The
					// stacked points then replace the series data, keeping its ExcludeHoles
					// setting.
					if(stacker != null){
						pl.ZeroHolesEx = true;
						pl.FlagHoles = true;
						pl.makeLists();
						bool exclHoles = pl.ExcludeHoles;
						if(pl.Count >0) stacker.StacksPoints(pl[0], false, pl.getHoleFlags(0));
						pl = new PointLists(cd.Hole, stacker.PointDs);
						pl.ExcludeHoles = exclHoles;
					}
					pl.makeLists();
					int jdx = 0;
					foreach (PointD[] pnts in pl) {
						int icnt = pnts.Length;
						// Only points the stacker flags as new for this series are recorded in the
						// cache.
						if(stacker != null){
							bool[] flgs = stacker.getNewPntFlags();
							jdx = 0;
							while(jdx < icnt){
								if(flgs[jdx])
									pc.addStackedPoint(dx, pnts[jdx]);
								jdx++;
							}
						}
						bool[] clipflgs = new bool[icnt];
						clipflgs.Initialize();
						bool pntOutside = false;
						// The radius is value - Min (Max - value on a reversed Y axis), clamped to
						// 0. The angle is X plus the circular start, in radians. E.g. Min 0, 90
						// degrees and value 4 give X 0, Y -4; a reversed X axis flips Y's sign.
						for(jdx=0;jdx<icnt;jdx++){
							double x = pnts[jdx].X + ax_x._circularStart, y;
							if(yRev){
								y = yMax - pnts[jdx].Y;
							}else{
								y = pnts[jdx].Y - yMin;
							}
							x = m_group.Polar._toRadians(x);

							// pntOutside turns true once any point passes the outer edge, which
							// switches lines to the circle-clipped path.
							if(! pntOutside){
								if(yRev)
									pntOutside = pnts[jdx].Y < yMin;
								else
									pntOutside = pnts[jdx].Y > yMax;
							}

							// clipflgs marks each point outside Min..Max so that no symbol is
							// drawn for it.
							clipflgs[jdx] = pnts[jdx].Y > yMax || pnts[jdx].Y < yMin;

							if(y < 0) y = 0;
							pnts[jdx].X = y * Math.Cos(x);
							pnts[jdx].Y = -(y * Math.Sin(x));

							if(xRev) pnts[jdx].Y = -pnts[jdx].Y;
						}
						
						PointF[] fpnts = mtx.TransformDPointsToFPoints(pnts);
						if(fpnts.Length > 1 && dspen != null){
							if(pntOutside){
								CFGraphics.DrawLinesClippedByCircle(g, dspen, fpnts, ax_x._circularCenter, ax_x._circularRect.Width/2);
							} else {
								CFGraphics.DrawLines(g, dspen, fpnts);
							}
						}
						// Symbols are clipped to the plot rectangle, and when stacked only newly
						// flagged points get one. This clip stays set until the final ResetClip.
						if(bsd != null){
							Region clr = new Region(m_plotarea._rect);
							g.Clip = clr;

							bool[] flgs = null;
							if(stacker != null) flgs = stacker.getNewPntFlags();

							jdx = 0;
							while(jdx < icnt){
								if(flgs == null || flgs[jdx]){
									if(! clipflgs[jdx])
										bsd.Draw(g, fpnts[jdx]);
								}
								jdx++;
							}

							clr.Dispose();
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
		}
		#endregion
	}
}
