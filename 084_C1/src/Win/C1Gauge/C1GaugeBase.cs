using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using C1.Win.C1Gauge.Design;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Base of the radial and linear gauges that a <see cref="C1Gauge"/> shows: a value scale from
	/// Minimum to Maximum, the main pointer and more pointers, the decorators drawn along the scale,
	/// the face and cover shapes, and the named common items the elements refer to.
	/// </summary>
	[ToolboxItem(false), DesignTimeVisible(false)]
	public abstract class C1GaugeBase : Component, ICloneable, IBindableComponent, IGaugeRenderer
	{
		private GaugeContainer container;
		private long id = GaugeHelper.NextId();
		private GaugeElement geometry;
		private bool visible = true;
		private bool hitTestable = true;
		private double minimum = 0d;
		private double maximum = 100d;
		private bool isReversed;
		private bool isLogarithmic;
		private double logarithmicBase = 10d;
		private double tolerance = 1e-6;
		private bool drawFaceOnTop;
		private bool drawDecoratorsLive;
		private bool disposed;
		private bool locationOverridden;
		private bool shadowPass;
		private Dictionary<int, List<double>>[] savedPrimary = new Dictionary<int, List<double>>[2];
		private Dictionary<int, List<double>>[] savedSecondary = new Dictionary<int, List<double>>[2];
		private BindingContext bindingContext;
		private ControlBindingsCollection dataBindings;

		private GaugePointer pointer;
		private PointerCollection morePointers;
		private GaugeDecoratorCollection decorators;
		private BaseShapeCollection faceShapes;
		private BaseShapeCollection coverShapes;
		private ElementLayout viewport;
		private CommonBorderCollection commonBorders;
		private CommonFillingCollection commonFillings;
		private CommonFontCollection commonFonts;
		private CommonGradientCollection commonGradients;
		private CommonImageCollection commonImages;
		private CommonShadowCollection commonShadows;
		private CommonShapeCollection commonShapes;
		private CommonColorMapCollection colorMaps;
		private CommonImageMapCollection imageMaps;

		public event EventHandler BeforeOwnerChanged;
		public event EventHandler AfterOwnerChanged;
		public event EventHandler ValueChanged;
		public event GaugeSelectedHandler PointerValueChanged;
		public event GaugeValueHandler FormatLabel;
		public event GaugeHoverHandler PointerDragBegin;
		public event GaugeHoverHandler PointerDragMove;
		public event GaugeHoverHandler PointerDragEnd;
		public event GaugeHoverHandler PointerDragCancel;
		public event MouseEventHandler Click;
		public event MouseEventHandler DoubleClick;

		protected C1GaugeBase()
		{
			this.viewport = new ElementLayout(this);
			this.commonBorders = new CommonBorderCollection(this);
			this.commonFillings = new CommonFillingCollection(this);
			this.commonFonts = new CommonFontCollection(this);
			this.commonGradients = new CommonGradientCollection(this);
			this.commonImages = new CommonImageCollection(this);
			this.commonShadows = new CommonShadowCollection(this);
			this.commonShapes = new CommonShapeCollection(this);
			this.colorMaps = new CommonColorMapCollection(this);
			this.imageMaps = new CommonImageMapCollection(this);
			this.faceShapes = new BaseShapeCollection(this);
			this.coverShapes = new BaseShapeCollection(this);
			this.decorators = new GaugeDecoratorCollection(this);
			this.morePointers = new PointerCollection(this);
			this.pointer = new GaugePointer(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !this.disposed)
			{
				this.disposed = true;
				if (this.container != null)
				{
					this.container.Gauges().Remove(this);
				}
				this.pointer.ReleaseImage();
				this.morePointers.DetachAll();
				this.decorators.ReinitializeAll();
				this.faceShapes.DetachAll();
				this.coverShapes.DetachAll();
			}
			base.Dispose(disposing);
		}

		#region engine members the gauges implement

		/// <summary>
		/// Gets the name of the XML element of the gauge's definition.
		/// </summary>
		internal abstract string GetElementName();

		/// <summary>
		/// Creates an empty gauge of the same kind (through the designer host when sited).
		/// </summary>
		internal abstract GaugeBase CreateInstance();

		internal abstract GaugeElement CreateGeometry();

		internal abstract bool IsOffScale();

		internal abstract double PointToValue(int x, int y);

		internal abstract double PointToValueClamped(int x, int y, double value, bool constrained);

		internal abstract void Draw(Graphics g, GaugePointer pointer, bool shadow);

		#endregion

		#region public properties

		/// <summary>
		/// Gets the name of the gauge: the name of its site, or an empty string.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get { return this.Site != null ? this.Site.Name : string.Empty; }
		}

		/// <summary>
		/// Gets the <see cref="C1Gauge"/> control that shows the gauge.
		/// </summary>
		[Browsable(false)]
		public C1Gauge Owner
		{
			get { return this.container != null ? this.container.OwnerControl() as C1Gauge : null; }
		}

		public bool Visible
		{
			get { return this.visible; }
			set
			{
				if (this.visible != value)
				{
					this.visible = value;
					if (this.container != null)
					{
						this.container.Invalidate(true);
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the elements of the gauge can be hit by the mouse.
		/// </summary>
		public bool HitTestable
		{
			get { return this.hitTestable; }
			set
			{
				if (this.hitTestable != value)
				{
					this.hitTestable = value;
					if (this.container != null)
					{
						this.container.BitmapCacheValue().RemoveFromGauge(this);
						this.container.Invalidate(true);
					}
				}
			}
		}

		/// <summary>
		/// Gets the bounds of the gauge in the control, as laid out by the last paint.
		/// </summary>
		[Browsable(false)]
		public Rectangle Bounds
		{
			get { return this.GetGeometry().Bounds; }
		}

		public double Minimum
		{
			get { return this.minimum; }
			set { this.SetScale(ref this.minimum, value); }
		}

		public double Maximum
		{
			get { return this.maximum; }
			set { this.SetScale(ref this.maximum, value); }
		}

		public bool IsReversed
		{
			get { return this.isReversed; }
			set
			{
				if (this.isReversed != value)
				{
					this.isReversed = value;
					this.Invalidate(true);
				}
			}
		}

		public bool IsLogarithmic
		{
			get { return this.isLogarithmic; }
			set
			{
				if (this.isLogarithmic != value)
				{
					this.isLogarithmic = value;
					this.UpdatePointers();
				}
			}
		}

		public double LogarithmicBase
		{
			get { return this.logarithmicBase; }
			set
			{
				if (value > 0 && value != 1 && this.logarithmicBase != value)
				{
					this.logarithmicBase = value;
					this.Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets how close two tick values may be before a decorator of a sequence skips the
		/// second one.
		/// </summary>
		public double Tolerance
		{
			get { return this.tolerance; }
			set
			{
				if (value >= 0 && this.tolerance != value)
				{
					this.tolerance = value;
					this.Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the face shapes of the gauge are drawn just under its own decorators,
		/// over the decorators of the gauges before it, rather than under every gauge.
		/// </summary>
		public bool DrawFaceOnTop
		{
			get { return this.drawFaceOnTop; }
			set
			{
				if (this.drawFaceOnTop != value)
				{
					this.drawFaceOnTop = value;
					this.Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the decorators of the gauge (and the items drawn after them) are
		/// drawn in every paint instead of being kept in the cached background.
		/// </summary>
		public bool DrawDecoratorsLive
		{
			get { return this.drawDecoratorsLive; }
			set
			{
				if (this.drawDecoratorsLive != value)
				{
					this.drawDecoratorsLive = value;
					this.Invalidate(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the value of the main pointer.
		/// </summary>
		[Bindable(true)]
		public double Value
		{
			get { return this.pointer.Value(); }
			set { this.pointer.Value(value); }
		}

		[Browsable(false)]
		public GaugePointer Pointer
		{
			get { return this.pointer; }
		}

		[Editor(typeof(PointerCollectionEditor), typeof(UITypeEditor))]
		public PointerCollection MorePointers
		{
			get { return this.morePointers; }
		}

		[Editor(typeof(DecoratorCollectionEditor), typeof(UITypeEditor))]
		public GaugeDecoratorCollection Decorators
		{
			get { return this.decorators; }
		}

		[Editor(typeof(ShapeCollectionEditor), typeof(UITypeEditor))]
		public BaseShapeCollection FaceShapes
		{
			get { return this.faceShapes; }
		}

		[Editor(typeof(ShapeCollectionEditor), typeof(UITypeEditor))]
		public BaseShapeCollection CoverShapes
		{
			get { return this.coverShapes; }
		}

		public ElementLayout Viewport
		{
			get { return this.viewport; }
		}

		public CommonBorderCollection CommonBorders
		{
			get { return this.commonBorders; }
		}

		public CommonFillingCollection CommonFillings
		{
			get { return this.commonFillings; }
		}

		public CommonFontCollection CommonFonts
		{
			get { return this.commonFonts; }
		}

		public CommonGradientCollection CommonGradients
		{
			get { return this.commonGradients; }
		}

		public CommonImageCollection CommonImages
		{
			get { return this.commonImages; }
		}

		public CommonShadowCollection CommonShadows
		{
			get { return this.commonShadows; }
		}

		public CommonShapeCollection CommonShapes
		{
			get { return this.commonShapes; }
		}

		public CommonColorMapCollection ColorMaps
		{
			get { return this.colorMaps; }
		}

		public CommonImageMapCollection ImageMaps
		{
			get { return this.imageMaps; }
		}

		#endregion

		#region loading and saving

		/// <summary>
		/// Loads the gauge from the definition that the document holds (its root element is named as
		/// the gauge kind, e.g. radialGauge).
		/// </summary>
		public void Load(XmlDocument document)
		{
			XmlNode node = document.SelectSingleNode(this.GetElementName());
			if (node == null)
			{
				throw new XmlException(string.Format("Definition of the {0} is not found.", this.GetElementName()));
			}
			this.LoadDefinition(node);
		}

		public void Load(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			this.Load(document);
		}

		public void Save(string fileName)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(fileName, settings))
			{
				this.Save(writer);
			}
		}

		/// <summary>
		/// Writes the definition of the gauge.
		/// </summary>
		public void Save(XmlWriter writer)
		{
			writer.WriteStartElement(this.GetElementName());
			this.WriteXml(writer);
			this.WriteCap(writer);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Loads the appearance that <see cref="SaveView(string)"/> wrote for this gauge.
		/// </summary>
		public void LoadView(string fileName)
		{
			XmlDocument document = new XmlDocument();
			document.Load(fileName);
			XmlNode node = document.SelectSingleNode("gaugeView");
			if (node == null)
			{
				throw new XmlException("Definition of a View for the Gauge is not found.");
			}
			if (XmlAttributeHelper.ReadViewTag(node) != this.id)
			{
				throw new XmlException("This View was created for the other instance of the Gauge.");
			}
			this.LoadViewNode(node);
		}

		public void SaveView(string fileName)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			using (XmlWriter writer = XmlWriter.Create(fileName, settings))
			{
				this.SaveView(writer);
			}
		}

		/// <summary>
		/// Writes the appearance of the gauge, tagged with its id.
		/// </summary>
		public void SaveView(XmlWriter writer)
		{
			writer.WriteStartElement("gaugeView");
			this.SerializeXml(writer);
			this.WriteCapChild(writer);
			writer.WriteEndElement();
		}

		internal void LoadDefinition(XmlNode node)
		{
			this.BeginUpdate();
			try
			{
				this.DeserializeXml(node);
				this.ReadCap(node);
			}
			finally
			{
				this.EndUpdate();
			}
		}

		internal void LoadViewNode(XmlNode node)
		{
			this.BeginUpdate();
			try
			{
				this.ReadXml(node);
				this.ReadCapChild(node);
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>
		/// Puts every setting of the gauge back to its default.
		/// </summary>
		internal void ResetLayout()
		{
			this.LoadDefinition(XmlAttributeHelper.DummyElement());
		}

		/// <summary>
		/// Reads the attributes of a definition.
		/// </summary>
		internal virtual void DeserializeXml(XmlNode node)
		{
			this.id = XmlAttributeHelper.ReadViewTag(node);
			this.ReadAppearance(node);
			this.HitTestable = XmlAttributeHelper.ReadBoolAttribute(node, "hitTestable", true);
			this.Minimum = XmlAttributeHelper.ReadDoubleAttribute(node, "minimum", 0d);
			this.Maximum = XmlAttributeHelper.ReadDoubleAttribute(node, "maximum", 100d);
			this.IsLogarithmic = XmlAttributeHelper.ReadBoolAttribute(node, "isLogarithmic", false);
			this.LogarithmicBase = XmlAttributeHelper.ReadDoubleAttribute(node, "logarithmicBase", 10d);
			this.Tolerance = XmlAttributeHelper.ReadDoubleAttribute(node, "tolerance", 1e-6);
			this.DrawFaceOnTop = XmlAttributeHelper.ReadBoolAttribute(node, "drawFaceOnTop", false);
			this.DrawDecoratorsLive = XmlAttributeHelper.ReadBoolAttribute(node, "drawDecoratorsLive", false);
		}

		/// <summary>
		/// Reads the child elements of a definition.
		/// </summary>
		internal virtual void ReadCap(XmlNode node)
		{
			this.ReadCommonItems(node);
			this.pointer.LoadFromNode(XmlAttributeHelper.SelectNodeOrDummy(node, "pointer"));
			this.morePointers.DetachAll();
			foreach (XmlNode pointerNode in node.SelectNodes("morePointers/pointer"))
			{
				GaugePointer morePointer = new GaugePointer();
				this.morePointers.AddPointer(morePointer);
				morePointer.LoadFromNode(pointerNode);
			}
			this.decorators.ReinitializeAll();
			GaugeHelper.LoadScaleItems(node, this.decorators, "decorators");
		}

		internal virtual void WriteXml(XmlWriter writer)
		{
			XmlAttributeHelper.WriteViewTag(writer, this.id);
			this.WriteAppearance(writer);
			XmlAttributeHelper.WriteBoolAttribute(writer, "hitTestable", this.hitTestable, true);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "minimum", this.minimum, 0d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "maximum", this.maximum, 100d);
			XmlAttributeHelper.WriteBoolAttribute(writer, "isLogarithmic", this.isLogarithmic, false);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "logarithmicBase", this.logarithmicBase, 10d);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "tolerance", this.tolerance, 1e-6);
			XmlAttributeHelper.WriteBoolAttribute(writer, "drawFaceOnTop", this.drawFaceOnTop, false);
			XmlAttributeHelper.WriteBoolAttribute(writer, "drawDecoratorsLive", this.drawDecoratorsLive, false);
		}

		internal virtual void WriteCap(XmlWriter writer)
		{
			this.WriteCommonItems(writer);
			if (GaugeHelper.ShouldSerializeProperties(this.pointer))
			{
				this.pointer.WriteXml(writer);
			}
			if (this.morePointers.Count > 0)
			{
				writer.WriteStartElement("morePointers");
				foreach (GaugePointer morePointer in this.morePointers)
				{
					morePointer.WriteXml(writer);
				}
				writer.WriteEndElement();
			}
			if (this.decorators.Count > 0)
			{
				writer.WriteStartElement("decorators");
				foreach (GaugeElement2 decorator in this.decorators)
				{
					decorator.WriteElement(writer);
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Reads the attributes of a view (those of a definition that only change the look).
		/// </summary>
		internal virtual void ReadXml(XmlNode node)
		{
			this.ReadAppearance(node);
		}

		private void ReadAppearance(XmlNode node)
		{
			this.Visible = XmlAttributeHelper.ReadBoolAttribute(node, "visible", true);
			this.IsReversed = XmlAttributeHelper.ReadBoolAttribute(node, "isReversed", false);
		}

		private void WriteAppearance(XmlWriter writer)
		{
			XmlAttributeHelper.WriteBoolAttribute(writer, "visible", this.visible, true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "isReversed", this.isReversed, false);
		}

		/// <summary>
		/// Reads the child elements of a view. Pointers and decorators that the view does not find by
		/// their id are left as they are.
		/// </summary>
		internal virtual void ReadCapChild(XmlNode node)
		{
			this.ReadCommonItems(node);
			this.pointer.LoadViewFromNode(XmlAttributeHelper.SelectNodeOrDummy(node, "pointerView"));
			foreach (XmlNode pointerNode in node.SelectNodes("morePointers/pointerView"))
			{
				GaugePointer morePointer = this.morePointers.FindById(XmlAttributeHelper.ReadViewTag(pointerNode));
				if (morePointer != null)
				{
					morePointer.LoadViewFromNode(pointerNode);
				}
			}
			foreach (XmlNode decoratorNode in node.SelectNodes("decorators/decoratorView"))
			{
				GaugeElement2 decorator = this.decorators.FindById(XmlAttributeHelper.ReadViewTag(decoratorNode));
				if (decorator != null)
				{
					decorator.ReadDecoratorView(decoratorNode);
				}
			}
		}

		internal virtual void SerializeXml(XmlWriter writer)
		{
			XmlAttributeHelper.WriteViewTag(writer, this.id);
			this.WriteAppearance(writer);
		}

		internal virtual void WriteCapChild(XmlWriter writer)
		{
			this.WriteCommonItems(writer);
			this.pointer.WriteView(writer);
			if (this.morePointers.Count > 0)
			{
				writer.WriteStartElement("morePointers");
				foreach (GaugePointer morePointer in this.morePointers)
				{
					morePointer.WriteView(writer);
				}
				writer.WriteEndElement();
			}
			if (this.decorators.Count > 0)
			{
				writer.WriteStartElement("decorators");
				foreach (GaugeElement2 decorator in this.decorators)
				{
					decorator.WriteDecoratorView(writer);
				}
				writer.WriteEndElement();
			}
		}

		private void ReadCommonItems(XmlNode node)
		{
			this.viewport.ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "viewport"));
			this.commonBorders.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("commonBorders/commonBorder"))
			{
				CommonBorder2 item = new CommonBorder2();
				this.commonBorders.Add(item);
				item.ReadXml(itemNode);
			}
			this.commonFillings.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("commonFillings/commonFilling"))
			{
				CommonFilling2 item = new CommonFilling2();
				this.commonFillings.Add(item);
				item.ReadXml(itemNode);
			}
			this.commonFonts.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("commonFonts/commonFont"))
			{
				CommonFont2 item = new CommonFont2();
				this.commonFonts.Add(item);
				item.ReadXml(itemNode);
			}
			this.commonGradients.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("commonGradients/commonGradient"))
			{
				CommonGradient2 item = new CommonGradient2();
				this.commonGradients.Add(item);
				item.ReadXml(itemNode);
			}
			this.commonImages.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("commonImages/commonImage"))
			{
				CommonImage2 item = new CommonImage2();
				this.commonImages.Add(item);
				item.ReadXml(itemNode);
			}
			this.commonShadows.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("commonShadows/commonShadow"))
			{
				CommonShadow2 item = new CommonShadow2();
				this.commonShadows.Add(item);
				item.ReadXml(itemNode);
			}
			this.commonShapes.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("commonShapes/commonShape"))
			{
				CommonShape2 item = new CommonShape2();
				this.commonShapes.Add(item);
				item.ReadXml(itemNode);
			}
			this.colorMaps.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("colorMaps/colorMap"))
			{
				ValueColorMap item = new ValueColorMap();
				this.colorMaps.Add(item);
				item.ReadXml(itemNode);
			}
			this.imageMaps.ReinitializeAll();
			foreach (XmlNode itemNode in node.SelectNodes("imageMaps/imageMap"))
			{
				ImageMap item = new ImageMap();
				this.imageMaps.Add(item);
				item.ReadXml(itemNode);
			}
			this.faceShapes.DetachAll();
			GaugeHelper.LoadAnnotations(node, this.faceShapes, "faceShapes");
			this.coverShapes.DetachAll();
			GaugeHelper.LoadAnnotations(node, this.coverShapes, "coverShapes");
		}

		private void WriteCommonItems(XmlWriter writer)
		{
			if (GaugeHelper.ShouldSerializeProperties(this.viewport))
			{
				this.viewport.WriteXml(writer, "viewport");
			}
			WriteItems(writer, "commonBorders", this.commonBorders);
			WriteItems(writer, "commonFillings", this.commonFillings);
			WriteItems(writer, "commonFonts", this.commonFonts);
			WriteItems(writer, "commonGradients", this.commonGradients);
			WriteItems(writer, "commonImages", this.commonImages);
			WriteItems(writer, "commonShadows", this.commonShadows);
			WriteItems(writer, "commonShapes", this.commonShapes);
			WriteItems(writer, "colorMaps", this.colorMaps);
			WriteItems(writer, "imageMaps", this.imageMaps);
			WriteShapes(writer, "faceShapes", this.faceShapes);
			WriteShapes(writer, "coverShapes", this.coverShapes);
		}

		private static void WriteItems(XmlWriter writer, string name, CommonItemCollection items)
		{
			if (items.Count > 0)
			{
				writer.WriteStartElement(name);
				foreach (GaugeElement3 item in items)
				{
					item.WriteXml(writer);
				}
				writer.WriteEndElement();
			}
		}

		private static void WriteShapes(XmlWriter writer, string name, BaseShapeCollection shapes)
		{
			if (shapes.Count > 0)
			{
				writer.WriteStartElement(name);
				foreach (GaugeShape shape in shapes)
				{
					shape.WriteXml(writer);
				}
				writer.WriteEndElement();
			}
		}

		#endregion

		#region copying

		object ICloneable.Clone()
		{
			GaugeBase clone = this.CreateInstance();
			clone.CopyFrom(this);
			return clone;
		}

		/// <summary>
		/// Copies the settings and the items of another gauge of the same kind; the items are cloned.
		/// </summary>
		internal virtual void CopyFrom(GaugeBase source)
		{
			this.visible = source.visible;
			this.hitTestable = source.hitTestable;
			this.minimum = source.minimum;
			this.maximum = source.maximum;
			this.isReversed = source.isReversed;
			this.isLogarithmic = source.isLogarithmic;
			this.logarithmicBase = source.logarithmicBase;
			this.tolerance = source.tolerance;
			this.drawFaceOnTop = source.drawFaceOnTop;
			this.drawDecoratorsLive = source.drawDecoratorsLive;
			this.viewport.CopyFrom(source.viewport);
			this.pointer.CopyFrom(source.pointer);
			foreach (GaugePointer morePointer in source.morePointers)
			{
				this.morePointers.AddPointer((GaugePointer)((ICloneable)morePointer).Clone());
			}
			foreach (GaugeElement2 decorator in source.decorators)
			{
				this.decorators.Add((GaugeElement2)((ICloneable)decorator).Clone());
			}
			foreach (GaugeShape shape in source.faceShapes)
			{
				this.faceShapes.AddShape((GaugeShape)((ICloneable)shape).Clone());
			}
			foreach (GaugeShape shape in source.coverShapes)
			{
				this.coverShapes.AddShape((GaugeShape)((ICloneable)shape).Clone());
			}
		}

		#endregion

		#region owner, layout and painting

		internal GaugeContainer GetContainer()
		{
			return this.container;
		}

		internal void SetOwner(GaugeContainer owner)
		{
			if (!object.ReferenceEquals(this.container, owner))
			{
				if (this.BeforeOwnerChanged != null)
				{
					this.BeforeOwnerChanged(this, EventArgs.Empty);
				}
				this.container = owner;
				if (this.AfterOwnerChanged != null)
				{
					this.AfterOwnerChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Gets the layout of the pointer, which places the scale in the control.
		/// </summary>
		internal GaugeElement GetGeometry()
		{
			if (this.geometry == null)
			{
				this.geometry = this.CreateGeometry();
			}
			return this.geometry;
		}

		internal long ID
		{
			get { return this.id; }
		}

		internal bool IsDisposed
		{
			get { return this.disposed; }
		}

		/// <summary>
		/// Gets or sets whether the gauge was created by the engine for its own use.
		/// </summary>
		internal bool InternallyCreated { get; set; }

		/// <summary>
		/// Repaints the control; clearCaches also drops the cached background and cover layers.
		/// </summary>
		internal void Invalidate(bool clearCaches)
		{
			if (this.container != null && this.visible)
			{
				this.container.Invalidate(clearCaches);
			}
		}

		private void BeginUpdate()
		{
			if (this.container != null)
			{
				this.container.BeginUpdate();
			}
		}

		private void EndUpdate()
		{
			if (this.container != null)
			{
				this.container.EndUpdate();
			}
			else
			{
				this.UpdatePointers();
			}
		}

		private void SetScale(ref double field, double value)
		{
			if (field != value && !double.IsNaN(value))
			{
				field = value;
				this.UpdatePointers();
			}
		}

		/// <summary>
		/// Puts the pointers at their values on the changed scale.
		/// </summary>
		private void UpdatePointers()
		{
			this.pointer.UpdateAnimation(true);
			foreach (GaugePointer morePointer in this.morePointers)
			{
				morePointer.UpdateAnimation(true);
			}
			this.Invalidate(true);
		}

		internal void OnPointersChanged(bool clearCaches)
		{
			this.Invalidate(clearCaches);
		}

		/// <summary>
		/// Gets whether a decorator after the cached background takes tick values of a sequence.
		/// </summary>
		internal bool HasLocationOverride()
		{
			return this.locationOverridden;
		}

		internal void SetLocationOverride(bool value)
		{
			this.locationOverridden = value;
		}

		/// <summary>
		/// Gets whether the tick values of the sequences were kept before a shadow pass.
		/// </summary>
		internal bool IsShadowPass()
		{
			return this.shadowPass;
		}

		internal void SetShadowPass(bool value)
		{
			this.shadowPass = value;
		}

		/// <summary>
		/// Keeps a copy of the tick values that the decorators of the sequences took so far: in the
		/// background slot (cache) or in the shadow slot.
		/// </summary>
		internal void SaveValues(bool cache)
		{
			GaugeElement element = this.GetGeometry();
			int slot = cache ? 0 : 1;
			this.savedPrimary[slot] = Copy(element.PrimaryValues);
			this.savedSecondary[slot] = Copy(element.SecondaryValues);
		}

		/// <summary>
		/// Puts back the tick values kept by <see cref="SaveValues"/>.
		/// </summary>
		internal void RestoreValues(bool cache)
		{
			int slot = cache ? 0 : 1;
			if (this.savedPrimary[slot] != null)
			{
				this.GetGeometry().CopyValues(this.savedPrimary[slot], this.savedSecondary[slot]);
			}
		}

		private static Dictionary<int, List<double>> Copy(Dictionary<int, List<double>> values)
		{
			Dictionary<int, List<double>> copy = new Dictionary<int, List<double>>(values.Count);
			foreach (KeyValuePair<int, List<double>> pair in values)
			{
				copy.Add(pair.Key, new List<double>(pair.Value));
			}
			return copy;
		}

		#endregion

		#region values

		/// <summary>
		/// Gets where a value lies on the scale: 0 at Minimum, 1 at Maximum.
		/// </summary>
		internal double ValueToFraction(double value)
		{
			return this.ValueToFraction(value, this.minimum, this.maximum);
		}

		/// <summary>
		/// Gets where a value lies between two values of the scale: 0 at from, 1 at to (measured on
		/// the logarithms on a logarithmic gauge).
		/// </summary>
		internal double ValueToFraction(double value, double from, double to)
		{
			if (this.isLogarithmic)
			{
				value = Math.Log(Math.Max(value, double.Epsilon));
				from = Math.Log(Math.Max(from, double.Epsilon));
				to = Math.Log(Math.Max(to, double.Epsilon));
			}
			return to == from ? 0d : (value - from) / (to - from);
		}

		/// <summary>
		/// Gets the value at a place of the scale (0 at Minimum, 1 at Maximum).
		/// </summary>
		internal double FractionToValue(double fraction)
		{
			if (this.isLogarithmic)
			{
				double from = Math.Log(Math.Max(this.minimum, double.Epsilon));
				double to = Math.Log(Math.Max(this.maximum, double.Epsilon));
				return Math.Exp(from + (to - from) * fraction);
			}
			return this.minimum + (this.maximum - this.minimum) * fraction;
		}

		/// <summary>
		/// Gets the scaled value of a pointer: index 0 is the main pointer, index i the pointer i - 1
		/// of MorePointers. Without immediate, the value the animation shows now. NaN when there is
		/// no such pointer.
		/// </summary>
		internal double GetPointerValue(int index, bool immediate)
		{
			GaugePointer target = null;
			if (index == 0)
			{
				target = this.pointer;
			}
			else if (index > 0 && index <= this.morePointers.Count)
			{
				target = this.morePointers[index - 1];
			}
			if (target == null)
			{
				return double.NaN;
			}
			return immediate ? target.ScaledValue() : target.GetDisplayedValue();
		}

		/// <summary>
		/// Finds a common image by name in the gauge, then in the control.
		/// </summary>
		internal CommonImage2 FindCommonImage(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return null;
			}
			CommonImage2 image = this.commonImages[name];
			if (image == null && this.container != null)
			{
				image = this.container.CommonImagesValue()[name];
			}
			return image;
		}

		#endregion

		#region events

		internal void OnValueChanged()
		{
			if (this.ValueChanged != null)
			{
				this.ValueChanged(this, EventArgs.Empty);
			}
		}

		internal void OnPointerValueChanged(GaugePointer changed)
		{
			if (this.PointerValueChanged != null)
			{
				this.PointerValueChanged(this, new HitElementEventArgs(changed));
			}
		}

		internal void OnFormatLabel(GaugeValueEventArgs e)
		{
			if (this.FormatLabel != null)
			{
				this.FormatLabel(this, e);
			}
		}

		internal void OnClick(MouseEventArgs e)
		{
			if (this.Click != null)
			{
				this.Click(this, e);
			}
		}

		internal void OnDoubleClick(MouseEventArgs e)
		{
			if (this.DoubleClick != null)
			{
				this.DoubleClick(this, e);
			}
		}

		internal void OnPointerDragBegin(GaugePointer dragged, MouseEventArgs e, double value)
		{
			RaiseDrag(this.PointerDragBegin, dragged, e, value);
		}

		internal void OnPointerDragMove(GaugePointer dragged, MouseEventArgs e, double value)
		{
			RaiseDrag(this.PointerDragMove, dragged, e, value);
		}

		internal void OnPointerDragEnd(GaugePointer dragged, MouseEventArgs e, double value)
		{
			RaiseDrag(this.PointerDragEnd, dragged, e, value);
		}

		internal void OnPointerDragCancel(GaugePointer dragged, MouseEventArgs e, double value)
		{
			RaiseDrag(this.PointerDragCancel, dragged, e, value);
		}

		private void RaiseDrag(GaugeHoverHandler handler, GaugePointer dragged, MouseEventArgs e, double value)
		{
			if (handler != null)
			{
				handler(this, new RangeMouseEventArgs(dragged, e, value));
			}
		}

		#endregion

		#region data binding

		[Browsable(false)]
		public BindingContext BindingContext
		{
			get
			{
				if (this.bindingContext == null && this.container != null)
				{
					return this.container.BindingContextValue();
				}
				return this.bindingContext;
			}
			set
			{
				this.bindingContext = value;
				this.UpdateBindings();
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ControlBindingsCollection DataBindings
		{
			get
			{
				if (this.dataBindings == null)
				{
					this.dataBindings = new ControlBindingsCollection(this);
				}
				return this.dataBindings;
			}
		}

		/// <summary>
		/// Gets the binding context set on the gauge itself; without one the gauge uses the control's.
		/// </summary>
		internal BindingContext GetOwnBindingContext()
		{
			return this.bindingContext;
		}

		/// <summary>
		/// Binds the data bindings of the gauge in its current binding context.
		/// </summary>
		internal void UpdateBindings()
		{
			if (this.dataBindings != null)
			{
				foreach (Binding binding in this.dataBindings)
				{
					BindingContext.UpdateBinding(this.BindingContext, binding);
				}
			}
		}

		#endregion

		#region IGaugeRenderer

		GaugeBase IGaugeElement.GetOwner()
		{
			return this;
		}

		GaugeContainer IGaugeElement.GetContainer()
		{
			return this.container;
		}

		void IGaugeElement.NotifyChanged(bool clearCaches)
		{
			this.Invalidate(clearCaches);
		}

		/// <summary>
		/// Draws the face or cover shapes of the gauge inside its viewport.
		/// </summary>
		void IGaugeRenderer.Render(Graphics g, BaseShapeCollection shapes)
		{
			GaugeElement element = this.GetGeometry();
			LayoutBounds bounds = new LayoutBounds();
			bounds.Thickness = element.Thickness;
			foreach (GaugeShape shape in shapes)
			{
				if (shape.Visible())
				{
					shape.Viewport().ComputeLayout(element, bounds, shape.CenterPointX(), shape.CenterPointY());
					if (!bounds.IsEmpty())
					{
						shape.Render(g, bounds);
					}
				}
			}
		}

		Region IGaugeRenderer.GetRegion(FillableShape shape, double scale)
		{
			GaugeElement element = this.GetGeometry();
			LayoutBounds bounds = new LayoutBounds();
			bounds.Thickness = element.Thickness;
			shape.Viewport().ComputeLayout(element, bounds, shape.CenterPointX(), shape.CenterPointY());
			return bounds.IsEmpty() ? null : shape.BuildRegion(bounds, scale);
		}

		FillableShape IGaugeRenderer.FindElement(string name)
		{
			return GaugeHelper.FindByName(name, this.faceShapes, this.coverShapes);
		}

		void IGaugeRenderer.NotifyEnter(object sender)
		{
			this.Renderer().NotifyEnter(sender);
		}

		void IGaugeRenderer.NotifyLeave(object sender)
		{
			this.Renderer().NotifyLeave(sender);
		}

		void IGaugeRenderer.NotifyClick(object sender)
		{
			this.Renderer().NotifyClick(sender);
		}

		void IGaugeRenderer.NotifyReset(object sender)
		{
			this.Renderer().NotifyReset(sender);
		}

		void IGaugeRenderer.HandleMouseDown(object sender, MouseEventArgs e)
		{
			this.Renderer().HandleMouseDown(sender, e);
		}

		void IGaugeRenderer.HandleMouseMove(object sender, MouseEventArgs e)
		{
			this.Renderer().HandleMouseMove(sender, e);
		}

		void IGaugeRenderer.HandleMouseUp(object sender, MouseEventArgs e)
		{
			this.Renderer().HandleMouseUp(sender, e);
		}

		void IGaugeRenderer.NotifyDispose(object sender)
		{
			this.Renderer().NotifyDispose(sender);
		}

		/// <summary>
		/// The control raises the element events of the gauge's elements.
		/// </summary>
		private IGaugeRenderer Renderer()
		{
			return this.container;
		}

		#endregion
	}
}
