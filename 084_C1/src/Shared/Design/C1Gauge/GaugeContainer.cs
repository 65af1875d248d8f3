/*
 * Hosts a set of gauges along with shared style collections and container-level face and cover
 * shapes, saves and loads them as XML, and paints them onto a Graphics. There are two XML formats.
 * The definition format rebuilds every collection and the gauge list. The view format rewrites the
 * styles but only updates gauges that already exist and whose view tag matches. Painting sorts
 * items into three groups: a background list drawn into a cached bitmap, a foreground list drawn
 * on every pass, and a trailing run of shape collections cached in a second bitmap. Changes reach
 * the screen through Invalidate, which does nothing while an update bracket is open or paintLocked
 * is set; otherwise it either repaints at once or sets redrawPending for the frame timer to act
 * on.
 */
namespace C1.Shared.Design.C1Gauge
{
    using C1.Util.Localization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.IO;
    using System.Text;
    using System.Timers;
    using System.Windows.Forms;
    using System.Xml;

    /// <summary>
    /// Acts as the root of the element tree. GetOwner returns null and GetContainer returns this
    /// instance, so elements that walk upward stop here. It also serves as the IGaugeRenderer for
    /// container-level face and cover shapes.
    /// </summary>
    internal class GaugeContainer : IGaugeRenderer
    {
        /// <summary>
        /// The styled control that the container paints for. Its Font, colors, Site and Invalidate
        /// are used directly, and its type decides whether a frame timer exists.
        /// </summary>
        private IStyledControl control;
        /// <summary>
        /// Identifier written as the view tag of both XML formats. LoadView rejects any view whose
        /// tag differs from it, and reading a definition overwrites it with the tag stored in that
        /// definition.
        /// </summary>
        private long viewId;
        private GaugeBaseCollection gauges;
        private BaseShapeCollection faceShapes;
        private BaseShapeCollection coverShapes;
        private CommonBorderCollection commonBorders;
        private CommonFillingCollection commonFillings;
        private CommonFontCollection commonFonts;
        private CommonGradientCollection commonGradients;
        private CommonImageCollection commonImages;
        private CommonShadowCollection commonShadows;
        private CommonShapeCollection commonShapes;
        private ShadowSettings shadow;
        private ElementLayout viewport;
        private GaugeHatch hotBrush;
        /// <summary>
        /// Created only when the control is a Windows Forms Control. When it is null, Invalidate
        /// repaints the control at once instead of setting redrawPending, and Draw passes NaN as
        /// the animation time.
        /// </summary>
        private System.Timers.Timer timer = null;
        /// <summary>
        /// Length of a transition in DateTime ticks (100 ns units), set by EndUpdate(duration). For
        /// example, 500 ms becomes 5,000,000 ticks.
        /// </summary>
        private double frameDurationTicks;
        /// <summary>
        /// DateTime.UtcNow.Ticks at the moment EndUpdate(duration) started a transition.
        /// </summary>
        private double frameStartTicks;
        /// <summary>
        /// Bitmap holding the rendered background items, the back color and the background image.
        /// It is reused by every Draw until Invalidate(true), SetCacheBackground(false) or
        /// DisposeResources disposes it. Its hit regions live in the Medium layer.
        /// </summary>
        private System.Drawing.Image backgroundCache;
        /// <summary>
        /// Bitmap holding the trailing shape collections of the foreground list. Like the
        /// background cache, it is built once and then only blitted, and its hit regions live in
        /// the High layer.
        /// </summary>
        private System.Drawing.Image foregroundCache;
        private System.Drawing.Bitmap cachedBitmap;
        /// <summary>
        /// Pixel arrays kept for transitions. ResetPixelCache and ResetRedrawFlag drop both arrays
        /// together with pixelCacheValid.
        /// </summary>
        private int[] pixelCacheA;
        private int[] pixelCacheB;
        /// <summary>
        /// Hit-region layers filled while drawing. Low is cleared on every Draw; Medium and High
        /// are cleared whenever the bitmap they belong to is disposed.
        /// </summary>
        private HitRegionLayers hitLayers;
        /// <summary>
        /// The host whose hit region DrawHotElement fills with the hot brush.
        /// </summary>
        private IGaugeHost clipHost;
        private IGaugeHost currentHost;
        private IGaugeHost previousHost;
        private double pendingValue;
        private int behavior;
        private int hitLayer;
        private System.Windows.Forms.BindingContext bindingContext;
        private PlotLayout layout;
        private System.Drawing.Region savedClip;
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate. While it is above zero, Invalidate and the timer
        /// do not repaint.
        /// </summary>
        private int updateCount = 0;
        private bool usePixelOffset = false;
        private bool supportsTransitionEffect = false;
        private bool pixelCacheValid = false;
        private bool dirty = false;
        private bool transitionFlag = false;
        private bool updateFlag = false;
        private bool clipFlag = false;
        private bool paintFlag = false;
        private bool skipFlag = false;
        /// <summary>
        /// Set when Invalidate defers a repaint to the timer or when a pointer is still animating
        /// after Draw. It is cleared by Invalidate, InvalidateOwner and ResetRedrawFlag.
        /// </summary>
        private bool redrawPending = false;
        /// <summary>
        /// Default frame rate of 30, which gives a timer interval of 1000 / 30 ≈ 33.3 ms.
        /// </summary>
        private double framesPerSecond = 30.0;
        /// <summary>
        /// Queue of renderer and host pairs collected by PostNotification while a redraw is
        /// pending. It holds at most one entry per host and is emptied by FlushPendingDraws.
        /// </summary>
        private List<ElementBinding> pendingBindings = new List<ElementBinding>();
        /// <summary>
        /// Scratch bounds reused by every Render call, so their contents are valid only until the
        /// next call. regionBounds plays the same role for GetRegion.
        /// </summary>
        private LayoutBounds shapeBounds = new LayoutBounds();
        private LayoutBounds regionBounds = new LayoutBounds();
        private System.Drawing.Text.TextRenderingHint textRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        private bool useAntiAliasing = true;
        private bool cacheBackground = true;
        private bool cacheForeground = true;
        /// <summary>
        /// Starts as true. While it is true, IsPaintBlocked reports true, Invalidate does nothing
        /// and the timer never invalidates the control, so the owner must call
        /// SetPaintEnabled(false) before repaints can happen.
        /// </summary>
        private bool paintLocked = true;

        /// <summary>
        /// Builds the frame timer first, then the layout, the hot brush, the hit layers, the
        /// viewport, the shadow and every collection. Each of these receives this instance as its
        /// owner.
        /// </summary>
        internal GaugeContainer(IStyledControl control)
        {
            this.control = control;
            this.viewId = GaugeHelper.NextId();
            if (control is System.Windows.Forms.Control)
            {
                this.timer = new System.Timers.Timer();
                // Setting SynchronizingObject makes System.Timers.Timer raise Elapsed on the
                // control's UI thread, so OnTimerElapsed can call Invalidate on the control
                // directly.
                this.timer.SynchronizingObject = (System.Windows.Forms.Control)control;
                this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.OnTimerElapsed);
                // With the default of 30 fps the interval is 1000 / 30 ≈ 33.3 ms.
                // SetFramesPerSecond keeps this interval in step with later changes.
                this.timer.Interval = (1000.0 / this.framesPerSecond);
                this.timer.Enabled = true;
            }
            this.layout = new PlotLayout();
            this.hotBrush = new GaugeHatch(this);
            this.hitLayers = new HitRegionLayers(this);
            this.viewport = new ElementLayout(this);
            this.shadow = new ShadowSettings(this, true);
            this.commonBorders = new CommonBorderCollection(this);
            this.commonFillings = new CommonFillingCollection(this);
            this.commonFonts = new CommonFontCollection(this);
            this.commonGradients = new CommonGradientCollection(this);
            this.commonImages = new CommonImageCollection(this);
            this.commonShadows = new CommonShadowCollection(this);
            this.commonShapes = new CommonShapeCollection(this);
            this.faceShapes = new BaseShapeCollection(this);
            this.coverShapes = new BaseShapeCollection(this);
            this.gauges = new GaugeBaseCollection(this);
        }

        /// <summary>
        /// Tears down the container's state. The timer, gauges, shapes, common styles, pixel
        /// arrays, transition bitmap and both cache bitmaps are released, and all three hit layers
        /// are cleared.
        /// </summary>
        internal void DisposeResources()
        {
            // Raises the update depth to one hundred million. Invalidate and the timer check for a
            // zero depth, so from here on no repaint is triggered unless EndUpdate brings the
            // depth back down.
            this.updateCount = 100000000;
            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
            this.gauges.DisposeAll();
            this.faceShapes.DetachAll();
            this.coverShapes.DetachAll();
            this.commonBorders.ReinitializeAll();
            this.commonFillings.ReinitializeAll();
            this.commonFonts.ReinitializeAll();
            this.commonGradients.ReinitializeAll();
            this.commonImages.ReinitializeAll();
            this.commonShadows.ReinitializeAll();
            this.commonShapes.ReinitializeAll();
            this.dirty = false;
            this.pixelCacheValid = false;
            this.pixelCacheA = null;
            this.pixelCacheB = null;
            if (this.cachedBitmap != null)
            {
                this.cachedBitmap.Dispose();
                this.cachedBitmap = null;
            }
            if (this.backgroundCache != null)
            {
                // The Medium layer holds the hit regions recorded while the background cache was
                // drawn, so it is cleared together with that bitmap.
                this.hitLayers.ClearLayer(ElementMode.Medium);
                this.backgroundCache.Dispose();
                this.backgroundCache = null;
            }
            if (this.foregroundCache != null)
            {
                this.hitLayers.ClearLayer(ElementMode.High);
                this.foregroundCache.Dispose();
                this.foregroundCache = null;
            }
            this.hitLayers.ClearLayer(ElementMode.Low);
        }

        /// <summary>
        /// Expects the root element to be named gaugeContainer. If it is absent, an XmlException is
        /// thrown before any state is touched.
        /// </summary>
        internal void LoadDefinition(System.Xml.XmlDocument document)
        {
            XmlNode node = document.SelectSingleNode("gaugeContainer");
            if (node == null)
            {
                throw new System.Xml.XmlException(ControlLocalizer.GetText("Definition of a Gauge Container is not found."));
            }
            this.ReadDefinition(node);
        }

        /// <summary>
        /// The update bracket keeps the many property setters from triggering repaints one at a
        /// time. The finally block closes the bracket even when parsing throws, so the single
        /// repaint happens at the end or the depth is restored.
        /// </summary>
        private void ReadDefinition(System.Xml.XmlNode node)
        {
            this.BeginUpdate();
            try
            {
                this.ReadDefinitionAttributes(node);
                this.ReadDefinitionChildren(node);
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// Writes the definition to a file with indentation and the given encoding. The finally
        /// block closes the writer even if WriteDefinition throws.
        /// </summary>
        internal void SaveDefinition(string fileName, System.Text.Encoding encoding)
        {
            System.Xml.XmlWriter writer = null;
            try
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Encoding = encoding;
                settings.Indent = true;
                writer = System.Xml.XmlWriter.Create(fileName, settings);
                this.WriteDefinition(writer);
                writer.Flush();
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Same as the file overload but writes to a caller-owned stream. XmlWriter.Create on a
        /// stream does not close the stream by default, so the caller still owns and closes it.
        /// </summary>
        internal void SaveDefinition(Stream stream, Encoding encoding)
        {
            System.Xml.XmlWriter writer = null;
            try
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Encoding = encoding;
                settings.Indent = true;
                writer = System.Xml.XmlWriter.Create(stream, settings);
                this.WriteDefinition(writer);
                writer.Flush();
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Emits one gaugeContainer element with attributes first, then children. This is the shape
        /// that LoadDefinition and ReadDefinition expect.
        /// </summary>
        internal void WriteDefinition(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("gaugeContainer");
            this.WriteDefinitionAttributes(writer);
            this.WriteDefinitionChildren(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads each attribute with the same default that WriteDefinitionAttributes compares
        /// against, so a round trip restores the same values. It also adopts the stored view tag as
        /// this container's id.
        /// </summary>
        private void ReadDefinitionAttributes(XmlNode node)
        {
            this.SetViewId(XmlAttributeHelper.ReadViewTag(node));
            this.SetCacheBackground(XmlAttributeHelper.ReadBoolAttribute(node, "cacheBackground", true));
            this.SetCacheForeground(XmlAttributeHelper.ReadBoolAttribute(node, "cacheForeground", true));
            this.SetFramesPerSecond(XmlAttributeHelper.ReadDoubleAttribute(node, "framesPerSecond", 30.0));
            this.SetSupportsTransitionEffect(XmlAttributeHelper.ReadBoolAttribute(node, "supportsTransitionEffect", false));
            // An empty or missing hint falls back to AntiAlias. A non-empty name goes through
            // Enum.Parse, which is case-sensitive and throws ArgumentException for unknown names;
            // that exception leaves ReadDefinition through its finally block.
            string hint = XmlAttributeHelper.ReadStringAttribute(node, "textRenderingHint", string.Empty);
            if (hint.Length > 0)
            {
                this.SetTextRenderingHint((TextRenderingHint)Enum.Parse(typeof(TextRenderingHint), hint));
            }
            else
            {
                this.SetTextRenderingHint(System.Drawing.Text.TextRenderingHint.AntiAlias);
            }
            this.SetUseAntiAliasing(XmlAttributeHelper.ReadBoolAttribute(node, "useAntiAliasing", true));
            this.SetUsePixelOffset(XmlAttributeHelper.ReadBoolAttribute(node, "usePixelOffset", false));
        }

        /// <summary>
        /// Replaces the container's content from the definition. The hot brush, viewport and shadow
        /// read from their child node or a placeholder, each common style collection is
        /// reinitialized and refilled, and then the face shapes, cover shapes and gauges are
        /// rebuilt.
        /// </summary>
        private void ReadDefinitionChildren(XmlNode node)
        {
            this.HotBrushValue().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "hotBrush"));
            this.ViewportValue().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "viewport"));
            this.GetShadow().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "shadow"));
            this.CommonBordersValue().ReinitializeAll();
            // The XPath is relative to the gaugeContainer node. When the file has no commonBorders
            // element, the loop adds nothing after ReinitializeAll. Each new item is added to the
            // collection before its ReadXml call, and the other common collections below follow
            // the same pattern.
            foreach (XmlNode borderNode in node.SelectNodes("commonBorders/commonBorder"))
            {
                CommonBorder2 border = new CommonBorder2();
                this.CommonBordersValue().Add(border);
                border.ReadXml(borderNode);
            }
            this.CommonFillingsValue().ReinitializeAll();
            foreach (XmlNode fillingNode in node.SelectNodes("commonFillings/commonFilling"))
            {
                CommonFilling2 filling = new CommonFilling2();
                this.CommonFillingsValue().Add(filling);
                filling.ReadXml(fillingNode);
            }
            this.CommonFontsValue().ReinitializeAll();
            foreach (XmlNode fontNode in node.SelectNodes("commonFonts/commonFont"))
            {
                CommonFont2 font = new CommonFont2();
                this.CommonFontsValue().Add(font);
                font.ReadXml(fontNode);
            }
            this.CommonGradientsValue().ReinitializeAll();
            foreach (XmlNode gradientNode in node.SelectNodes("commonGradients/commonGradient"))
            {
                CommonGradient2 gradient = new CommonGradient2();
                this.CommonGradientsValue().Add(gradient);
                gradient.ReadXml(gradientNode);
            }
            this.CommonImagesValue().ReinitializeAll();
            foreach (XmlNode imageNode in node.SelectNodes("commonImages/commonImage"))
            {
                CommonImage2 image = new CommonImage2();
                this.CommonImagesValue().Add(image);
                image.ReadXml(imageNode);
            }
            this.CommonShadowsValue().ReinitializeAll();
            foreach (XmlNode shadowNode in node.SelectNodes("commonShadows/commonShadow"))
            {
                CommonShadow2 commonShadow = new CommonShadow2();
                this.CommonShadowsValue().Add(commonShadow);
                commonShadow.ReadXml(shadowNode);
            }
            this.CommonShapesValue().ReinitializeAll();
            foreach (XmlNode shapeNode in node.SelectNodes("commonShapes/commonShape"))
            {
                CommonShape2 shape = new CommonShape2();
                this.CommonShapesValue().Add(shape);
                shape.ReadXml(shapeNode);
            }
            // Face and cover shapes are detached and then reloaded through GaugeHelper under their
            // own element names.
            this.FaceShapesValue().DetachAll();
            GaugeHelper.LoadAnnotations(node, this.FaceShapesValue(), "faceShapes");
            this.CoverShapesValue().DetachAll();
            GaugeHelper.LoadAnnotations(node, this.CoverShapesValue(), "coverShapes");
            // Unlike LoadView, the definition disposes every existing gauge and builds the list
            // anew from the gauges element.
            this.Gauges().DisposeAll();
            GaugeHelper.LoadGauges(node, this.Gauges(), "gauges");
        }

        /// <summary>
        /// Mirrors ReadDefinitionAttributes attribute for attribute, including the view tag, with
        /// matching default values.
        /// </summary>
        private void WriteDefinitionAttributes(System.Xml.XmlWriter writer)
        {
            XmlAttributeHelper.WriteViewTag(writer, this.ViewIdAccessor());
            XmlAttributeHelper.WriteBoolAttribute(writer, "cacheBackground", this.CacheBackgroundValue(), true);
            XmlAttributeHelper.WriteBoolAttribute(writer, "cacheForeground", this.CacheForegroundValue(), true);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "framesPerSecond", this.FramesPerSecond(), 30.0);
            XmlAttributeHelper.WriteBoolAttribute(writer, "supportsTransitionEffect", this.SupportsTransitionEffect(), false);
            // The hint is written only when it differs from AntiAlias, which is the value the
            // reader falls back to when the attribute is absent.
            if (this.TextRenderingHintValue() != System.Drawing.Text.TextRenderingHint.AntiAlias)
            {
                writer.WriteAttributeString("textRenderingHint", this.TextRenderingHintValue().ToString());
            }
            XmlAttributeHelper.WriteBoolAttribute(writer, "useAntiAliasing", this.UseAntiAliasing(), true);
            XmlAttributeHelper.WriteBoolAttribute(writer, "usePixelOffset", this.UsePixelOffset(), false);
        }

        /// <summary>
        /// Each child element is written only when its Any check reports content, so an empty
        /// container writes a bare gaugeContainer element. Gauges are written with Save, the full
        /// definition form.
        /// </summary>
        private void WriteDefinitionChildren(System.Xml.XmlWriter writer)
        {
            if (this.HotBrushAny())
            {
                this.HotBrushValue().WriteXml(writer, "hotBrush");
            }
            if (this.ViewportAny())
            {
                this.ViewportValue().WriteXml(writer, "viewport");
            }
            if (this.ShadowAny())
            {
                this.GetShadow().WriteXml(writer, "shadow");
            }
            if (this.CommonBordersAny())
            {
                writer.WriteStartElement("commonBorders");
                foreach (CommonBorder2 border in this.CommonBordersValue())
                {
                    border.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonFillingsAny())
            {
                writer.WriteStartElement("commonFillings");
                foreach (CommonFilling2 filling in this.CommonFillingsValue())
                {
                    filling.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonFontsAny())
            {
                writer.WriteStartElement("commonFonts");
                foreach (CommonFont2 font in this.CommonFontsValue())
                {
                    font.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonGradientsAny())
            {
                writer.WriteStartElement("commonGradients");
                foreach (CommonGradient2 gradient in this.CommonGradientsValue())
                {
                    gradient.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonImagesAny())
            {
                writer.WriteStartElement("commonImages");
                foreach (CommonImage2 image in this.CommonImagesValue())
                {
                    image.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonShadowsAny())
            {
                writer.WriteStartElement("commonShadows");
                foreach (CommonShadow2 commonShadow in this.CommonShadowsValue())
                {
                    commonShadow.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonShapesAny())
            {
                writer.WriteStartElement("commonShapes");
                foreach (CommonShape2 shape in this.CommonShapesValue())
                {
                    shape.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.FaceShapesAny())
            {
                writer.WriteStartElement("faceShapes");
                foreach (GaugeShape faceShape in this.FaceShapesValue())
                {
                    faceShape.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CoverShapesAny())
            {
                writer.WriteStartElement("coverShapes");
                foreach (GaugeShape coverShape in this.CoverShapesValue())
                {
                    coverShape.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.GaugesAny())
            {
                writer.WriteStartElement("gauges");
                foreach (GaugeBase gauge in this.Gauges())
                {
                    gauge.Save(writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Applies a saved view to this container. The root must be gaugeContainerView and its tag
        /// must equal this container's viewId, otherwise an XmlException is thrown before anything
        /// changes.
        /// </summary>
        internal void LoadView(XmlDocument document)
        {
            XmlNode node = document.SelectSingleNode("gaugeContainerView");
            if (node == null)
            {
                throw new System.Xml.XmlException(ControlLocalizer.GetText("Definition of a View for the Gauge Container is not found."));
            }
            if (XmlAttributeHelper.ReadViewTag(node) != this.ViewIdAccessor())
            {
                throw new System.Xml.XmlException(ControlLocalizer.GetText("This View was created for the other instance of the Gauge Container."));
            }
            // The change service is looked up only when the control is sited. It lets a designer
            // observe each gauge the view modifies; outside a designer it stays null and no
            // notifications are sent.
            System.ComponentModel.Design.IComponentChangeService changeService = null;
            if (this.SiteAccessor() != null)
            {
                changeService = (System.ComponentModel.Design.IComponentChangeService)this.SiteAccessor().GetService(typeof(System.ComponentModel.Design.IComponentChangeService));
            }
            this.BeginUpdate();
            try
            {
                this.ReadViewAttributes(node);
                this.ReadViewChildren(node, changeService);
            }
            finally
            {
                this.EndUpdate();
            }
        }

        /// <summary>
        /// File overload of SaveView with the same writer settings and closing rules as
        /// SaveDefinition.
        /// </summary>
        internal void SaveView(string fileName, System.Text.Encoding encoding)
        {
            System.Xml.XmlWriter writer = null;
            try
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Encoding = encoding;
                settings.Indent = true;
                writer = System.Xml.XmlWriter.Create(fileName, settings);
                this.WriteView(writer);
                writer.Flush();
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Stream overload of SaveView. The stream stays with the caller, as in the SaveDefinition
        /// stream overload.
        /// </summary>
        internal void SaveView(Stream stream, Encoding encoding)
        {
            System.Xml.XmlWriter writer = null;
            try
            {
                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Encoding = encoding;
                settings.Indent = true;
                writer = System.Xml.XmlWriter.Create(stream, settings);
                this.WriteView(writer);
                writer.Flush();
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// Emits one gaugeContainerView element. Its tag attribute is what LoadView compares with
        /// viewId.
        /// </summary>
        internal void WriteView(System.Xml.XmlWriter writer)
        {
            writer.WriteStartElement("gaugeContainerView");
            this.WriteViewAttributes(writer);
            this.WriteViewChildren(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Same attribute handling as ReadDefinitionAttributes, except that the view tag is not
        /// adopted here; LoadView has already checked that it matches.
        /// </summary>
        private void ReadViewAttributes(System.Xml.XmlNode node)
        {
            this.SetCacheBackground(XmlAttributeHelper.ReadBoolAttribute(node, "cacheBackground", true));
            this.SetCacheForeground(XmlAttributeHelper.ReadBoolAttribute(node, "cacheForeground", true));
            this.SetFramesPerSecond(XmlAttributeHelper.ReadDoubleAttribute(node, "framesPerSecond", 30.0));
            this.SetSupportsTransitionEffect(XmlAttributeHelper.ReadBoolAttribute(node, "supportsTransitionEffect", false));
            // Empty means AntiAlias. Any other text must be an exact TextRenderingHint member
            // name, or Enum.Parse throws.
            string hint = XmlAttributeHelper.ReadStringAttribute(node, "textRenderingHint", string.Empty);
            if (hint.Length > 0)
            {
                this.SetTextRenderingHint((TextRenderingHint)Enum.Parse(typeof(TextRenderingHint), hint));
            }
            else
            {
                this.SetTextRenderingHint(System.Drawing.Text.TextRenderingHint.AntiAlias);
            }
            this.SetUseAntiAliasing(XmlAttributeHelper.ReadBoolAttribute(node, "useAntiAliasing", true));
            this.SetUsePixelOffset(XmlAttributeHelper.ReadBoolAttribute(node, "usePixelOffset", false));
        }

        /// <summary>
        /// Rebuilds the hot brush, viewport, shadow, common styles and container shapes exactly as
        /// a definition would, but leaves the gauge list in place.
        /// </summary>
        private void ReadViewChildren(XmlNode node, IComponentChangeService changeService)
        {
            this.HotBrushValue().ReadFromXml(XmlAttributeHelper.SelectNodeOrDummy(node, "hotBrush"));
            this.ViewportValue().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "viewport"));
            this.GetShadow().ReadXml(XmlAttributeHelper.SelectNodeOrDummy(node, "shadow"));
            this.CommonBordersValue().ReinitializeAll();
            foreach (XmlNode borderNode in node.SelectNodes("commonBorders/commonBorder"))
            {
                CommonBorder2 border = new CommonBorder2();
                this.CommonBordersValue().Add(border);
                border.ReadXml(borderNode);
            }
            this.CommonFillingsValue().ReinitializeAll();
            foreach (XmlNode fillingNode in node.SelectNodes("commonFillings/commonFilling"))
            {
                CommonFilling2 filling = new CommonFilling2();
                this.CommonFillingsValue().Add(filling);
                filling.ReadXml(fillingNode);
            }
            this.CommonFontsValue().ReinitializeAll();
            foreach (XmlNode fontNode in node.SelectNodes("commonFonts/commonFont"))
            {
                CommonFont2 font = new CommonFont2();
                this.CommonFontsValue().Add(font);
                font.ReadXml(fontNode);
            }
            this.CommonGradientsValue().ReinitializeAll();
            foreach (XmlNode gradientNode in node.SelectNodes("commonGradients/commonGradient"))
            {
                CommonGradient2 gradient = new CommonGradient2();
                this.CommonGradientsValue().Add(gradient);
                gradient.ReadXml(gradientNode);
            }
            this.CommonImagesValue().ReinitializeAll();
            foreach (XmlNode imageNode in node.SelectNodes("commonImages/commonImage"))
            {
                CommonImage2 image = new CommonImage2();
                this.CommonImagesValue().Add(image);
                image.ReadXml(imageNode);
            }
            this.CommonShadowsValue().ReinitializeAll();
            foreach (XmlNode shadowNode in node.SelectNodes("commonShadows/commonShadow"))
            {
                CommonShadow2 commonShadow = new CommonShadow2();
                this.CommonShadowsValue().Add(commonShadow);
                commonShadow.ReadXml(shadowNode);
            }
            this.CommonShapesValue().ReinitializeAll();
            foreach (XmlNode shapeNode in node.SelectNodes("commonShapes/commonShape"))
            {
                CommonShape2 shape = new CommonShape2();
                this.CommonShapesValue().Add(shape);
                shape.ReadXml(shapeNode);
            }
            this.FaceShapesValue().DetachAll();
            GaugeHelper.LoadAnnotations(node, this.FaceShapesValue(), "faceShapes");
            this.CoverShapesValue().DetachAll();
            GaugeHelper.LoadAnnotations(node, this.CoverShapesValue(), "coverShapes");
            // Each gaugeView node is matched to an existing gauge by its view tag. Nodes whose id
            // finds no gauge are skipped, and gauges absent from the file keep their current
            // settings.
            foreach (XmlNode gaugeNode in node.SelectNodes("gauges/gaugeView"))
            {
                long id = XmlAttributeHelper.ReadViewTag(gaugeNode);
                GaugeBase gauge = this.Gauges().FindById(id);
                if (gauge != null)
                {
                    // OnComponentChanging before and OnComponentChanged after the read bracket
                    // each gauge's change for the designer.
                    if (changeService != null)
                    {
                        changeService.OnComponentChanging(gauge, null);
                    }
                    gauge.ReadXml(gaugeNode);
                    // The cap child is read separately after the gauge's own ReadXml.
                    gauge.ReadCapChild(gaugeNode);
                    if (changeService != null)
                    {
                        changeService.OnComponentChanged(gauge, null, null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Same attribute set as WriteDefinitionAttributes. The view tag written here is what ties
        /// the view file to this instance.
        /// </summary>
        private void WriteViewAttributes(System.Xml.XmlWriter writer)
        {
            XmlAttributeHelper.WriteViewTag(writer, this.ViewIdAccessor());
            XmlAttributeHelper.WriteBoolAttribute(writer, "cacheBackground", this.CacheBackgroundValue(), true);
            XmlAttributeHelper.WriteBoolAttribute(writer, "cacheForeground", this.CacheForegroundValue(), true);
            XmlAttributeHelper.WriteDoubleAttribute(writer, "framesPerSecond", this.FramesPerSecond(), 30.0);
            XmlAttributeHelper.WriteBoolAttribute(writer, "supportsTransitionEffect", this.SupportsTransitionEffect(), false);
            if (this.TextRenderingHintValue() != System.Drawing.Text.TextRenderingHint.AntiAlias)
            {
                writer.WriteAttributeString("textRenderingHint", this.TextRenderingHintValue().ToString());
            }
            XmlAttributeHelper.WriteBoolAttribute(writer, "useAntiAliasing", this.UseAntiAliasing(), true);
            XmlAttributeHelper.WriteBoolAttribute(writer, "usePixelOffset", this.UsePixelOffset(), false);
        }

        /// <summary>
        /// Matches WriteDefinitionChildren except for the last block, where each gauge writes its
        /// view form through SaveView instead of its full definition.
        /// </summary>
        private void WriteViewChildren(System.Xml.XmlWriter writer)
        {
            if (this.HotBrushAny())
            {
                this.HotBrushValue().WriteXml(writer, "hotBrush");
            }
            if (this.ViewportAny())
            {
                this.ViewportValue().WriteXml(writer, "viewport");
            }
            if (this.ShadowAny())
            {
                this.GetShadow().WriteXml(writer, "shadow");
            }
            if (this.CommonBordersAny())
            {
                writer.WriteStartElement("commonBorders");
                foreach (CommonBorder2 border in this.CommonBordersValue())
                {
                    border.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonFillingsAny())
            {
                writer.WriteStartElement("commonFillings");
                foreach (CommonFilling2 filling in this.CommonFillingsValue())
                {
                    filling.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonFontsAny())
            {
                writer.WriteStartElement("commonFonts");
                foreach (CommonFont2 font in this.CommonFontsValue())
                {
                    font.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonGradientsAny())
            {
                writer.WriteStartElement("commonGradients");
                foreach (CommonGradient2 gradient in this.CommonGradientsValue())
                {
                    gradient.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonImagesAny())
            {
                writer.WriteStartElement("commonImages");
                foreach (CommonImage2 image in this.CommonImagesValue())
                {
                    image.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonShadowsAny())
            {
                writer.WriteStartElement("commonShadows");
                foreach (CommonShadow2 commonShadow in this.CommonShadowsValue())
                {
                    commonShadow.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CommonShapesAny())
            {
                writer.WriteStartElement("commonShapes");
                foreach (CommonShape2 shape in this.CommonShapesValue())
                {
                    shape.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.FaceShapesAny())
            {
                writer.WriteStartElement("faceShapes");
                foreach (GaugeShape faceShape in this.FaceShapesValue())
                {
                    faceShape.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.CoverShapesAny())
            {
                writer.WriteStartElement("coverShapes");
                foreach (GaugeShape coverShape in this.CoverShapesValue())
                {
                    coverShape.WriteXml(writer);
                }
                writer.WriteEndElement();
            }
            if (this.GaugesAny())
            {
                writer.WriteStartElement("gauges");
                foreach (GaugeBase gauge in this.Gauges())
                {
                    gauge.SaveView(writer);
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// The container has no owning gauge. Elements that reach it find null here and stop
        /// walking upward.
        /// </summary>
        GaugeBase IGaugeElement.GetOwner()
        {
            return null;
        }

        GaugeContainer IGaugeElement.GetContainer()
        {
            return this;
        }

        /// <summary>
        /// A change reported by any element becomes Invalidate. When active is true, both cache
        /// bitmaps are discarded as well.
        /// </summary>
        void IGaugeElement.NotifyChanged(bool active)
        {
            this.Invalidate(active);
        }

        /// <summary>
        /// Lays out and paints one shape collection. Shapes that are not visible, or whose computed
        /// bounds are empty, are skipped.
        /// </summary>
        void IGaugeRenderer.Render(Graphics g, BaseShapeCollection shapes)
        {
            // The shared bounds object is refreshed with the current thickness before each
            // collection, because it is reused across calls.
            this.shapeBounds.Thickness = this.layout.Thickness;
            foreach (GaugeShape shape in shapes)
            {
                if (shape.Visible())
                {
                    shape.Viewport().ComputeLayout(this.layout, this.shapeBounds, shape.CenterPointX(), shape.CenterPointY());
                    if (!this.shapeBounds.IsEmpty())
                    {
                        shape.Render(g, this.shapeBounds);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the private GetRegion. The returned region, or null, becomes the caller's to
        /// dispose.
        /// </summary>
        System.Drawing.Region IGaugeRenderer.GetRegion(FillableShape shape, double scale)
        {
            return this.GetRegion(shape, scale);
        }

        /// <summary>
        /// Looks the name up among the container's own face and cover shapes only; gauge shapes are
        /// not searched.
        /// </summary>
        FillableShape IGaugeRenderer.FindElement(string name)
        {
            return GaugeHelper.FindByName(name, this.faceShapes, this.coverShapes);
        }

        void IGaugeRenderer.NotifyClick(object element)
        {
            ((Enabler)this.control).RaiseElementEnter(element);
        }

        void IGaugeRenderer.NotifyReset(object element)
        {
            ((Enabler)this.control).RaiseElementLeave(element);
        }

        void IGaugeRenderer.NotifyEnter(object element)
        {
            ((Enabler)this.control).RaiseElementClick(element);
        }

        void IGaugeRenderer.NotifyLeave(object element)
        {
            ((Enabler)this.control).RaiseElementDoubleClick(element);
        }

        void IGaugeRenderer.HandleMouseDown(object element, MouseEventArgs e)
        {
            ((Enabler)this.control).RaiseElementMouseMove(element, e);
        }

        void IGaugeRenderer.HandleMouseMove(object element, MouseEventArgs e)
        {
            ((Enabler)this.control).RaiseElementMouseDown(element, e);
        }

        void IGaugeRenderer.HandleMouseUp(object element, MouseEventArgs e)
        {
            ((Enabler)this.control).RaiseElementMouseUp(element, e);
        }

        void IGaugeRenderer.NotifyDispose(object element)
        {
            ((Enabler)this.control).RaiseElementStateChanged(element);
        }

        internal System.Drawing.Font FontValue()
        {
            return this.control.Font;
        }

        internal System.Drawing.Color ForeColorValue()
        {
            return this.control.ForeColor;
        }

        internal System.Drawing.Color BackColorValue()
        {
            return this.control.BackColor;
        }

        /// <summary>
        /// Returns null when the control is not an IComponent, or when it is a component that is
        /// not sited.
        /// </summary>
        internal System.ComponentModel.ISite SiteAccessor()
        {
            System.ComponentModel.IComponent component = this.control as System.ComponentModel.IComponent;
            if (component == null)
            {
                return null;
            }
            return component.Site;
        }

        /// <summary>
        /// Returns null when the control does not derive from Component or was never added to a
        /// container.
        /// </summary>
        internal IContainer ContainerAccessor()
        {
            Component component = this.control as Component;
            if (component == null)
            {
                return null;
            }
            return component.Container;
        }

        internal object OwnerControl()
        {
            return this.control;
        }

        internal IGaugeHost CurrentHost()
        {
            return this.currentHost;
        }

        internal void SetCurrentHost(IGaugeHost host)
        {
            this.currentHost = host;
        }

        internal IGaugeHost PreviousHost()
        {
            return this.previousHost;
        }

        internal void SetPreviousHost(IGaugeHost host)
        {
            this.previousHost = host;
        }

        internal bool SkipFlagValue()
        {
            return this.skipFlag;
        }

        internal void SetSkipFlag(bool value)
        {
            this.skipFlag = value;
        }

        internal int GetBehavior()
        {
            return this.behavior;
        }

        internal void SetBehavior(int value)
        {
            this.behavior = value;
        }

        internal int HitLayerValue()
        {
            return this.hitLayer;
        }

        internal void SetHitLayer(int value)
        {
            this.hitLayer = value;
        }

        internal double PendingValue()
        {
            return this.pendingValue;
        }

        internal void SetPendingValue(double value)
        {
            this.pendingValue = value;
        }

        internal bool ClipFlagValue()
        {
            return this.clipFlag;
        }

        internal void SetClipFlag(bool value)
        {
            this.clipFlag = value;
        }

        internal bool PaintFlagValue()
        {
            return this.paintFlag;
        }

        internal void SetPaintFlag(bool value)
        {
            this.paintFlag = value;
        }

        internal System.Windows.Forms.BindingContext BindingContextValue()
        {
            return this.bindingContext;
        }

        /// <summary>
        /// Gauges with a binding context of their own keep it. The others depend on this
        /// container's context, so their bindings are refreshed right after it changes.
        /// </summary>
        internal void SetBindingContext(System.Windows.Forms.BindingContext value)
        {
            this.bindingContext = value;
            foreach (GaugeBase gauge in this.gauges)
            {
                if (gauge.GetOwnBindingContext() == null)
                {
                    gauge.UpdateBindings();
                }
            }
        }

        /// <summary>
        /// Returns paintLocked as it stands; true means IsPaintBlocked is true and Invalidate does
        /// nothing.
        /// </summary>
        internal bool PaintEnabledValue()
        {
            return this.paintLocked;
        }

        /// <summary>
        /// Only a real change has an effect. Moving the flag to true also drops the transition
        /// pixel arrays.
        /// </summary>
        internal void SetPaintEnabled(bool value)
        {
            if (this.paintLocked != value)
            {
                this.paintLocked = value;
                if (value)
                {
                    this.ResetPixelCache();
                }
            }
        }

        /// <summary>
        /// True while paintLocked is set, or while an update bracket is open. For example, with
        /// paintLocked false and one open BeginUpdate, the depth is 1 and the result is true.
        /// </summary>
        internal bool IsPaintBlocked()
        {
            if (!this.paintLocked)
            {
                return this.updateCount > 0;
            }
            return true;
        }

        internal PlotLayout LayoutValue()
        {
            return this.layout;
        }

        internal long ViewIdAccessor()
        {
            return this.viewId;
        }

        internal void SetViewId(long value)
        {
            this.viewId = value;
        }

        internal GaugeBaseCollection Gauges()
        {
            return this.gauges;
        }

        internal bool GaugesAny()
        {
            return (this.gauges.Count > 0);
        }

        internal BaseShapeCollection FaceShapesValue()
        {
            return this.faceShapes;
        }

        internal bool FaceShapesAny()
        {
            return (this.faceShapes.Count > 0);
        }

        internal BaseShapeCollection CoverShapesValue()
        {
            return this.coverShapes;
        }

        internal bool CoverShapesAny()
        {
            return (this.coverShapes.Count > 0);
        }

        internal CommonBorderCollection CommonBordersValue()
        {
            return this.commonBorders;
        }

        internal bool CommonBordersAny()
        {
            return (this.commonBorders.Count > 0);
        }

        internal CommonFillingCollection CommonFillingsValue()
        {
            return this.commonFillings;
        }

        internal bool CommonFillingsAny()
        {
            return (this.commonFillings.Count > 0);
        }

        internal CommonFontCollection CommonFontsValue()
        {
            return this.commonFonts;
        }

        internal bool CommonFontsAny()
        {
            return (this.commonFonts.Count > 0);
        }

        internal CommonGradientCollection CommonGradientsValue()
        {
            return this.commonGradients;
        }

        internal bool CommonGradientsAny()
        {
            return (this.commonGradients.Count > 0);
        }

        internal CommonImageCollection CommonImagesValue()
        {
            return this.commonImages;
        }

        internal bool CommonImagesAny()
        {
            return (this.commonImages.Count > 0);
        }

        internal CommonShadowCollection CommonShadowsValue()
        {
            return this.commonShadows;
        }

        internal bool CommonShadowsAny()
        {
            return (this.commonShadows.Count > 0);
        }

        internal CommonShapeCollection CommonShapesValue()
        {
            return this.commonShapes;
        }

        internal bool CommonShapesAny()
        {
            return (this.commonShapes.Count > 0);
        }

        internal ShadowSettings GetShadow()
        {
            return this.shadow;
        }

        /// <summary>
        /// The shadow, viewport and hot brush are written only when GaugeHelper reports properties
        /// worth serializing.
        /// </summary>
        internal bool ShadowAny()
        {
            return GaugeHelper.ShouldSerializeProperties(this.shadow);
        }

        internal ElementLayout ViewportValue()
        {
            return this.viewport;
        }

        internal bool ViewportAny()
        {
            return GaugeHelper.ShouldSerializeProperties(this.viewport);
        }

        internal GaugeHatch HotBrushValue()
        {
            return this.hotBrush;
        }

        internal bool HotBrushAny()
        {
            return GaugeHelper.ShouldSerializeProperties(this.hotBrush);
        }

        internal bool CacheBackgroundValue()
        {
            return this.cacheBackground;
        }

        /// <summary>
        /// Turning the background cache off disposes any existing bitmap and its Medium hit layer
        /// at once. Turning it on has no immediate effect; the next Draw builds the bitmap.
        /// </summary>
        internal void SetCacheBackground(bool value)
        {
            this.cacheBackground = value;
            if ((!value && (this.backgroundCache != null)))
            {
                this.hitLayers.ClearLayer(ElementMode.Medium);
                this.backgroundCache.Dispose();
                this.backgroundCache = null;
            }
        }

        internal bool CacheForegroundValue()
        {
            return this.cacheForeground;
        }

        /// <summary>
        /// Turning the foreground cache off disposes the bitmap and clears the High layer, whose
        /// hit regions were recorded while that bitmap was drawn.
        /// </summary>
        internal void SetCacheForeground(bool value)
        {
            this.cacheForeground = value;
            if ((!value && (this.foregroundCache != null)))
            {
                this.hitLayers.ClearLayer(ElementMode.High);
                this.foregroundCache.Dispose();
                this.foregroundCache = null;
            }
        }

        internal HitRegionLayers BitmapCacheValue()
        {
            return this.hitLayers;
        }

        internal IGaugeHost ClipValue()
        {
            return this.clipHost;
        }

        /// <summary>
        /// Switching to a different host repaints the whole control so DrawHotElement can highlight
        /// the new one. It calls the control directly rather than Invalidate, so the cache bitmaps
        /// survive.
        /// </summary>
        internal void SetClipValue(IGaugeHost host)
        {
            if (!object.ReferenceEquals(this.clipHost, host))
            {
                this.clipHost = host;
                System.Windows.Forms.Control ownerControl = this.control as System.Windows.Forms.Control;
                if (ownerControl != null)
                {
                    ownerControl.Invalidate();
                }
            }
        }

        internal System.Drawing.Text.TextRenderingHint TextRenderingHintValue()
        {
            return this.textRenderingHint;
        }

        /// <summary>
        /// The rendering-quality setters here and below repaint with Invalidate(true) only on a
        /// real change. The cache bitmaps were rendered with the old settings and must be rebuilt.
        /// </summary>
        internal void SetTextRenderingHint(System.Drawing.Text.TextRenderingHint value)
        {
            if (this.textRenderingHint != value)
            {
                this.textRenderingHint = value;
                this.Invalidate(true);
            }
        }

        internal bool UseAntiAliasing()
        {
            return this.useAntiAliasing;
        }

        internal void SetUseAntiAliasing(bool value)
        {
            if (this.useAntiAliasing != value)
            {
                this.useAntiAliasing = value;
                this.Invalidate(true);
            }
        }

        internal bool UsePixelOffset()
        {
            return this.usePixelOffset;
        }

        internal void SetUsePixelOffset(bool value)
        {
            if (this.usePixelOffset != value)
            {
                this.usePixelOffset = value;
                this.Invalidate(true);
            }
        }

        internal double FramesPerSecond()
        {
            return this.framesPerSecond;
        }

        /// <summary>
        /// Values outside the open range 0 to 1000 are ignored silently, and so is the current
        /// value. For example, 60 fps sets the timer interval to 1000 / 60 ≈ 16.7 ms, while 0 or
        /// 1000 leaves everything unchanged.
        /// </summary>
        internal void SetFramesPerSecond(double value)
        {
            if (this.framesPerSecond != value)
            {
                if ((value > 0.0) && (value < 1000.0))
                {
                    this.framesPerSecond = value;
                    if (this.timer != null)
                    {
                        this.timer.Interval = (1000.0 / value);
                    }
                }
            }
        }

        internal bool SupportsTransitionEffect()
        {
            return this.supportsTransitionEffect;
        }

        /// <summary>
        /// Turning transitions off discards the pixel arrays, the transition bitmap and the dirty
        /// flag. Turning them on only sets the flag.
        /// </summary>
        internal void SetSupportsTransitionEffect(bool value)
        {
            if (this.supportsTransitionEffect != value)
            {
                this.supportsTransitionEffect = value;
                if (!value)
                {
                    this.ResetPixelCache();
                    if (this.cachedBitmap != null)
                    {
                        this.cachedBitmap.Dispose();
                        this.cachedBitmap = null;
                    }
                    this.dirty = false;
                }
            }
        }

        internal bool PixelCacheValid()
        {
            return this.pixelCacheValid;
        }

        internal void SetPixelCacheValid(bool value)
        {
            this.pixelCacheValid = value;
        }

        internal bool DirtyFlagValue()
        {
            return this.dirty;
        }

        internal void SetDirtyFlag(bool value)
        {
            this.dirty = value;
        }

        internal double FrameDurationTicksValue()
        {
            return this.frameDurationTicks;
        }

        internal double FrameStartTicksValue()
        {
            return this.frameStartTicks;
        }

        internal System.Drawing.Bitmap CachedBitmapValue()
        {
            return this.cachedBitmap;
        }

        internal void SetCachedBitmap(System.Drawing.Bitmap value)
        {
            this.cachedBitmap = value;
        }

        internal int[] PixelCacheAValue()
        {
            return this.pixelCacheA;
        }

        internal void SetPixelCacheA(int[] value)
        {
            this.pixelCacheA = value;
        }

        internal int[] PixelCacheBValue()
        {
            return this.pixelCacheB;
        }

        internal void SetPixelCacheB(int[] value)
        {
            this.pixelCacheB = value;
        }

        internal bool TransitionFlagValue()
        {
            return this.transitionFlag;
        }

        internal void SetTransitionFlag(bool value)
        {
            this.transitionFlag = value;
        }

        internal bool UpdateFlagValue()
        {
            return this.updateFlag;
        }

        internal void SetUpdateFlag(bool value)
        {
            this.updateFlag = value;
        }

        /// <summary>
        /// Each call deepens the update bracket by one and drops the transition pixel arrays. Every
        /// call must be paired with EndUpdate, or painting stays blocked.
        /// </summary>
        internal void BeginUpdate()
        {
            this.updateCount++;
            this.ResetPixelCache();
        }

        /// <summary>
        /// Decrements the depth until it reaches 1; the call that brings it from 1 to 0 triggers a
        /// full Invalidate. For example, Begin, Begin, End, End leaves the depth at 1 after the
        /// first End and repaints on the second. At depth 0 the call does nothing.
        /// </summary>
        internal void EndUpdate()
        {
            if (this.updateCount > 1)
            {
                this.updateCount--;
            }
            else if (this.updateCount != 0)
            {
                this.updateCount = 0;
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// Same closing rules as EndUpdate. On the final close it can also start a transition
        /// lasting duration milliseconds.
        /// </summary>
        internal void EndUpdate(double duration)
        {
            if (this.updateCount > 1)
            {
                this.updateCount--;
            }
            else if (this.updateCount != 0)
            {
                this.updateCount = 0;
                this.Invalidate(true);
                // A transition starts only when transitions are supported, Invalidate has just
                // left a redraw pending for the timer, and the duration is longer than one frame.
                // At 30 fps a 500 ms duration qualifies (33.3 < 500), but a 20 ms one does not.
                if (this.supportsTransitionEffect && this.redrawPending && ((1000.0 / this.framesPerSecond) < duration))
                {
                    this.pixelCacheValid = true;
                    // The start time and length are both in DateTime ticks. Multiplying
                    // milliseconds by 10,000 converts them, because one tick is 100 ns.
                    this.frameStartTicks = System.Convert.ToDouble(System.DateTime.UtcNow.Ticks);
                    this.frameDurationTicks = duration * 10000.0;
                }
            }
        }

        /// <summary>
        /// With no redraw pending and no force, the renderer's NotifyDispose is called at once.
        /// Otherwise the pair is queued for FlushPendingDraws, and a host already in the queue is
        /// not added twice.
        /// </summary>
        internal void PostNotification(IGaugeRenderer renderer, IGaugeHost host, bool force)
        {
            if (!this.redrawPending && !force)
            {
                renderer.NotifyDispose(host);
            }
            else
            {
                List<ElementBinding> bindings = this.pendingBindings;
                for (int index = 0; index < bindings.Count; index++)
                {
                    if (object.ReferenceEquals(bindings[index].Element, host))
                    {
                        return;
                    }
                }
                bindings.Add(new ElementBinding(renderer, host));
            }
        }

        /// <summary>
        /// Runs only once the queue is non-empty and no redraw is pending. The entries are copied
        /// out and the list is cleared before any Detach call, so entries queued during those calls
        /// stay in the list for the next flush instead of disturbing this loop.
        /// </summary>
        internal void FlushPendingDraws()
        {
            int count = this.pendingBindings.Count;
            if ((count > 0) && !this.redrawPending)
            {
                ElementBinding[] bindings = new ElementBinding[count];
                this.pendingBindings.CopyTo(bindings);
                this.pendingBindings.Clear();
                for (int index = 0; index < count; index++)
                {
                    bindings[index].Detach(this);
                }
            }
        }

        /// <summary>
        /// Runs ReadDefinition over the element returned by XmlAttributeHelper.DummyElement, inside
        /// the same update bracket that LoadDefinition uses.
        /// </summary>
        internal void SaveToXmlDocument()
        {
            this.ReadDefinition(XmlAttributeHelper.DummyElement());
        }

        /// <summary>
        /// Narrows the clip of g by each clipping whose operation is not None, in collection order.
        /// The first successful clipping saves the original clip so that RestoreClipping can put it
        /// back; calls must be paired, because only one saved clip is kept.
        /// </summary>
        internal void ApplyClipping(Graphics g, IGaugeRenderer renderer, FillableShape defaultShape, ClippingCollection clippings)
        {
            this.savedClip = null;
            foreach (Clipping clipping in clippings)
            {
                if (clipping.Operation() != C1GaugeClipOperation.None)
                {
                    FillableShape shape;
                    // A non-empty name is looked up through the renderer, which may be a gauge or
                    // this container. An empty name means the caller's default shape.
                    string shapeName = clipping.ShapeName();
                    if (shapeName.Length > 0)
                    {
                        shape = renderer.FindElement(shapeName);
                    }
                    else
                    {
                        shape = defaultShape;
                    }
                    System.Drawing.Region region = null;
                    if (shape != null)
                    {
                        region = renderer.GetRegion(shape, clipping.ScaleFactor());
                    }
                    else if (!object.ReferenceEquals(this, renderer) && (shapeName.Length > 0))
                    {
                        shape = GaugeHelper.FindByName(shapeName, this.faceShapes, this.coverShapes);
                        if (shape != null)
                        {
                            region = this.GetRegion(shape, clipping.ScaleFactor());
                        }
                    }
                    if (region != null)
                    {
                        // Graphics.Clip returns a new Region holding the current clip, so this
                        // saved copy stays unaffected by the SetClip calls that follow.
                        if (this.savedClip == null)
                        {
                            this.savedClip = g.Clip;
                        }
                        // Intersect is used for the Intersect operation and for any operation not
                        // listed below.
                        CombineMode combineMode = CombineMode.Intersect;
                        switch (clipping.Operation())
                        {
                            case C1GaugeClipOperation.Exclude:
                                combineMode = CombineMode.Exclude;
                                break;

                            case C1GaugeClipOperation.Replace:
                                combineMode = CombineMode.Replace;
                                break;

                            case C1GaugeClipOperation.Union:
                                combineMode = CombineMode.Union;
                                break;

                            case C1GaugeClipOperation.Xor:
                                combineMode = CombineMode.Xor;
                                break;

                            case C1GaugeClipOperation.Complement:
                                combineMode = CombineMode.Complement;
                                break;
                        }
                        g.SetClip(region, combineMode);
                        // SetClip merges the region into the graphics' own clip, so the temporary
                        // region can be disposed right away.
                        region.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Computes the shape's bounds in the shared regionBounds and builds a region scaled by
        /// scale. Returns null when the bounds are empty; the caller disposes any region it
        /// receives.
        /// </summary>
        private System.Drawing.Region GetRegion(FillableShape shape, double scale)
        {
            this.regionBounds.Thickness = this.layout.Thickness;
            shape.Viewport().ComputeLayout(this.layout, this.regionBounds, shape.CenterPointX(), shape.CenterPointY());
            System.Drawing.Region region = null;
            if (!this.regionBounds.IsEmpty())
            {
                region = shape.BuildRegion(this.regionBounds, scale);
            }
            return region;
        }

        /// <summary>
        /// Puts back the clip saved by ApplyClipping and disposes the saved copy. When
        /// ApplyClipping changed nothing, savedClip is null and this call does nothing.
        /// </summary>
        internal void RestoreClipping(Graphics g)
        {
            if (this.savedClip != null)
            {
                g.SetClip(this.savedClip, CombineMode.Replace);
                this.savedClip.Dispose();
                this.savedClip = null;
            }
        }

        /// <summary>
        /// Drops both pixel arrays only when they are marked valid. Otherwise the arrays and flag
        /// stay as they are.
        /// </summary>
        internal void ResetPixelCache()
        {
            if (this.pixelCacheValid)
            {
                this.pixelCacheValid = false;
                this.pixelCacheA = null;
                this.pixelCacheB = null;
            }
        }

        /// <summary>
        /// Forces an immediate repaint even when a timer exists. Invalidate(true) may leave
        /// redrawPending set for the timer; this method clears it and invalidates the control right
        /// away instead of waiting for the next tick.
        /// </summary>
        internal void InvalidateOwner()
        {
            this.Invalidate(true);
            if (this.redrawPending)
            {
                this.redrawPending = false;
                this.dirty = false;
                this.control.Invalidate();
            }
        }

        /// <summary>
        /// redrawPending is cleared first, so while painting is blocked the call leaves no pending
        /// redraw behind. When not blocked, clearCaches decides whether both bitmaps and their hit
        /// layers are discarded, while the pixel arrays are always dropped.
        /// </summary>
        internal void Invalidate(bool clearCaches)
        {
            this.redrawPending = false;
            if ((!this.paintLocked && (this.updateCount == 0)))
            {
                if (clearCaches)
                {
                    if (this.backgroundCache != null)
                    {
                        this.hitLayers.ClearLayer(ElementMode.Medium);
                        this.backgroundCache.Dispose();
                        this.backgroundCache = null;
                    }
                    if (this.foregroundCache != null)
                    {
                        this.hitLayers.ClearLayer(ElementMode.High);
                        this.foregroundCache.Dispose();
                        this.foregroundCache = null;
                    }
                }
                this.ResetPixelCache();
                // With a timer, the repaint waits for the next tick, so several changes within one
                // frame cause a single repaint. Without a timer, the control is invalidated
                // immediately.
                if (this.timer != null)
                {
                    this.redrawPending = true;
                }
                else
                {
                    this.dirty = false;
                    this.control.Invalidate();
                }
            }
        }

        /// <summary>
        /// Consumes a pending redraw. It returns false when none is pending; otherwise it clears
        /// dirty, drops the pixel arrays when they are valid and the B array exists, clears the
        /// flag and returns true.
        /// </summary>
        internal bool ResetRedrawFlag()
        {
            if (!this.redrawPending)
            {
                return false;
            }
            this.dirty = false;
            if (this.pixelCacheValid && (this.pixelCacheB != null))
            {
                this.pixelCacheValid = false;
                this.pixelCacheA = null;
                this.pixelCacheB = null;
            }
            this.redrawPending = false;
            return true;
        }

        /// <summary>
        /// Runs on the UI thread for every tick. ResetRedrawFlag is called first and consumes any
        /// pending redraw. The control is then invalidated if a redraw was pending or a transition
        /// is marked valid, and provided no update bracket is open and paintLocked is false.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if ((this.ResetRedrawFlag() || this.pixelCacheValid) && ((this.updateCount == 0) && !this.paintLocked))
            {
                this.control.Invalidate();
            }
        }

        /// <summary>
        /// Paints without clearing to the back color and without a background image.
        /// </summary>
        internal void Draw(Graphics g, int width, int height, bool noCache)
        {
            this.Draw(g, width, height, noCache, false, null, C1GaugeImageLayout.None);
        }

        /// <summary>
        /// Paints after clearing to the back color, and draws the background image with the given
        /// layout when the image is not null.
        /// </summary>
        internal void Draw(Graphics g, int width, int height, bool noCache, Image backgroundImage, C1GaugeImageLayout imageLayout)
        {
            this.Draw(g, width, height, noCache, true, backgroundImage, imageLayout);
        }

        /// <summary>
        /// Fills the hit region of clipHost with the hot brush's hatch. Nothing is drawn when that
        /// host has no region in the hit layers.
        /// </summary>
        internal void DrawHotElement(Graphics g)
        {
            HitRegion hitRegion = this.hitLayers.FindRegion(this.clipHost);
            if (hitRegion != null)
            {
                GaugeHatch hatch = this.hotBrush;
                System.Drawing.Color color1 = hatch.GetColor1();
                System.Drawing.Color color2 = hatch.GetColor2();
                double opacity = hatch.GetOpacity();
                // Below full opacity, both colors are given a common alpha. For example, opacity
                // 0.5 gives (int)(127.5 + 0.5) = 128. At 1.0 or above, the colors keep their own
                // alpha.
                if (opacity < 1.0)
                {
                    int alpha = (int)(opacity * 255.0 + 0.5);
                    color1 = System.Drawing.Color.FromArgb(alpha, color1);
                    color2 = System.Drawing.Color.FromArgb(alpha, color2);
                }
                System.Drawing.Brush brush = new System.Drawing.Drawing2D.HatchBrush((System.Drawing.Drawing2D.HatchStyle)hatch.GetHatchStyle(), color1, color2);
                g.FillRegion(brush, hitRegion.Region);
                brush.Dispose();
            }
        }

        /// <summary>
        /// Builds ordered draw lists from the container and the visible gauges, then paints them on
        /// one of three paths: no shadow, shadow without a background cache, or shadow with a
        /// background cache. The graphics settings it changes are restored in the finally block.
        /// </summary>
        private void Draw(Graphics g, int width, int height, bool noCache, bool clearBackground, Image backgroundImage, C1GaugeImageLayout imageLayout)
        {
            // noCache overrides both cache settings for this pass only; bitmaps that already exist
            // are neither used nor disposed.
            bool useBackgroundCache = !noCache && this.CacheBackgroundValue();
            bool useForegroundCache = !noCache && this.CacheForegroundValue();
            this.layout.Initialize(width, height, this.viewport);
            // The Low layer holds the hit regions of items drawn directly, so it is rebuilt on
            // every pass.
            this.hitLayers.ClearLayer(ElementMode.Low);
            List<GaugeBase> visibleGauges = new List<GaugeBase>();
            List<IGaugeDrawable> backgroundItems = new List<IGaugeDrawable>();
            List<IGaugeDrawable> foregroundItems = new List<IGaugeDrawable>();
            List<IGaugeDrawable> deferredItems = new List<IGaugeDrawable>();
            bool split = false;
            // Collection starts in the background list when that cache is on, and in the
            // foreground list otherwise.
            List<IGaugeDrawable> currentItems = foregroundItems;
            bool inBackground = false;
            if (useBackgroundCache)
            {
                currentItems = backgroundItems;
                inBackground = true;
            }
            if (HasVisibleShapes(this.FaceShapesValue()))
            {
                currentItems.Add(this.FaceShapesValue());
            }
            // Gauges that are hidden, or whose updated geometry is empty, are left out of
            // visibleGauges and therefore out of every later step. Their location override is
            // reset for this pass.
            foreach (GaugeBase gauge in this.Gauges())
            {
                if (gauge.Visible)
                {
                    gauge.GetGeometry().Update();
                    if (!gauge.GetGeometry().IsEmpty())
                    {
                        visibleGauges.Add(gauge);
                        gauge.SetLocationOverride(false);
                        // Face shapes not drawn on top are collected for every gauge before any
                        // gauge's on-top faces or decorators, so they lie underneath all of those.
                        if (!gauge.DrawFaceOnTop && HasVisibleShapes(gauge.FaceShapes))
                        {
                            currentItems.Add(gauge.FaceShapes);
                        }
                    }
                }
            }
            foreach (GaugeBase gauge in visibleGauges)
            {
                if (gauge.DrawFaceOnTop && HasVisibleShapes(gauge.FaceShapes))
                {
                    currentItems.Add(gauge.FaceShapes);
                }
                foreach (GaugeElement2 element in gauge.Decorators)
                {
                    if (element.GetVisible2())
                    {
                        // The first decorator that must be drawn live, because its gauge draws
                        // decorators live or its color map is overridden, moves collection to the
                        // foreground list for good. Every later decorator, including those of
                        // later gauges, is then drawn on each pass.
                        if (inBackground && (gauge.DrawDecoratorsLive || element.IsColorMapOverridden()))
                        {
                            currentItems = foregroundItems;
                            split = true;
                            inBackground = false;
                        }
                        // After the split, a gauge that has a decorator with an overridden
                        // location is marked. The background paths use this mark to save and
                        // restore that gauge's values around the cache.
                        if (split && element.IsLocationOverridden())
                        {
                            gauge.SetLocationOverride(true);
                        }
                        currentItems.Add(element);
                    }
                }
            }
            // With nothing to cache, the background bitmap is neither built nor blitted.
            if (backgroundItems.Count == 0)
            {
                useBackgroundCache = false;
            }
            double now = double.NaN;
            if (this.timer != null)
            {
                // DateTime ticks are 100 ns units, so dividing by 10,000,000 gives seconds.
                // Without a timer, NaN is passed to TryAnimate instead.
                now = System.Convert.ToDouble(System.DateTime.UtcNow.Ticks) / 10000000.0;
            }
            // Gauges are walked from last to first, so the last gauge's pointers and covers go
            // into the list first and end up beneath those of earlier gauges. With gauges A and B,
            // B's cap, pointers and cover come before A's.
            for (int index = visibleGauges.Count - 1; index >= 0; index--)
            {
                Cap cap = null;
                GaugeBase gauge = visibleGauges[index];
                if (gauge is RadialGauge)
                {
                    cap = ((RadialGauge)gauge).GetCap();
                    if (cap.Visible() && cap.BehindPointers())
                    {
                        foregroundItems.Add(cap);
                    }
                }
                for (int pointerIndex = 0; pointerIndex < gauge.MorePointers.Count; pointerIndex++)
                {
                    GaugePointer pointer = gauge.MorePointers[pointerIndex];
                    // Any pointer reporting that it is still animating leaves redrawPending set,
                    // so the timer repaints again on its next tick.
                    this.redrawPending |= pointer.TryAnimate(now);
                    if (pointer.Visible())
                    {
                        foregroundItems.Add(pointer);
                    }
                }
                GaugePointer mainPointer = gauge.Pointer;
                this.redrawPending |= mainPointer.TryAnimate(now);
                if (mainPointer.Visible())
                {
                    foregroundItems.Add(mainPointer);
                }
                // The cap goes either before all of the gauge's pointers or after the main
                // pointer, depending on BehindPointers, followed by the gauge's cover shapes.
                if ((cap != null) && (cap.Visible() && !cap.BehindPointers()))
                {
                    foregroundItems.Add(cap);
                }
                if (HasVisibleShapes(gauge.CoverShapes))
                {
                    foregroundItems.Add(gauge.CoverShapes);
                }
            }
            if (HasVisibleShapes(this.CoverShapesValue()))
            {
                foregroundItems.Add(this.CoverShapesValue());
            }
            // directCount marks where direct drawing stops. The foreground cache takes the
            // trailing run of shape collections. For example, with [pointerA, capA, coversA,
            // containerCovers] the count becomes 2 and the last two items are cached. If the last
            // item is not a shape collection, the cache is off for this pass.
            int directCount = foregroundItems.Count;
            if (useForegroundCache)
            {
                useForegroundCache = false;
                for (int index = directCount - 1; index >= 0; index--)
                {
                    if (!(foregroundItems[index] is BaseShapeCollection))
                    {
                        break;
                    }
                    directCount = index;
                    useForegroundCache = true;
                }
            }
            System.Drawing.Text.TextRenderingHint savedHint = g.TextRenderingHint;
            System.Drawing.Drawing2D.SmoothingMode savedSmoothing = g.SmoothingMode;
            System.Drawing.Drawing2D.PixelOffsetMode savedPixelOffset = g.PixelOffsetMode;
            try
            {
                g.TextRenderingHint = this.TextRenderingHintValue();
                g.SmoothingMode = this.UseAntiAliasing() ? SmoothingMode.AntiAlias : SmoothingMode.None;
                g.PixelOffsetMode = this.UsePixelOffset() ? PixelOffsetMode.HighQuality : PixelOffsetMode.None;
                this.hitLayers.SetActiveLayer(ElementMode.Low);
                // cacheGraphics is g when there is no background cache, a new bitmap's graphics
                // when the cache must be built, or null when the existing bitmap is simply reused.
                System.Drawing.Graphics cacheGraphics = g;
                if (useBackgroundCache)
                {
                    if (this.backgroundCache != null)
                    {
                        cacheGraphics = null;
                    }
                    else
                    {
                        this.backgroundCache = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppPArgb);
                        cacheGraphics = Graphics.FromImage(this.backgroundCache);
                        cacheGraphics.TextRenderingHint = g.TextRenderingHint;
                        cacheGraphics.SmoothingMode = g.SmoothingMode;
                        cacheGraphics.PixelOffsetMode = g.PixelOffsetMode;
                    }
                }
                // The clear and the background image go into whatever surface receives the
                // background. When the bitmap is reused they are skipped, because the bitmap
                // already contains them.
                if (cacheGraphics != null)
                {
                    if (clearBackground)
                    {
                        cacheGraphics.Clear(this.BackColorValue());
                        if (backgroundImage != null)
                        {
                            DrawBackgroundImage(cacheGraphics, width, height, backgroundImage, imageLayout);
                        }
                    }
                }
                // Path without shadow: background items go into the cache under the Medium layer,
                // the bitmap is blitted, and then the direct foreground items are drawn once each.
                if (!this.GetShadow().Visible)
                {
                    if (useBackgroundCache)
                    {
                        if (cacheGraphics != null)
                        {
                            this.hitLayers.SetActiveLayer(ElementMode.Medium);
                            foreach (IGaugeDrawable item in backgroundItems)
                            {
                                item.Draw(cacheGraphics, false);
                            }
                            this.hitLayers.SetActiveLayer(ElementMode.Low);
                            // Gauges marked during the split have their values saved after the
                            // cache is drawn. RestoreValues below runs on every pass that blits
                            // the cache, including passes that reuse the bitmap.
                            if (split)
                            {
                                foreach (GaugeBase gauge in visibleGauges)
                                {
                                    if (gauge.HasLocationOverride())
                                    {
                                        gauge.SaveValues(true);
                                    }
                                }
                            }
                            cacheGraphics.Dispose();
                        }
                        // The bitmap is blitted on every pass whether it was just built or reused,
                        // and only then does the hover layer take effect.
                        g.DrawImage(this.backgroundCache, 0, 0);
                        this.hitLayers.ActivateHover();
                        if (split)
                        {
                            foreach (GaugeBase gauge in visibleGauges)
                            {
                                if (gauge.HasLocationOverride())
                                {
                                    gauge.RestoreValues(true);
                                }
                            }
                        }
                    }
                    for (int index = 0; index < directCount; index++)
                    {
                        foregroundItems[index].Draw(g, false);
                    }
                }
                else if (!useBackgroundCache)
                {
                    // With shadows, each visible item is drawn with true and queued. The queue is
                    // drawn again with false when an item reporting IsShadowVisible false comes up, and
                    // once more at the end, so the order of items is kept within each group.
                    bool shadowed = false;
                    for (int index = 0; index < directCount; index++)
                    {
                        IGaugeDrawable item = foregroundItems[index];
                        if (item.IsShadowVisible())
                        {
                            GaugeElement2 element = item as GaugeElement2;
                            // Only the first element with an overridden location per gauge starts
                            // a shadow pass and saves that gauge's values. FlushDeferred with the
                            // gauge list later ends the pass and restores them.
                            if ((element != null) && (!element.GetOwnerGauge().IsShadowPass() && element.IsLocationOverridden()))
                            {
                                element.GetOwnerGauge().SetShadowPass(true);
                                element.GetOwnerGauge().SaveValues(false);
                                shadowed = true;
                            }
                            deferredItems.Add(item);
                            item.Draw(g, true);
                        }
                        else
                        {
                            if (deferredItems.Count > 0)
                            {
                                if (!shadowed)
                                {
                                    FlushDeferred(g, deferredItems);
                                }
                                else
                                {
                                    FlushDeferred(g, deferredItems, visibleGauges);
                                    shadowed = false;
                                }
                            }
                            item.Draw(g, false);
                        }
                    }
                    if (deferredItems.Count > 0)
                    {
                        if (!shadowed)
                        {
                            FlushDeferred(g, deferredItems);
                        }
                        else
                        {
                            FlushDeferred(g, deferredItems, visibleGauges);
                        }
                    }
                }
                else
                {
                    bool shadowed = false;
                    // When the bitmap is reused, this whole background pass is skipped, including
                    // its shadow drawing, and the bitmap is only blitted.
                    if (cacheGraphics != null)
                    {
                        this.hitLayers.SetActiveLayer(ElementMode.Medium);
                        foreach (IGaugeDrawable item in backgroundItems)
                        {
                            if (item.IsShadowVisible())
                            {
                                GaugeElement2 element = item as GaugeElement2;
                                if ((element != null) && (!element.GetOwnerGauge().IsShadowPass() && element.IsLocationOverridden()))
                                {
                                    element.GetOwnerGauge().SetShadowPass(true);
                                    element.GetOwnerGauge().SaveValues(false);
                                    shadowed = true;
                                }
                                deferredItems.Add(item);
                                item.Draw(cacheGraphics, true);
                            }
                            else
                            {
                                if (deferredItems.Count > 0)
                                {
                                    if (!shadowed)
                                    {
                                        FlushDeferred(cacheGraphics, deferredItems);
                                    }
                                    else
                                    {
                                        FlushDeferred(cacheGraphics, deferredItems, visibleGauges);
                                        shadowed = false;
                                    }
                                }
                                item.Draw(cacheGraphics, false);
                            }
                        }
                        // The queue is flushed before the bitmap's graphics is disposed, so no
                        // background item is left to be drawn later on g.
                        if (deferredItems.Count > 0)
                        {
                            if (!shadowed)
                            {
                                FlushDeferred(cacheGraphics, deferredItems);
                            }
                            else
                            {
                                FlushDeferred(cacheGraphics, deferredItems, visibleGauges);
                                shadowed = false;
                            }
                        }
                        this.hitLayers.SetActiveLayer(ElementMode.Low);
                        if (split)
                        {
                            foreach (GaugeBase gauge in visibleGauges)
                            {
                                if (gauge.HasLocationOverride())
                                {
                                    gauge.SaveValues(true);
                                }
                            }
                        }
                        cacheGraphics.Dispose();
                    }
                    g.DrawImage(this.backgroundCache, 0, 0);
                    this.hitLayers.ActivateHover();
                    if (split)
                    {
                        foreach (GaugeBase gauge in visibleGauges)
                        {
                            if (gauge.HasLocationOverride())
                            {
                                gauge.RestoreValues(true);
                            }
                        }
                    }
                    // Same shadow queue as the uncached path, over the direct foreground items.
                    // The queue always starts empty here because the background pass has already
                    // flushed it.
                    for (int index = 0; index < directCount; index++)
                    {
                        IGaugeDrawable item = foregroundItems[index];
                        if (item.IsShadowVisible())
                        {
                            GaugeElement2 element = item as GaugeElement2;
                            if ((element != null) && (!element.GetOwnerGauge().IsShadowPass() && element.IsLocationOverridden()))
                            {
                                element.GetOwnerGauge().SetShadowPass(true);
                                element.GetOwnerGauge().SaveValues(false);
                                shadowed = true;
                            }
                            deferredItems.Add(item);
                            item.Draw(g, true);
                        }
                        else
                        {
                            if (deferredItems.Count > 0)
                            {
                                if (!shadowed)
                                {
                                    FlushDeferred(g, deferredItems);
                                }
                                else
                                {
                                    FlushDeferred(g, deferredItems, visibleGauges);
                                    shadowed = false;
                                }
                            }
                            item.Draw(g, false);
                        }
                    }
                    if (deferredItems.Count > 0)
                    {
                        if (!shadowed)
                        {
                            FlushDeferred(g, deferredItems);
                        }
                        else
                        {
                            FlushDeferred(g, deferredItems, visibleGauges);
                        }
                    }
                }
                // The cached tail is drawn only when the bitmap does not exist yet, with the High
                // layer active and without the shadow queue. Afterwards the bitmap is blitted on
                // every pass.
                if (useForegroundCache)
                {
                    if (this.foregroundCache == null)
                    {
                        this.foregroundCache = new System.Drawing.Bitmap(width, height, PixelFormat.Format32bppPArgb);
                        cacheGraphics = Graphics.FromImage(this.foregroundCache);
                        cacheGraphics.TextRenderingHint = g.TextRenderingHint;
                        cacheGraphics.SmoothingMode = g.SmoothingMode;
                        cacheGraphics.PixelOffsetMode = g.PixelOffsetMode;
                        this.hitLayers.SetActiveLayer(ElementMode.High);
                        for (int index = directCount; index < foregroundItems.Count; index++)
                        {
                            foregroundItems[index].Draw(cacheGraphics, false);
                        }
                        this.hitLayers.SetActiveLayer(ElementMode.Low);
                        cacheGraphics.Dispose();
                    }
                    g.DrawImage(this.foregroundCache, 0, 0);
                    this.hitLayers.ActivateSelected();
                }
            }
            finally
            {
                // Peak becomes the active layer once drawing is finished, even when drawing
                // throws. The caller's text, smoothing and pixel-offset settings are restored at
                // the same time.
                this.hitLayers.SetActiveLayer(ElementMode.Peak);
                g.TextRenderingHint = savedHint;
                g.SmoothingMode = savedSmoothing;
                g.PixelOffsetMode = savedPixelOffset;
            }
        }

        /// <summary>
        /// True as soon as one shape is visible. An empty collection gives false, so its entry is
        /// left out of the draw lists.
        /// </summary>
        private static bool HasVisibleShapes(BaseShapeCollection shapes)
        {
            bool found = false;
            for (int index = 0; index < shapes.Count; index++)
            {
                if (shapes[index].Visible())
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Ends every gauge's shadow pass and restores the values saved when it began, then draws
        /// the queued items normally and empties the queue.
        /// </summary>
        private static void FlushDeferred(Graphics g, List<IGaugeDrawable> items, List<GaugeBase> gauges)
        {
            foreach (GaugeBase gauge in gauges)
            {
                if (gauge.IsShadowPass())
                {
                    gauge.SetShadowPass(false);
                    gauge.RestoreValues(false);
                }
            }
            FlushDeferred(g, items);
        }

        /// <summary>
        /// Draws each queued item again with false, in queue order, then clears the list so the
        /// next group starts empty.
        /// </summary>
        private static void FlushDeferred(Graphics g, List<IGaugeDrawable> items)
        {
            foreach (IGaugeDrawable item in items)
            {
                item.Draw(g, false);
            }
            items.Clear();
        }

        /// <summary>
        /// Draws the image into the width by height area according to the layout. An unknown layout
        /// draws nothing.
        /// </summary>
        private static void DrawBackgroundImage(Graphics g, int width, int height, Image image, C1GaugeImageLayout imageLayout)
        {
            System.Drawing.Rectangle bounds = new System.Drawing.Rectangle(0, 0, width, height);
            switch (imageLayout)
            {
                // Unscaled at the top-left corner and cut to the smaller of image and area. A
                // 300×100 image in a 200×150 area copies source pixels 0–200 by 0–100 into (0, 0,
                // 200, 100).
                case C1GaugeImageLayout.None:
                    width = image.Width;
                    height = image.Height;
                    if (width < bounds.Width)
                    {
                        bounds.Width = width;
                    }
                    else
                    {
                        width = bounds.Width;
                    }
                    if (height < bounds.Height)
                    {
                        bounds.Height = height;
                    }
                    else
                    {
                        height = bounds.Height;
                    }
                    g.DrawImage(image, bounds, 0, 0, width, height, System.Drawing.GraphicsUnit.Pixel);
                    return;

                // Centers each axis on its own: a smaller image is offset inside the area, a
                // larger one is cropped from its middle. A 100×100 image in a 200×150 area lands
                // at (50, 25), while a 400×300 image is read from source (100, 75) at 200×150.
                case C1GaugeImageLayout.Center:
                {
                    int sourceX = 0;
                    int sourceY = 0;
                    width = image.Width;
                    height = image.Height;
                    if (width < bounds.Width)
                    {
                        bounds.X = (bounds.Width - width) / 2;
                        bounds.Width = width;
                    }
                    else
                    {
                        sourceX = (width - bounds.Width) / 2;
                        width = bounds.Width;
                    }
                    if (height < bounds.Height)
                    {
                        bounds.Y = (bounds.Height - height) / 2;
                        bounds.Height = height;
                    }
                    else
                    {
                        sourceY = (height - bounds.Height) / 2;
                        height = bounds.Height;
                    }
                    g.DrawImage(image, bounds, sourceX, sourceY, width, height, System.Drawing.GraphicsUnit.Pixel);
                    return;
                }
                // Scales the whole image to the area and ignores its aspect ratio.
                case C1GaugeImageLayout.Stretch:
                    g.DrawImage(image, bounds);
                    return;

                // Repeats the image from the origin across the whole area through a texture brush,
                // which is disposed right after the fill.
                case C1GaugeImageLayout.Tile:
                {
                    System.Drawing.TextureBrush brush = new System.Drawing.TextureBrush(image, System.Drawing.Drawing2D.WrapMode.Tile);
                    g.FillRectangle(brush, 0, 0, width, height);
                    brush.Dispose();
                    return;
                }
                // Scales to fit while keeping the aspect ratio and centers along the leftover
                // axis. A 200×100 image in a 300×300 area has ratio 0.5, below 1, so its height
                // becomes 100 × 300 / 200 = 150 and Y = (300 − 150) / 2 = 75. A zero image size or
                // a zero area width draws nothing.
                case C1GaugeImageLayout.Zoom:
                {
                    double imageWidth = image.Width;
                    double imageHeight = image.Height;
                    if ((imageWidth > 0.0) && ((imageHeight > 0.0) && (bounds.Width > 0)))
                    {
                        if ((imageHeight / imageWidth) < (((double)bounds.Height) / ((double)bounds.Width)))
                        {
                            bounds.Height = (int)(((imageHeight * bounds.Width) / imageWidth) + 0.5);
                            bounds.Y = (height - bounds.Height) / 2;
                        }
                        else
                        {
                            bounds.Width = (int)(((imageWidth * bounds.Height) / imageHeight) + 0.5);
                            bounds.X = (width - bounds.Width) / 2;
                        }
                        g.DrawImage(image, bounds);
                        return;
                    }
                    return;
                }
            }
        }
    }
}
