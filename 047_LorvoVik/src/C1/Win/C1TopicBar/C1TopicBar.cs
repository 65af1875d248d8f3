using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using C1.Win.C1TopicBar.Util;

#nullable disable

namespace C1.Win.C1TopicBar
{
	/// <summary>
	/// Delegate creation for handling control events such as LinkClick.
	/// </summary>
	public delegate void C1TopicBarClickEventHandler(object sender, C1TopicBarClickEventArgs e);

	/// <summary>
	/// Delegate creation for handling control events such as PageExpanded, PageCollapsed.
	/// </summary>
	public delegate void C1TopicBarPageEventHandler(object sender, C1TopicBarPageEventArgs e);

	/// <summary>
	/// Specifies whether animation is on or off, or is using the current system setting.
	/// </summary>
	public enum C1AnimationEnum
	{
		/// <summary>
		/// Determines whether to use animation support by using the system's current
		/// animation setting.
		/// </summary>
		System,

		/// <summary>
		/// Turns animation support off.
		/// </summary>
		Off,

		/// <summary>
		/// Turns animation support on.
		/// </summary>
		On
	}

	/// <summary>
	/// Specifies the interactive accordion control.
	/// </summary>
	public class C1TopicBar : ScrollableControl
	{
		/// <summary>
		/// Occurs when an <see cref="C1TopicLink"/> is clicked.
		/// </summary>
		public event C1TopicBarClickEventHandler LinkClick;

		/// <summary>
		/// Occurs when an <see cref="C1TopicPage"/> is expanded.
		/// </summary>
		public event C1TopicBarPageEventHandler PageExpanded;

		/// <summary>
		/// Occurs when an <see cref="C1TopicPage"/> is collapsed.
		/// </summary>
		public event C1TopicBarPageEventHandler PageCollapsed;

		#region Fields

		/// <summary>
		/// Windows sends this message when the visual style changes; the cached theme data is then
		/// closed so it is reopened with the new style.
		/// </summary>
		private const int WM_THEMECHANGED = 0x031A;
		/// <summary>
		/// SystemParametersInfo action code that reads whether menu animation is on.
		/// </summary>
		private const int SPI_GETMENUANIMATION = 0x1002;

		private HorizontalAlignment _align;
		private bool _useSystemFontBackground;
		private bool _themed;

		private ImageList _imageList;
		private int _padding;
		private int _pagePadding;
		private int _pageOffset;
		private C1TopicPageCollection _pages;
		private bool _showToolTips;

		private Thread _animeThread;
		/// <summary>
		/// These are static because the animation thread runs a static method; only one bar can
		/// animate at a time, and starting a second one redirects the thread's target.
		/// </summary>
		private static C1TopicBar _animeBar;
		private static Rectangle _animeRec;
		private Boolean _isAnimating;

		private ToolTip _toolTip;
		private C1TopicBarXpTheme _theme;

		private StringFormat _titleStringFormat;
		private C1AnimationEnum _animation;

		#endregion

		#region Constructor/Destructor

		/// <summary>
		/// Create an instance of the <see cref="C1TopicBar"/> control.
		/// </summary>
        public C1TopicBar()
		{
			_toolTip = new ToolTip();
			_toolTip.Active = false;
			_themed = true;
			// The padding starts at 10 while the attribute reports 15, so the designer treats 10
			// as a changed value and writes it out.
			_padding = 10;
			_pageOffset = 15;
			_pagePadding = 10;
			_showToolTips = true;
			_useSystemFontBackground = true;


			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.Selectable
				| ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			_theme = new C1TopicBarXpTheme(this);
			AutoScroll = true;

			// The title format is cloned, so the alignment and flags changes below never alter the
			// shared generic default instance.
			_titleStringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
			_titleStringFormat.FormatFlags = 0;

			_animation = C1AnimationEnum.System;
		
		}

		/// <summary>
		/// Create an instance of the <see cref="C1TopicBar"/> control.
		/// </summary>
		/// <param name="imageList">
		/// A <see cref="System.Windows.Forms.ImageList"/> of images.
		/// </param>
		public C1TopicBar(ImageList imageList) : this()
		{
			_imageList = imageList;
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="C1TopicBar" /> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// true to release both managed and unmanaged resources; false
		/// to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && _animeThread != null)
			{
				// The animation thread loops forever and has no exit of its own, so it is aborted
				// here to stop it from invalidating a disposed control.
				_animeThread.Abort();
			}
			if(_toolTip != null)
			{
				// The delay is reset before RemoveAll so that no pending tooltip appears while it
				// is being torn down.
				_toolTip.AutomaticDelay = 0;
				_toolTip.RemoveAll();
				_toolTip.Dispose();
				_toolTip = null;
			}
			if(_theme != null)
			{
				((IDisposable)_theme).Dispose();
				_theme = null;
			}

			base.Dispose (disposing);
		}

		#endregion

		#region Properties

		/// <summary>
		/// The size of a new bar. A bar of no size that gets a scroll range breaks Mono's
		/// scroll bar layout, so it starts with one.
		/// </summary>
		protected override Size DefaultSize
		{
			get { return new Size(200, 300); }
		}

		/// <summary>
		/// Gets or sets the alignment of the text in the title.
		/// </summary>
		/// <remarks>
		/// The <see cref="Align"/> property determines the 
		/// alignment of the text.
		/// </remarks>
		/// <example>
		/// This sample demonstrates how to set the text alignment 
		/// property to center, in the constructor.
		/// <code>
		/// this.tbDocumentView.Align = HorizontalAlignment.Center;
		/// </code>
		/// </example>
		/// <seealso cref="System.Windows.Forms.HorizontalAlignment"/>
		[DefaultValue(HorizontalAlignment.Left)]
		public HorizontalAlignment Align
		{
			get
			{
				return _align;
			}
			set
			{
				if(_align != value)
				{
					_align = value;
					RefreshStringFlags();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Specifies whether animation is on or off, or is using the current system animation setting.
		/// </summary>
		/// <remarks>
		/// By default, this property is set to the current system animation setting. You can
		/// override this setting by setting this property to <b>On</b> or <b>Off</b>.
		/// </remarks>
		/// <example>
		/// This sample demonstrates how to set the Animation
		/// property to the on state, if the system setting is off, in the constructor.
		/// <code>
		/// if(!c1TopicBar1.IsSystemAnimationOn)
		/// {
		///		c1TopicBar1.Animation = C1AnimationEnum.On;
		/// }
		/// </code>
		/// </example>
		[DefaultValue(C1AnimationEnum.System)]
		public C1AnimationEnum Animation
		{
			get
			{
				return _animation;
			}
			set
			{
				_animation = value;
			}
		}

		/// <summary>
		/// If this setting is <b>true</b>, allows the system's background font to show through the page elements.
		/// If this setting is <b>false</b>, the background font defaults to the custom background color and font.
		/// </summary>
		/// <remarks>
		/// The <see cref="UseSystemFontBackground"/> property controls whether the system's current background color
		/// and font are used.
		/// </remarks>
		[DefaultValue(true)]
		public bool UseSystemFontBackground
		{
			get
			{
				return _useSystemFontBackground;
			}
			set
			{
				if(_useSystemFontBackground != value)
				{
					_useSystemFontBackground = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies changing appearance of the accordion control.
		/// </summary>
		/// <remarks>
		/// When the <see cref="Themed"/> property is set to <b>true</b> (the default state), 
		/// the appearance of the accordion control is changed according to the current system theme. If
		/// this property is set to <b>false</b>, then the appearance never changes.
		/// </remarks>
		/// <example>
		/// This sample demonstrates how to set the themed
		/// property to <b>false</b>, in the constructor.
		/// <code>
		/// this.tbDocumentView.Themed = false;
		/// </code>
		/// </example>
		[DefaultValue(true)]
		public bool Themed
		{
			get
			{
				return _themed;
			}
			set
			{
				if(_themed != value)
				{
					_themed = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies which <b>ImageList</b> to use.
		/// </summary>
		public System.Windows.Forms.ImageList ImageList
		{
			get
			{
				return _imageList;
			}
			set
			{
				if(_imageList != value)
				{
					_imageList = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the padding around the pages of the control.
		/// </summary>
		[DefaultValue(15)]
		public int Padding
		{
			get
			{
				return _padding;
			}
			set
			{
				if(_padding != value)
				{
					_padding = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the padding inside the pages.
		/// </summary>
		[DefaultValue(10)]
		public int PagePadding
		{
			get
			{
				return _pagePadding;
			}
			set
			{
				if(_pagePadding != value)
				{
					_pagePadding = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the vertical offset between pages.
		/// </summary>
		[DefaultValue(15)]
		public int PageOffset
		{
			get
			{
				return _pageOffset;
			}
			set
			{
				if(_pageOffset != value)
				{
					_pageOffset = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets the collection of <see cref="C1TopicPage"/> objects.
		/// </summary>
		/// <value>
		/// A <see cref="C1TopicPageCollection"/> containing the
		/// <see cref="C1TopicPage"/> panels contained by the
		/// <see cref="C1TopicBar"/>.
		/// </value>
		public C1TopicPageCollection Pages
		{
			get
			{
				if(_pages == null)
				{
					_pages = new C1TopicPageCollection(this);
				}
				return _pages;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether ToolTips are shown within
		/// the control. Such as the ToolTip for hyperlinked text.
		/// </summary>
		[DefaultValue(true)]
		public bool ShowToolTips
		{
			get
			{
				return _showToolTips;
			}
			set
			{
				_showToolTips = value;
				// Hover changes also set Active, but OnHoverStateChange enables the tooltip only
				// while ShowToolTips is true.
				_toolTip.Active = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Programmatically collapses all pages.
		/// </summary>
		public void CollapseAll()
		{
			foreach(C1TopicPage topicPage in Pages)
			{
				topicPage.Collapse();
			}
		}

		/// <summary>
		/// Programmatically expands all pages.
		/// </summary>
		public void ExpandAll()
		{
			foreach(C1TopicPage topicPage in Pages)
			{
				topicPage.Expand();
			}
		}

		/// <summary>
		/// Finds a page with the given text. Search is case-sensitive.
		/// </summary>
		/// <returns>The matching <see cref="C1TopicPage"/>, or <b>null</b> if no match exists.</returns>
		public C1TopicPage FindPage(string text)
		{
			foreach(C1TopicPage topicPage in Pages)
			{
				// CompareTo is culture-sensitive and case-sensitive; a page whose Text is null
				// throws here.
				if(topicPage.Text.CompareTo(text) == 0)
				{
					return topicPage;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds a page containing a specified object.
		/// </summary>
		/// <returns>The matching <see cref="C1TopicPage"/>, or <b>null</b> if no match exists.</returns>
		public C1TopicPage FindPageByTag(object value)
		{
			foreach(C1TopicPage topicPage in Pages)
			{
				if(topicPage.Tag != null && topicPage.Tag.Equals(value))
				{
					return topicPage;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Finds a link containing a specified object.
		/// </summary>
		public C1TopicLink FindLinkByTag(object value)
		{
			foreach(C1TopicPage topicPage in Pages)
			{
				C1TopicLink link = topicPage.FindLinkByTag(value);
				if(link != null)
				{
					return link;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds a page with the given text. Search is case-sensitive.
		/// </summary>
		/// <returns>The index of the matching <see cref="C1TopicPage"/>, or -1 if no match exists.</returns>
		public int FindPageIndex(string text)
		{
			foreach(C1TopicPage topicPage in Pages)
			{
				if(topicPage.Text.CompareTo(text) == 0)
				{
					return topicPage.Index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Finds a link in all pages with the given text.
		/// </summary>
		/// <returns>The matching <see cref="C1TopicLink"/>, or <b>null</b> if no match exists.</returns>
		public C1TopicLink FindLink(string text)
		{
			foreach(C1TopicPage topicPage in Pages)
			{
				C1TopicLink link = topicPage.FindLink(text);
				if(link != null)
				{
					return link;
				}
			}
			return null;
		}

		#endregion

		#region Internal Events

		internal virtual void OnPageExpanded(C1TopicBarPageEventArgs e)
		{
			if(PageExpanded != null) 
			{
				PageExpanded(this, e);
			}
		}

		internal virtual void OnPageCollapsed(C1TopicBarPageEventArgs e)
		{
			if(PageCollapsed != null) 
			{
				PageCollapsed(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="LinkClick"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="C1TopicBarClickEventArgs"/> containing event data.
		/// </param>
		protected virtual void OnLinkClick(C1TopicBarClickEventArgs e)
		{
			if(LinkClick != null)
			{
				LinkClick(this, e);
			}
		}

		#endregion

		#region Protected Methods

		#region Theme

		/// <summary>
		/// Called when the system theme changes; closes the current theme data.
		/// </summary>
		protected virtual void OnThemeChanged()
		{
			_theme.Close();
		}

		#endregion

		#endregion

		#region Internal Properties

		internal C1TopicBarXpTheme Theme
		{
			get
			{
				return _theme;
			}
		}

		internal void RaiseLinkClick(C1TopicPage page, C1TopicLink link)
		{
			OnLinkClick(new C1TopicBarClickEventArgs(page, link));
		}

		internal bool WrapText
		{
			get
			{
				return false;
			}
		}

		#region ToolTips

		internal void OnHoverStateChange(bool active)
		{
			// Deactivating first makes the tooltip hide and restart its delay when the hover state
			// turns back on.
			_toolTip.Active = false;
			if(active && ShowToolTips)
			{
				_toolTip.Active = active;
			}
		}

		internal void SetToolTipText(string text)
		{
			_toolTip.SetToolTip(this, text);
		}

		#endregion

		#endregion

		#region Internal Methods

		internal void RefreshBounds()
		{
			foreach(C1TopicPage page in Pages)
			{
				page.RefreshBounds();
			}

			// Width 0 means only vertical scrolling; the height is the total computed below.
			AutoScrollMinSize = new Size(0, GetControlHeight());
		}
			
		internal int GetControlHeight()
		{
			int height;

			// The top and bottom margins each use the larger of PageOffset and Padding. Example:
			// PageOffset 15, Padding 10 gives 30 before any page.
			height = 2*Math.Max(PageOffset, Padding);

			foreach(C1TopicPage page in Pages)
			{
				if(page.PageVisible)
				{
					height += page.GetPageHeight();
				}
				// The gap goes only between pages, so the first page adds no offset. Three visible
				// pages of 100 with offset 15 give 30 + 300 + 30 = 360. Hidden pages still add the
				// gap.
				if(page.Index != 0)
				{
					height += PageOffset;
				}
			}
			return height;
		}

		#endregion

		#region Animation

		/// <summary>
		/// Gets a value indicating whether animation support is enabled.
		/// </summary>
		internal bool Animate
		{
			get
			{
				return (Animation == C1AnimationEnum.On || (Animation == C1AnimationEnum.System && IsSystemAnimationOn));
			}
		}

		/// <summary>
		/// Gets a value indicating whether menu animation is turned on in the system settings.
		/// </summary>
		public bool IsSystemAnimationOn
		{
			get
			{
				bool systemSetting = false;
				// SystemParametersInfo fills the bool through the reference; if the call fails it
				// stays false and animation is treated as off.
				C1TopicBarWin32.SystemParametersInfo(SPI_GETMENUANIMATION, 0, ref systemSetting, 0);
				return systemSetting;
			}
		}

		/// <summary>
		/// Implements the animation of a <see cref="C1TopicPage"/>.
		/// </summary>
		/// <param name="repaintRec">
		/// A <see cref="Rectangle"/> of coordinates in the repainted area.
		/// </param>
		internal void StartAnimation(Rectangle repaintRec)
		{
			// Any running thread is stopped first, so the static target and rectangle are never
			// swapped under a thread still drawing the old area.
			StopAnimationThread();
			_animeBar = this;
			_animeRec = repaintRec;
			_animeThread = new Thread(new ThreadStart(DoAnimation));		
			_animeThread.Start();	

			_isAnimating = true;
		}

		/// <summary>
		/// Stops the animation of all pages.
		/// </summary>
		internal void StopAnimation()
		{
			foreach(C1TopicPage page in Pages)
			{
				page.StopAnimation();
			}
			this.Invalidate();
			_isAnimating = false;
		}

		/// <summary>
		/// Stops the animation thread.
		/// </summary>
		internal void StopAnimationThread()
		{
			if(_animeThread != null)
			{
				_animeThread.Abort();
			}
			_isAnimating = false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether the accordion control is animating.
		/// </summary>
		internal bool IsAnimating
		{
			get
			{
				return _isAnimating;
			}
			set
			{
				_isAnimating = value;
			}
		}

		#endregion

		#region Miscellaneous
				
		internal bool ThemesEnabled
		{
			get
			{
				return _theme.Enabled;
			}
		}

		internal bool IsThemed
		{
			get
			{
				return (ThemesEnabled && Themed);
			}
		}

		internal int GetFontHeight()
		{
			return CurrentFont.Height;
		}

		internal Font CurrentFont
		{
			get
			{
				if(UseSystemFontBackground)
				{
					// return Tahoma rather than SystemFonts.MenuFont
					return new Font("Tahoma", float.Parse("8.25", System.Globalization.CultureInfo.InvariantCulture));
				}
				else
				{
					return Font;
				}
			}
		}

		internal Color SystemBackColor
		{
			get
			{
				if(UseSystemFontBackground)
				{
					return SystemColors.Window;
				}
				else
				{
					return this.BackColor;
				}
			}
		}

		internal Color GetLinkTextColor(bool hot)
		{
			if (IsThemed)
			{
				return _theme.GetThemeLinkTextColor(hot);
			}
			return SystemColors.WindowText;
		}

		internal Color GetTitleTextColor(bool hot, bool special)
		{
			if(IsThemed)
			{
				return _theme.GetThemeTitleTextColor(hot, special);
			}
			if(special)
			{
				return SystemColors.ActiveCaptionText;
			}
			return SystemColors.ControlText;
		}

		internal Color SystemPageBackColor
		{
			get
			{
				return SystemColors.Window;
			}
		}

		internal string GetTextToDraw(Font font, int width, bool wrap, string text)
		{
			if(wrap)
			{
				return text;
			}
			
			string buffer = text;

			StringFormat format = new StringFormat();

			// Calculate the text width, and truncate the text if it exceeds the
			// given width.
			if(wrap)
			{
				format.FormatFlags = 0;
			}
			else
			{
				format.FormatFlags = StringFormatFlags.NoWrap;
			}
			
			using(Graphics graphics = this.CreateGraphics())
			{
				int numberOfDeletedChars = 0;
				// A trailing character is cut one at a time until the text plus "..." fits. The
				// length bound stops the loop when even "..." alone is too wide.
				while(numberOfDeletedChars < text.Length && graphics.MeasureString(buffer, font, new PointF(0, 0), format).Width >= width)
				{
					numberOfDeletedChars++;
					// The ellipsis is counted in the width, so the result always fits inside width
					// unless every character has been removed.
					buffer = text.Remove(text.Length - numberOfDeletedChars, numberOfDeletedChars) + @"...";
				}
			}
			
			return buffer;
		}

		#endregion Miscellaneous

		internal StringFormat TitleStringFormat
		{
			get
			{
				return _titleStringFormat;
			}
		}

		private void RefreshStringFlags()
		{
			if(Align == HorizontalAlignment.Left)
			{
				_titleStringFormat.Alignment = StringAlignment.Near;
			}
			else if(Align == HorizontalAlignment.Center)
			{
				_titleStringFormat.Alignment = StringAlignment.Center;
			}
			else
			{
				_titleStringFormat.Alignment = StringAlignment.Far;
			}
			// WrapText is always false, so titles never wrap.
			_titleStringFormat.FormatFlags = WrapText ? 0 : StringFormatFlags.NoWrap;
		}

		#region OnPaint

		/// <summary>
		/// Handles the Paint event for the control.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.IsAnimating)
			{
				// During animation the page heights change on every frame, so bounds and the
				// scroll range are recomputed before pages are drawn.
				this.RefreshBounds();
			}
			
			foreach(C1TopicPage page in Pages)
			{
				if(page.PageVisible)
				{
					page.Paint(e);
				}
			}
			base.OnPaint (e);
		}

		#endregion Paint

		#region OnResize

		/// <summary>
		/// Handles the Resize event for the control.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{	
			RefreshBounds();
			Invalidate();
			base.OnResize(e);
		}

		#endregion Resize

		#region OnPaintBackground

		/// <summary>
		/// Handles the PaintBackground event for the control.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{	
			if(IsThemed)
			{
				_theme.DrawControlBackground(e.Graphics, this.ClientRectangle);
			}
			else
			{
				if(UseSystemFontBackground)
				{
					e.Graphics.FillRectangle(new SolidBrush(SystemBackColor), e.ClipRectangle);
				}
				else
				{
					base.OnPaintBackground(e);
				}
			}
		}

		#endregion OnPaintBackground

		#region OnMouseleave Event

		/// <summary>
		/// Handles the MouseLeave event for the control.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			if(Enabled)
			{
				foreach(C1TopicPage topicPage in Pages)
				{
					topicPage.OnMouseLeave(e);
				}
				if(Cursor.Current != Cursors.Default)
				{
					Cursor.Current = Cursors.Default;
				}
			}
		}

		#endregion OnMouseLeave Event

		#region OnMouseMove

		/// <summary>
		/// Handles the MouseMove event for the control.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{	
			base.OnMouseMove(e);
			
			if(Enabled && !IsAnimating)
			{
				bool hand = false;
				
				foreach(C1TopicPage page in Pages)
				{
					// Every page is asked even after a hit, so each page updates its own hover
					// state; a single hit is enough to show the hand cursor.
					hand = page.OnMouseMove(e) ? true : hand;
				}

				if(hand && Cursor.Current != Cursors.Hand)
				{
					Cursor.Current = Cursors.Hand;
				}
				else if(!hand && Cursor.Current == Cursors.Hand)
				{
					Cursor.Current = Cursors.Default;
				}
			}

		}

		#endregion OnMouseMove

		#region OnMouseUp Event

		/// <summary>
		/// Handles the MouseUp event for the control.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);

			// Only a left-button release activates links and page headers.
			if(e.Button != MouseButtons.Left)
			{
				return;
			}
			if(Enabled)
			{
				foreach(C1TopicPage topicPage in Pages)
				{
					topicPage.OnMouseUp(e);
				}
			}
		}

		#endregion OnMouseUp Event

		#region WndProc

		/// <summary>
		/// Implements the .Net window procedure used to handle windows messages.
		/// </summary>
		/// <param name="m">
		/// A windows message to be processed by the control.
		/// </param>
		[SecurityPermission(SecurityAction.LinkDemand)]
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			int msg = m.Msg;
			if(msg == WM_THEMECHANGED)
			{
				_theme.Close();
			}  
			base.WndProc (ref m);
		}
		#endregion

        #region animation routine

        private static void DoAnimation()
		{
			while(true)
			{
				C1TopicBar bar = C1TopicBar._animeBar;
				Rectangle rec = C1TopicBar._animeRec;
				if(bar.IsHandleCreated)
				{
					bar.BeginInvoke(new MethodInvoker(delegate { bar.Invalidate(rec); }));
				}
				// About 50 repaints per second; the thread never ends by itself and stops only
				// when it is aborted.
				System.Threading.Thread.Sleep(20);
			}
		}

		#endregion
	}
}
