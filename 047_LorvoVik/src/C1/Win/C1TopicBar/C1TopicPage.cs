using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.Win.C1TopicBar
{
	/// <summary>
	/// Represents a page that hosts a number of <see cref="C1TopicLink"/>.
	/// </summary>
	[ToolboxItem(false)]
	public class C1TopicPage
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the C1TopicPage class.
		/// </summary>
		public C1TopicPage()
		{
			PageVisible = true;
			_boundsCalculated = false;
			// A clone is used so that later changes to Alignment/FormatFlags affect only this
			// page's links and not the shared GenericDefault instance.
			_linkStringFormat = StringFormat.GenericDefault.Clone() as StringFormat;
			_linkStringFormat.FormatFlags = 0;
			_wrapText = true; //by default
			_specialStyle = false; //by default
			// -1 means no image. HasImage requires a non-negative index that lies within the bar's
			// ImageList.
			ImageIndex = -1;
		}
	
		/// <summary>
		/// Initializes a new instance of the C1TopicPage class.
		/// </summary>
		/// <param name="text">A string representing the text of the page. 
		/// This is the text displayed by the tagged page in the topicBar.</param>
		public C1TopicPage(string text) : this()
		{
			_text = text;
		}

		/// <summary>
		/// Initializes a new instance of the C1TopicPage class.
		/// </summary>
		/// <param name="text">A string representing the text of the page. 
		/// This is the text displayed by the tagged page in the topicBar.</param>
		/// <param name="toolTipText">A string representing the text of the ToolTip. This text 
		/// will be displayed when the user points to the tagged page with the cursor.</param>
		public C1TopicPage(string text, string toolTipText) : this(text)
		{
			_toolTipText = toolTipText;
		}

		/// <summary>
		/// Initializes a new instance of the C1TopicPage class.
		/// </summary>
		/// <param name="text">A string representing the text of the page. 
		/// This is the text displayed by the tagged page in the topicBar.</param>
		/// <param name="toolTipText">A string representing the text of the ToolTip. 
		/// This text will be displayed when the user points to the tagged page with the cursor.</param>
		/// <param name="imageIndex">An int value representing the index in the image list of the image to display in the page.</param>
		public C1TopicPage(string text, string toolTipText, int imageIndex) : this(text, toolTipText)
		{
			_imageIndex = imageIndex;
		}

		/// <summary>
		/// Initializes a new instance of the C1TopicPage class.
		/// </summary>
		/// <param name="text">A string representing the text of the page.
		/// This is the text displayed by the tagged page in the topicBar.</param>
		/// <param name="toolTipText">A string representing the text of the ToolTip.
		/// This text will be displayed when the user points to the tagged page with the cursor.</param>
		/// <param name="imageIndex">An int value representing the index in the image list of the image to display in the page.</param>
		/// <param name="imageList">An ImageList that contains the image to display in the page.</param>
		public C1TopicPage(string text, string toolTipText, int imageIndex, ImageList imageList) : this(text, toolTipText, imageIndex)
		{
			_imageList = imageList;
		}

		/// <summary>
		/// Initializes a new instance of the C1TopicPage class.
		/// </summary>
		/// <param name="text">A string representing the text of the page. 
		/// This is the text displayed by the tagged page in the topicBar.</param>
		/// <param name="toolTipText">A string representing the text of the ToolTip. 
		/// This text will be displayed when the user points to the tagged page with the cursor.</param>
		/// <param name="imageIndex">An int value representing the index in the image list of the image to display in the page.</param>
		/// <param name="imageList">An ImageList that contains the image to display in the page.</param>
		/// <param name="collapsed">A bool value indicating if the page is collapsed.</param>
		public C1TopicPage(string text, string toolTipText, int imageIndex, ImageList imageList, bool collapsed) : this(text, toolTipText, imageIndex, imageList)
		{
			_collapsed = collapsed;
		}

		/// <summary>
		/// Initializes a new instance of the C1TopicPage class.
		/// </summary>
		/// <param name="text">A string representing the text of the page. 
		/// This is the text displayed by the tagged page in the topicBar.</param>
		/// <param name="toolTipText">A string representing the text of the ToolTip. 
		/// This text will be displayed when the user points to the tagged page with the cursor.</param>
		/// <param name="imageIndex">An int value representing the index in the image list of the image to display in the page.</param>
		/// <param name="imageList">An ImageList that contains the image to display in the page.</param>
		/// <param name="collapsed">A bool value indicating if the page is collapsed.</param>
		/// <param name="value">An object that contains data to associate with the page.</param>
		public C1TopicPage(string text, string toolTipText, int imageIndex, ImageList imageList, bool collapsed, object value) : this(text, toolTipText, imageIndex, imageList, collapsed)
		{
			_tag = value;
		}

		#endregion
        
		#region Public Properties

		/// <summary>
		/// Gets the zero-based index of this C1TopicPage in the TopicBar.PageCollection.
		/// </summary>
		/// <value>
		/// The zero-based index of this C1TopicPage in the TopicBar.PageCollection, 
		/// or -1 if the page is not in a PageCollection.
		/// </value>
		public int Index
		{
			get
			{
				// Throws when the page has not been added to a bar, because _topicBar is null
				// until SetInCollection is called.
				return TopicBar.Pages.IndexOf(this);
			}
		}

		/// <summary>
		/// Gets or sets the alignment of links in the page.
		/// </summary>
		/// <value>
		/// One of the HorizontalAlignment values.
		/// </value>
		/// <include file='CodeDoc/XmlDoc.c1topicbar.xml'
        ///	        path='//Members[@name="Align"]/remarks'/>
		[
		Category("Appearance"),
		Description("Gets or sets the link alignment in this page.")
		]
		public HorizontalAlignment Align
		{
			get 
			{ 
				return _align; 
			}
			set
			{
				if (_align != value)
				{
					_align = value;
					RefreshStringFlags();
				}
			}
		}

		/// <summary>
		/// Gets or sets if the page is collapsed.
		/// </summary>
		/// <value>
		/// True if the page is collapsed.
		/// </value>
		[
		Category("Appearance"),
		DefaultValue(false),
		Description("Gets or sets if the page is collapsed")
		]
		public bool Collapsed
		{
			get { return _collapsed; }
			set
			{
				if (_collapsed != value)
				{
					_collapsed = value;
					// Passing (value, !value) marks exactly one of collapse/expand as true, so a
					// toggle with animation enabled always starts the animation rather than only
					// repainting.
					Invalidate(value, !value);
					if (_collapsed)
						OnCollapse();
					else
						OnExpand();
				}
			}
		}

		/// <summary>
		/// Gets or sets a flag indicating whether the page color inverted
		/// (this is the color of the title of the page and the textcolor of the 
		/// links inside that belong to that page (also for the BulletImage)).
		/// </summary>
		/// <value>
		/// True if the TheamPalette colors for this page are reversed. In this case
		/// the Title background color is dark.
		/// </value>
		[
		Category("Appearance"),
		DefaultValue(false),
		Description("Gets or sets a flag indicating whether the page color inverted")
		]
		public bool SpecialStyle
		{
			get { return _specialStyle; }
			set
			{
				if (_specialStyle != value)
				{
					_specialStyle = value;
					if (_topicBar != null)
						Invalidate(false, false);
				}
			}
		}

		/// <summary>
		/// Gets or sets the ImageList that contains the images for the page.
		/// </summary>
		/// <value>
		/// An ImageList that contains the images for the page.
		/// </value>
		[
		Category("Appearance"),
		DefaultValue(null),
		Description("Gets or sets the ImageList that contains the bullet image to display before each link text in the page")
		]
		public ImageList ImageList
		{
			get { return _imageList; }
			set { _imageList = value; }
		}

		/// <summary>
		/// Gets or sets the image list index value of the image displayed when the link is not clicked.
		/// </summary>
		/// <value>
		/// An int value representing the image list index value of the image displayed when the link is not clicked.
		/// </value>
		[
		Category("Appearance"),
		RefreshProperties(RefreshProperties.All),
		EditorAttribute(typeof(ImageIndexEditor), typeof(UITypeEditor)),
		TypeConverter(typeof(ImageIndexConverter)),
		DefaultValue(-1),
		Description("Gets or sets the image list index value of the bullet image")
		]
		public int ImageIndex
		{
			get { return _imageIndex; }
			set { _imageIndex = value; }
		}

		/// <summary>
		/// Gets the collection of links defined in this page.
		/// </summary>
		/// <value>
		/// A LinksCollection value that represents the collection of links defined in this page.
		/// </value>
		[
		Browsable(false), 
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
		]
		public C1TopicLinkCollection Links
		{
			get 
			{ 
				if (_links == null)
					_links = new C1TopicLinkCollection(this);
				return _links;
			}
		}

		/// <summary>
		/// Gets or sets the text associated with the page.
		/// </summary>
		/// <value>
		/// A string that contains the text associated with the page.
		/// </value>
		[
		Category("Appearance"),
		DefaultValue(null),
		Bindable(true),
		Description("Gets or sets the text associated with the page.")
		]
		public string Text
		{
			get{ return _text; }
			set{ _text = value; }
		}

		/// <summary>
		/// Gets or sets the ToolTip text associated with the page.
		/// </summary>
		/// <value>
		/// A string that contains the ToolTip text associated with the page.
		/// </value>
		[
		Category("Appearance"),
		DefaultValue(null),
		Localizable(true),
		Bindable(true),
		EditorAttribute(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor)),
		Description("Gets or sets the ToolTip text associated with the page.")
		]
		public string ToolTipText
		{
			get{ return _toolTipText; }
			set{ _toolTipText = value; }
		}

		/// <summary>
		/// Gets or sets visibility of the page in the TopicBar.
		/// </summary>
		/// <value>
		/// True if the page is visible.
		/// </value>
		[
		Category("Appearance"),
		DefaultValue(true),
		Description("Gets or sets visibility of the page in the TopicBar")
		]
		public bool PageVisible
		{
			get { return _pageVisible; }
			set 
			{ 
				if (_pageVisible != value)
				{
					_pageVisible = value;
					if (_topicBar != null)
					{
						_topicBar.RefreshBounds();
						_topicBar.Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets if the text of the links in the tagged page can wrap 
		/// to a new line.
		/// </summary>
		/// <value>
		/// True if the links can be wrapped.
		/// </value>
		/// <include file='CodeDoc/XmlDoc.c1topicbar.xml'
        ///	        path='//Members[@name="WrapText"]/remarks'/>
		[Category("Appearance"), DefaultValue(true), Description("Text of the links will wrap to next line if True")]
		public bool WrapText
		{
			get { return _wrapText; }
			set	
			{
				if (_wrapText != value)
				{
					_wrapText = value;
					RefreshStringFlags();
					// Like PageVisible, the bar is refreshed only when the page is attached to one.
					if (_topicBar != null)
					{
						_topicBar.RefreshBounds();
						InvalidateFull();
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the object that contains data about the page.
		/// </summary>
		/// <value>
		/// An Object that contains data about the page.
		/// </value>
		[
		Bindable(true), 
		Category("Data"), 
		DefaultValue(null),
		Localizable(false),
		Description("Gets or sets the object that contains data about the page.")
		]
		public object Tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		/// <summary>
		/// Gets a object representing the parent TopicBar.
		/// </summary>
		/// <value>
		/// A C1TopicBar that represents the parent TopicBar.
		/// </value>
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public C1TopicBar TopicBar
		{
			get { return _topicBar; }
		}
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Finds the first link in the page that has the specified text.
		/// </summary>
		/// <param name="text">A string representing the text of the link to locate.</param>
		/// <returns>
		/// A C1TopicLink representing the first link in the page that has the specified text.
		/// </returns>
		public C1TopicLink FindLink(string text)
		{ 
			foreach (C1TopicLink link in Links)
			{
				// CompareTo is a culture-sensitive comparison that depends on the current culture.
				// A link with null Text throws here.
				if (link.Text.CompareTo(text) == 0)
					return link;
			}
			return null;
		}

		/// <summary>
		/// Finds the first link in the page that has the specified tag.
		/// </summary>
		/// <param name="value">A object representing the tag of the link to locate.</param>
		/// <returns>
		/// A C1TopicLink representing the first link in the page that has the specified value.
		/// </returns>
		public C1TopicLink FindLinkByTag(object value)
		{
			foreach (C1TopicLink link in Links)
			{
				if (object.Equals(link.Tag, value))
					return link;
			}
			return null;
		}

		/// <summary>
		/// Collapses the page.
		/// </summary>
		public void Collapse()
		{
			Collapsed = true;
		}

		/// <summary>
		/// Expands the page.
		/// </summary>
		public void Expand()
		{
			Collapsed = false;
		}
		#endregion

		#region Event Invokation

		/// <summary>
		/// Raises the Expand event.
		/// </summary>
		protected virtual void OnExpand()
		{
			// Requires the page to be attached to a bar. Collapsed can only be changed after
			// SetInCollection.
			_topicBar.OnPageExpanded(new C1TopicBarPageEventArgs(this));
		}

		/// <summary>
		/// Raises the Collapse event.
		/// </summary>
		protected virtual void OnCollapse()
		{
			_topicBar.OnPageCollapsed(new C1TopicBarPageEventArgs(this));
		}

		#endregion

		#region Internal Properties and Methods
		
		internal StringFormat LinkStringFormat
		{
			get { return _linkStringFormat; }
		}

		/// <summary>
		/// Bounds are reset first, so every later Bounds read below recomputes the layout. When
		/// animation is enabled and the call is a collapse or expand, the body is animated;
		/// otherwise everything from this page down is repainted at once.
		/// </summary>
		internal void Invalidate(bool collapse, bool expand)
		{
			TopicBar.RefreshBounds();
			if (TopicBar.Animate)
				if (collapse || expand)
				{
					InvalidateCaption();
					InvalidateBody(collapse, expand);
				}
				else
					InvalidateFull();
			else
				InvalidateFull();
		}

		internal void StartAnimation(Rectangle repaintRec)
		{
			_isAnimating = true;
			_startAnimationTime = DateTime.Now;
			TopicBar.StartAnimation(repaintRec);
		}

		internal void StopAnimation()
		{
			if (_isAnimating)
			{
				_isAnimating = false;
				_topicBar.StopAnimationThread();
				InvalidateFull();
			}
		}

		internal void OnMouseLeave(EventArgs e)
		{
			_hoverState = false;

			if (!Collapsed)
			{
				foreach (C1TopicLink link in Links)
					link.OnMouseLeave(e);
			}
		}

		internal bool OnMouseMove(MouseEventArgs e)
		{
			if (!PageVisible)
				return false;

			bool wasHandled = HoverCaptionState;

			// Mouse Y is in client coordinates. Bounds are in scrolled content coordinates, and
			// AutoScrollPosition.Y is zero or negative, so subtracting it converts the point into
			// layout space.
			HoverCaptionState = CaptionBounds.Contains(e.X, e.Y - TopicBar.AutoScrollPosition.Y);
			if (HoverCaptionState != wasHandled)
				_topicBar.OnHoverStateChange(HoverCaptionState);
			// The tooltip is set only when the pointer enters the caption, not on every move
			// within it.
			if (HoverCaptionState && !wasHandled)
				_topicBar.SetToolTipText(_toolTipText);

			bool handled = HoverCaptionState;

			if (!Collapsed)
			{
				foreach (C1TopicLink link in Links)
					handled = handled || link.OnMouseMove(e);
			}
			return handled;
		}

		internal void OnMouseUp(MouseEventArgs e)
		{
			if (!PageVisible)
				return;

			// A click on the caption toggles Collapsed and is not passed on to the links.
			if (CaptionBounds.Contains(e.X, e.Y - TopicBar.AutoScrollPosition.Y))
			{
				OnCaptionMouseUp();
				return;
			}

			if (!Collapsed)
			{
				foreach (C1TopicLink link in Links)
					link.OnMouseUp(e);
			}
		}

		internal void Paint(PaintEventArgs e)
		{
			if (PageVisible)
			{
				PaintTitle(e);
				// During animation the body is still painted even when Collapsed is true, so the
				// collapse can slide out of view.
				if (!Collapsed || _isAnimating)
					PaintBody(e);
			}
		}

		internal int GetPageHeight()
		{
			if (!PageVisible)
				return 0;

			int height = CalculateCaptionHeight();

			if (!Collapsed)
			{
				int width = TopicBar.ClientSize.Width - TopicBar.Padding * 2;
				height += CalculateBodyHeight(width);
			}
			
			return height;
		}

		internal void SetInCollection(C1TopicBar topicBar)
		{
			_topicBar = topicBar;
		}

		internal void RefreshBounds()
		{
			_boundsCalculated = false;
			foreach (C1TopicLink link in Links)
				link.RefreshBounds();
		}

		internal Rectangle Bounds
		{
			get 
			{ 
				if (!_boundsCalculated)
					CalculateBounds();
				return _bounds; 
			}
		}

		internal Rectangle CaptionBounds
		{
			get 
			{ 
				if (!_boundsCalculated)
					CalculateBounds();
				return _captionBounds; 
			}
		}

		internal Rectangle BodyBounds
		{
			get
			{
				if (!_boundsCalculated)
					CalculateBounds();
				return _bodyBounds;
			}
		}

		internal bool HoverCaptionState
		{
			get { return _hoverState; }
			set 
			{
				// The caption is repainted only when the hover state actually changes, which
				// avoids a repaint on every mouse move.
				bool hvChanged = !(_hoverState == value);
				_hoverState = value;
				if (hvChanged)
					InvalidateCaption();
			}
		}

		#endregion

		#region Private Helper Methods

		private void OnCaptionMouseUp()
		{
			Collapsed = !Collapsed;
		}

		private void InvalidateFull()
		{
			// Invalidates from the page top down to the height of the whole control, because pages
			// below move when this one changes size.
			TopicBar.Invalidate(new Rectangle(
				Bounds.Left, Bounds.Top + _topicBar.AutoScrollPosition.Y,
				Bounds.Width, TopicBar.Bounds.Height));
		}

		private void InvalidateCaption()
		{
			TopicBar.Invalidate(new Rectangle(
				CaptionBounds.Left, CaptionBounds.Top + _topicBar.AutoScrollPosition.Y, 
				CaptionBounds.Width, CaptionBounds.Height));
		}

		private void InvalidateBody(bool collapse, bool expand)
		{
			// The third and fourth Rectangle arguments are width and height, but here they receive
			// right and bottom coordinates. The region therefore reaches at least as far as the
			// needed area.
			Rectangle invBounds =  new Rectangle(
				Bounds.Left, 
				BodyBounds.Top + _topicBar.AutoScrollPosition.Y, 
				Bounds.Right, 
				TopicBar.Bounds.Bottom);
			if (!TopicBar.Animate && !collapse && !expand)
				TopicBar.Invalidate(invBounds);
			else
				StartAnimation(invBounds);
		}

		// Performs calculations of internal layout of the topic page criteria.
		private void CalculateBounds()
		{
			int top;
			int left = TopicBar.Padding;
			int width = TopicBar.ClientSize.Width - TopicBar.Padding * 2;
            
			// The first page starts below the top edge by whichever is larger, PageOffset or
			// PagePadding. Later pages chain off the previous page's Bounds.Bottom, so computing
			// one page may compute every page before it.
			if (Index == 0)
			{
				top = TopicBar.ClientRectangle.Top;
				top += Math.Max(TopicBar.PageOffset, TopicBar.PagePadding);
			}
			else
			{
				C1TopicPage page = TopicBar.Pages[Index - 1];
				top = page.Bounds.Bottom;
				// A hidden previous page has zero height and adds no offset, so hidden pages take
				// up no vertical space.
				if (page.PageVisible)
					top += TopicBar.PageOffset;
			}
				
			int captionHeight = 0;
			int bodyHeight = 0;
			if (PageVisible)
			{
				captionHeight = CalculateCaptionHeight();
				if (!Collapsed)
					bodyHeight = CalculateBodyHeight(width);
			}

			_bounds = new Rectangle(left, top, width, captionHeight + bodyHeight);
			_captionBounds = new Rectangle(left, top, width, captionHeight);
			_bodyBounds = new Rectangle(left, top + captionHeight, width, bodyHeight);
			// The flag is set before RecalcBounds runs, so the Bounds/BodyBounds getters used
			// inside it return the fresh values and do not recurse.
			_boundsCalculated = true;
            
			if (_isAnimating)
				RecalcBounds();
		}

		private int MaxHeight
		{
			get
			{
				return Bounds.Height;
			}
		}

		private int MinHeight
		{
			get 
			{
				return CaptionBounds.Height;
			}
		}

		// Returns 0..1
		private double PercentExpanded
		{
			get
			{
				int total = BodyBounds.Height;
				// Measures how much of the body lies below the caption bottom, as a fraction of
				// the body height, clamped to 0..1. A body with height 0 gives a division by zero,
				// which the clamps map to 0 or 1 (NaN passes both checks).
				int expanded = CaptionBounds.Bottom + 1 - BodyBounds.Top;
				double percent = (double)expanded/total;
				if (percent > 1)
					percent = 1;
				if (percent < 0)
					percent = 0;
				return percent;
			}
		}

		/// <summary>
		/// Runs while _isAnimating is true, at the end of each CalculateBounds, so every layout
		/// pass during a collapse or expand shifts the body from the resting bounds that were just
		/// computed. If the order changes, each frame would be offset twice or not at all.
		/// </summary>
		private void RecalcBounds()
		{
			int totalBodyHeight = CalculateBodyHeight(BodyBounds.Width);
			long ticks = DateTime.Now.Ticks - _startAnimationTime.Ticks;

			// Elapsed ticks are scaled so that 3,000,000 ticks (100 ns each, so 0.3 s) equal 1.0.
			// For example, 1,500,000 ticks give time = 0.5, halfway through the animation.
			double time = ticks/3000000.0; // 0-1 

			// |cos(pi/2*(time+1))| equals |sin(pi/2*time)|, an ease-out curve that runs from 0 at
			// time 0 to 1 at time 1. At time 0.5 it is about 0.707, so about 71% of the body
			// height is revealed or hidden.
			_animeVisiblePersent = Math.Abs(Math.Cos(Math.PI/2*(time + 1)));

			// Truncates toward zero. For a body of 100 px at 0.707, visible = 70.
			int visible = (int)(totalBodyHeight*_animeVisiblePersent);

			// The cycle ends only once time passes 1. StopAnimation then clears _isAnimating and
			// repaints, and the bounds stay as CalculateBounds left them, at the resting layout.
			if (time > 1) //end of anim cycle
				StopAnimation();
			else // cont. anim cycle
			{
				// While collapsing, CalculateBounds has already set bodyHeight to 0, so the full
				// body height is restored here and the body is slid up by 'visible'. The rest of
				// the body sits under the caption, where the clip set by PaintTitle hides it.
				if (Collapsed)
				{ // Collapsing page - cut body height
					_bodyBounds = new Rectangle(
						_bodyBounds.Left, _bodyBounds.Top - visible, 
						_bodyBounds.Width, totalBodyHeight);
					_bounds = new Rectangle(
						_bounds.Left, _bounds.Top - visible, 
						_bounds.Width, _captionBounds.Height + totalBodyHeight);
				}
				else
				{ // Expanding page - increase body height
					_bodyBounds = new Rectangle(
						_bodyBounds.Left, _bodyBounds.Top - totalBodyHeight + visible, 
						_bodyBounds.Width, totalBodyHeight);
					_bounds = new Rectangle(
						_bounds.Left, _bounds.Top - totalBodyHeight + visible, 
						_bounds.Width, _captionBounds.Height + totalBodyHeight);
				}

				// Link bounds depend on the page's shifted body bounds, so they must be refreshed
				// each frame or the links would draw at the resting position.
				foreach (C1TopicLink link in Links)
					link.RefreshBounds();
			}
		}

		private int CalculateCaptionHeight()
		{ 
			return CalculateCaptionTextHeight();
		}

		private int CalculateCaptionTextHeight()
		{
			return GetCaptionTextTopMargin() + GetCaptionTextHeight() + GetCaptionTextBottomMargin();
		}

		private int CalculateBodyHeight(int width)
		{
			// Body height = top and bottom padding + each link's height at the inner width + a 2
			// px gap between links. For example, padding 5 with three 16 px links gives 10 + 48 +
			// 4 = 62. With no links the gap term is clamped to 0.
			int height = 2 * TopicBar.PagePadding;
			foreach (C1TopicLink link in Links)
				height += link.GetLinkHeight(width - 2 * _topicBar.PagePadding);
			height += Math.Max(Links.Count - 1, 0)*2;
			return height;
		}

		// Must be called AFTER CalculateBounds() - we may need clipping region from it.
		private void PaintTitleText(PaintEventArgs e)
		{
			using (Brush brush = new SolidBrush(TitleTextColor))
			{
				int padding = GetCaptionPadding();
				// The width for ellipsis/wrapping leaves room for the caption padding on both
				// sides, the right indicator margin, and a 16 px indicator box.
				int width = CaptionBounds.Right - padding*2 - GetCaptionTextLeft() - GetIndMarginRight - 16;
                
				e.Graphics.DrawString(_topicBar.GetTextToDraw(GetTitleFont(), width, _topicBar.WrapText, Text), GetTitleFont(), brush,
					// This rectangle will have proper width by clipping region.
					new RectangleF(
					GetCaptionTextLeft(), 
					CaptionBounds.Top + GetCaptionTextTopMargin() + TopicBar.AutoScrollPosition.Y,
					CaptionBounds.Right - GetCaptionTextLeft() - CaptionBounds.Height,
					// We need that because of V-centering text. For left, do with padding.
					CaptionBounds.Height), 
					TopicBar.TitleStringFormat);
			}
		}
        
		private Font GetTitleFont()
		{
			return new Font(_topicBar.CurrentFont, FontStyle.Bold);
		}

		#region Sizes

		private int GetIndMarginRight
		{
			get
			{
				return 6;
			}
		}
		
		private int GetIndMarginBottom
		{
			get
			{
				return HasImage ? 5 : 3;
			}
		}

		private int GetCaptionTextLeft()
		{
			int left = CaptionBounds.Left;
			if (HasImage)
			{
				left += TopicBar.ImageList.ImageSize.Width;
				left += GetCaptionImageTextSpacing();
			}
			else
				left += GetCaptionTextMargin();
			return left;
		}

		private int GetCaptionTextHeight()
		{
			return TopicBar.GetFontHeight();
		}

		#endregion

		#region Title Drawing

		private void PaintTitleBackground(PaintEventArgs e)
		{
			if (TopicBar.IsThemed)
				return;

			using (Brush brush = new SolidBrush(TitleColor))
			{
				Rectangle rec  = new Rectangle(
					new Point(CaptionBounds.Left, CaptionBounds.Top + TopicBar.AutoScrollPosition.Y),
					CaptionBounds.Size);
				e.Graphics.FillRectangle(brush, rec);
			}
		}

		private void PaintTitleImage(PaintEventArgs e)
		{
			if (HasImage)
				TopicBar.ImageList.Draw(e.Graphics, 
					CaptionBounds.Left + GetCaptionImgMargin(),
					CaptionBounds.Bottom - TopicBar.ImageList.ImageSize.Height + TopicBar.AutoScrollPosition.Y,
					TopicBar.ImageList.ImageSize.Width,
					TopicBar.ImageList.ImageSize.Height,
					ImageIndex);
		}

		private void PaintTitleIndicatorArrow(PaintEventArgs e, int yoffset)
		{
			// The arrow is cut from a 7x4 block by excluding pixels. When expanded the rows are
			// carved into an upward-pointing chevron, and when collapsed into a downward-pointing
			// one, from mirrored rows.
			using (Region region = new Region(new Rectangle(
				CaptionBounds.Right - GetIndMarginRight - 11, 
				CaptionBounds.Bottom - GetIndMarginBottom - 7 - yoffset,
				7, 4)))
			{
				if (!Collapsed)
				{
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 11, 
						CaptionBounds.Bottom - GetIndMarginBottom - 7 - yoffset,
						3, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 7, 
						CaptionBounds.Bottom - GetIndMarginBottom - 7 - yoffset,
						3, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 11, 
						CaptionBounds.Bottom - GetIndMarginBottom - 6 - yoffset,
						2, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 6, 
						CaptionBounds.Bottom - GetIndMarginBottom - 6 - yoffset,
						2, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 11, 
						CaptionBounds.Bottom - GetIndMarginBottom - 5 - yoffset,
						1, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 5, 
						CaptionBounds.Bottom - GetIndMarginBottom - 5 - yoffset,
						1, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 8, 
						CaptionBounds.Bottom - GetIndMarginBottom - 5 - yoffset,
						1, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 9, 
						CaptionBounds.Bottom - GetIndMarginBottom - 4 - yoffset,
						3, 1));
				}
				else
				{
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 11, 
						CaptionBounds.Bottom - GetIndMarginBottom - 4 - yoffset,
						3, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 7, 
						CaptionBounds.Bottom - GetIndMarginBottom - 4 - yoffset,
						3, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 11, 
						CaptionBounds.Bottom - GetIndMarginBottom - 5 - yoffset,
						2, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 6, 
						CaptionBounds.Bottom - GetIndMarginBottom - 5 - yoffset,
						2, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 11, 
						CaptionBounds.Bottom - GetIndMarginBottom - 6 - yoffset,
						1, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 5, 
						CaptionBounds.Bottom - GetIndMarginBottom - 6 - yoffset,
						1, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 8, 
						CaptionBounds.Bottom - GetIndMarginBottom - 6 - yoffset,
						1, 1));
					region.Exclude(new Rectangle(
						CaptionBounds.Right - GetIndMarginRight - 9, 
						CaptionBounds.Bottom - GetIndMarginBottom - 7 - yoffset,
						3, 1));
				}
				e.Graphics.FillRegion(new SolidBrush(IndicatorColor), region);
			}
		}

		private void PaintTitleIndicatorArrows(PaintEventArgs e)
		{
			// Two arrows 4 px apart form the double chevron. yoffset is subtracted from Y, so
			// passing -AutoScrollPosition.Y moves them with the scroll.
			PaintTitleIndicatorArrow(e, -TopicBar.AutoScrollPosition.Y);
			PaintTitleIndicatorArrow(e, 4 - TopicBar.AutoScrollPosition.Y);
		}

		private void PaintTitleIndicator(PaintEventArgs e)
		{
			PaintTitleIndicatorArrows(e);
			if (HoverCaptionState)
				PaintTitleIndicatorBorder(e);
		}

		private void PaintTitleIndicatorBorder(PaintEventArgs e)
		{
			// A 16x15 box around the arrows, drawn with a dark bottom/right edge and a light
			// top/left edge, which gives a raised look shown only while hovering.
			e.Graphics.DrawLines(new Pen(SystemColors.ControlDark, 1f),
				new Point[]
				{
					new Point(CaptionBounds.Right - GetIndMarginRight - 16, CaptionBounds.Bottom - GetIndMarginBottom + TopicBar.AutoScrollPosition.Y),
					new Point(CaptionBounds.Right - GetIndMarginRight, CaptionBounds.Bottom - GetIndMarginBottom + TopicBar.AutoScrollPosition.Y),
					new Point(CaptionBounds.Right - GetIndMarginRight, CaptionBounds.Bottom - GetIndMarginBottom - 15 + TopicBar.AutoScrollPosition.Y)});
			e.Graphics.DrawLines(new Pen(SystemColors.ControlLightLight, 1F),
				new Point[]
				{
					new Point(CaptionBounds.Right - GetIndMarginRight - 16, CaptionBounds.Bottom - GetIndMarginBottom + TopicBar.AutoScrollPosition.Y),
					new Point(CaptionBounds.Right - GetIndMarginRight - 16, CaptionBounds.Bottom - GetIndMarginBottom - 15 + TopicBar.AutoScrollPosition.Y),
					new Point(CaptionBounds.Right - GetIndMarginRight, CaptionBounds.Bottom - GetIndMarginBottom - 15 + TopicBar.AutoScrollPosition.Y)});
		}
		
		private bool HasImage
		{
			get
			{
				// Images are taken from the TopicBar's ImageList, not from this page's ImageList
				// property.
				return ImageIndex >= 0 && TopicBar.ImageList != null && TopicBar.ImageList.Images.Count > ImageIndex;
			}
		}

		private Color IndicatorColor
		{
			get
			{
				return SpecialStyle ? SystemColors.ActiveCaptionText : SystemColors.ControlText;
			}
		}

		private Color TitleColor
		{
			get
			{
				return SpecialStyle ? SystemColors.ActiveCaption : SystemColors.InactiveBorder;
			}
		}

		private Color TitleTextColor
		{
			get
			{
				return TopicBar.GetTitleTextColor(HoverCaptionState, SpecialStyle);
			}
		}

		// Draws page title text and background (with possibility of displaying images, etc.)
		private void PaintTitle(PaintEventArgs e)
		{
			if (TopicBar.IsThemed)
			{
				PaintTitleBackground(e);
				TopicBar.Theme.DrawPageTitle(
					e.Graphics, 
					new Rectangle(CaptionBounds.Left, CaptionBounds.Top + _topicBar.AutoScrollPosition.Y, CaptionBounds.Width, CaptionBounds.Height),
					Collapsed, SpecialStyle, HoverCaptionState,
					Text, 
					new Point(GetCaptionTextLeft(), CaptionBounds.Top + _topicBar.AutoScrollPosition.Y));
				PaintTitleImage(e);
				PaintTitleText(e);
			}
			else
			{
				PaintTitleBackground(e);
				PaintTitleIndicator(e);
				PaintTitleImage(e);
				PaintTitleText(e);
			}

			// Cut the bottom border off to allow overlapping border painted later over title background.
			using (var reg = new Region(new Rectangle(CaptionBounds.Left,
				CaptionBounds.Bottom + TopicBar.AutoScrollPosition.Y, CaptionBounds.Width, _topicBar.Bounds.Height)))
			{
				e.Graphics.Clip = reg;
			}
		}

		#endregion
		#region Body Drawing

		private void PaintBodyBackground(PaintEventArgs e)
		{
			if (TopicBar.IsThemed)
			{
				// Starts 1 px higher and is 1 px taller so the themed background covers the seam
				// under the caption.
				Rectangle rec = new Rectangle(BodyBounds.Left, BodyBounds.Top - 1 + TopicBar.AutoScrollPosition.Y, BodyBounds.Width, BodyBounds.Height + 1);
				TopicBar.Theme.DrawPageBackground(e.Graphics, rec,
					new Rectangle(0, CaptionBounds.Bottom + TopicBar.AutoScrollPosition.Y, _topicBar.Bounds.Width, _topicBar.Bounds.Height), SpecialStyle);
			}
			else
			{
				using (Brush brush = new SolidBrush(GetCurrentPageBackColor()))
				{
					e.Graphics.FillRectangle(brush, new Rectangle(BodyBounds.Left, BodyBounds.Top + TopicBar.AutoScrollPosition.Y, BodyBounds.Width, BodyBounds.Height));
				}
			}
		}

		private Color GetCurrentPageBackColor()
		{
			return _isAnimating ? _topicBar.SystemBackColor : TopicBar.SystemPageBackColor;
		}

		private Color GetCurrentBorderColor()
		{
			// While animating, the border fades between TitleColor and the bar background.
			// AnimePercent is the hidden fraction, so it reaches the background color when fully
			// collapsed.
			return _isAnimating ? GetMixedColor(TitleColor, _topicBar.SystemBackColor, AnimePercent) : TitleColor;
		}

		private double AnimePercent
		{
			get
			{
				return Collapsed ? _animeVisiblePersent : (1 - _animeVisiblePersent);
			}
		}

		// Returns color computed as mix of specified colors. Percent - in range 0..1.
		private Color GetMixedColor(Color fromColor, Color toColor, double percent)
		{
			// Linear blend per channel. Percent 0 gives fromColor and 1 gives toColor. Alpha is
			// left out, so the result is always opaque.
			return Color.FromArgb(
				(int)(fromColor.R*(1F - percent) + toColor.R*percent),
				(int)(fromColor.G*(1F - percent) + toColor.G*percent),
				(int)(fromColor.B*(1F - percent) + toColor.B*percent));
		}

		private void PaintBodyBorder(PaintEventArgs e)
		{
			if (TopicBar.IsThemed)
			{
				TopicBar.Theme.DrawPageBorder(e.Graphics, BodyBounds, 
					new Rectangle(0, CaptionBounds.Bottom, _topicBar.Bounds.Width, _topicBar.Bounds.Height), SpecialStyle);
			}
			else
				e.Graphics.DrawLines(new Pen(GetCurrentBorderColor(), GetBodyBorderWidth()),
					new Point[]
					{
						new Point(BodyBounds.Left, BodyBounds.Top + _topicBar.AutoScrollPosition.Y),
						new Point(BodyBounds.Left, BodyBounds.Bottom - 1 + _topicBar.AutoScrollPosition.Y),
						new Point(BodyBounds.Right - 1, BodyBounds.Bottom - 1 + _topicBar.AutoScrollPosition.Y),
						new Point(BodyBounds.Right - 1, BodyBounds.Top + _topicBar.AutoScrollPosition.Y)
					});
		}

		private void PaintBody(PaintEventArgs e)
		{
			PaintBodyBackground(e);
			PaintBodyBorder(e);
			foreach (C1TopicLink link in Links)
				link.Paint(e);
		}

		private void RefreshStringFlags()
		{
			if (Align == HorizontalAlignment.Left)
				_linkStringFormat.Alignment = StringAlignment.Near;
			else if (Align == HorizontalAlignment.Center)
				_linkStringFormat.Alignment = StringAlignment.Center;
			else
				_linkStringFormat.Alignment = StringAlignment.Far;

			// Keeps the link StringFormat in step with WrapText. Wrapping allowed means no flags
			// at all, which also clears any flags set earlier.
			_linkStringFormat.FormatFlags = WrapText == true ?
				0 :
				StringFormatFlags.NoWrap;
		}

		#endregion
		#region Constants

		private int GetBodyBorderWidth()
		{
			return 1;
		}

		private int GetTitleBkHeight()
		{
			return 20;
		}
		private int GetCaptionImageTextSpacing()
		{
			return 4;
		}
		private int GetCaptionPadding()
		{
			return 2;
		}
		private int GetCaptionImgMargin()
		{
			return 0;
		}
		private int GetCaptionTextMargin()
		{
			return 10;
		}
		private int GetCaptionTextTopMargin()
		{
			return HasImage ? 7 : 4;
		}
		private int GetCaptionTextBottomMargin()
		{
			return 4;
		}

		#endregion

		#endregion

		#region Data members

		// user properties
		private ImageList _imageList;
		private HorizontalAlignment _align;
		private bool _collapsed;
		private bool _specialStyle;
		private int _imageIndex;
		private C1TopicLinkCollection _links;
		private string _text;
		private string _toolTipText;
		private bool _pageVisible;
		private bool _wrapText;

		// ---other fields
		C1TopicBar _topicBar;
		private bool _boundsCalculated;
		private Rectangle _bounds;
		private Rectangle _captionBounds;
		private Rectangle _bodyBounds;
		// animation
		private bool _isAnimating;
		private DateTime _startAnimationTime;
		// style
		private bool _hoverState;
		private StringFormat _linkStringFormat;
		private double _animeVisiblePersent;
		private object _tag;

		#endregion

	}

	#region EventArgs

	/// <summary>
	/// Provides data on events concerning C1TopicPages.
	/// </summary>
	public class C1TopicBarPageEventArgs : EventArgs
	{
		private C1TopicPage _page;

		/// <summary>
		/// Initializes a new instance of the C1TopicBarPageEventArgs class.
		/// </summary>
		/// <param name="page">A object in which the event occurred.</param>
		public C1TopicBarPageEventArgs(C1TopicPage page)
		{
			_page = page;
		}

		/// <summary>
		/// Gets the page associated with the event.
		/// </summary>
		/// <value>
		/// A C1TopicPage representing the page associated with the event.
		/// </value>
		public C1TopicPage Page
		{
			get { return _page; }
		}
	}

	/// <summary>
	/// Provides data for the C1TopicBar <see cref="C1.Win.C1TopicBar.C1TopicBar.Click2"/> event.
	/// </summary>
	/// <include file='CodeDoc/XmlDoc.c1topicbar.xml'
	///        path='//Members[@name="EventArgs"]/remarks'/>
	public class C1TopicBarClickEventArgs : EventArgs
	{

		/// <summary>
		/// Initializes a new instance of the C1TopicBarClickEventArgs class.
		/// </summary>
		/// <param name="page">A C1TopicPage instance that represents the page where the click action occurred.</param>
		/// <param name="link">A C1TopicLink instance that represents the page where the click action occurred.</param>
		public C1TopicBarClickEventArgs(C1TopicPage page, C1TopicLink link)
		{
			_page = page;
			_link = link;
		}

		private readonly C1TopicPage _page;
		private readonly C1TopicLink _link;

		/// <summary>
		/// A C1TopicPage instance that represents the page where the click action occurred.
		/// </summary>
		public C1TopicPage Page
		{
			get { return _page; }
		}

		/// <summary>
		/// A C1TopicLink instance that represents the page where the click action occurred.
		/// </summary>
		/// <include file='CodeDoc/XmlDoc.c1topicbar.xml'
		///	       path='//Members[@name="Link"]/remarks'/>
		public C1TopicLink Link
		{
			get { return _link; }
		}
	}
	#endregion
}
