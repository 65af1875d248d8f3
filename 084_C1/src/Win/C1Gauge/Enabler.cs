/*
 * Hosts a set of gauges in a Windows Forms control and hands nearly all state to one
 * GaugeContainer: the gauges, the shared style collections, the caches, hover and capture, and the
 * drag flags. Mouse, keyboard and paint events become calls on that container and on the hovered
 * element's renderer. Mouse input follows a fixed order. Mouse down captures the hovered element
 * and may arm a pointer drag; mouse move starts the drag once the cursor passes the system drag
 * size and moves the hover; mouse up or Escape ends the drag. Painting either draws straight to
 * the screen or goes through a cached bitmap, and with transitions on it fades from the old cached
 * image to the new one by blending pixels over a frame duration.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace C1.Win.C1Gauge
{
	[Designer(typeof(Design.C1GaugeDesigner))]
	public class C1Gauge : Control, IStyledControl, ISupportInitialize
	{
		/// <summary>
		/// Holds the gauges, shared collections, caches, mouse state and drag state; almost every
		/// property and handler below reads or writes it, and Dispose releases its resources.
		/// </summary>
		private GaugeContainer container;
		/// <summary>
		/// Backing field of HotElement, compared by reference.
		/// </summary>
		private object selectedObject;
		/// <summary>
		/// Backing field of SuppressStatus.
		/// </summary>
		private bool locked;
		/// <summary>
		/// Backing field of CachedStatusText; it is set back to empty whenever the control moves or
		/// resizes.
		/// </summary>
		private String cachedKey = String.Empty;

		public event EventHandler StatusSuppressed;
		public event EventHandler HotElementChanged;
		public event EventHandler LaunchEditor;
		public event GaugeChangedHandler PaintFocus;
		/// <summary>
		/// The element events are raised through the internal Raise methods, which wrap the element
		/// in event args and go through the protected virtual On methods, so a subclass can
		/// override those to intercept them.
		/// </summary>
		public event GaugeStateChangedHandler ElementClick;
		public event GaugeStateChangedHandler ElementDoubleClick;
		public event GaugeStateChangedHandler ElementEnter;
		public event GaugeStateChangedHandler ElementLeave;
		public event GaugeMouseHandler ElementMouseDown;
		public event GaugeMouseHandler ElementMouseMove;
		public event GaugeMouseHandler ElementMouseUp;
		public event GaugeStateChangedHandler ElementStateChanged;

		public C1Gauge()
		{
			// Double buffering and transparent back colors are turned on. Selectable starts false,
			// so the control takes no focus on click until Selectable is set.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.Selectable, false);
			this.container = new GaugeContainer(this);
			// This container flag starts false. BeginInit sets it true and EndInit sets it back,
			// and OnBindingContextChanged passes the binding context on only while it is false.
			this.container.SetPaintEnabled(false);
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.container.DisposeResources();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The Load overloads parse into an XmlDocument and give it to the container as a
		/// definition; input that is not well-formed XML throws from XmlDocument.Load before the
		/// container is touched.
		/// </summary>
		public void Load(String fileName)
		{
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.Load(fileName);
			this.Load(xml);
		}

		public void Load(System.IO.Stream stream)
		{
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.Load(stream);
			this.Load(xml);
		}

		public void Load(System.Xml.XmlDocument xml)
		{
			this.container.LoadDefinition(xml);
		}

		public void Save(String fileName)
		{
			// Uses UTF-8 unless an encoding is given; SaveView below does the same.
			this.Save(fileName, System.Text.Encoding.UTF8);
		}

		public void Save(String fileName, System.Text.Encoding encoding)
		{
			this.container.SaveDefinition(fileName, encoding);
		}

		public void Save(System.IO.Stream stream)
		{
			this.Save(stream, System.Text.Encoding.UTF8);
		}

		public void Save(System.IO.Stream stream, System.Text.Encoding encoding)
		{
			this.container.SaveDefinition(stream, encoding);
		}

		/// <summary>
		/// Writes to the caller's writer, so no encoding is chosen here.
		/// </summary>
		public void Save(XmlWriter xmlWriter)
		{
			this.container.WriteDefinition(xmlWriter);
		}

		/// <summary>
		/// Mirrors Load, but the document goes to the container's LoadView instead of
		/// LoadDefinition.
		/// </summary>
		public void LoadView(String fileName)
		{
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.Load(fileName);
			this.LoadView(xml);
		}

		public void LoadView(System.IO.Stream stream)
		{
			System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
			xml.Load(stream);
			this.LoadView(xml);
		}

		public void LoadView(System.Xml.XmlDocument xml)
		{
			this.container.LoadView(xml);
		}

		public void SaveView(String fileName)
		{
			this.SaveView(fileName, System.Text.Encoding.UTF8);
		}

		public void SaveView(String fileName, System.Text.Encoding encoding)
		{
			this.container.SaveView(fileName, encoding);
		}

		public void SaveView(System.IO.Stream stream)
		{
			this.SaveView(stream, System.Text.Encoding.UTF8);
		}

		public void SaveView(System.IO.Stream stream, System.Text.Encoding encoding)
		{
			this.container.SaveView(stream, encoding);
		}

		public void SaveView(XmlWriter xmlWriter)
		{
			this.container.WriteView(xmlWriter);
		}

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
			// Between BeginInit and EndInit the container flag is true; EndInit clears it and then
			// calls InvalidateOwner, as OnResize and InvalidateAll do.
			this.container.SetPaintEnabled(true);
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
			this.container.SetPaintEnabled(false);
			this.container.InvalidateOwner();
		}

		/// <summary>
		/// The IStyledControl members pass the control's own font, colors and Invalidate through
		/// unchanged.
		/// </summary>
		Font IStyledControl.Font
		{
			get
			{
				return this.Font;
			}
		}

		Color IStyledControl.ForeColor
		{
			get
			{
				return this.ForeColor;
			}
		}

		Color IStyledControl.BackColor
		{
			get
			{
				return this.BackColor;
			}
		}

		void IStyledControl.Invalidate()
		{
			this.Invalidate();
		}

		public GaugeHatch HotBrush
		{
			get
			{
				return this.container.HotBrushValue();
			}
		}

		/// <summary>
		/// Windows Forms designers call ShouldSerialize methods by name to decide whether to write
		/// a property; each of these asks the container whether that collection or setting holds
		/// anything.
		/// </summary>
		protected bool ShouldSerializeHotBrush()
		{
			return this.container.HotBrushAny();
		}

		public String CachedStatusText
		{
			get
			{
				return this.cachedKey;
			}
			set
			{
				this.cachedKey = value;
			}
		}

		public bool SuppressStatus
		{
			get
			{
				return this.locked;
			}
			// Setting false only stores the value. Setting true also clears the active element and
			// the selection before StatusSuppressed is raised.
			set
			{
				this.locked = value;
				if (value)
				{
					this.SetHotItem(null);
					this.HotElement = null;
					if (this.StatusSuppressed != null)
					{
						this.StatusSuppressed(this, EventArgs.Empty);
					}
				}
			}
		}

		public object HotElement
		{
			get
			{
				return this.selectedObject;
			}
			set
			{
				// HotElementChanged is raised only when the reference differs, so setting the same
				// object again, or null twice, raises nothing.
				if (!object.ReferenceEquals(this.selectedObject, value))
				{
					this.selectedObject = value;
					if (this.HotElementChanged != null)
					{
						this.HotElementChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnLaunchEditor()
		{
			if (this.LaunchEditor != null)
			{
				this.LaunchEditor(this, EventArgs.Empty);
			}
		}

		public long ViewId
		{
			get
			{
				return this.container.ViewIdAccessor();
			}
			set
			{
				this.container.SetViewId(value);
			}
		}

		[Editor(typeof(Design.GaugeCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public GaugeBaseCollection Gauges
		{
			get
			{
				return this.container.Gauges();
			}
		}

		protected bool ShouldSerializeGauges()
		{
			return this.container.GaugesAny();
		}

		[Editor(typeof(Design.ShapeCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public BaseShapeCollection CoverShapes
		{
			get
			{
				return this.container.CoverShapesValue();
			}
		}

		protected bool ShouldSerializeCoverShapes()
		{
			return this.container.CoverShapesAny();
		}

		[Editor(typeof(Design.ShapeCollectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public BaseShapeCollection FaceShapes
		{
			get
			{
				return this.container.FaceShapesValue();
			}
		}

		protected bool ShouldSerializeFaceShapes()
		{
			return this.container.FaceShapesAny();
		}

		public TextRenderingHint TextRenderingHint
		{
			get
			{
				return this.container.TextRenderingHintValue();
			}
			set
			{
				this.container.SetTextRenderingHint(value);
			}
		}

		public bool AutoRedraw
		{
			get
			{
				return this.container.CacheBackgroundValue();
			}
			set
			{
				this.container.SetCacheBackground(value);
			}
		}

		public bool UsePixelOffset
		{
			get
			{
				return this.container.UsePixelOffset();
			}
			set
			{
				this.container.SetUsePixelOffset(value);
			}
		}

		public bool HighQuality
		{
			get
			{
				return this.container.UseAntiAliasing();
			}
			set
			{
				this.container.SetUseAntiAliasing(value);
			}
		}

		public bool CacheForeground
		{
			get
			{
				return this.container.CacheForegroundValue();
			}
			set
			{
				this.container.SetCacheForeground(value);
			}
		}

		public double RefreshRate
		{
			get
			{
				return this.container.FramesPerSecond();
			}
			set
			{
				this.container.SetFramesPerSecond(value);
			}
		}

		public bool Selectable
		{
			get
			{
				return this.GetStyle(ControlStyles.Selectable);
			}
			set
			{
				// UpdateStyles runs only when the value actually changes.
				if (this.GetStyle(ControlStyles.Selectable) != value)
				{
					this.SetStyle(ControlStyles.Selectable, value);
					this.UpdateStyles();
				}
			}
		}

		public bool UseTransitionEffect
		{
			get
			{
				return this.container.SupportsTransitionEffect();
			}
			set
			{
				this.container.SetSupportsTransitionEffect(value);
			}
		}

		public ElementLayout Viewport
		{
			get
			{
				return this.container.ViewportValue();
			}
		}

		protected bool ShouldSerializeViewport()
		{
			return this.container.ViewportAny();
		}

		public ShadowSettings Shadow
		{
			get
			{
				return this.container.GetShadow();
			}
		}

		protected bool ShouldSerializeShadow()
		{
			return this.container.ShadowAny();
		}

		public CommonBorderCollection CommonBorders
		{
			get
			{
				return this.container.CommonBordersValue();
			}
		}

		protected bool ShouldSerializeCommonBorders()
		{
			return this.container.CommonBordersAny();
		}

		public CommonFillingCollection CommonFillings
		{
			get
			{
				return this.container.CommonFillingsValue();
			}
		}

		protected bool ShouldSerializeCommonFillings()
		{
			return this.container.CommonFillingsAny();
		}

		public CommonFontCollection CommonFonts
		{
			get
			{
				return this.container.CommonFontsValue();
			}
		}

		protected bool ShouldSerializeCommonFonts()
		{
			return this.container.CommonFontsAny();
		}

		public CommonGradientCollection CommonGradients
		{
			get
			{
				return this.container.CommonGradientsValue();
			}
		}

		protected bool ShouldSerializeCommonGradients()
		{
			return this.container.CommonGradientsAny();
		}

		public CommonImageCollection CommonImages
		{
			get
			{
				return this.container.CommonImagesValue();
			}
		}

		protected bool ShouldSerializeCommonImages()
		{
			return this.container.CommonImagesAny();
		}

		public CommonShadowCollection CommonShadows
		{
			get
			{
				return this.container.CommonShadowsValue();
			}
		}

		protected bool ShouldSerializeCommonShadows()
		{
			return this.container.CommonShadowsAny();
		}

		public CommonShapeCollection CommonShapes
		{
			get
			{
				return this.container.CommonShapesValue();
			}
		}

		protected bool ShouldSerializeCommonShapes()
		{
			return this.container.CommonShapesAny();
		}
		
		/// <summary>
		/// ImeMode, Padding, RightToLeft and Text keep their base getters, but their setters
		/// discard the value, so assigning them has no effect.
		/// </summary>
		public new ImeMode ImeMode
		{
			get
			{
				return base.ImeMode;
			}
			set
			{
			}
		}
		
		public new Padding Padding
		{
			get
			{
				return base.Padding;
			}

			set
			{
			}
		}

		public override RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
			set
			{
			}
		}

		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
			}
		}

		protected virtual void OnPaintFocus(GaugeRenderEventArgs e)
		{
			if (this.PaintFocus != null)
			{
				this.PaintFocus(this, e);
			}
		}

		protected virtual void OnElementClick(ElementHitEventArgs e)
		{
			if (this.ElementClick != null)
			{
				this.ElementClick(this, e);
			}
		}

		internal void RaiseElementClick(object element)
		{
			this.OnElementClick(new ElementHitEventArgs(element));
		}

		protected virtual void OnElementDoubleClick(ElementHitEventArgs e)
		{
			if (this.ElementDoubleClick != null)
			{
				this.ElementDoubleClick(this, e);
			}
		}

		internal void RaiseElementDoubleClick(object element)
		{
			this.OnElementDoubleClick(new ElementHitEventArgs(element));
		}

		protected virtual void OnElementEnter(ElementHitEventArgs e)
		{
			if (this.ElementEnter != null)
			{
				this.ElementEnter(this, e);
			}
		}

		internal void RaiseElementEnter(object element)
		{
			this.OnElementEnter(new ElementHitEventArgs(element));
		}

		protected virtual void OnElementLeave(ElementHitEventArgs e)
		{
			if (this.ElementLeave != null)
			{
				this.ElementLeave(this, e);
			}
		}

		internal void RaiseElementLeave(object element)
		{
			this.OnElementLeave(new ElementHitEventArgs(element));
		}

		protected virtual void OnElementMouseDown(ElementMouseEventArgs e)
		{
			if (this.ElementMouseDown != null)
			{
				this.ElementMouseDown(this, e);
			}
		}

		internal void RaiseElementMouseDown(object element, MouseEventArgs e)
		{
			this.OnElementMouseDown(new ElementMouseEventArgs(element, e));
		}

		protected virtual void OnElementMouseMove(ElementMouseEventArgs e)
		{
			if (this.ElementMouseMove != null)
			{
				this.ElementMouseMove(this, e);
			}
		}

		internal void RaiseElementMouseMove(object element, MouseEventArgs e)
		{
			this.OnElementMouseMove(new ElementMouseEventArgs(element, e));
		}

		protected virtual void OnElementMouseUp(ElementMouseEventArgs e)
		{
			if (this.ElementMouseUp != null)
			{
				this.ElementMouseUp(this, e);
			}
		}

		internal void RaiseElementMouseUp(object element, MouseEventArgs e)
		{
			this.OnElementMouseUp(new ElementMouseEventArgs(element, e));
		}

		protected virtual void OnElementStateChanged(ElementHitEventArgs e)
		{
			if (this.ElementStateChanged != null)
			{
				this.ElementStateChanged(this, e);
			}
		}

		internal void RaiseElementStateChanged(object element)
		{
			this.OnElementStateChanged(new ElementHitEventArgs(element));
		}

		/// <summary>
		/// The matching change events drop any handler added to them, so their subscribers are
		/// never called.
		/// </summary>
		public new event EventHandler ImeModeChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		public new event EventHandler PaddingChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		public new event EventHandler RightToLeftChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		public new event EventHandler TextChanged
		{
			add
			{
			}
			remove
			{
			}
		}

		/// <summary>
		/// Shows the about box of the gauge with its version and licence state.
		/// </summary>
		public void ShowAboutBox()
		{
			C1.Util.Licensing.ProviderInfo.ShowAboutBox(this);
		}

		public void BeginUpdate()
		{
			this.container.BeginUpdate();
		}

		public void EndUpdate()
		{
			this.container.EndUpdate();
		}

		public void Advance(double value)
		{
			this.container.EndUpdate(value);
		}

		public void InvalidateAll()
		{
			this.container.InvalidateOwner();
		}

		public Image GetImage()
		{
			return this.GetImage(this.Width, this.Height, PixelFormat.Format32bppArgb);
		}

		public Image GetImage(int width, int height)
		{
			return this.GetImage(width, height, PixelFormat.Format32bppArgb);
		}

		/// <summary>
		/// The caller owns the returned image and must dispose it; a width or height of zero makes
		/// the Bitmap constructor throw. Drawing always passes the background image and layout, and
		/// true for the flag that PaintCached fills with design mode.
		/// </summary>
		public Image GetImage(int width, int height, PixelFormat format)
		{
			Image image = new Bitmap(width, height, format);
			Graphics graphics = Graphics.FromImage(image);
			this.container.Draw(graphics, width, height, true, this.BackgroundImage, (C1GaugeImageLayout)this.BackgroundImageLayout);
			graphics.Dispose();
			return image;
		}

		public void Reset()
		{
			this.container.SaveToXmlDocument();
		}

		/// <summary>
		/// Hit tests the container's cache with a temporary Graphics from CreateGraphics. The
		/// result is the IGaugeHost under (x, y) in client coordinates, or null.
		/// </summary>
		public object GetItemAt(int x, int y)
		{
			IGaugeHost element = null;
			using (Graphics graphics = this.CreateGraphics())
			{
				element = this.container.BitmapCacheValue().FindElementAt(x, y, graphics);
			}
			return element;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetHotItem(object element)
		{
			// Anything that is not an IGaugeHost, null included, reaches SetClipValue as null.
			this.container.SetClipValue(element as IGaugeHost);
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size(200, 200);
			}
		}

		protected override void OnBindingContextChanged(EventArgs e)
		{
			base.OnBindingContextChanged(e);
			// The binding context reaches the container only while its flag is false and the
			// control is not disposed; a null context is ignored.
			if (!this.container.PaintEnabledValue() && !this.IsDisposed)
			{
				BindingContext context = this.BindingContext;
				if (context != null)
				{
					this.container.SetBindingContext(context);
				}
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			this.container.ResetRedrawFlag();
			// When the container blocks painting nothing is drawn here, but the hover update and
			// pending draws after this block still run.
			if (!this.container.IsPaintBlocked())
			{
				Graphics graphics = e.Graphics;
				bool drawDesignBorder = false;
				// Design mode always draws through the cache with the design flag set. Without
				// transitions, drawing goes straight to the screen. With transitions, an invalid
				// pixel cache means a plain cached draw and a valid one means a blended transition
				// frame.
				if (this.DesignMode)
				{
					this.PaintCached(graphics, true);
					drawDesignBorder = true;
				}
				else if (!this.container.SupportsTransitionEffect())
				{
					this.PaintDirect(graphics);
				}
				else if (!this.container.PixelCacheValid())
				{
					this.PaintCached(graphics, false);
				}
				else
				{
					this.PaintTransition(graphics);
				}
				// base.OnPaint raises Paint, so user handlers draw over the gauges but under the
				// hot element, the design border and the focus rectangle.
				base.OnPaint(e);
				if (this.container.ClipValue() != null)
				{
					this.container.DrawHotElement(graphics);
				}
				if (drawDesignBorder)
				{
					this.DrawDesignBorder(graphics);
				}
				else if (this.Selectable && this.Focused && this.ShowFocusCues)
				{
					this.DrawFocusRectangle(graphics);
				}
			}
			// Runs after every paint, even a blocked one, so the hovered element is rechecked when
			// an element moves under a still cursor.
			if (!this.IsDisposed)
			{
				this.UpdateHoverElement();
				this.container.FlushPendingDraws();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// With an opaque BackColor the background is left to the container's Draw, which is
			// given the background image; only a BackColor with alpha below 255 lets the base
			// class paint the background.
			if (!this.container.IsPaintBlocked() && this.HasTransparentBackColor())
			{
				base.OnPaintBackground(e);
			}
		}

		protected override void OnBackgroundImageChanged(EventArgs e)
		{
			base.OnBackgroundImageChanged(e);
			// The container draws the background image only in the opaque case, so only then is
			// its drawing invalidated.
			if (!this.HasTransparentBackColor())
			{
				this.container.Invalidate(true);
			}
		}

		protected override void OnBackgroundImageLayoutChanged(EventArgs e)
		{
			base.OnBackgroundImageLayoutChanged(e);
			// Same rule as OnBackgroundImageChanged, and a layout change with no image needs no
			// redraw.
			if (!this.HasTransparentBackColor() && this.BackgroundImage != null)
			{
				this.container.Invalidate(true);
			}
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			this.CachedStatusText = String.Empty;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			this.CachedStatusText = String.Empty;
			// PaintCached later sees the size change and replaces the cached bitmap at the new
			// size.
			this.container.InvalidateOwner();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			this.container.Invalidate(true);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			this.container.Invalidate(true);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			this.container.Invalidate(true);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			if (!this.IsDisposed)
			{
				// Disabling drops hover and capture and clears the skip, armed-drag and dragging
				// flags, so a drag in progress stops with no drag end or cancel callback. Both
				// enabling and disabling deselect all elements.
				if (!this.Enabled)
				{
					this.container.SetCurrentHost((IGaugeHost)null);
					this.container.SetPreviousHost((IGaugeHost)null);
					this.container.SetSkipFlag(false);
					this.container.SetClipFlag(false);
					this.container.SetPaintFlag(false);
				}
				this.container.BitmapCacheValue().DeselectAll();
			}
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (!this.IsDisposed)
			{
				// The hovered element's renderer gets NotifyEnter before the gauges are hit
				// tested.
				IGaugeHost hovered = this.container.@CurrentHost();
				if (hovered != null)
				{
					IGaugeRenderer renderer = hovered.GetRenderer();
					if (renderer != null)
					{
						renderer.NotifyEnter(hovered);
					}
				}
				GaugeBaseCollection gauges = this.container.Gauges();
				// Gauges are tested from the end of the collection backwards, and the loop stops
				// at the first visible, hit-testable gauge whose bounds hold the point. At most
				// one gauge gets OnClick: the last such gauge in collection order.
				for (int index = gauges.Count - 1; index >= 0; index--)
				{
					GaugeBase gauge = gauges[index];
					if (gauge.Visible && gauge.HitTestable && gauge.Bounds.Contains(e.X, e.Y))
					{
						gauge.OnClick(e);
						break;
					}
				}
			}
			base.OnMouseClick(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (!this.IsDisposed)
			{
				IGaugeHost hovered = this.container.@CurrentHost();
				if (hovered != null)
				{
					IGaugeRenderer renderer = hovered.GetRenderer();
					if (renderer != null)
					{
						renderer.NotifyLeave(hovered);
					}
				}
				// Same backward search as OnMouseClick, giving OnDoubleClick to at most one gauge.
				GaugeBaseCollection gauges = this.container.Gauges();
				for (int index = gauges.Count - 1; index >= 0; index--)
				{
					GaugeBase gauge = gauges[index];
					if (gauge.Visible && gauge.HitTestable && gauge.Bounds.Contains(e.X, e.Y))
					{
						gauge.OnDoubleClick(e);
						break;
					}
				}
			}
			base.OnMouseDoubleClick(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if (!this.IsDisposed)
			{
				// Leaving the control clears the hover and tells the old element's renderer to
				// reset; any capture in PreviousHost is kept.
				IGaugeHost hovered = this.container.@CurrentHost();
				if (hovered != null)
				{
					this.container.SetCurrentHost((IGaugeHost)null);
					IGaugeRenderer renderer = hovered.GetRenderer();
					if (renderer != null)
					{
						renderer.NotifyReset(hovered);
						this.container.PostNotification(renderer, hovered, false);
					}
				}
			}
			base.OnMouseLeave(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (!this.IsDisposed)
			{
				// The drag logic runs only while the left button is held, and the gauge comes from
				// the captured element only when that element is a pointer.
				if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
				{
					GaugePointer pointer = this.container.PreviousHost() as GaugePointer;
					GaugeBase gauge = pointer != null ? pointer.GetGauge() : null;
					// ClipFlag means a drag is armed but not yet started. The drag starts once the
					// cursor has moved at least the system drag size from the press point on
					// either axis. With a 4 by 4 drag size and a press at (100, 50), a move to
					// (103, 53) keeps waiting, while (104, 50) sets PaintFlag and calls
					// OnPointerDragBegin with the pointer's value.
					if (this.container.ClipFlagValue())
					{
						Size dragSize = SystemInformation.DragSize;
						if (Math.Abs(this.container.GetBehavior() - e.X) >= dragSize.Width || Math.Abs(this.container.HitLayerValue() - e.Y) >= dragSize.Height)
						{
							this.container.SetClipFlag(false);
							if (gauge != null)
							{
								this.container.SetPaintFlag(true);
								gauge.OnPointerDragBegin(pointer, e, pointer.Value());
							}
						}
					}
					// While PaintFlag is set, each move passes the value under the cursor, taken
					// from the pointer's GetValueAt.
					if (this.container.PaintFlagValue() && gauge != null)
					{
						gauge.OnPointerDragMove(pointer, e, pointer.GetValueAt(e.X, e.Y, true));
					}
				}
				IGaugeRenderer renderer;
				IGaugeHost hit = (IGaugeHost)this.GetItemAt(e.X, e.Y);
				IGaugeHost captured = this.container.PreviousHost();
				// While an element is captured no other element can become hovered; pointing
				// elsewhere counts as hovering nothing.
				if (hit != null && captured != null && !object.ReferenceEquals(hit, captured))
				{
					hit = null;
				}
				IGaugeHost hovered = this.container.@CurrentHost();
				// With the hover unchanged, the move goes to the element renderer's
				// HandleMouseDown and nothing is posted.
				if (object.ReferenceEquals(hit, hovered))
				{
					if (hit != null)
					{
						renderer = hit.GetRenderer();
						if (renderer != null)
						{
							renderer.HandleMouseDown(hit, e);
						}
					}
				}
				else
				{
					// With the hover changed, the old element is reset and the new one gets
					// NotifyClick, each posted with false; UpdateHoverElement posts the same
					// changes with true.
					this.container.SetCurrentHost(hit);
					if (hovered != null)
					{
						renderer = hovered.GetRenderer();
						if (renderer != null)
						{
							renderer.NotifyReset(hovered);
							this.container.PostNotification(renderer, hovered, false);
						}
					}
					if (hit != null)
					{
						renderer = hit.GetRenderer();
						if (renderer != null)
						{
							renderer.NotifyClick(hit);
							this.container.PostNotification(renderer, hit, false);
						}
					}
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (!this.IsDisposed)
			{
				bool captured = false;
				bool leftButton = e.Button == MouseButtons.Left;
				// A press captures the hovered element in PreviousHost unless something is already
				// captured; captured is true only for a capture made by this press.
				IGaugeHost element = this.container.PreviousHost();
				if (element == null)
				{
					element = this.container.@CurrentHost();
					if (element != null)
					{
						this.container.SetPreviousHost(element);
						captured = true;
					}
				}
				// If a left press cannot focus a selectable control, a capture made by this press
				// is undone and only the base class sees the press.
				if (leftButton && this.Selectable && !this.Focused && !this.Focus())
				{
					if (captured)
					{
						this.container.SetPreviousHost((IGaugeHost)null);
						base.OnMouseDown(e);
						return;
					}
				}
				if (element != null)
				{
					IGaugeRenderer renderer = element.GetRenderer();
					if (renderer != null)
					{
						if (leftButton)
						{
							// A left press sets SkipFlag until mouse up. Pressing a pointer that
							// this press just captured arms a drag: the pointer's value is kept as
							// the pending value for Escape, and the press point is kept for the
							// drag size test in OnMouseMove.
							this.container.SetSkipFlag(true);
							if (captured && element is GaugePointer)
							{
								this.container.SetClipFlag(true);
								this.container.SetPendingValue(((GaugePointer)element).Value());
								this.container.SetBehavior(e.X);
								this.container.SetHitLayer(e.Y);
							}
						}
						// The renderer gets HandleMouseMove for any button, but a notification is
						// posted only for the left one.
						renderer.HandleMouseMove(element, e);
						if (leftButton)
						{
							this.container.PostNotification(renderer, element, false);
						}
					}
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!this.IsDisposed)
			{
				IGaugeHost element = this.container.PreviousHost();
				if (element != null)
				{
					// Capture is released only when no button is still down, so letting go of one
					// of two pressed buttons keeps the element captured.
					if (Control.MouseButtons == MouseButtons.None)
					{
						this.container.SetPreviousHost((IGaugeHost)null);
					}
					IGaugeRenderer renderer = element.GetRenderer();
					if (e.Button == MouseButtons.Left)
					{
						this.container.SetSkipFlag(false);
						// An armed drag that never started is just disarmed. A started drag ends
						// with OnPointerDragEnd and the pointer's current value, but only when the
						// renderer is itself a GaugeBase.
						if (this.container.ClipFlagValue())
						{
							this.container.SetClipFlag(false);
						}
						else if (this.container.PaintFlagValue())
						{
							this.container.SetPaintFlag(false);
							GaugePointer pointer = element as GaugePointer;
							GaugeBase gauge = renderer as GaugeBase;
							if (pointer != null && gauge != null)
							{
								gauge.OnPointerDragEnd(pointer, e, pointer.Value());
							}
						}
					}
					if (renderer != null)
					{
						renderer.HandleMouseUp(element, e);
						if (e.Button == MouseButtons.Left)
						{
							this.container.PostNotification(renderer, element, false);
						}
					}
				}
			}
			base.OnMouseUp(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			// During a drag Escape counts as an input key, so it reaches OnKeyDown instead of
			// being taken by dialog key processing.
			if (!this.IsDisposed && this.container.PaintFlagValue() && keyData == Keys.Escape)
			{
				return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Escape cancels the drag. OnPointerDragCancel gets the pending value saved at the
			// press, then OnPointerDragEnd gets the pointer's current value, both with mouse args
			// built at the cursor's current client position. Capture stays in PreviousHost until
			// mouse up.
			if (!this.IsDisposed && this.container.PaintFlagValue() && e.KeyData == Keys.Escape)
			{
				this.container.SetPaintFlag(false);
				GaugePointer pointer = this.container.PreviousHost() as GaugePointer;
				GaugeBase gauge = pointer != null ? pointer.GetGauge() : null;
				if (gauge != null)
				{
					Point location = this.PointToClient(Cursor.Position);
					MouseEventArgs args = new MouseEventArgs(Control.MouseButtons, 1, location.X, location.Y, 0);
					gauge.OnPointerDragCancel(pointer, args, this.container.PendingValue());
					gauge.OnPointerDragEnd(pointer, args, pointer.Value());
				}
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			if (!this.IsDisposed)
			{
				// Redrawing on focus changes adds or removes the focus rectangle drawn in OnPaint.
				this.Invalidate();
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			if (!this.IsDisposed)
			{
				this.Invalidate();
			}
		}

		private bool HasTransparentBackColor()
		{
			// Any alpha below 255 counts as transparent, so a BackColor with alpha 254 takes the
			// transparent paths.
			return this.BackColor.A < 255;
		}

		private void PaintDirect(Graphics graphics)
		{
			if (!this.HasTransparentBackColor())
			{
				this.container.Draw(graphics, this.Width, this.Height, false, this.BackgroundImage, (C1GaugeImageLayout)this.BackgroundImageLayout);
			}
			else
			{
				this.container.Draw(graphics, this.Width, this.Height, false);
			}
		}

		/// <summary>
		/// A DirtyFlag of true means the cached bitmap already holds the current drawing, so only
		/// the final DrawImage runs; otherwise the cache is redrawn and the flag set.
		/// </summary>
		private void PaintCached(Graphics graphics, bool designMode)
		{
			Bitmap cache = this.container.CachedBitmapValue();
			if (!this.container.DirtyFlagValue())
			{
				int width = this.Width;
				int height = this.Height;
				// A cache of another size is disposed and replaced by one at the control's size in
				// premultiplied ARGB.
				if (cache != null && (cache.Width != width || cache.Height != height))
				{
					cache.Dispose();
					cache = null;
				}
				bool reused = true;
				if (cache == null)
				{
					cache = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
					this.container.SetCachedBitmap(cache);
					reused = false;
				}
				this.container.SetDirtyFlag(true);
				Graphics cacheGraphics = Graphics.FromImage(cache);
				if (!this.HasTransparentBackColor())
				{
					this.container.Draw(cacheGraphics, width, height, designMode, this.BackgroundImage, (C1GaugeImageLayout)this.BackgroundImageLayout);
					// TransitionFlag records whether the cache content is opaque; PaintTransition
					// reads it to decide how to read the old image's pixels.
					this.container.SetTransitionFlag(true);
				}
				else
				{
					// A new bitmap starts fully transparent, so only a reused one needs clearing
					// before a transparent draw.
					if (reused)
					{
						cacheGraphics.Clear(Color.Transparent);
					}
					this.container.Draw(cacheGraphics, width, height, designMode);
					this.container.SetTransitionFlag(false);
				}
				cacheGraphics.Dispose();
			}
			graphics.DrawImage(cache, 0, 0);
		}

		private void PaintTransition(Graphics graphics)
		{
			int width = this.Width;
			int height = this.Height;
			Bitmap cache = this.container.CachedBitmapValue();
			bool opaque = this.container.UpdateFlagValue();
			int[] fromPixels = this.container.PixelCacheAValue();
			int[] toPixels = this.container.PixelCacheBValue();
			// progress is the share of the frame duration that has passed since the frame start.
			// With a start at T and a duration of 5,000,000 ticks, a paint at T + 2,500,000 gives
			// 0.5. It is not clamped, so past the end it exceeds 1.
			double progress = (Convert.ToDouble(DateTime.UtcNow.Ticks) - this.container.FrameStartTicksValue()) / this.container.FrameDurationTicksValue();
			// With no cache at the control's size, or once time runs out before a target image was
			// taken, the pixel caches are dropped and a plain cached paint is done instead.
			if (cache == null || cache.Width != width || cache.Height != height || (progress >= 1d && toPixels == null))
			{
				this.container.ResetPixelCache();
				this.PaintCached(graphics, false);
				return;
			}
			// A finished transition writes the target pixels into the cache, records their
			// opacity, drops the pixel caches and marks the cache current, so later paints show it
			// without blending.
			if (progress >= 1d)
			{
				WritePixels(toPixels, cache, width, height, opaque);
				this.container.SetTransitionFlag(opaque);
				this.container.ResetPixelCache();
				this.container.SetDirtyFlag(true);
				graphics.DrawImage(cache, 0, 0);
				return;
			}
			// On the first frame of a transition the cache still holds the old image. It is read
			// as the start pixels before the new image is drawn over it and read as the target,
			// and both arrays stay in the container for the following frames.
			if (toPixels == null)
			{
				fromPixels = ReadPixels(cache, width, height, this.container.TransitionFlagValue());
				this.container.SetPixelCacheA(fromPixels);
				Graphics cacheGraphics = Graphics.FromImage(cache);
				if (!this.HasTransparentBackColor())
				{
					this.container.Draw(cacheGraphics, width, height, false, this.BackgroundImage, (C1GaugeImageLayout)this.BackgroundImageLayout);
					opaque = true;
				}
				else
				{
					cacheGraphics.Clear(Color.Transparent);
					this.container.Draw(cacheGraphics, width, height, false);
					opaque = false;
				}
				cacheGraphics.Dispose();
				this.container.SetUpdateFlag(opaque);
				toPixels = ReadPixels(cache, width, height, opaque);
				this.container.SetPixelCacheB(toPixels);
			}
			// Opaque blending is used only when both the old image (TransitionFlag) and the new
			// one are opaque.
			BlendPixels(fromPixels, toPixels, cache, progress, width, height, this.container.TransitionFlagValue() && opaque);
			graphics.DrawImage(cache, 0, 0);
		}

		/// <summary>
		/// Unless opaque, premultiplies straight ARGB pixels in the array in place, so each channel
		/// becomes c * (a + 1) / 256: red 0x80 with alpha 0x7F gives 0x80 * 128 / 256 = 0x40. The
		/// array is then copied into the bitmap as rows of exactly width 32-bit pixels.
		/// </summary>
		private static void WritePixels(int[] pixels, Bitmap bitmap, int width, int height, bool opaque)
		{
			int count = width * height;
			if (!opaque)
			{
				for (int index = 0; index < count; index++)
				{
					uint pixel = (uint)pixels[index];
					uint alpha = (pixel >> 24) + 1u;
					uint red = (((pixel & 0xFF0000u) >> 8) * alpha) & 0xFF0000u;
					uint green = (((pixel & 0xFF00u) >> 8) * alpha) & 0xFF00u;
					uint blue = ((pixel & 0xFFu) * alpha) >> 8;
					pixels[index] = (int)((pixel & 0xFF000000u) | red | green | blue);
				}
			}
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
			Marshal.Copy(pixels, 0, data.Scan0, count);
			bitmap.UnlockBits(data);
		}

		/// <summary>
		/// Copies the bitmap into a new array and, unless opaque, undoes premultiplication with c *
		/// 256 / (a + 1): red 0x40 with alpha 0x7F reads back as 0x4000 / 128 = 0x80. A fully
		/// transparent pixel divides by 1.
		/// </summary>
		private static int[] ReadPixels(Bitmap bitmap, int width, int height, bool opaque)
		{
			int count = width * height;
			int[] pixels = new int[count];
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			Marshal.Copy(data.Scan0, pixels, 0, count);
			bitmap.UnlockBits(data);
			if (!opaque)
			{
				for (int index = 0; index < count; index++)
				{
					uint pixel = (uint)pixels[index];
					uint alpha = (pixel >> 24) + 1u;
					uint red = (((pixel & 0xFF0000u) >> 8) / alpha) << 16;
					uint green = ((pixel & 0xFF00u) / alpha) << 8;
					uint blue = ((pixel & 0xFFu) << 8) / alpha;
					pixels[index] = (int)((pixel & 0xFF000000u) | red | green | blue);
				}
			}
			return pixels;
		}

		private static void BlendPixels(int[] fromPixels, int[] toPixels, Bitmap bitmap, double progress, int width, int height, bool opaque)
		{
			int count = width * height;
			int[] result = new int[count];
			// The two weights add up to 257, with toWeight running from 1 at progress 0 to 256
			// near 1. Each channel is the sum over both images of (c * weight) >> 8. At progress
			// 0.5 Math.Round gives 128, so the weights are 129 and 128, and a channel going from
			// 200 to 100 becomes 100 + 50 = 150. Each term is truncated before the sum, which
			// keeps every channel at most 255.
			uint toWeight = (uint)((int)Math.Round(progress * 255d) + 1);
			uint fromWeight = 257u - toWeight;
			// Opaque pixels blend only the colors, and alpha is forced to 0xFF.
			if (opaque)
			{
				for (int index = 0; index < count; index++)
				{
					uint from = (uint)fromPixels[index];
					uint to = (uint)toPixels[index];
					uint red = ((((from >> 8) & 0xFF00u) * fromWeight) & 0xFF0000u) + ((((to >> 8) & 0xFF00u) * toWeight) & 0xFF0000u);
					uint green = ((((from >> 8) & 0xFFu) * fromWeight) & 0xFF00u) + ((((to >> 8) & 0xFFu) * toWeight) & 0xFF00u);
					uint blue = ((((from & 0xFFu) * fromWeight) & 0xFF00u) + (((to & 0xFFu) * toWeight) & 0xFF00u)) >> 8;
					result[index] = (int)(red | green | blue) | unchecked((int)0xFF000000u);
				}
			}
			else
			{
				// Here alpha is blended like the colors, and the blended straight colors are then
				// multiplied by (alpha + 1) / 256 to match the premultiplied format of the cache.
				for (int index = 0; index < count; index++)
				{
					uint from = (uint)fromPixels[index];
					uint to = (uint)toPixels[index];
					uint alpha = ((((from >> 8) & 0xFF0000u) * fromWeight) & 0xFF000000u) + ((((to >> 8) & 0xFF0000u) * toWeight) & 0xFF000000u);
					uint alphaFactor = (alpha >> 24) + 1u;
					uint red = ((((((from >> 16) & 0xFFu) * fromWeight) & 0xFF00u) + ((((to >> 16) & 0xFFu) * toWeight) & 0xFF00u)) * alphaFactor) & 0xFF0000u;
					uint green = ((((((from & 0xFF00u) * fromWeight) & 0xFF0000u) + (((to & 0xFF00u) * toWeight) & 0xFF0000u)) * alphaFactor) & 0xFF000000u) >> 16;
					uint blue = ((((((from & 0xFFu) * fromWeight) & 0xFF00u) + (((to & 0xFFu) * toWeight) & 0xFF00u)) * alphaFactor) & 0xFF0000u) >> 16;
					result[index] = (int)(alpha | red | green | blue);
				}
			}
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
			Marshal.Copy(result, 0, data.Scan0, count);
			bitmap.UnlockBits(data);
		}

		private void DrawFocusRectangle(Graphics graphics)
		{
			// The focus rectangle sits 2 pixels inside the client area: 196 by 196 at (2, 2) for a
			// 200 by 200 control. PaintFocus handlers can draw their own and set Handled;
			// otherwise the ClipRect of the args is drawn.
			Rectangle bounds = this.ClientRectangle;
			bounds.Inflate(-2, -2);
			GaugeRenderEventArgs args = new GaugeRenderEventArgs(graphics, bounds);
			this.OnPaintFocus(args);
			if (!args.Handled)
			{
				ControlPaint.DrawFocusRectangle(graphics, args.ClipRect);
			}
		}

		private void DrawDesignBorder(Graphics graphics)
		{
			Color color = this.BackColor;
			// The sum of R, G and B runs from 0 to 765 and picks the gray of the dashed design
			// border. Black (0) and mid tones from 380 to 649 get DimGray, 110 to 379 gets
			// LightGray, and white (765) gets DarkGray.
			int brightness = color.R + color.G + color.B;
			if (brightness < 110)
			{
				color = Color.DimGray;
			}
			else if (brightness < 380)
			{
				color = Color.LightGray;
			}
			else if (brightness < 650)
			{
				color = Color.DimGray;
			}
			else
			{
				color = Color.DarkGray;
			}
			ControlPaint.DrawBorder(graphics, this.ClientRectangle, color, ButtonBorderStyle.Dashed);
		}

		/// <summary>
		/// Repeats the hover swap of OnMouseMove at the cursor's current position, with the same
		/// capture rule. It posts notifications with true, and calls no renderer method when the
		/// hover is unchanged.
		/// </summary>
		private void UpdateHoverElement()
		{
			Point location = this.PointToClient(Cursor.Position);
			IGaugeHost hit = (IGaugeHost)this.GetItemAt(location.X, location.Y);
			IGaugeHost captured = this.container.PreviousHost();
			if (hit != null && captured != null && !object.ReferenceEquals(hit, captured))
			{
				hit = null;
			}
			IGaugeHost hovered = this.container.@CurrentHost();
			if (!object.ReferenceEquals(hit, hovered))
			{
				this.container.SetCurrentHost(hit);
				if (hovered != null)
				{
					IGaugeRenderer renderer = hovered.GetRenderer();
					if (renderer != null)
					{
						renderer.NotifyReset(hovered);
						this.container.PostNotification(renderer, hovered, true);
					}
				}
				if (hit != null)
				{
					IGaugeRenderer renderer = hit.GetRenderer();
					if (renderer != null)
					{
						renderer.NotifyClick(hit);
						this.container.PostNotification(renderer, hit, true);
					}
				}
			}
		}
	}
}
