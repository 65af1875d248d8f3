/*
 * Describes one clipping step applied to a gauge element: a shape name (empty means the element
 * itself, shown as the localized "this"), a clip operation and a scale factor. It loads and saves
 * a "clipping" element whose attributes are omitted at their defaults. It clones itself without
 * its owner and reports changes to the owner's NotifyChanged. FillShapeNames gives editors the
 * face and cover shape names available from the owning gauge and its container.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.ComponentModel;
using C1.Util.Localization;
using System.Drawing.Drawing2D;

namespace C1.Win.C1Gauge
{
	public class C1GaugeClipping : ICloneable
	{
		/// <summary>
		/// Set via SetOwner. While it is null, changes notify nobody and FillShapeNames leaves the
		/// list empty.
		/// </summary>
		private IGaugeElement owner;

		private string shapeName = string.Empty;

		private C1GaugeClipOperation operation;

		private double scaleFactor = 1.0;

		public C1GaugeClipping()
		{
		}

		public C1GaugeClipping(string shapeName, C1GaugeClipOperation operation, double scaleFactor)
		{
			// A null shape name keeps the empty default, matching the setter.
			if (shapeName != null) this.shapeName = shapeName;
			this.operation = operation;
			this.scaleFactor = scaleFactor;
		}

		internal void LoadFrom(XmlNode node)
		{
			ShapeName(XmlAttributeHelper.ReadStringAttribute(node, "shapeName", string.Empty));
			string text = XmlAttributeHelper.ReadStringAttribute(node, "operation", string.Empty);
			// A missing operation attribute means None, the value SaveTo omits; an unknown name
			// makes Enum.Parse throw.
			if (text.Length > 0) Operation((C1GaugeClipOperation)Enum.Parse(typeof(C1GaugeClipOperation), text));
			else Operation(C1GaugeClipOperation.None);
			ScaleFactor(XmlAttributeHelper.ReadDoubleAttribute(node, "scaleFactor", 1.0));
		}

		internal void SaveTo(XmlWriter writer)
		{
			writer.WriteStartElement("clipping");
			XmlAttributeHelper.WriteStringAttribute(writer, "shapeName", ShapeName(), string.Empty);
			if (Operation() != C1GaugeClipOperation.None)
			{
				writer.WriteAttributeString("operation", Operation().ToString());
			}
			XmlAttributeHelper.WriteDoubleAttribute(writer, "scaleFactor", ScaleFactor(), 1.0);
			writer.WriteEndElement();
		}

		object ICloneable.Clone()
		{
			// The clone has the same values but no owner.
			return new Clipping(shapeName, operation, scaleFactor);
		}

		public object Owner()
		{
			return owner;
		}

		public string ShapeName()
		{
			return shapeName;
		}

		public void ShapeName(string value)
		{
			if (value == null) value = string.Empty;
			if (shapeName != value)
			{
				shapeName = value;
				Invalidate();
			}
		}

		public C1GaugeClipOperation Operation()
		{
			return operation;
		}

		public void Operation(C1GaugeClipOperation value)
		{
			if (operation != value)
			{
				operation = value;
				Invalidate();
			}
		}

		public double ScaleFactor()
		{
			return scaleFactor;
		}

		public void ScaleFactor(double value)
		{
			// Negative factors are ignored, and 1.0 is the default that SaveTo omits.
			if (scaleFactor != value && value >= 0d)
			{
				scaleFactor = value;
				Invalidate();
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FillShapeNames(System.Collections.IList list)
		{
			// The list is cleared first, then the gauge's shape names are appended, followed by
			// the container's.
			list.Clear();

			if (owner != null)
			{
				GaugeBase gauge = owner.GetOwner();
				if (gauge != null)
				{
					GaugeHelper.CollectNames(list, gauge.FaceShapes, gauge.CoverShapes);
				}
				GaugeContainer container = owner.GetContainer();
				if (container != null)
				{
					GaugeHelper.CollectNames(list, container.FaceShapesValue(), container.CoverShapesValue());
				}
			}
		}

		public string DisplayName()
		{
			string text;
			// For example, shape "Face" with operation None and factor 0.5 gives "[Face]: None
			// (*0.5)". With no shape name, the localized "this" appears in angle brackets, and a
			// factor of 1.0 adds no suffix.
			if (shapeName.Length > 0)
			{
				text = string.Format("[{0}]: {1}", shapeName, operation);
			}
			else
			{
				text = string.Format("<{0}>: {1}", ControlLocalizer.GetText("this"), operation);
			}
			if (scaleFactor != 1.0)
			{
				text = string.Format("{0} (*{1})", text, scaleFactor);
			}
			return text;
		}

		public override string ToString()
		{
			return DisplayName();
		}

		internal IGaugeElement GetOwner()
		{
			return owner;
		}

		internal void SetOwner(IGaugeElement value)
		{
			owner = value;
		}

		internal void Invalidate()
		{
			if (owner != null) owner.NotifyChanged(true);
		}
	}
}
