namespace C1.Util.Styles.Borders
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using C1.Util.Styles;
	using Margins = C1.Win.C1ChartBase.Margins;

	/// <summary>
	/// The base class for simple borders to added to a style.
	/// Adding a border to a style will cause it to be drawn
	/// after the style.
	/// </summary>
	public class Border
	{
		// insets on each side, the brush that fills them, and the style the border stands for
		internal Margins m_Insets = new Margins(0, 0, 0, 0);
		protected internal Brush m_Brush;
		protected internal Color m_Color = Color.Empty;
		protected internal BorderStyleEnum m_BorderStyle = BorderStyleEnum.Solid;
		// a beveled border keeps its zero sides at zero when the thickness changes
		protected internal bool m_beveled;

		/// <summary>
		/// Returns an empty Border object.
		/// </summary>
		public Border()
		{
			m_BorderStyle = BorderStyleEnum.None;
		}

		/// <summary>
		/// Returns a Border object for the passed parameters.
		/// </summary>
		public Border(Brush br, int thick) : this(br, thick, thick, thick, thick)
		{
		}

		/// <summary>
		/// Returns a Border object for the passed parameters.
		/// </summary>
		public Border(BorderStyleEnum borderStyle, Brush br, int thick) : this(br, thick)
		{
			m_BorderStyle = borderStyle;
		}

		/// <summary>
		/// The parameter order is top, left, bottom, right, not the clockwise order top, right,
		/// bottom, left.
		/// </summary>
		public Border(Brush br, int top, int left, int bottom, int right)
		{
			m_Brush = br;
			if (br is SolidBrush)
				m_Color = ((SolidBrush)br).Color;
			m_Insets = new Margins(left, right, top, bottom);
		}
		
		/// <summary>
		/// The same as the Brush overloads, but takes a Color.
		/// </summary>
		public Border(Color clr, int thick) : this(new SolidBrush(clr), thick)
		{
		}

		/// <summary>
		/// Takes a style, a color and one thickness for all sides.
		/// </summary>
		public Border(BorderStyleEnum borderStyle, Color clr, int thick) : this(clr, thick)
		{
			m_BorderStyle = borderStyle;
		}

		/// <summary>
		/// The order is again top, left, bottom, right.
		/// </summary>
		public Border(Color clr, int top, int left, int bottom, int right) : this(new SolidBrush(clr), top, left, bottom, right)
		{
		}

		/// <summary>
		///  Returns the BorderStyleEnum value for this Border.
		/// </summary>
		public BorderStyleEnum BorderStyle
		{
			get { return m_BorderStyle; }
		}

		/// <summary>
		/// Sets the color of the border
		/// </summary>
		public virtual Color Color
		{
			get { return m_Color; }
			set
			{
				m_Color = value;
				m_Brush = new SolidBrush(value);
			}
		}

		/// <summary>
		/// Sets the thickness of the border
		/// </summary>
		public virtual int Thickness
		{
			get { return Math.Max(Math.Max(m_Insets.Left, m_Insets.Right), Math.Max(m_Insets.Top, m_Insets.Bottom)); }
			set
			{
				Margins m = m_Insets;
				m_Insets = m_beveled
					? new Margins(m.Left > 0 ? value : 0, m.Right > 0 ? value : 0, m.Top > 0 ? value : 0, m.Bottom > 0 ? value : 0)
					: new Margins(value, value, value, value);
			}
		}

		/// <summary>
		/// True when the border covers its insets completely.
		/// </summary>
		public virtual bool IsOpaque()
		{
			return true;
		}

		/// <summary>
		/// The space the border takes on each side.
		/// </summary>
		internal virtual Margins GetInsets()
		{
			Margins m = m_Insets;
			return new Margins(m.Left, m.Right, m.Top, m.Bottom);
		}

		/// <summary>
		/// The rectangle left inside the border.
		/// </summary>
		public Rectangle InnerRect(Rectangle r)
		{
			return StyleContext.InnerRect(r, GetInsets());
		}

		protected int intDiv(int num, int dvr)
		{
			return C1.Win.C1ChartBase.baseChartUtils.IntDiv(num, dvr);
		}

		/// <summary>
		/// Disposes resources used by this Border
		/// </summary>
		public virtual void Dispose()
		{
			if (m_Brush != null)
			{
				m_Brush.Dispose();
				m_Brush = null;
			}
		}

		/// <summary>
		/// Draws the border in graphics space, inside the rectangle.
		/// </summary>
		/// <param name="g">The Graphics object used for render.</param>
		/// <param name="clientRect">The rectangle to draw the border in.</param>
		public virtual void Render(Graphics g, Rectangle clientRect)
		{
			int w = clientRect.Width;
			int h = clientRect.Height;
			if (m_Brush == null || m_BorderStyle == BorderStyleEnum.None || w <= 0 || h <= 0)
				return;

			// each inset is clamped to the rectangle so the fills never go past it
			Margins m = GetInsets();
			int l = Math.Min(m.Left, w), r = Math.Min(m.Right, w), t = Math.Min(m.Top, h), b = Math.Min(m.Bottom, h);
			if (l > 0)
				g.FillRectangle(m_Brush, clientRect.X, clientRect.Y, l, h);
			if (t > 0)
				g.FillRectangle(m_Brush, clientRect.X, clientRect.Y, w, t);
			if (r > 0)
				g.FillRectangle(m_Brush, clientRect.Right - r, clientRect.Y, r, h);
			if (b > 0)
				g.FillRectangle(m_Brush, clientRect.X, clientRect.Bottom - b, w, b);
		}
	}


	#region <<Border Template Classes>>
	/// <summary>Empty border, of a specified width. Defaults to 1 pixel width/height,
	/// otherwise it can be sized in each direction independently.</summary>
	public class BorderEmpty : Border
	{
		/// <summary>
		/// Takes one thickness for all sides.
		/// </summary>
		public BorderEmpty(int thick) : this(thick, thick, thick, thick)
		{
		}

		/// <summary>
		/// The order is top, left, bottom, right.
		/// </summary>
		public BorderEmpty(int top, int left, int bottom, int right)
		{
			m_Insets = new Margins(left, right, top, bottom);
			m_BorderStyle = BorderStyleEnum.Empty;
		}

		/// <summary>
		/// The color is kept for a later change of style; nothing is drawn.
		/// </summary>
		public BorderEmpty(Color clr, int thick) : this(thick)
		{
			m_Color = clr;
		}

		/// <summary>
		/// The color is only remembered, since an empty border draws nothing.
		/// </summary>
		public override Color Color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public override bool IsOpaque()
		{
			return false;
		}

		public override void Render(Graphics g, Rectangle r)
		{
		}
	}

	/// <summary>
	/// Two borders drawn one inside the other: the outer one at the rectangle, the inner one
	/// in the space the outer one leaves.
	/// </summary>
	public class BorderCompound : Border
	{
		protected internal Border m_Outer;
		protected internal Border m_Inner;

		internal BorderCompound()
		{
		}

		/// <summary>
		/// Takes the inner border first, then the outer one.
		/// </summary>
		public BorderCompound(Border inner, Border outer)
		{
			m_Inner = inner;
			m_Outer = outer;
		}

		/// <summary>
		/// Sets the colors of both members.
		/// </summary>
		public override Color Color
		{
			get { return m_Color; }
			set
			{
				m_Color = value;
				if (m_Outer != null)
					m_Outer.Color = value;
				if (m_Inner != null)
					m_Inner.Color = value;
			}
		}

		/// <summary>
		/// Sets the thickness of both members. An Empty member border takes it too.
		/// </summary>
		public override int Thickness
		{
			get
			{
				return (m_Outer != null ? m_Outer.Thickness : 0) + (m_Inner != null ? m_Inner.Thickness : 0);
			}
			set
			{
				foreach (Border b in new Border[] { m_Outer, m_Inner })
				{
					if (b != null)
					{
						b.m_beveled |= m_beveled;
						b.Thickness = value;
					}
				}
			}
		}

		public override bool IsOpaque()
		{
			return (m_Outer == null || m_Outer.IsOpaque()) && (m_Inner == null || m_Inner.IsOpaque());
		}

		/// <summary>
		/// The total inset is the sum of the outer and inner insets.
		/// </summary>
		internal override Margins GetInsets()
		{
			Margins mo = m_Outer != null ? m_Outer.GetInsets() : new Margins(0, 0, 0, 0);
			Margins mi = m_Inner != null ? m_Inner.GetInsets() : new Margins(0, 0, 0, 0);
			return new Margins(mo.Left + mi.Left, mo.Right + mi.Right, mo.Top + mi.Top, mo.Bottom + mi.Bottom);
		}

		/// <summary>
		/// Gives the lighter and the darker shade of a color; an empty color gives the system's
		/// 3D colors.
		/// </summary>
		public void getLightAndDark( Color c,
			out Color l, out Color d )
		{
			if (c.IsEmpty)
			{
				l = SystemColors.ControlLightLight;
				d = SystemColors.ControlDark;
			}
			else
			{
				l = ControlPaint.Light(c);
				d = ControlPaint.Dark(c);
			}
		}

		public override void Dispose()
		{
			if (m_Outer != null)
				m_Outer.Dispose();
			if (m_Inner != null)
				m_Inner.Dispose();
		}

		/// <summary>
		/// A new outer border wraps the existing one, so the most recently added border ends up
		/// outermost.
		/// </summary>
		public virtual void AddOuter(Border o)
		{
			m_Outer = m_Outer == null ? o : new BorderCompound(m_Outer, o);
		}

		public virtual void AddInner(Border o)
		{
			m_Inner = m_Inner == null ? o : new BorderCompound(o, m_Inner);
		}

		public override void Render(Graphics g, Rectangle r)
		{
			if (m_Outer != null)
			{
				m_Outer.Render(g, r);
				r = m_Outer.InnerRect(r);
			}
			if (m_Inner != null)
				m_Inner.Render(g, r);
		}
	}



	/// <summary>
	/// This class spans the Raised + Inset Border argument space
	/// with sys gray colors det. by the system.
	/// </summary>
	public class BorderSys3D : BorderCompound
	{
		// true for the raised look: light top and left, dark bottom and right
		private bool m_raised;

		internal BorderSys3D(bool raised, Color c, int thick, BorderStyleEnum style)
		{
			m_raised = raised;
			m_beveled = true;
			m_Outer = new Border(Color.Empty, 1, 1, 0, 0);
			m_Inner = new Border(Color.Empty, 0, 0, 1, 1);
			Color = c;
			Thickness = thick;
			m_BorderStyle = style;
		}

		/// <summary>
		/// Sets the color of the Border rendered
		/// </summary>
		public override Color Color
		{
			get { return m_Color; }
			set
			{
				Color lc, dc;
				getLightAndDark(value, out lc, out dc);
				m_Outer.Color = m_raised ? lc : dc;
				m_Inner.Color = m_raised ? dc : lc;
				m_Color = value;
			}
		}

		/// <summary>
		/// Each side keeps its place; only its width changes.
		/// </summary>
		public override int Thickness
		{
			get { return m_Outer.Thickness; }
			set { base.Thickness = value; }
		}
	}


	/// <summary>
	/// A raised border using system gray colors, through BorderSys3D.
	/// </summary>
	public class BorderRaised : BorderSys3D
	{
		/// <summary>
		/// Default color and thickness.
		/// </summary>
		public BorderRaised() : this(Color.Empty, 1)
		{
		}

		/// <summary>
		/// Takes a color basis and a thickness.
		/// </summary>
		public BorderRaised(Color c, int thick) : base(true, c, thick, BorderStyleEnum.Raised)
		{
		}
	}

	/// <summary>
	/// An inset border using system gray colors, through BorderSys3D.
	/// </summary>
	public class BorderInset : BorderSys3D
	{
		/// <summary>
		/// Default color and thickness.
		/// </summary>
		public BorderInset() : this(Color.Empty, 1)
		{
		}

		/// <summary>
		/// Takes a color basis and a thickness.
		/// </summary>
		public BorderInset(Color c, int thick) : base(false, c, thick, BorderStyleEnum.Inset)
		{
		}
	}


	/// <summary>
	/// This class spans the Raised + Inset Bevel Border argument space.
	/// An outer border of DarkGray is always outer compound'ed with these.
	/// </summary>
	public class BorderRaisedBevel : BorderCompound
	{
		public BorderRaisedBevel() : this(Color.Empty, 1)
		{
		}

		public BorderRaisedBevel(Color c, int thickness)
		{
			Color lc, dc;
			getLightAndDark(c, out lc, out dc);
			m_Color = c;
			m_beveled = true;
			m_Outer = new Border(dc, 0, 1, 0, 1);
			m_Inner = new Border(lc, 1, 0, 1, 0);
			Thickness = thickness;
			m_BorderStyle = BorderStyleEnum.RaisedBevel;
		}

		/// <summary>
		/// Sets the color of this border
		/// </summary>
		public override Color Color
		{
			get { return m_Color; }
			set
			{
				Color lc, dc;
				getLightAndDark(value, out lc, out dc);
				m_Outer.Color = dc;
				m_Inner.Color = lc;
				m_Color = value;
			}
		}
	}
	#endregion
}
