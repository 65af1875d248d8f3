/*
 * Models the center cap of a radial gauge: its radius, visibility, hit testing and layering flag,
 * plus a set of owned sub-settings (border, filling, gradient, custom image, shadow, extra circles
 * and clippings), each created with the cap as its owner. Changes in those sub-objects arrive
 * through NotifyChanged and become a repaint of the gauge via Invalidate. The cap loads from and
 * saves to a "cap" XML element, attributes first and child elements after. Drawing is handed back
 * to the gauge's DrawCap.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;

namespace C1.Win.C1Gauge
{
	public class C1GaugeCap : IGaugeHost, IGaugeItem, IGaugeDrawable
	{
		/// <summary>
		/// The setter keeps this non-negative, and 10 is the default used on both load and save.
		/// </summary>
		private double radius;

		private RadialGauge gauge;

		private bool visible;

		private bool hitTestable;

		private GaugeImage customImage;

		private BorderSettings border;

		private ClippingCollection clippings;

		private GaugeBrush filling;

		private GaugeGradient gradient;

		private CapCircleCollection moreCircles;

		private ShadowSettings shadow;

		/// <summary>
		/// Stored under the XML name "behindPointers" and changed through SetActive.
		/// </summary>
		private bool behindPointers = false;

		/// <summary>
		/// Each sub-settings object receives this cap as its owner, which is how its changes reach
		/// NotifyChanged and repaint the gauge.
		/// </summary>
		internal C1GaugeCap(RadialGauge gauge)
		{
			radius = 10d;
			this.gauge = gauge;
			visible = true;
			hitTestable = true;
			customImage = new GaugeImage(this);
			border = new BorderSettings(this);
			clippings = new ClippingCollection(this);
			filling = new GaugeBrush(this);
			gradient = new GaugeGradient(this);
			moreCircles = new CapCircleCollection(this);
			shadow = new ShadowSettings(this, false);
		}

		internal void ResetRendering()
		{
			customImage.ResetRendering();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadDocument(XmlDocument document)
		{
			// Only a root element named "cap" is loaded; any other document leaves the cap
			// unchanged.
			XmlNode node = document.SelectSingleNode("cap");
			if (node != null) LoadCap(node);
		}

		internal void LoadCap(XmlNode node)
		{
			LoadCommonProperties(node);
			LoadChildren(node);
		}

		internal void LoadCommonProperties(XmlNode node)
		{
			// Missing attributes are set to the same defaults that SaveCommonProperties omits, so
			// loading overwrites all earlier values.
			Visible(XmlAttributeHelper.ReadBoolAttribute(node, "visible", true));
			HitTestable(XmlAttributeHelper.ReadBoolAttribute(node, "hitTestable", true));
			SetActive(XmlAttributeHelper.ReadBoolAttribute(node, "behindPointers", false));
			Radius(XmlAttributeHelper.ReadDoubleAttribute(node, "radius", 10d));
		}

		internal void LoadChildren(XmlNode node)
		{
			// Absent child elements are read from the empty dummy node, which resets each
			// sub-setting to its defaults instead of keeping old values.
			Border().LoadFrom(XmlAttributeHelper.SelectNodeOrDummy(node, "border"));
			Filling().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "filling"));
			Gradient().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "gradient"));
			IsVisible().LoadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "customImage"));
			Shadow().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "shadow"));
			// The circle and clipping lists are rebuilt from scratch, and each new item is added
			// to its collection before its own attributes are loaded.
			MoreCircles().Clear();
			foreach (XmlNode circleNode in node.SelectNodes("moreCircles/capCircle"))
			{
				CapCircle circle = new CapCircle();
				MoreCircles().Add(circle);
				circle.LoadFrom(circleNode);
			}
			Clippings().Clear();
			foreach (XmlNode clippingNode in node.SelectNodes("clippings/clipping"))
			{
				Clipping clipping = new Clipping();
				Clippings().Add(clipping);
				clipping.LoadFrom(clippingNode);
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SaveCap(XmlWriter writer)
		{
			writer.WriteStartElement("cap");
			SaveCommonProperties(writer);
			SaveChildren(writer);
			writer.WriteEndElement();
		}

		internal void SaveCommonProperties(XmlWriter writer)
		{
			XmlAttributeHelper.WriteBoolAttribute(writer, "visible", Visible(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "hitTestable", HitTestable(), true);
			XmlAttributeHelper.WriteBoolAttribute(writer, "behindPointers", BehindPointers(), false);
			XmlAttributeHelper.WriteDoubleAttribute(writer, "radius", Radius(), 10d);
		}

		internal void SaveChildren(XmlWriter writer)
		{
			// Each child element is written only when its Has check reports non-default values. On
			// load, a missing element restores those defaults, so the round trip is kept.
			if (HasBorder()) Border().SaveTo(writer, "border");
			if (HasFilling()) Filling().WriteXml(writer, "filling");
			if (HasGradient()) Gradient().WriteXml(writer, "gradient");
			if (HasCustomImage()) IsVisible().SaveToXml(writer, "customImage");
			if (HasShadow()) Shadow().WriteXml(writer, "shadow");

			if (HasMoreCircles())
			{
				writer.WriteStartElement("moreCircles");
				foreach (CapCircle circle in MoreCircles())
				{
					circle.SaveTo(writer);
				}
				writer.WriteEndElement();
			}

			if (HasClippings())
			{
				writer.WriteStartElement("clippings");
				foreach (Clipping clipping in Clippings())
				{
					clipping.SaveTo(writer);
				}
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Fields are assigned directly and no repaint is requested. Circles and clippings are
		/// cloned through ICloneable, so the copy and the source share no items.
		/// </summary>
		internal void CopyFrom(Cap source)
		{
			visible = source.visible;
			hitTestable = source.hitTestable;
			behindPointers = source.behindPointers;
			radius = source.radius;
			border.CopyFrom(source.border);
			filling.CopyFrom(source.filling);
			gradient.CopyFrom(source.gradient);
			customImage.CopyFrom(source.customImage);
			shadow.CopyFrom(source.shadow);
			moreCircles.Clear();
			foreach (CapCircle circle in source.moreCircles) moreCircles.Add((CapCircle)((ICloneable)circle).Clone());
			clippings.Clear();
			foreach (Clipping clipping in source.clippings) clippings.Add((Clipping)((ICloneable)clipping).Clone());
		}

		// from IGaugeHost
		bool IGaugeHost.IsHitTestEnabled()
		{
			// Hit testing needs both this cap's flag and the gauge's flag.
			return hitTestable && gauge.HitTestable;
		}

		// from IGaugeHost
		IGaugeRenderer IGaugeHost.GetRenderer()
		{
			return gauge;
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

		// from IGaugeElement
		GaugeBase IGaugeElement.GetOwner()
		{
			return gauge;
		}

		// from IGaugeElement
		GaugeContainer IGaugeElement.GetContainer()
		{
			return gauge.GetContainer();
		}

		// from IGaugeElement
		void IGaugeElement.NotifyChanged(bool value)
		{
			Invalidate();
		}

		// from IGaugeDrawable
		void IGaugeDrawable.Draw(Graphics graphics, bool shadowPass)
		{
			// In the shadow pass the cap is skipped when its shadow's computed opacity is zero;
			// the normal pass always draws it.
			if (!shadowPass || shadow.ComputedOpacity > 0)
			{
				gauge.DrawCap(graphics, shadowPass);
			}
		}

		// from IGaugeDrawable
		bool IGaugeDrawable.IsShadowVisible()
		{
			return shadow.ResolveAppearance();
		}

		public RadialGauge Gauge()
		{
			return gauge;
		}

		public bool HitTestable()
		{
			return hitTestable;
		}

		// from IGaugeHost
		bool IGaugeHost.GetHitTestable()
		{
			return HitTestable();
		}

		public void HitTestable(bool value)
		{
			if (hitTestable != value)
			{
				hitTestable = value;
				// The container is notified only when hit testing is on at gauge level and the
				// owner control is enabled; otherwise only the flag changes.
				if (gauge.HitTestable)
				{
					GaugeContainer container = gauge.GetContainer();
					Enabler enabler = (container != null) ? (Enabler)container.OwnerControl() : null;
					if (enabler != null && enabler.Enabled)
					{
						container.PostNotification(gauge, this, false);
					}
				}
			}
		}

		// from IGaugeHost
		void IGaugeHost.SetHitTestable(bool value)
		{
			HitTestable(value);
		}

		public double Radius()
		{
			return radius;
		}

		public void Radius(double value)
		{
			// Negative and unchanged values are ignored and cause no repaint.
			if (radius != value && value >= 0d)
			{
				radius = value;
				Invalidate();
			}
		}

		public BorderSettings Border()
		{
			return border;
		}

		/// <summary>
		/// The argument's values are copied into the owned border, so later changes to the argument
		/// don't affect the cap, and null is ignored. The Filling, Gradient, CustomImage and Shadow
		/// setters follow the same rule.
		/// </summary>
		public void Border(BorderSettings value)
		{
			if (value == null) return;
			border.CopyFrom(value);
			Invalidate();
		}

		protected bool HasBorder()
		{
			return GaugeHelper.ShouldSerializeProperties(border);
		}

		/// <summary>
		/// Clears only the common border name; the other border values stay.
		/// </summary>
		protected void ResetBorder()
		{
			border.CommonBorderName(string.Empty);
		}

		public ClippingCollection Clippings()
		{
			return clippings;
		}

		protected bool HasClippings()
		{
			return (clippings.Count > 0);
		}

		public GaugeBrush Filling()
		{
			return filling;
		}

		public void Filling(GaugeBrush value)
		{
			if (value == null) return;
			filling.CopyFrom(value);
			Invalidate();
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
			Invalidate();
		}

		protected bool HasGradient()
		{
			return GaugeHelper.ShouldSerializeProperties(gradient);
		}

		protected void ResetGradient()
		{
			gradient.SetCommonGradientName(string.Empty);
		}

		public CapCircleCollection MoreCircles()
		{
			return moreCircles;
		}

		protected bool HasMoreCircles()
		{
			return (moreCircles.Count > 0);
		}

		/// <summary>
		/// Returns the custom image settings that CustomImage, LoadChildren and SaveChildren work
		/// on.
		/// </summary>
		public GaugeImage IsVisible()
		{
			return customImage;
		}

		public void CustomImage(GaugeImage value)
		{
			if (value == null) return;
			customImage.CopyFrom(value);
			Invalidate();
		}

		protected bool HasCustomImage()
		{
			return GaugeHelper.ShouldSerializeProperties(customImage);
		}

		protected void IsLocked()
		{
			customImage.SetCommonImageName(string.Empty);
		}

		public ShadowSettings Shadow()
		{
			return shadow;
		}

		public void Shadow(ShadowSettings value)
		{
			if (value == null) return;
			shadow.CopyFrom(value);
			Invalidate();
		}

		protected bool HasShadow()
		{
			return GaugeHelper.ShouldSerializeProperties(shadow);
		}

		protected void ResetShadow()
		{
			shadow.ShadowName = string.Empty;
		}

		public bool BehindPointers()
		{
			return behindPointers;
		}

		public void SetActive(bool value)
		{
			if (behindPointers != value)
			{
				behindPointers = value;
				Invalidate();
			}
		}

		public bool Visible()
		{
			return visible;
		}

		public void Visible(bool value)
		{
			if (visible != value)
			{
				visible = value;
				// Calls the gauge directly instead of Invalidate, because Invalidate skips
				// invisible caps, and hiding the cap still needs a repaint to remove it.
				gauge.Invalidate(false);
			}
		}

		public string DisplayName()
		{
			// Keeps only the text after the last dot. For type C1.Win.C1Gauge.C1GaugeCap on a
			// gauge named "g1" the result is "C1GaugeCap [g1.Cap]", and an unnamed gauge gives
			// just "C1GaugeCap".
			string text = GetType().ToString();
			text = text.Substring(text.LastIndexOf('.') + 1);
			string gaugeName = gauge.Name;
			if (gaugeName.Length > 0)
			{
				text = string.Format("{0} [{1}.Cap]", text, gaugeName);
			}

			return text;
		}

		public override string ToString()
		{
			return DisplayName();
		}

		internal void Invalidate()
		{
			// An invisible cap needs no repaint when its settings change.
			if (Visible()) gauge.Invalidate(false);
		}
	}
}
