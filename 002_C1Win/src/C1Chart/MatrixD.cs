using System;
using System.Drawing;

namespace C1.Win.C1Chart
{
	/// <summary>
	/// A rectangle in data coordinates.
	/// </summary>
	internal struct RectangleD
	{
		public double X, Y, Width, Height;

		public static readonly RectangleD Empty = new RectangleD(0, 0, 0, 0);

		public RectangleD(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public double Left { get { return X; } }
		public double Top { get { return Y; } }
		public double Right { get { return X + Width; } }
		public double Bottom { get { return Y + Height; } }

		public bool IsEmpty
		{
			get { return Width == 0 && Height == 0; }
		}

		public RectangleF ToRectangleF()
		{
			return new RectangleF((float)X, (float)Y, (float)Width, (float)Height);
		}
	}

	/// <summary>
	/// The affine map from data coordinates to pixels, in doubles: x' = m11*x + m21*y + dx,
	/// y' = m12*x + m22*y + dy.
	/// </summary>
	internal class MatrixD : IDisposable
	{
		private double m11, m12, m21, m22, dx, dy;

		public MatrixD(double m11, double m12, double m21, double m22, double dx, double dy)
		{
			this.m11 = m11;
			this.m12 = m12;
			this.m21 = m21;
			this.m22 = m22;
			this.dx = dx;
			this.dy = dy;
		}

		public PointD TransformDPoint(PointD p)
		{
			return new PointD(m11 * p.X + m21 * p.Y + dx, m12 * p.X + m22 * p.Y + dy);
		}

		public PointF TransformDPointToFPoint(PointD p)
		{
			PointD t = TransformDPoint(p);
			return new PointF(C1ChartDataConverter._toFloat(t.X, true, false), C1ChartDataConverter._toFloat(t.Y, true, false));
		}

		public PointF[] TransformDPointsToFPoints(PointD[] pts)
		{
			PointF[] res = new PointF[pts.Length];
			for (int i = 0; i < pts.Length; i++)
				res[i] = TransformDPointToFPoint(pts[i]);
			return res;
		}

		/// <summary>
		/// The pixel rectangle that the data rectangle maps onto, with positive width and height.
		/// </summary>
		public RectangleD TransformRectangleD(RectangleD r)
		{
			PointD a = TransformDPoint(new PointD(r.Left, r.Top));
			PointD b = TransformDPoint(new PointD(r.Right, r.Bottom));
			return new RectangleD(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Abs(b.X - a.X), Math.Abs(b.Y - a.Y));
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Angles in radians.
	/// </summary>
	internal class MathConsts
	{
		internal const double PI2 = 2 * Math.PI;
	}
}
