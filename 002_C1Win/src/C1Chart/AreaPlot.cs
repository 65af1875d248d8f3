/*
 * Draws area charts for a chart group in 2D or 3D. DrawData picks the axes and a baseline, then
 * turns each shown series into closed polygons: a series is closed down to the baseline, or, when
 * the group is stacked, onto the outline of the series below it, tracked by a DataStacker. In 3D
 * the per-series point lists are kept from the first pass and drawn again in a second pass as
 * extruded slabs, and the resulting polygons are collected in the group's indexed polygon list.
 * splitZeros and drawBasePlanes add the baseline floor planes in some 3D view angles.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	//* Class used for automatic drawing of area plots.
	//*
	[TypeConverter(typeof(c1ChartTypeConverter))]
	internal class AreaPlot : c1DataDraw
	{
		// constructor
		//*
		//* @param plotarea      The ChartPlot object that will be drawing.
		//* @param group         The ChartGroup object that will be drawing.
		//*
		public AreaPlot(ChartPlot plotarea, ChartGroup group)
			: base(plotarea, group)
		{
		}

		/// <summary>
		/// Returns a new array holding every point of fpts followed by every point of newpts;
		/// neither input is modified.
		/// </summary>
		PointF[] addPoints(PointF[] fpts, PointF[] newpts)
		{
			PointF[] tpts = (PointF[])Array.CreateInstance(typeof(PointF), fpts.Length + newpts.Length);
			if (fpts == null)
				Array.Copy(newpts, 0, tpts, 0, newpts.Length);
			else
			{
				Array.Copy(fpts, 0, tpts, 0, fpts.Length);
				Array.Copy(newpts, 0, tpts, fpts.Length, newpts.Length);
			}
			return tpts;
		}

		/// <summary>
		/// Closes an unstacked area down to the baseline by appending three data-space points,
		/// transformed through mat: the last data point, the baseline below it, and the baseline
		/// below the first point. For example, points (1,5),(2,7),(3,4) with baseline 0 add
		/// (3,4),(3,0),(1,0), and the polygon closes back to (1,5). Fewer than two points return
		/// fpts unchanged.
		/// </summary>
		PointF[] addClosurePoints(PointF[] fpts, double baseline, PointD[] dpts, MatrixD mat)
		{
			if (dpts.Length > 1)
			{
				// The initial coordinates are overwritten below; only the baseline Y of slots 1
				// and 2 survives.
				PointD[] midpoints = new PointD[3];
				midpoints[0] = new PointD(0, 0);
				midpoints[1] = new PointD(0, baseline);
				midpoints[2] = new PointD(0, baseline);

				midpoints[0] = dpts[dpts.Length - 1];
				midpoints[1].X = midpoints[0].X;
				midpoints[2].X = dpts[0].X;

				PointF[] newpts = mat.TransformDPointsToFPoints(midpoints);
				return addPoints(fpts, newpts);
			}
			else
				return fpts;
		}

		/// <summary>
		/// For stacked areas, closes the polygon onto the previous series' saved outline instead of
		/// the baseline. Without a stacker this is the baseline closure. The stacker is always
		/// advanced at the end, so this must run exactly once per drawn point list, in series
		/// order.
		/// </summary>
		PointF[] addClosurePoints(PointF[] fpts, double baseline, PointD[] dpts, DataStacker dataStack, MatrixD mat)
		{
			if (dataStack == null)
				return addClosurePoints(fpts, baseline, dpts, mat);

			PointD[] prevpts = dataStack.PreviousPointDs;
			PointF[] ffpts = fpts;

			// The first series in a stack has nothing beneath it, so it closes to the baseline.
			if (prevpts == null)
				ffpts = addClosurePoints(fpts, baseline, dpts, mat);
			else
			{
				int n = dpts.Length, m = prevpts.Length;
				PointD[] midpoints;
				// If the current series ends to the right of where the saved outline starts, the
				// gap is bridged along the baseline: down at the current end X, across to the
				// saved start X, then up to that saved point.
				if (n > 1 && dpts[n - 1].X > prevpts[0].X)
				{
					midpoints = new PointD[3];
					midpoints[0] = new PointD(dpts[n - 1].X, baseline);
					midpoints[1] = new PointD(prevpts[0].X, baseline);
					midpoints[2] = prevpts[0];
					ffpts = addPoints(ffpts, mat.TransformDPointsToFPoints(midpoints));
				}

				// The saved outline is appended in the order it is stored in the stacker.
				ffpts = addPoints(ffpts, mat.TransformDPointsToFPoints(prevpts));

				// Likewise, if the saved outline ends to the right of the current series' first X,
				// the polygon drops to the baseline and runs back to the current first point.
				if (m > 1 && dpts[0].X < prevpts[m - 1].X)
				{
					midpoints = new PointD[3];
					midpoints[0] = new PointD(prevpts[m - 1].X, baseline);
					midpoints[1] = new PointD(dpts[0].X, baseline);
					midpoints[2] = dpts[0];
					ffpts = addPoints(ffpts, mat.TransformDPointsToFPoints(midpoints));
				}
			}

			// These calls update the stacker state that the next series reads through
			// PreviousPointDs.
			dataStack.ReversePointOrder();
			dataStack.SavePoints();

			return ffpts;

		}

		//* DrawData method
		//*
		//* This method actually draws the visual representation of the
		//* area plot stored in the series data, using the assigned orientation,
		//* mapped onto the device context of the supplied Graphics object.
		//*
		public override void DrawData(Graphics g, Rectangle r)
		{
			// The cache is cleared before the visibility check, so a hidden plot area leaves no
			// cached points behind.
			m_group.clearPlotCache();
			if (m_plotarea.Visible == false)
				return;

			bool do3D = m_plotarea.m_view3d.Is3D && m_group.Use3D;

			Rectangle rect = _chartarea.adjustedRect(m_plotarea._rect);
			// Clipping is to the plot rectangle grown by one pixel per side; the original clip is
			// restored at the end.
			rect.Inflate(1, 1);
			Region saveclip = g.Clip;
			g.Clip = new Region(rect);
			ChartData chartdata;
			ChartAxis xlimit, ylimit;

			// get series and axes
			chartdata = m_group.ChartData;
			xlimit = _chartarea.AxisX;
			// Group drawing order 0 plots against the primary Y axis; any other value uses the
			// secondary axis.
			if (m_group.DrawingOrder == 0)
				ylimit = _chartarea.AxisY;
			else
				ylimit = _chartarea.AxisY2;

			double baseline = 0;
			// The baseline is 0 when the Y range spans or touches zero; if min and max share a
			// sign, it is the axis minimum. For example, Min=10, Max=50 gives 10, and Min=-5,
			// Max=20 gives 0. Math.Sign(0) is 0, so a minimum of exactly 0 also gives 0.
			if (Math.Sign(ylimit.Min) == Math.Sign(ylimit.Max))
				baseline = ylimit.Min;

			bool xlog = xlimit.IsLogarithmic;
			bool ylog = ylimit.IsLogarithmic;

			// On a log Y axis a positive baseline is moved into log space to match the transformed
			// points.
			if (ylog && baseline > 0)
				baseline = Math.Log10(baseline);

			xyCache pCache = new xyCache(m_plotarea, m_group);
			m_group.setPlotCache(pCache);

			// draw lines if not null
			int nSeries = chartdata.SeriesList.Count;
			if (nSeries > 0)
			{
				// compute drawing parameters
				double xScale = xlimit.Scaling;
				double yScale = ylimit.Scaling;
				double xTransConstant = xlimit.Translation;
				double yTransConstant = ylimit.Translation;
				pCache.setScaling(_inverted, xScale, yScale, xTransConstant, yTransConstant);
				MatrixD transformer = getNewMatrixD(xScale, yScale, xTransConstant, yTransConstant);

				DataStacker dataStack = null;
				// A stacker exists only for stacked groups, and its presence selects the stacked
				// path throughout.
				if (m_group.Stacked)
					dataStack = new DataStacker();

				int seriesCount = chartdata.SeriesList.Count;
				PointLists[] pointlist = null;
				// One slot per series, indexed by the series' position in SeriesList (i), so the
				// 3D pass can look lists up by the same index.
				if (do3D)
					pointlist = (PointLists[])Array.CreateInstance(typeof(PointLists), seriesCount);

				// iterate over each series
				int i = -1;
				int j = 0;
				foreach (ChartDataSeries series in chartdata.SeriesList)
				{
					i++; // count of total series

					// skip empty sets
					if (series.PointData.Length <= 0)
						continue;

					// skip sets that won't display
					if (series.Display != SeriesDisplayEnum.Show && series.Display != SeriesDisplayEnum.ExcludeHoles)
						continue;

					// skip sets entirely outside plot area
					if (series.MaxX < xlimit.Min || series.MinX > xlimit.Max)
						continue;

					// skip series with Bezier fit
					FitTypeEnum fit0 = series.FitType;
					// Bezier-fitted series are left out of stacks.
					if (dataStack != null && fit0 == FitTypeEnum.Beziers) // then bezier fit
						continue;

					PointD[] ddpts = null;

					// transfer copies of data to local scratch array
					if (do3D)
						ddpts = series.PointData.CopyDataOutPDXSorted();
					else
						ddpts = series.PointData.CopyDataOutPD();

					// Unstacked data is log-transformed at once; stacked data is only prepared
					// here and transformed after the values have been summed.
					if (xlog || ylog)
					{
						if (dataStack == null)
							ddpts = LogTransform(ddpts, chartdata.Hole, xlog, ylog);
						else
							ddpts = LogPrepare(ddpts, chartdata.Hole, xlog, ylog);
					}

					PointLists ddptlist;
					ddptlist = new PointLists(chartdata.Hole, ddpts);
					ddptlist.ExcludeHoles = (series.Display == SeriesDisplayEnum.ExcludeHoles);

					if (dataStack != null)
					{
						// For stacking, the lists are built with ZeroHolesEx set, and only the
						// first sub-list is added to the stack. The list is then rebuilt from the
						// stacker's summed points.
						ddptlist.ZeroHolesEx = true;
						ddptlist.makeLists();

						bool exclude = ddptlist.ExcludeHoles;
						if (ddptlist.Count > 0)
							dataStack.StacksPoints(ddptlist[0], fit0 == FitTypeEnum.Spline);

						if (dataStack.Discontinuous)
							fit0 = FitTypeEnum.Line;

						if (xlog || ylog)
							ddpts = LogTransform(dataStack.PointDs, baseline, xlog, ylog);
						else
							ddpts = dataStack.PointDs;
						ddptlist = new PointLists(chartdata.Hole, ddpts);
						ddptlist.ExcludeHoles = exclude;

					}
					ddptlist.makeLists();
					if (do3D)
						pointlist[i] = ddptlist;

					SolidBrush solidbrush = new SolidBrush(series.LineStyle.Color);

					Pen outlinePen = null;
					if (_outline)
						outlinePen = new Pen(_outlineColor);
					// Each continuous run between holes becomes a separate polygon.
					foreach (PointD[] ddp in ddptlist)
					{
						PointF[] fpts = transformer.TransformDPointsToFPoints(ddp);
						if (fpts.Length > 1)
						{
							// In 3D the fill happens in the second pass; this pass only gathers
							// the lists and the stacked cache entries.
							if (!do3D)
							{
								PointF[] pts = addClosurePoints(fpts, baseline, ddp, dataStack, transformer);
								CFGraphics.FillPolygon(g, solidbrush, pts);
								if (outlinePen != null)
									CFGraphics.DrawPolygon(g, outlinePen, pts);
							}
							if (dataStack != null)
							{
								int np = ddp.Length;
								// Only points the stacker flags as new are cached for the stacked
								// series, indexed by point position within this run.
								bool[] newPnt = dataStack.getNewPntFlags();
								for (j = 0; j < np; j++)
								{
									if (newPnt[j])
										pCache.addStackedPoint(i, ddp[j]);
								}
							}
						}
					}
					// cleanup
					if (outlinePen != null)
						outlinePen.Dispose();
					solidbrush.Dispose(); // dispose of brush
				}

				if (do3D)
				{
					int xmplane = m_plotarea.Pos3D;
					int nrows = m_plotarea.m_view3d.Num3DGroups;
					int count = 0;
					float xoffset = 0;
					float yoffset = 0;
					float xmoffset = 0;
					float ymoffset = 0;
					Pen pen = null;
					SolidBrush brush = null;
					IndexedPoly ipoly = null;

					double xmin, xmax;
					// Axis limits are moved into log space so calculatePixelLimits works in the
					// same space as the transformed points.
					if (xlog)
					{
						xmin = Math.Log10(xlimit.Min);
						xmax = Math.Log10(xlimit.Max);
					}
					else
					{
						xmin = xlimit.Min;
						xmax = xlimit.Max;
					}
					double ymin, ymax;
					if (ylog)
					{
						ymin = Math.Log10(ylimit.Min);
						ymax = Math.Log10(ylimit.Max);
					}
					else
					{
						ymin = ylimit.Min;
						ymax = ylimit.Max;
					}

					// clac target bounds
					calculatePixelLimits(xmin, ymin, xmax, ymax, transformer);

					// This records whether the baseline lies strictly inside the Y range;
					// splitZeros reads the field, and it decides whether base planes are drawn.
					middlebaseline = baseline > ymin && baseline < ymax;

					// The depth step per series divides the 3D depth among all series not marked
					// Exclude, including empty or skipped ones.
					foreach (ChartDataSeries series in chartdata.SeriesList)
					{
						if (series.Display != SeriesDisplayEnum.Exclude)
							count++;
					}

					if (m_group._polyList == null)
						m_group._polyList = new IndexedPolyList();

					// xoffset/yoffset are one series' depth slice; xmoffset/ymoffset place this
					// group's block by its 3D position among the group rows.
					xoffset = m_plotarea.m_view3d.DeltaXG / count;
					yoffset = m_plotarea.m_view3d.DeltaYG / count;
					xmoffset = m_plotarea.m_view3d.DeltaXG * (nrows - xmplane);
					ymoffset = m_plotarea.m_view3d.DeltaYG * (nrows - xmplane);
					if (_outline)
						pen = new Pen(_outlineColor);
					else
						pen = new Pen(Color.Empty);

					brush = new SolidBrush(Color.Empty);

					// When the view requires back-to-front drawing in reverse, point lists are
					// reversed and the front edge is taken from the first point instead of the
					// last.
					bool rev = isReverseDrawing(-xoffset, -yoffset);

					PointF[] fpts = new PointF[4];
					PointF[] apts = new PointF[4];
					PointD mdpt = new PointD();
					count = -1;
					// Stacked groups are drawn from the last series to the first.
					for (i = 0; i < seriesCount; i++)
					{
						int ii = i;
						if (dataStack != null) ii = seriesCount - 1 - i;

						ChartDataSeries series = chartdata.SeriesList[ii]; // get series
						if (series.Display != SeriesDisplayEnum.Exclude)
							count++;

						if (pointlist[ii] != null)
						{
							brush.Color = series.LineStyle.Color;

							if (!_outline) // outline color when not set
								pen.Color = series.LineStyle.Color;

							if (rev)
								pointlist[ii].Reverse();
							foreach (PointD[] ddp in pointlist[ii])
							{
								if (ddp.Length <= 1)
									continue;

								if (m_group.Stacked)
								{
									// connect horizontal data
									for (j = 1; j < ddp.Length - 1; j++)
									{
										if (ddp[j].X == ddp[j - 1].X && ddp[j].X == ddp[j + 1].X)
										{
											ddp[j].Y = ddp[j - 1].Y;
										}
									}
								}
								PointF[] fptsa = transformer.TransformDPointsToFPoints(ddp);
								int pcount = fptsa.Length;
								// Each counted series is pushed one depth slice further back from
								// the group's offset.
								float xcoffset = (float)(xmoffset - xoffset * count);
								float ycoffset = (float)(ymoffset - yoffset * count);

								PointF[] fptsc = addClosurePoints(fptsa, baseline, ddp, transformer);

								mdpt = new PointD();
								if (rev)
									mdpt.X = ddp[0].X;
								else
									mdpt.X = ddp[pcount - 1].X;
								mdpt.Y = baseline;

								float y0 = baseChartUtils.AdjustToLimits(fptsa[0].Y, pymin, pymax);
								float y1 = baseChartUtils.AdjustToLimits(fptsa[pcount - 1].Y, pymin, pymax);
								float x0 = baseChartUtils.AdjustToLimits(fptsa[0].X, pxmin, pxmax);
								float x1 = baseChartUtils.AdjustToLimits(fptsa[pcount - 1].X, pxmin, pxmax);

								if (rev)
								{
									fpts[0].X = x0 + xcoffset;
									fpts[0].Y = y0 + ycoffset;
								}
								else
								{
									fpts[0].X = x1 + xcoffset;
									fpts[0].Y = y1 + ycoffset;
								}

								fpts[1].X = fpts[0].X - xoffset;
								fpts[1].Y = fpts[0].Y - yoffset;

								// fpts[3] and fpts[2] are the front and back baseline corners
								// below the edge point; fpts[0] and fpts[1] are the matching data
								// corners. All are clamped to the pixel limits before offsetting.
								fpts[3] = transformer.TransformDPointToFPoint(mdpt);
								fpts[3].X = baseChartUtils.AdjustToLimits(fpts[3].X, pxmin, pxmax);
								fpts[3].Y = baseChartUtils.AdjustToLimits(fpts[3].Y, pymin, pymax);
								fpts[3].X += xcoffset;
								fpts[3].Y += ycoffset;
								fpts[2].X = fpts[3].X - xoffset;
								fpts[2].Y = fpts[3].Y - yoffset;

								mdpt.X = ddp[0].X;
								mdpt.Y = baseline;
								// apts is the floor quad along the baseline from the first to the
								// last X, extruded one slice in depth.
								apts[0] = transformer.TransformDPointToFPoint(mdpt);
								apts[0].X = baseChartUtils.AdjustToLimits(apts[0].X, pxmin, pxmax);
								apts[0].Y = baseChartUtils.AdjustToLimits(apts[0].Y, pymin, pymax);
								PointF pt0 = apts[0];

								// middleflag depends on the plot's inversion, the sign of the
								// depth offset and the axis reversal flags (yrev/xrev); only then
								// are base planes considered.
								bool middleflag = false;
								if ((!_inverted && yoffset > 0 && !yrev
								 || !_inverted && yoffset < 0 && yrev
								 || _inverted && xoffset < 0 && !xrev
								 || _inverted && xoffset > 0 && xrev))
									middleflag = true;

								mdpt.X = ddp[pcount - 1].X;
								mdpt.Y = baseline;
								apts[3] = transformer.TransformDPointToFPoint(mdpt);
								apts[3].X = baseChartUtils.AdjustToLimits(apts[3].X, pxmin, pxmax);
								apts[3].Y = baseChartUtils.AdjustToLimits(apts[3].Y, pymin, pymax);

								apts[0].X += xcoffset;
								apts[0].Y += ycoffset;
								apts[1].X = apts[0].X - xoffset;
								apts[1].Y = apts[0].Y - yoffset;

								apts[3].X += xcoffset;
								apts[3].Y += ycoffset;
								apts[2].X = apts[3].X - xoffset;
								apts[2].Y = apts[3].Y - yoffset;

								// top plane
								brush.Color = m_plotarea.m_view3d.ShadeColor(series.LineStyle.Color, PlaneEnum.Horizontal); ;
								ipoly = new IndexedPoly(ii, -1, (PointF[])apts.Clone());
								// The floor quad is recorded, not filled, tagged with the series
								// index and -1.
								m_group._polyList.Add(ipoly);

								if (middleflag)
								{
									drawLines3D(g, brush, pen, fptsa, xcoffset, ycoffset, -xoffset, -yoffset, rev, ii, null, m_group._polyList, true);
									if (!middlebaseline)
										drawBasePlanes(g, brush, pen, transformer, ddp, baseline, xcoffset, ycoffset, xoffset, yoffset, middleflag);
								}
								else
									drawLines3D(g, brush, pen, fptsa, xcoffset, ycoffset, -xoffset, -yoffset, rev, ii, null, m_group._polyList, true);

								// adjust offsets
								xcoffset -= xoffset;
								// The front face sits one slice behind the series' own offset, so
								// the closed outline is shifted by that amount.
								ycoffset -= yoffset;
								if (xcoffset != 0f || ycoffset != 0f)
								{
									for (j = 0; j < fptsc.Length; j++)
									{
										fptsc[j].X += xcoffset;
										fptsc[j].Y += ycoffset;
									}
								}

								Region oldClip = g.Clip; // store current clip
								// Clipping to the pixel limits shifted by the same offset keeps
								// the fill inside the displaced plot box.
								Rectangle newClip = new Rectangle((int)Math.Round(pxmin + xcoffset),
																  (int)Math.Round(pymin + ycoffset),
																  (int)Math.Round(pxmax - pxmin) + 1,
																  (int)Math.Round(pymax - pymin) + 1);
								g.Clip = new Region(newClip);
								brush.Color = series.LineStyle.Color;
								CFGraphics.FillPolygon(g, brush, fptsc);

								if (pen != null)
									CFGraphics.DrawPolygon(g, pen, fptsc);

								baseChartUtils.CFGraphicsResetClip(g, oldClip);

								// lpoly is read after drawLines3D has run; when set, two of its
								// corners, chosen by draw direction, give the side face on the
								// area's end edge. The other two corners are aligned to them along
								// X, or Y when inverted.
								if (lpoly != null)
								{
									if (rev)
									{
										fpts[0] = lpoly[0];
										fpts[1] = lpoly[3];
									}
									else
									{
										fpts[0] = lpoly[1];
										fpts[1] = lpoly[2];
									}
									if (_inverted)
									{
										fpts[2].Y = fpts[1].Y;
										fpts[3].Y = fpts[0].Y;
									}
									else
									{
										fpts[2].X = fpts[1].X;
										fpts[3].X = fpts[0].X;
									}
									brush.Color = m_plotarea.m_view3d.ShadeColor(series.LineStyle.Color, PlaneEnum.Vertical);
									CFGraphics.FillPolygon(g, brush, fpts);
									if (pen != null)
										CFGraphics.DrawPolygon(g, pen, fpts);
									ipoly = new IndexedPoly(ii, -1, (PointF[])fpts.Clone());
									m_group._polyList.Add(ipoly);
								}
							}
						}
					}
					if (pen != null)
						pen.Dispose();
					if (brush != null)
						brush.Dispose();

					// The collected polygons are reversed once all series are added.
					m_group._polyList.Reverse();
				}
				transformer.Dispose();
			}	// end if drawing
			g.Clip = saveclip;
		}
		// splitZeros
		double[] splitZeros(PointD[] ddpts, double basevalue, bool reverse)
		{
			ArrayList zvs = new ArrayList();
			double xv;

			int cnt = ddpts.Length;

			if (middlebaseline)
			{
				if (ddpts[0].Y < basevalue && !reverse
				 || ddpts[0].Y >= basevalue && reverse != false)
				{
					xv = ddpts[0].X;
					zvs.Add(xv);
				}
			}
			else if (ddpts[0].Y >= basevalue)
			{
				xv = ddpts[0].X;
				zvs.Add(xv);
			}

			for (int i = 0; i < cnt - 1; i++)
			{
				if (ddpts[i].Y > basevalue && ddpts[i + 1].Y < basevalue)
				{
					// Linear interpolation of the crossing: for (0,2) to (2,-2) with base 0, xv =
					// 0 + 2·(0-2)/(-4) = 1.
					xv = ddpts[i].X + (ddpts[i + 1].X - ddpts[i].X) * (basevalue - ddpts[i].Y) / (ddpts[i + 1].Y - ddpts[i].Y);
					zvs.Add(xv);
				}
				if (ddpts[i].Y < basevalue && ddpts[i + 1].Y > basevalue)
				{
					xv = ddpts[i].X + (ddpts[i + 1].X - ddpts[i].X) * (basevalue - ddpts[i].Y) / (ddpts[i + 1].Y - ddpts[i].Y);
					zvs.Add(xv);
				}
			}
			if (zvs.Count % 2 != 0)
			{
				xv = ddpts[cnt - 1].X;
				zvs.Add(xv);
			}
			return (double[])zvs.ToArray(typeof(double));
		}
		// drawBasePlanes
		void drawBasePlanes(Graphics g, Brush brush, Pen pen, MatrixD matrix, PointD[] ddpts, double basevalue, float dx, float dy, float dxser, float dyser, bool reverse)
		{
			double[] points = splitZeros(ddpts, basevalue, reverse);
			int cnt = points.Length / 2;
			PointF[] apts = new PointF[4];
			PointD midpt = new PointD();

			for (int i = 0; i < cnt; i++)
			{
				midpt.X = points[i * 2];
				midpt.Y = basevalue;

				apts[0] = matrix.TransformDPointToFPoint(midpt);
				apts[0].X = baseChartUtils.AdjustToLimits(apts[0].X, pxmin, pxmax);
				apts[0].Y = baseChartUtils.AdjustToLimits(apts[0].Y, pymin, pymax);

				midpt.X = points[i * 2 + 1];
				midpt.Y = basevalue;
				apts[3] = matrix.TransformDPointToFPoint(midpt);
				apts[3].X = baseChartUtils.AdjustToLimits(apts[3].X, pxmin, pxmax);
				apts[3].Y = baseChartUtils.AdjustToLimits(apts[3].Y, pymin, pymax);

				apts[0].X += dx;
				apts[0].Y += dy;
				apts[1].X = apts[0].X - dxser;
				apts[1].Y = apts[0].Y - dyser;

				apts[3].X += dx;
				apts[3].Y += dy;
				apts[2].X = apts[3].X - dxser;
				apts[2].Y = apts[3].Y - dyser;

				CFGraphics.FillPolygon(g, brush, apts);
				if (pen != null)
					CFGraphics.DrawPolygon(g, pen, apts);
			}
		}
		// END AreaPlot class
	}
}
