/*
 * Holds the shadow settings of a gauge element and resolves them into the values used for drawing.
 * An instance has one of two modes. Without defaults, NaN, an empty color and false mean unset.
 * With defaults copied from the static defaults instance, those unset values are rejected and only
 * differences from the defaults count as set. ReadXml, WriteXml and the Has and Reset methods
 * follow the same mode, so a written shadow reads back with the same values. ResolveAppearance
 * takes a named common shadow or the instance's own values, fills gaps from the container's
 * shadow, scales the offsets and folds opacity into the color's alpha.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using C1.Util.Localization;

namespace C1.Shared.Design.C1Gauge
{
    public class ShadowSettings
    {
        #region ** fields

        private IGaugeElement owner;
        private string shadowName = string.Empty;
        /// <summary>
        /// ResolveAppearance replaces NaN offsets and opacity, and an empty color, with the
        /// container's shadow values.
        /// </summary>
        private double opacity = double.NaN;
        private Color color = Color.Empty;
        private double offsetX = double.NaN;
        private double offsetY = double.NaN;
        private bool visible = false;

        // values for rendering:
        private double computedOpacity;
        /// <summary>
        /// These computed fields are filled only by ResolveAppearance and hold the results of its
        /// last run.
        /// </summary>
        private double computedOffsetX;
        private double computedOffsetY;
        private Color computedColor;

        /// <summary>
        /// Fixed for the life of the instance; CopyFrom does not change it.
        /// </summary>
        private bool hasDefaults = false;
        /// <summary>
        /// Created by the static constructor before any instance constructor can read it.
        /// </summary>
        private static ShadowSettings defaults;

        #endregion

        #region ** ctor

        /// <summary>
        /// Has no owner and no defaults, so changes notify no one and every value starts unset.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public ShadowSettings()
            : this(null, false)
        {
        }

        internal ShadowSettings(IGaugeElement owner, bool useDefaults)
        {
            this.owner = owner;

            // Owner may be null; NotifyChanged and NotifyChangedIfVisible then do nothing.
            if (useDefaults)
            {
                opacity = defaults.opacity;
                color = defaults.color;
                offsetX = defaults.offsetX;
                offsetY = defaults.offsetY;
                visible = defaults.visible;

                hasDefaults = true;
            }
        }

        static ShadowSettings()
        {
            // useDefaults must be false here: defaults is still null while this call runs, so
            // copying from it would throw.
            defaults = new ShadowSettings(null, false);

            defaults.opacity = 0.2;
            defaults.color = Color.Black;
            defaults.offsetX = 1.0;
            defaults.offsetY = 1.0;
            defaults.visible = true;
        }

        /// <summary>
        /// Each value goes through its setter. The fallback for an absent attribute is the unset or
        /// default value for the mode, so a missing attribute resets the value rather than keeping
        /// the current one.
        /// </summary>
        internal void ReadXml(XmlNode node)
        {
            #region == read attributes

            ShadowName = XmlAttributeHelper.ReadStringAttribute(node, "commonShadowName", String.Empty);
            Opacity = XmlAttributeHelper.ReadDoubleAttribute(node, "opacity", hasDefaults ? defaults.opacity : double.NaN);

            string colorText = XmlAttributeHelper.ReadStringAttribute(node, "color", String.Empty);
            if (colorText.Length > 0)
            {
                Color = GaugeHelper.ParseColor(colorText);
            }
            else
            {
                ResetColor();
            }

            OffsetX = XmlAttributeHelper.ReadDoubleAttribute(node, "offsetX", hasDefaults ? defaults.offsetX : double.NaN);
            OffsetY = XmlAttributeHelper.ReadDoubleAttribute(node, "offsetY", hasDefaults ? defaults.offsetY : double.NaN);

            Visible = XmlAttributeHelper.ReadBoolAttribute(node, "visible", hasDefaults ? defaults.visible : false);

            #endregion
        }

        internal void WriteXml(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName);

            #region == write attributes

            XmlAttributeHelper.WriteStringAttribute(writer, "commonShadowName", ShadowName, String.Empty);

            // An attribute is written only when it differs from the "unset" or default state, so
            // ReadXml's fallbacks restore the same value. Numbers are written with the invariant
            // culture, so the written number does not depend on the current culture.
            if (HasOpacity())
            {
                writer.WriteAttributeString("opacity", Opacity.ToString(CultureInfo.InvariantCulture));
            }

            if (HasColor())
            {
                writer.WriteAttributeString("color", GaugeHelper.ColorToString(Color));
            }

            if (HasOffsetX())
            {
                writer.WriteAttributeString("offsetX", OffsetX.ToString(CultureInfo.InvariantCulture));
            }

            if (HasOffsetY())
            {
                writer.WriteAttributeString("offsetY", OffsetY.ToString(CultureInfo.InvariantCulture));
            }

            if (HasVisible())
            {
                writer.WriteAttributeString("visible", Visible.ToString());
            }

            #endregion

            writer.WriteEndElement();
        }

        /// <summary>
        /// Copies fields directly, without notifying and without the setters' checks. Owner and
        /// hasDefaults keep their own values.
        /// </summary>
        internal void CopyFrom(ShadowSettings source)
        {
            shadowName = source.shadowName;
            opacity = source.opacity;
            color = source.color;
            offsetX = source.offsetX;
            offsetY = source.offsetY;
            visible = source.visible;
        }

        #endregion

        #region ** shadow properties

        #region ** shadow name

        public string ShadowName
        {
            get
            {
                return shadowName;
            }
            set
            {
                // Null is stored as an empty string, so the Length check in ResolveAppearance
                // needs no null test.
                if (value == null)
                {
                    value = string.Empty;
                }

                if (shadowName != value)
                {
                    shadowName = value;

                    NotifyChanged();
                }
            }
        }

        #endregion

        #region ** opacity

        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                // Values outside 0..1 are ignored in both modes. Since NaN != NaN is true,
                // assigning NaN while the opacity is already NaN reaches the range check and
                // notifies again if the shadow is visible.
                if (opacity != value)
                {
                    // NOTE: accept NaN value (-> to be used as 'unset')
                    //       (only without defaults; see ctor above)
                    if ((value >= 0.0 && value <= 1.0) || (! hasDefaults && double.IsNaN(value)))
                    {
                        opacity = value;

                        NotifyChangedIfVisible();
                    }
                }
            }
        }

        protected bool HasOpacity()
        {
            if (! hasDefaults)
            {
                return (! double.IsNaN(opacity));
            }

            // With defaults, an opacity of 0.2 is not written while 0.5 is.
            return (opacity != defaults.opacity);
        }

        protected void ResetOpacity()
        {
            if (hasDefaults)
            {
                Opacity = defaults.opacity;
            }
            else
            {
                Opacity = double.NaN;
            }
        }

        #endregion

        #region ** color

        public Color Color
        {
            get
            {
                return color;
            }
            set
            {
                // Without defaults any color, including Color.Empty, is stored. With defaults an
                // empty color is ignored.
                if (color != value)
                {
                    // NOTE: accept empty color (-> to be used as 'unset')
                    //       (only without defaults; see ctor above)
                    if (! hasDefaults || (! value.IsEmpty))
                    {
                        color = value;

                        NotifyChangedIfVisible();
                    }
                }
            }
        }

        protected bool HasColor()
        {
            if (! hasDefaults)
            {
                return (color != Color.Empty);
            }

            return (color != defaults.color);
        }

        protected void ResetColor()
        {
            if (hasDefaults)
            {
                Color = defaults.color;
            }
            else
            {
                Color = Color.Empty;
            }
        }

        #endregion

        #region ** offsetX

        public double OffsetX
        {
            get
            {
                return offsetX;
            }
            set
            {
                // Any number is accepted; NaN is only rejected in the mode with defaults.
                if (offsetX != value)
                {
                    // NOTE: accept NaN value (-> to be used as 'unset')
                    //       (only without defaults; see ctor above)
                    if (! hasDefaults || (! double.IsNaN(value)))
                    {
                        offsetX = value;

                        NotifyChangedIfVisible();
                    }
                }
            }
        }

        protected bool HasOffsetX()
        {
            if (! hasDefaults)
            {
                return (! double.IsNaN(offsetX));
            }

            return (offsetX != defaults.offsetX);
        }

        protected void ResetOffsetX()
        {
            if (hasDefaults)
            {
                OffsetX = defaults.offsetX;
            }
            else
            {
                OffsetX = double.NaN;
            }
        }

        #endregion

        #region ** offsetY

        public double OffsetY
        {
            get
            {
                return offsetY;
            }
            set
            {
                if (offsetY != value)
                {
                    // NOTE: accept NaN value (-> to be used as 'unset')
                    //       (only without defaults; see ctor above)
                    if (! hasDefaults || (!double.IsNaN(value)))
                    {
                        offsetY = value;

                        NotifyChangedIfVisible();
                    }
                }
            }
        }

        protected bool HasOffsetY()
        {
            if (! hasDefaults)
            {
                return (! double.IsNaN(offsetY));
            }

            return (offsetY != defaults.offsetY);
        }

        protected void ResetOffsetY()
        {
            if (hasDefaults)
            {
                OffsetY = defaults.offsetY;
            }
            else
            {
                OffsetY = double.NaN;
            }
        }

        #endregion

        #region ** visible

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible != value)
                {
                    visible = value;

                    // Notifies even when the shadow is hidden, so changes that
                    // NotifyChangedIfVisible skipped while hidden are redrawn once it is shown.
                    NotifyChanged();
                }
            }
        }

        protected bool HasVisible()
        {
            if (! hasDefaults)
            {
                // Without defaults only true is written, and ReadXml falls back to false.
                return visible;
            }

            // The default is true, so in this mode only false is written.
            return (visible != defaults.visible);
        }

        protected void ResetVisible()
        {
            if (hasDefaults)
            {
                Visible = defaults.visible;
            }
            else
            {
                Visible = false;
            }
        }

        #endregion

        #endregion

        #region ** interne methods

        internal IGaugeElement Owner
        {
            get
            {
                return owner;
            }
        }

        #endregion

        #region ** private methods

        private void NotifyChanged()
        {
            if (owner != null)
            {
                owner.NotifyChanged(true);
            }
        }

        /// <summary>
        /// Changing the appearance of a hidden shadow sends no notification.
        /// </summary>
        private void NotifyChangedIfVisible()
        {
            if (owner != null && Visible)
            {
                owner.NotifyChanged(true);
            }
        }

        #endregion

        #region ** values for rendering

        internal double ComputedOffsetX
        {
            get
            {
                return computedOffsetX;
            }
        }

        internal double ComputedOffsetY
        {
            get
            {
                return computedOffsetY;
            }
        }

        internal double ComputedOpacity
        {
            get
            {
                return computedOpacity;
            }
        }

        internal Color ComputedColor
        {
            get
            {
                return computedColor;
            }
        }

        /// <summary>
        /// The owner and its container must be present, since both are dereferenced without checks.
        /// A non-empty name is looked up first in the gauge's common shadows and then in the
        /// container's. If neither has it, or the name is empty, the instance's own values are
        /// used. Returns the visibility of the chosen source; the computed values are filled in
        /// either case.
        /// </summary>
        internal bool ResolveAppearance()
        {
            CommonShadow2 commonShadow = null;

            string name = ShadowName;

            if (name.Length > 0)
            {
                GaugeBase gauge = owner.GetOwner();

                if (gauge != null)
                {
                    commonShadow = gauge.CommonShadows[name];
                }

                if (commonShadow == null)
                {
                    commonShadow = owner.GetContainer().CommonShadowsValue()[name];
                }
            }

            bool isVisible;

            if (commonShadow != null)
            {
                // CommonShadow:
                computedOffsetX = commonShadow.GetOffsetX();
                computedOffsetY = commonShadow.GetOffsetY();
                computedOpacity = commonShadow.GetOpacity();
                computedColor = commonShadow.GetColor();
                isVisible = commonShadow.GetVisible();
            }
            else
            {
                // use inner props:
                computedOffsetX = OffsetX;
                computedOffsetY = OffsetY;
                computedOpacity = Opacity;
                computedColor = Color;
                isVisible = Visible;
            }

            GaugeContainer container = owner.GetContainer();

            if (double.IsNaN(computedOffsetX))
            {
                computedOffsetX = container.GetShadow().OffsetX;
            }

            // Offsets are multiplied by the container layout's Thickness after any NaN has been
            // replaced. Example: offset 1.0 with Thickness 3 gives 3.0.
            computedOffsetX *= ((LayoutBounds)container.LayoutValue()).Thickness;

            if (double.IsNaN(computedOffsetY))
            {
                computedOffsetY = container.GetShadow().OffsetY;
            }

            computedOffsetY *= ((LayoutBounds)container.LayoutValue()).Thickness;

            if (computedColor.IsEmpty)
            {
                computedColor = container.GetShadow().Color;
            }

            if (double.IsNaN(computedOpacity))
            {
                computedOpacity = container.GetShadow().Opacity;
            }

            // Color.FromArgb keeps the red, green and blue of the color and replaces its alpha.
            // Example: opacity 0.2 gives (int)(51.0 + 0.5) = 51. At 1.0 the color's own alpha is
            // kept.
            if (computedOpacity < 1.0)
            {
                // apply alpha factor:
                computedColor = Color.FromArgb((int)(computedOpacity * 255.0 + 0.5), computedColor);
            }

            return isVisible;
        }

        #endregion
    }
}
