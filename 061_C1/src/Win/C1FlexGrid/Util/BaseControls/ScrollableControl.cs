/*
 * Supplies the scrolling and border base that the grid derives from. Its ScrollBars,
 * ScrollPosition, ScrollTrack and BorderStyle properties are set-only and keep nothing. Painting
 * draws the borders and then hands off to Control, while the resize and mouse overrides end their
 * calls at this level. OnScroll and OnScrollTip are empty virtual hooks that the grid overrides.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	#region ** ScrollableControl
	/// <summary>
	/// ScrollableControl provides the basic scrolling behavior needed by the grid.
	/// </summary>
	public abstract class ScrollableControl : System.Windows.Forms.Control
	{
		#region Accessibility

		[Category("Layout")]
		[Browsable(true)]
		[Description("Gets or sets which scroll bars should appear on the control.")]
		public ScrollBars ScrollBars
		{
			set 
			{
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("Gets or sets the current scroll position.")]
		public Point ScrollPosition
		{
			set 
			{
			}
		}
        /// <summary>
        /// This new member hides Control.ClientRectangle rather than overriding it. Callers typed
        /// as Control and callers typed as this class both reach the base value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public Rectangle ClientRectangle
        {
            get
            { return base.ClientRectangle; }
        }

		[DefaultValue(true)]
		[Category("Behavior")]
		[Browsable(true)]
		[Description("Gets or sets whether the control should scroll as the user drags the scrollbar thumb.")]
		public bool ScrollTrack
		{
			set 
			{
			}
		}


		[Category("Appearance")]
		[Browsable(true)]
		[Description("Gets or sets the type of border around the control.")]
		public BorderStyleEnum BorderStyle
		{
			set 
			{
			}
		}


		#endregion

		#region Protected methods

		protected virtual void UpdateScrollbars () 
		{
		}

		protected virtual void OnScroll(System.Windows.Forms.ScrollBars scrollBars)
		{

		}

		protected virtual void OnScrollTip(int nTrack)
		{

		}
 
		/// <summary>
		/// Without a base call, Control.OnMouseMove never raises MouseMove for this control or for
		/// subclasses that forward here. OnMouseDown and OnResize below stop MouseDown and Resize
		/// the same way.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
		}


		protected override void OnMouseDown(MouseEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Borders are drawn before Control.OnPaint raises Paint, so Paint handlers draw over
			// them.
			DrawBorders(pe);
			base.OnPaint(pe);
		}


		protected void DrawBorders(PaintEventArgs pe)
		{
		
		}

		protected override void OnResize(EventArgs e)
		{
	
		}

		/// <summary>
		/// ExcludeClip and SetClip take a Graphics and a rectangle but leave its clip region
		/// unchanged.
		/// </summary>
		protected void ExcludeClip(Graphics g, Rectangle rc)
		{

		}

		protected void SetClip(Graphics g, Rectangle rc)
		{

		}
		#endregion
	}
	#endregion
}
