/*
 * Groups a list of value colors and a falloff mode under a numeric map id, and acts as the owner
 * element for those colors. Changes to the colors reach this map through its IGaugeElement side
 * and are passed on to the map's own owner, and owner and container lookups are delegated to that
 * owner as well. Two XML forms exist. ReadXml and WriteXml carry the full definition and replace
 * the colors, whereas the view methods carry only the falloff and per-color appearance, matched to
 * existing colors by id.
 */
using System;
using System.Xml;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;


namespace C1.Win.C1Gauge
{
    public class CommonColorMap : GaugeElement3, IGaugeElement
    {
        // 構築
        public CommonColorMap()
        {
            // Each new map takes a fresh id, which ReadXml or MapId(long) can replace; both
            // writers emit it as the view tag.
            this.mapId = GaugeHelper.NextId();
            // The collection gets this map as its owner, so each added color is linked to the map
            // and color changes come back through IGaugeElement.NotifyChanged.
            this.valueColors = new ValueColorCollection(this);
        }

        // IGaugeElement 実装
        [System.Runtime.CompilerServices.SpecialName]
        GaugeBase IGaugeElement.GetOwner()
        {
            // A map with no owner reports no gauge; otherwise the owner's answer is passed
            // through.
            if (this.Owner() == null)
            {
                return null;
            }
            return this.Owner().GetOwner();
        }

        [System.Runtime.CompilerServices.SpecialName]
        GaugeContainer IGaugeElement.GetContainer()
        {
            if (this.Owner() == null)
            {
                return null;
            }
            return this.Owner().GetContainer();
        }

        void IGaugeElement.NotifyChanged(bool active)
        {
            // The active flag is dropped; the base NotifyChanged always reports true to the owner,
            // or does nothing if there is no owner.
            this.NotifyChanged();
        }


        // 解析
        internal override void ReadXml(XmlNode node)
        {
            this.Name(XmlAttributeHelper.ReadStringAttribute(node, "name", string.Empty));
            // The id comes from the element's view tag and replaces the one assigned at
            // construction.
            this.MapId(XmlAttributeHelper.ReadViewTag(node));
            string text = XmlAttributeHelper.ReadStringAttribute(node, "valueColorFalloff", string.Empty);
            if (text.Length > 0)
            {
                this.ValueColorFalloff((C1GaugeValueColorFalloff)System.Enum.Parse(typeof(C1GaugeValueColorFalloff), text));
            }
            else
            {
                this.ValueColorFalloff(C1GaugeValueColorFalloff.Linear);
            }
            // valueColors
            this.ValueColors().Clear();
            // The colors are cleared first so that a read replaces them instead of appending; the
            // clear and each later add notify the owner in turn.
            foreach (XmlNode child in node.SelectNodes("valueColors/valueColor"))
            {
                ValueColor color = new ValueColor();
                // The color is attached to this map before its own ReadXml runs.
                this.ValueColors().AddColor(color);
                color.ReadXml(child);
            }
        }

        // 出力
        internal override void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("colorMap");
            XmlAttributeHelper.WriteStringAttribute(writer, "name", this.Name(), string.Empty);
            XmlAttributeHelper.WriteViewTag(writer, this.MapId());
            // Linear is the default on both the reading and writing side, so it is not written.
            if (this.ValueColorFalloff() != C1GaugeValueColorFalloff.Linear)
            {
                writer.WriteAttributeString("valueColorFalloff", this.ValueColorFalloff().ToString());
            }
            // With no colors, the valueColors element is left out, and ReadXml then finds no nodes
            // and leaves the list empty.
            if (this.HasValueColors())
            {
                writer.WriteStartElement("valueColors");
                foreach (ValueColor color in this.ValueColors())
                {
                    color.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        // 解析
        internal void ReadColorViews(XmlNode node)
        {
            // Unlike ReadXml, this reads neither the id nor the name and replaces no color: it
            // sets the falloff and then applies appearance to colors already present.
            string text = XmlAttributeHelper.ReadStringAttribute(node, "valueColorFalloff", string.Empty);
            if (text.Length > 0)
            {
                this.ValueColorFalloff((C1GaugeValueColorFalloff)System.Enum.Parse(typeof(C1GaugeValueColorFalloff), text));
            }
            else
            {
                this.ValueColorFalloff(C1GaugeValueColorFalloff.Linear);
            }
            // valueColors
            foreach (XmlNode child in node.SelectNodes("valueColors/valueColorView"))
            {
                long id = XmlAttributeHelper.ReadViewTag(child);
                // Nodes whose id matches no color are skipped; with duplicate ids the first color
                // wins.
                ValueColor color = this.ValueColors().FindById(id);
                if (color != null)
                {
                    color.ReadAppearance(child);
                }
            }
        }

        // 出力
        internal void WriteColorViews(XmlWriter writer)
        {
            // Mirrors ReadColorViews: each color writes only its appearance, keyed by its id.
            writer.WriteStartElement("colorMapView");
            XmlAttributeHelper.WriteViewTag(writer, this.MapId());
            if (this.ValueColorFalloff() != C1GaugeValueColorFalloff.Linear)
            {
                writer.WriteAttributeString("valueColorFalloff", this.ValueColorFalloff().ToString());
            }
            if (this.HasValueColors())
            {
                writer.WriteStartElement("valueColors");
                foreach (ValueColor color in this.ValueColors())
                {
                    color.WriteAppearance(writer);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        // 複製
        internal override GaugeElement3 CreateInstance()
        {
            return new ValueColorMap();
        }

        // コピー
        internal override void CopyFrom(GaugeElement3 source)
        {
            // The falloff is copied, and each source color is cloned and added after any colors
            // already here; the map id is not copied.
            ValueColorMap map = (ValueColorMap)source;
            this.valueColorFalloff = map.valueColorFalloff;
            foreach (ValueColor color in map.valueColors)
            {
                this.valueColors.AddColor((ValueColor)((System.ICloneable)color).Clone());
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public long MapId()
        {
            return this.mapId;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void MapId(long value)
        {
            // No notification is raised when the id changes.
            this.mapId = value;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public C1GaugeValueColorFalloff ValueColorFalloff()
        {
            return this.valueColorFalloff;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void ValueColorFalloff(C1GaugeValueColorFalloff value)
        {
            // Notifies only on a real change.
            if (this.valueColorFalloff != value)
            {
                this.valueColorFalloff = value;
                this.NotifyChanged();
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public ValueColorCollection ValueColors()
        {
            return this.valueColors;
        }

        protected bool HasValueColors()
        {
            // Both writers use this to leave out an empty valueColors element.
            return this.valueColors.Count > 0;
        }


        private long mapId;
        private C1GaugeValueColorFalloff valueColorFalloff = C1GaugeValueColorFalloff.Linear;
        private ValueColorCollection valueColors;
    }
}
