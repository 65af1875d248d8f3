/*
 * Wraps a GDI+ Pen together with its own width, dash style, target bitmap and clip rectangle,
 * which drive custom pixel-by-pixel dashed drawing. The inner Pen is built from the color only, so
 * Width here is tracked separately from the inner pen's width.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1ChartBase
{
	internal class CFPen : IDisposable
	{
		private float m_w = 1f;
		private DashStyle m_ds;
		private Pen m_pen;
		private Bitmap m_bm;
		private Rectangle m_clipRect = Rectangle.Empty;

		/// <summary>
		/// Gets or sets the dotted image for drawing dashed line patterns.
		/// </summary>
		internal Bitmap Bitmap
		{
			get { return m_bm; }
			set { m_bm = value; }
		}

		internal Pen Pen
		{
			get { return m_pen; }
		}

		public CFPen(Color clr)
		{
			m_pen = new Pen(clr);
		}

		public CFPen(Color clr, float w)
		{
			m_pen = new Pen(clr);
			m_w = w;
		}

		public DashStyle DashStyle
		{
			get { return m_ds; }
			set { m_ds = value; }
		}

		public float Width
		{
			get { return m_w; }
			set { m_w = value; }
		}

		public Color Color
		{
			get { return m_pen.Color; }
			set { m_pen.Color = value; }
		}

		public Rectangle ClipRect
		{
			get { return m_clipRect; }
			set { m_clipRect = value; }
		}

		/// <summary>
		/// Only the inner pen is released. The Bitmap is left to whoever assigned it.
		/// </summary>
		public void Dispose()
		{
			if (m_pen != null)
			{
				m_pen.Dispose();
				m_pen = null;
			}
		}

		/// <summary>
		/// This lets a CFPen be passed where a Pen is expected; the result is the inner pen, which
		/// is null after Dispose.
		/// </summary>
		public static implicit operator Pen(CFPen pen)
		{
			return pen.Pen;
		}
	}
}
