/*
 * Describes one extra filled circle drawn with a cap: a radius relative to the pointer thickness,
 * plus its own filling and gradient. It loads and saves a "capCircle" element, clones itself
 * without its owner, and passes each change to the owning cap's Invalidate when it has one.
 * IsLocked returns the radius.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Gauge
{
	public class C1GaugeCapCircle : ICloneable, IGaugeItem
	{
		private double radius = 10d;
		/// <summary>
		/// Set through SetOwner and null until then; while null, GetOwner and GetContainer return
		/// null and InvalidateOwner does nothing.
		/// </summary>
		private Cap owner;
		private GaugeBrush filling;
		private GaugeGradient gradient;

		public C1GaugeCapCircle()
		{
			filling = new GaugeBrush(this);
			gradient = new GaugeGradient(this);
		}

		internal virtual void LoadFrom(XmlNode node)
		{
			Radius(XmlAttributeHelper.ReadDoubleAttribute(node, "radius", 10d));
			Filling().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			Gradient().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
		}

		internal virtual void SaveTo(XmlWriter writer)
		{
			writer.WriteStartElement("capCircle");
			// IsLocked returns the radius, so this writes the "radius" attribute that LoadFrom
			// reads, and omits it when it is 10.
			XmlAttributeHelper.WriteDoubleAttribute(writer, "radius", IsLocked(), 10d);
			if (HasFilling()) Filling().WriteXml(writer, "filling");
			if (HasGradient()) Gradient().WriteXml(writer, "gradient");
			writer.WriteEndElement();
		}

		/// <summary>
		/// Copies the radius, filling and gradient but not the owner, so the clone stays detached
		/// until SetOwner is called on it.
		/// </summary>
		object ICloneable.Clone()
		{
			CapCircle clone = new CapCircle();
			clone.radius = this.radius;
			clone.filling.CopyFrom(this.filling);
			clone.gradient.CopyFrom(this.gradient);
			return clone;
		}

		// from IGaugeElement
		GaugeBase IGaugeElement.GetOwner()
		{
			return (owner == null) ? null : ((IGaugeElement)owner).GetOwner();
		}

		// from IGaugeElement
		GaugeContainer IGaugeElement.GetContainer()
		{
			return (owner == null) ? null : ((IGaugeElement)owner).GetContainer();
		}

		// from IGaugeElement
		void IGaugeElement.NotifyChanged(bool value)
		{
			InvalidateOwner();
		}

		// from IGaugeItem
		GaugeBrush IGaugeItem.GetFilling()
		{
			return Filling();
		}

		// from IGaugeItem
		GaugeGradient IGaugeItem.GetGradient()
		{
			return Gradient();
		}

		public Cap Owner()
		{
			return owner;
		}

		public double IsLocked()
		{
			return radius;
		}

		public void Radius(double value)
		{
			// Negative and unchanged values are ignored.
			if (radius != value && value >= 0d)
			{
				radius = value;
				InvalidateOwner();
			}
		}

		public GaugeBrush Filling()
		{
			return filling;
		}

		public void Filling(GaugeBrush value)
		{
			if (value == null) return;
			filling.CopyFrom(value);
			InvalidateOwner();
		}

		protected bool HasFilling()
		{
			return GaugeHelper.ShouldSerializeProperties(filling);
		}

		protected void ResetFilling()
		{
			filling.SetCommonFillingName(string.Empty);
		}

		public GaugeGradient Gradient()
		{
			return gradient;
		}

		public void Gradient(GaugeGradient value)
		{
			if (value == null) return;
			gradient.CopyFrom(value);
			InvalidateOwner();
		}

		protected bool HasGradient()
		{
			return GaugeHelper.ShouldSerializeProperties(gradient);
		}

		protected void ResetGradient()
		{
			gradient.SetCommonGradientName(string.Empty);
		}

		internal void SetOwner(Cap value)
		{
			owner = value;
		}

		internal void Draw(Graphics graphics, RadialPointer pointer)
		{
			// The radius is a multiple of the pointer thickness. Radius 10 with thickness 0.5
			// gives size 5, a square of side 10 centered on the pointer point, and the ellipse is
			// inscribed in that square.
			double size = IsLocked() * pointer.Thickness;
			DoubleRectangle bounds = new DoubleRectangle(pointer.PointerX - size, pointer.PointerY - size, size + size, size + size);
			Brush brush = Filling().CreateBrush(bounds);
			// A null brush means nothing is filled. The brush is created for each draw and
			// disposed right after the fill.
			if (brush != null)
			{
				graphics.FillEllipse(brush, bounds.ToRectangleF());
				brush.Dispose();
			}
		}

		internal void InvalidateOwner()
		{
			if (owner != null) owner.Invalidate();
		}
	}
}
