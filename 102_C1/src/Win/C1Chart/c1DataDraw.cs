/*
 * Holds the plot area and chart group that a data renderer draws for, and reads outline, inversion
 * and axis settings from them. It builds data-to-pixel matrices, swapping the axes when the chart
 * is inverted. DrawAlarmZones maps the plot area's alarm zones through such a matrix and paints
 * them. calculatePixelLimits turns axis bounds into the pixel limits and reversal flags that the
 * 3D line drawing reads. LogTransform and LogPrepare rewrite points in place for logarithmic axes.
 */
using System;
using System.Drawing;
using C1.Win.C1ChartBase;

namespace C1.Win.C1Chart
{
	#region Data Draw classes

	internal partial class c1DataDraw
	{
		internal ChartPlot m_plotarea;
		internal ChartGroup m_group;

		internal c1DataDraw(ChartPlot plotarea, ChartGroup group)
		{
			m_plotarea = plotarea;
			m_group = group;
		}

		internal ChartArea _chartarea
		{
			get { return m_plotarea._chartarea; }
		}

		internal C1Chart _chart
		{
			get { return m_plotarea._chart; }
		}

		internal bool _outline
		{
			get
			{
				return m_group.m_outline;
			}
		}

		internal Color _outlineColor
		{
			get
			{
				return m_plotarea.Style.ForeColor;
			}
		}

		internal bool _inverted
		{
			get
			{
				return _chartarea.Inverted;
			}
		}

		public virtual void DrawData(System.Drawing.Graphics g, Rectangle r)
		{
		}

		internal int intDiv(int num, int dvr)
		{
			return baseChartUtils.IntDiv(num, dvr);
		}

		internal int half(int num)
		{
			return baseChartUtils.Half(num);
		}

		internal int asInt(float fval)
		{
			return baseChartUtils.AsInt(fval);
		}

		internal int asInt(double fval)
		{
			return baseChartUtils.AsInt(fval);
		}

		internal RectangleF asRectF(System.Drawing.Rectangle r)
		{
			return new RectangleF(r.X,r.Y,r.Width,r.Height);
		}

		internal PointF asPointF(System.Drawing.Point p)
		{
			return new PointF(p.X,p.Y);
		}

		/// <summary>
		/// Builds the transform from axis scales and translations. The inverted form puts the
		/// scales off the diagonal and exchanges the translations.
		/// </summary>
		internal Matrix getNewMatrix(double axScaling, double ayScaling, double axTranslation, double ayTranslation, bool isInverted)
		{
			Matrix retVal = null;
			if (isInverted)
				retVal = new Matrix(0, (float)axScaling, (float)ayScaling, 0, (float)ayTranslation, (float)axTranslation);
			else
				retVal = new Matrix((float)axScaling, 0, 0, (float)ayScaling, (float)axTranslation, (float)ayTranslation);
			return retVal;
		}
    
		internal Matrix getNewMatrix(double axScaling, double ayScaling, double axTranslation, double ayTranslation)
		{
			return this.getNewMatrix(axScaling, ayScaling, axTranslation, ayTranslation, _inverted);
		}
    
		internal MatrixD getNewMatrixD(double axScaling, double ayScaling, double axTranslation, double ayTranslation, bool isInverted)
		{
			MatrixD retVal = null;
			if (isInverted)
				retVal = new MatrixD(0, axScaling, ayScaling, 0, ayTranslation, axTranslation);
			else
				retVal = new MatrixD(axScaling, 0, 0, ayScaling, axTranslation, ayTranslation);
			return retVal;
		}

		/// <summary>
		/// A group that is not plotted in 3D, drawn in a 3D view with a nonzero drawing order, has
		/// its translations shifted by the view deltas, swapped when inverted. For example, DeltaX
		/// 8 and DeltaY -5 on an inverted chart add -5 to the X translation and 8 to the Y
		/// translation.
		/// </summary>
		internal MatrixD getNewMatrixD(double axScaling, double ayScaling, double axTranslation, double ayTranslation)
		{
			if (!this.m_group.Is3DPlot
				&& this.m_plotarea.m_view3d.Is3D
				&& this._chart.ChartGroups.ChartGroupsCollection._getDrawingOrder(this.m_group) != 0)
			{
				float deltaX = this.m_plotarea.m_view3d.DeltaX;
				float deltaY = this.m_plotarea.m_view3d.DeltaY;
				if (_inverted)
				{
					deltaX = deltaY;
					deltaY = this.m_plotarea.m_view3d.DeltaX;
				}

				return getNewMatrixD(axScaling, ayScaling, axTranslation + deltaX, ayTranslation + deltaY, _inverted);
			}

			return getNewMatrixD(axScaling, ayScaling, axTranslation, ayTranslation, _inverted);
		}

		/// <summary>
		/// Runs only for a Cartesian X axis, pairs it with Y or Y2 by the group's drawing order,
		/// and stops if any axis bound is NaN or infinite.
		/// </summary>
		public virtual void  DrawAlarmZones(System.Drawing.Graphics g, Rectangle r)
		{
			ChartAxis ax = _chartarea.AxisX;
			if (ax._isCartesian)
			{
				AlarmZonesCollection zones = this.m_plotarea.AlarmZones;
				int count = zones.Count;
				if (count > 0)
				{
					ChartAxis ay;
					if(m_group.DrawingOrder == 0)
						ay = _chartarea.AxisY;
					else
						ay = _chartarea.AxisY2;

					if(double.IsNaN(ax.Min) || double.IsNaN(ax.Max) || 
						double.IsNaN(ay.Min) || double.IsNaN(ay.Max) ||
						double.IsInfinity(ax.Min) || double.IsInfinity(ax.Max) || 
						double.IsInfinity(ay.Min) || double.IsInfinity(ay.Max))
						return;
					
					MatrixD m = this.getNewMatrixD(ax.Scaling, ay.Scaling, ax.Translation, ay.Translation);
					Region reg = g.Clip;
					// Clips drawing to the plot rectangle grown by one pixel, plus one more pixel
					// on each side without a visible axis.
					System.Drawing.Rectangle rgn = _chartarea.adjustedRect(m_plotarea._rect);
					rgn.Inflate(1,1);

					if(!hasAxis(CompassEnum.South))
						rgn.Height += 1;
					if(!hasAxis(CompassEnum.North))
					{
						rgn.Y -= 1;
						rgn.Height += 1;
					}
					if(!hasAxis(CompassEnum.East))
						rgn.Width += 1;
					if(!hasAxis(CompassEnum.West))
					{
						rgn.X -= 1;
						rgn.Width += 1;
					}

					g.Clip = new Region(rgn);

					// draw in reverse order
					for(int i=count-1; i>=0; i--)
					{
						AlarmZone alarmzone = zones[i];
						if (alarmzone.Visible)
						{
							Brush br = alarmzone._getBrush();
							Pen p = alarmzone._getPen();
							double temp = 0;

							if (br != null && p != null)
							{
								// a. get referenced rectangle
								RectangleD rd = alarmzone._extents;
                    
								// Extents hold two X edges in X and Width. Both zero means the
								// full axis range, edges given high-first are swapped, and their
								// difference becomes the width; edges 8 and 3 become X 3, Width 5.
								// Y is handled the same way.
								if (rd.Left==0 && rd.Width==0)
								{
									rd.X = ax.Min;
									rd.Width = ax.Max;
								}
								else if (rd.Left>rd.Width)	// make sure Left & Top are smaller values
								{
									temp = rd.Width;
									rd.Width = rd.X;
									rd.X = temp;
								}
								// now make Width & Height deltas
								rd.Width = rd.Width-rd.X;

								if (rd.Top==0 && rd.Height==0)
								{
									rd.Y = ay.Min;
									rd.Height = ay.Max;
								}
								else if (rd.Top>rd.Height)	// make sure Left & Top are smaller values
								{
									temp = rd.Height;
									rd.Height = rd.Y;
									rd.Y = temp;
								}
								// now make Width & Height deltas
								rd.Height = rd.Height-rd.Y;

								// adjust trims the zone to the axis ranges; a zone wholly outside
								// comes back empty and is skipped.
								rd = adjust(rd, ax, ay);

								if (!rd.IsEmpty)
								{
									// b. transform it 
									if (ax.IsLogarithmic)
									{
										rd.Width = Math.Log10(rd.Right);
										rd.X = Math.Log10(rd.X);
										rd.Width -= rd.X;
									}
									if (ay.IsLogarithmic)
									{
										rd.Height = Math.Log10(rd.Bottom);
										rd.Y = Math.Log10(rd.Y);
										rd.Height -= rd.Y;
									}
									rd = m.TransformRectangleD(rd);

									// c. add 3D shift
									if (this.m_plotarea.Is3DPlot)
									{
										View3D vt = this.m_plotarea.m_view3d;
										int deltaX = asInt(vt.DeltaX);
										int deltaY = asInt(vt.DeltaY);
										rd.X += deltaX;
										rd.Y += deltaY;
									}

									// d. draw
									CFGraphics.FillRectangle(g, br, (float)rd.X, (float)rd.Y, (float)rd.Width, (float)rd.Height);
									CFGraphics.DrawRectangle(g, p, (float)rd.X, (float)rd.Y, (float)rd.Width, (float)rd.Height);
								}
							}
							// The brush and pen are disposed after each visible zone, whether or
							// not it was drawn.
							if (br != null)
								br.Dispose();
							if (p != null)
								p.Dispose();
						}
					}
					if (m != null)
						m.Dispose();
					g.ResetClip();
				}
			}
		}

		private bool hasAxis(CompassEnum cmp)
		{
			if ((this._chartarea.AxisX.Visible && (this._chartarea.AxisX.Compass==cmp)) ||
				(this._chartarea.AxisY.Visible && (this._chartarea.AxisY.Compass==cmp)) ||
				(this._chartarea.AxisY2.Visible && (this._chartarea.AxisY2.Compass==cmp)))
				return true;

			return false;
		}
    
		// method to make sure that the alarm zone does not "hang" outside axes
		private RectangleD adjust(RectangleD rd, ChartAxis ax, ChartAxis ay)
		{
			// Trims each edge to its axis. A zone beyond any single limit sets ok to false and
			// yields an empty rectangle. On an X axis of 0..10, a zone from -2 to 3 becomes 0 to
			// 3.
			bool ok = true;
			if (rd.Left < ax.Min)
			{
				if (rd.Right < ax.Min)
					ok = false;
				else
				{
					rd.Width -= ax.Min - rd.X;
					rd.X = ax.Min;
				}
			}
			if (rd.Right > ax.Max)
			{
				if (rd.Left > ax.Max)
					ok = false;
				else
					rd.Width -= (rd.Right - ax.Max);
			}
			if (rd.Top < ay.Min)
			{
				if (rd.Bottom < ay.Min)
					ok = false;
				else
				{
					rd.Height -= (ay.Min - rd.Top);
					rd.Y = ay.Min;
				}
			}
			if (rd.Bottom > ay.Max)
			{
				if (rd.Top > ay.Max)
					ok = false;
				else
				{
					rd.Height -= rd.Bottom - ay.Max;
				}
			}
			if (ok)
				return rd;
			else
				return new RectangleD(0,0,0,0);
		}

		/// <summary>
		/// Replaces X and/or Y in place with their log10. Holes and values at or below zero become
		/// the hole value. Returns the same array.
		/// </summary>
		protected PointD[] LogTransform(PointD[] pts, double hole, bool xlog, bool ylog)
		{
			if (pts != null)
			{
				for (int i=0; i<pts.Length; i++)
				{
					if (xlog)
					{
						if (!m_group.ChartData.IsHole(pts[i].X) && pts[i].X > 0)
							pts[i].X = Math.Log10(pts[i].X);
						else
							pts[i].X = hole;
					}
					if (ylog)
					{
						if (!m_group.ChartData.IsHole(pts[i].Y) && pts[i].Y > 0)
							pts[i].Y = Math.Log10(pts[i].Y);
						else
							pts[i].Y = hole;
					}
				}
			}
			return pts;
		}

		/// <summary>
		/// Only turns non-hole values at or below zero into the hole value; other values are left
		/// unlogged.
		/// </summary>
		protected PointD[] LogPrepare(PointD[] pts, double hole, bool xlog, bool ylog)
		{
			if (pts != null)
			{
				for (int i=0; i<pts.Length; i++)
				{
					if (xlog && !m_group.ChartData.IsHole(pts[i].X) && pts[i].X <= 0)
						pts[i].X = hole;
					if (ylog && !m_group.ChartData.IsHole(pts[i].Y) && pts[i].Y <= 0)
						pts[i].Y = hole;
				}
			}
			return pts;
		}

		/// <summary>
		/// Non-inverted, returns true for dx &gt; 0 on a normal X axis or dx &lt; 0 on a reversed
		/// one; inverted charts test dy with the opposite sign.
		/// </summary>
		protected bool isReverseDrawing(float dx, float dy)
		{
			bool xrev = _chartarea.AxisX.Reversed;
			bool inverted = _chartarea.Inverted;
			if (inverted)
			{
				if (dy < 0 && !xrev || dy > 0 && xrev)
					return true;
			}
			else
			{
				if (dx > 0 && !xrev || dx < 0 && xrev)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Pixel limits and reversal flags are set by calculatePixelLimits. middlebaseline and bp
		/// are read by the 3D line drawing for the baseline face.
		/// </summary>
		protected float pxmin, pxmax, pymin, pymax;
		protected bool middlebaseline;
		protected bool xrev = true;
		protected bool yrev = true;
		protected PointF bp = PointF.Empty;

		/// <summary>
		/// Maps the minimum and maximum corners to pixels. xrev is true when the X minimum lands
		/// right of the maximum; yrev is true when the Y minimum gets the smaller pixel Y. If ymin
		/// maps to pixel 300 and ymax to 20, yrev is false, pymin is 20 and pymax is 300.
		/// </summary>
		protected void calculatePixelLimits(double xmin, double ymin, double xmax, double ymax, MatrixD mat)
		{
			PointD a1 = new PointD(xmin, ymin);
			PointF p1 = mat.TransformDPointToFPoint(a1);
			PointD a2 = new PointD(xmax, ymax);
			PointF p2 = mat.TransformDPointToFPoint(a2);
			xrev = (p1.X > p2.X);
			yrev = (p1.Y < p2.Y);
			pxmin = Math.Min(p1.X, p2.X);
			pxmax = Math.Max(p1.X, p2.X);
			pymin = Math.Min(p1.Y, p2.Y);
			pymax = Math.Max(p1.Y, p2.Y);
		}
	}
	#endregion
}
