/*
 * Holds the state and behaviour shared by gauge shapes: name, visibility, hit-testability, a
 * center point relative to the drawing bounds, a viewport layout and a collection of clippings,
 * plus the owner renderer the shape is attached to. Setters compare against the current value and
 * report a change to the owner through Invalidate or NotifyChanged, so nothing is reported while
 * no owner is set. Shapes round-trip through XML, with the read and write sides using the same
 * attribute names and defaults. Cloning builds a fresh instance via CreateInstance and fills it
 * with CopyFrom, and the drawing helpers reach the owner's container for clipping and hit-region
 * caching.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using C1.Win.C1Gauge;

namespace C1.Win.C1Gauge
{
	/// <summary>
	/// Base class of the shapes shown on a gauge.
	/// </summary>
	public abstract class C1GaugeBaseShape : ICloneable, IDisposable, IGaugeHost, IGaugeElement
	{
		/// <summary>
		/// Either a gauge or a gauge container, judging by the type checks below, and null until
		/// SetOwnerRef; the drawing helpers at the end require it and its container to be non-null.
		/// </summary>
		private IGaugeRenderer m_owner;
		private ElementLayout m_viewport;
		private ClippingCollection m_clippings;
		/// <summary>
		/// Fractions of the layout bounds, so 0.5 is the middle; ToPixelX and ToPixelY turn them
		/// into pixels.
		/// </summary>
		private double m_centerPointX = 0.5;
		private double m_centerPointY = 0.5;
		private string m_name = string.Empty;
		private bool m_visible = true;
		private bool m_hitTestable = true;

		/// <summary>
		/// Gets the name of the XML element that holds the shape.
		/// </summary>
		internal abstract string GetElementName();

		/// <summary>
		/// Creates a new instance of the same shape type.
		/// </summary>
		internal abstract GaugeShape CreateInstance();

		/// <summary>
		/// Draws the shape within the given bounds.
		/// </summary>
		internal abstract void Render(Graphics g, LayoutBounds bounds);

		/// <summary>
		/// Constructs an instance of GaugeShape object.
		/// </summary>
		public C1GaugeBaseShape()
		{
			// Both are created once with this shape as their owner and never replaced, so
			// Viewport() and Clippings() never return null.
			m_viewport = new ElementLayout(this);
			m_clippings = new ClippingCollection(this);
		}

		internal virtual void ReleaseResources()
		{
		}

		#region design time parameter serialization implementation

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadFromDocument(XmlDocument doc)
		{
			// The XPath is evaluated against the document node, so only a root element with
			// exactly this name is read; if it is absent, the shape is left unchanged.
			XmlNode node = doc.SelectSingleNode(this.GetElementName());
			if (node != null)
				this.ReadXml(node);
		}

		internal void ReadXml(XmlNode node)
		{
			this.ReadAttributes(node);
			ReadChildren(node);
		}

		internal virtual void ReadAttributes(XmlNode node)
		{
			// Each attribute falls back to the same default as its field initializer and as
			// WriteAttributes uses, so an absent attribute restores the value a new shape has.
			this.SetName(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
			this.SetVisible(XmlAttributeHelper.ReadBoolAttribute(node, "visible", true));
			this.SetHitTestable(XmlAttributeHelper.ReadBoolAttribute(node, "hitTestable", true));
			this.SetCenterPointX(XmlAttributeHelper.ReadDoubleAttribute(node, "centerPointX", 0.5));
			this.SetCenterPointY(XmlAttributeHelper.ReadDoubleAttribute(node, "centerPointY", 0.5));
		}

		internal virtual void ReadChildren(XmlNode node)
		{
			this.Viewport().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "viewport"));
			// Existing clippings are cleared first, so reading replaces the collection instead of
			// appending, keeping the XML order.
			this.Clippings().Clear();
			foreach (XmlNode clippingNode in node.SelectNodes("clippings/clipping"))
			{
				Clipping clipping = new Clipping();
				this.Clippings().Add(clipping);
				clipping.LoadFrom(clippingNode);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void WriteXml(XmlWriter writer)
		{
			// Uses the same element name that LoadFromDocument looks for, so written output can be
			// loaded back.
			writer.WriteStartElement(this.GetElementName());
			this.WriteAttributes(writer);
			WriteChildren(writer);
			writer.WriteEndElement();
		}

		internal virtual void WriteAttributes(XmlWriter writer)
		{
			XmlAttributeHelper.WriteStringAttribute(writer, "name", this.Name(), string.Empty);
			XmlAttributeHelper.WriteBoolAttribute(writer, "visible", this.Visible(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "hitTestable", this.HitTestable(), true);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "centerPointX", this.CenterPointX(), 0.5);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "centerPointY", this.CenterPointY(), 0.5);
		}

		internal virtual void WriteChildren(XmlWriter writer)
		{
			// The viewport is written only when ShouldSerializeViewport reports a need, and the
			// clippings element only when at least one clipping exists; on reading, a missing
			// clippings element leaves the collection empty.
			if (this.ShouldSerializeViewport())
				this.Viewport().WriteXml(writer, "viewport");
			if (this.ShouldSerializeClippings())
			{
				writer.WriteStartElement("clippings");
				foreach (Clipping clipping in this.Clippings())
					clipping.SaveTo(writer);
				writer.WriteEndElement();
			}
		}

		#endregion

		object ICloneable.Clone()
		{
			// CreateInstance supplies a new shape of the concrete type, and CopyFrom then fills in
			// the shared state.
			GaugeShape clone = CreateInstance();
			clone.CopyFrom(this);
			return clone;
		}

		internal virtual void CopyFrom(GaugeShape source)
		{
			// Name and owner are not copied here, so the clone keeps whatever CreateInstance gave
			// it and must be attached separately.
			m_visible = source.m_visible;
			m_hitTestable = source.m_hitTestable;
			m_centerPointX = source.m_centerPointX;
			m_centerPointY = source.m_centerPointY;
			// Clippings are cloned one by one and appended, so the two shapes never share Clipping
			// objects.
			m_viewport.CopyFrom(source.m_viewport);
			foreach (Clipping clipping in source.m_clippings)
				m_clippings.Add((Clipping)((ICloneable)clipping).Clone());
		}

		void IDisposable.Dispose()
		{
			this.ReleaseResources();
		}

		bool IGaugeHost.IsHitTestEnabled()
		{
			// True only when this shape's flag is set and the owner is a container, or is a gauge
			// whose own HitTestable is true; with a null owner or any other owner type it is
			// false, e.g. a hit-testable shape on a non-hit-testable gauge gives false.
			return m_hitTestable && (m_owner is GaugeContainer ||
				m_owner is GaugeBase && ((GaugeBase)m_owner).HitTestable);
		}

		IGaugeRenderer IGaugeHost.GetRenderer()
		{
			return m_owner;
		}

		GaugeBase IGaugeElement.GetOwner()
		{
			return m_owner as GaugeBase;
		}

		GaugeContainer IGaugeElement.GetContainer()
		{
			if (m_owner == null)
				return null;
			// Without an owner there is no container; otherwise the owner resolves it.
			return ((IGaugeElement)m_owner).GetContainer();
		}

		void IGaugeElement.NotifyChanged(bool active)
		{
			this.Invalidate();
		}

		public object GetOwnerTarget()
		{
			// For a container owner the hosting control is returned; otherwise the owner itself,
			// which may be null.
			if (m_owner is GaugeContainer)
				return ((GaugeContainer)m_owner).OwnerControl();
			return m_owner;
		}

		public bool HitTestable()
		{
			return m_hitTestable;
		}

		bool IGaugeHost.GetHitTestable()
		{
			return this.HitTestable();
		}

		public void SetHitTestable(bool value)
		{
			// Setting the same value does nothing and posts no notification.
			if (m_hitTestable != value)
			{
				m_hitTestable = value;
				if (m_owner != null)
				{
					GaugeBase gauge = m_owner as GaugeBase;
					// The container is notified only when the owner is not a gauge or the gauge is
					// itself hit-testable, a container exists, and its owner control is enabled;
					// otherwise only the field changes.
					if (gauge == null || gauge.HitTestable)
					{
						GaugeContainer container = ((IGaugeElement)m_owner).GetContainer();
						Enabler enabler = container != null ? (Enabler)container.OwnerControl() : null;
						if (enabler != null && enabler.Enabled)
							container.PostNotification(m_owner, this, false);
					}
				}
			}
		}

		void IGaugeHost.SetHitTestable(bool active)
		{
			this.SetHitTestable(active);
		}

		public string Name()
		{
			return m_name;
		}

		public void SetName(string value)
		{
			// Null is stored as the empty string, so Name() never returns null.
			if (value == null)
				value = string.Empty;
			if (m_name != value)
			{
				m_name = value;
				this.Invalidate();
			}
		}

		public double CenterPointX()
		{
			return m_centerPointX;
		}

		public void SetCenterPointX(double value)
		{
			// NaN is ignored and the previous value kept; infinities are accepted because only NaN
			// is tested.
			if (m_centerPointX != value && !double.IsNaN(value))
			{
				m_centerPointX = value;
				this.Invalidate();
			}
		}

		public double CenterPointY()
		{
			return m_centerPointY;
		}

		public void SetCenterPointY(double value)
		{
			if (m_centerPointY != value && !double.IsNaN(value))
			{
				m_centerPointY = value;
				this.Invalidate();
			}
		}

		public ElementLayout Viewport()
		{
			return m_viewport;
		}

		protected bool ShouldSerializeViewport()
		{
			return GaugeHelper.ShouldSerializeProperties(m_viewport);
		}

		public ClippingCollection Clippings()
		{
			return m_clippings;
		}

		protected bool ShouldSerializeClippings()
		{
			return m_clippings.Count > 0;
		}

		public bool Visible()
		{
			return m_visible;
		}

		public void SetVisible(bool value)
		{
			if (m_visible != value)
			{
				m_visible = value;
				// Calls the owner directly because Invalidate does nothing once the shape is
				// hidden, yet the owner must still learn that it disappeared.
				if (m_owner != null)
					((IGaugeElement)m_owner).NotifyChanged(true);
			}
		}

		/// <summary>
		/// Gets the text that identifies the shape and its place in the owner.
		/// </summary>
		public string GetDisplayName()
		{
			// Strips the namespace from the type name, e.g. "A.B.Shape" becomes "Shape".
			string text = GetType().ToString();
			text = text.Substring(text.LastIndexOf('.') + 1);
			string name = this.Name();
			string ownerName = string.Empty;
			string collectionName = string.Empty;
			int index = -1;

			if (m_owner is GaugeBase)
			{
				GaugeBase gauge = (GaugeBase)m_owner;
				ownerName = gauge.Name;
				// The shape's index is looked up only when the owner has a non-empty name;
				// FaceShapes is tried first, then CoverShapes, and if it is in neither the index
				// stays -1 and the collection name is not used.
				if (ownerName.Length > 0)
				{
					index = gauge.FaceShapes.IndexOfShape(this);
					if (index >= 0)
						collectionName = ".FaceShapes";
					else
					{
						index = gauge.CoverShapes.IndexOfShape(this);
						collectionName = ".CoverShapes";
					}
				}
			}
			else if (m_owner is GaugeContainer)
			{
				GaugeContainer container = (GaugeContainer)m_owner;
				IComponent component = container.OwnerControl() as IComponent;
				// For a container the owner name comes from the site of its control, so an unsited
				// control yields an empty name and no index.
				if (component != null && component.Site != null)
					ownerName = component.Site.Name;
				if (ownerName.Length > 0)
				{
					index = container.FaceShapesValue().IndexOfShape(this);
					if (index >= 0)
						collectionName = ".FaceShapes";
					else
					{
						index = container.CoverShapesValue().IndexOfShape(this);
						collectionName = ".CoverShapes";
					}
				}
			}

			// With type Shape, name "n", owner "gauge1" and index 2 in FaceShapes this gives
			// "Shape [n, gauge1.FaceShapes(2)]", or "Shape [gauge1.FaceShapes(2)]" without a name;
			// when unlisted but named it gives "Shape [n]", otherwise just "Shape".
			if (index >= 0)
			{
				if (name.Length > 0)
					text = string.Format("{0} [{1}, {2}{3}({4})]", text, name, ownerName, collectionName, index);
				else
					text = string.Format("{0} [{1}{2}({3})]", text, ownerName, collectionName, index);
			}
			else if (name.Length > 0)
				text = string.Format("{0} [{1}]", text, name);
			return text;
		}

		internal IGaugeRenderer GetOwnerRef()
		{
			return m_owner;
		}

		internal void SetOwnerRef(IGaugeRenderer owner)
		{
			m_owner = owner;
		}

		internal float ToPixelX(LayoutBounds bounds)
		{
			// x = OriginX + Width × CenterPointX; origin 10, width 200 and center 0.5 give 110.
			return (float)(bounds.Width * this.CenterPointX() + bounds.OriginX);
		}

		internal float ToPixelY(LayoutBounds bounds)
		{
			return (float)(bounds.Height * this.CenterPointY() + bounds.OriginY);
		}

		/// <summary>
		/// Requires an owner that has a container; this shape is passed as a FillableShape, which
		/// is null if it is not one.
		/// </summary>
		internal void RenderWithOwner(Graphics g)
		{
			((IGaugeElement)m_owner).GetContainer().ApplyClipping(g, m_owner, this as FillableShape, m_clippings);
		}

		/// <summary>
		/// Pairs with RenderWithOwner by calling the container's RestoreClipping; it also requires
		/// an owner with a container.
		/// </summary>
		internal void PaintOwner(Graphics g)
		{
			((IGaugeElement)m_owner).GetContainer().RestoreClipping(g);
		}

		/// <summary>
		/// Adds the hit region to the container's bitmap cache; it requires an owner with a
		/// container.
		/// </summary>
		internal void ApplyEffects(HitRegion region)
		{
			((IGaugeElement)m_owner).GetContainer().BitmapCacheValue().Add(region);
		}

		internal void Invalidate()
		{
			// A hidden or unowned shape reports nothing.
			if (m_owner != null && this.Visible())
				((IGaugeElement)m_owner).NotifyChanged(true);
		}
	}
}
