/*
 * Keeps the geometry of a radial gauge: its radius, pointer origin, start and sweep angles, an
 * optional off-scale angle, and a cap drawn at the origin. It reads and writes these values as XML
 * attributes and uses them to paint pointers and the cap. Each setter stores a value only when it
 * differs and passes its check, then invalidates the gauge. Drawing and hit-testing use the
 * RadialPointer from CreateGeometry: Draw and DrawCap turn a value into an angle and a spot around
 * PointerX/PointerY, paint an image or a shape, and cache a hit region. PointToValue and
 * PointToValueClamped turn a mouse point back into a fraction of the scale.
 */
namespace C1.Win.C1Gauge
{
    using System;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml;

    using C1.Win.C1Gauge;

    [System.ComponentModel.Designer(typeof(Design.RadialGaugeDesigner))]
    public class C1RadialGauge : GaugeBase
    {
        /// <summary>
        /// The cap drawn at the pointer origin; it is created in the constructor and kept for the
        /// gauge's lifetime, and CopyFrom copies into it rather than replacing it.
        /// </summary>
        private Cap basePointer;

        private double radius = GaugeDefaults.DefaultRadius;

        private double pointerOriginX = GaugeDefaults.HalfValueAl;

        private double pointerOriginY = GaugeDefaults.HalfValueAl;

        private double startAngle = GaugeDefaults.DefaultStartAngle;

        private double sweepAngle = GaugeDefaults.DefaultSweepAngle;

        /// <summary>
        /// NaN means no off-scale angle is set; IsOffScale then always returns false.
        /// </summary>
        private double offAngle = double.NaN;

        public C1RadialGauge()
        {
            this.basePointer = new Cap(this);
        }

        protected override void Dispose(bool disposing)
        {
            // The cap's rendering is reset only on an explicit dispose of a gauge that was not
            // internally created.
            if (disposing && !this.InternallyCreated)
            {
                this.basePointer.ResetRendering();
            }

            base.Dispose(disposing);
        }

        internal override string GetElementName()
        {
            return "radialGauge";
        }

        /// <summary>
        /// Values go through the setters, so a negative radius or a NaN origin or angle from the
        /// XML is dropped and the current value is kept. OffAngle takes NaN, which clears it.
        /// </summary>
        internal override void DeserializeXml(XmlNode xmlNode)
        {
            base.DeserializeXml(xmlNode);
            this.SetRadius(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "radius", GaugeDefaults.DefaultRadius));
            this.SetPointerOriginX(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "pointerOriginX", GaugeDefaults.HalfValueAl));
            this.SetPointerOriginY(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "pointerOriginY", GaugeDefaults.HalfValueAl));
            this.SetStartAngle(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "startAngle", GaugeDefaults.DefaultStartAngle));
            this.SetSweepAngle(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "sweepAngle", GaugeDefaults.DefaultSweepAngle));
            this.SetOffAngle(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "offAngle", double.NaN));
        }

        internal override void ReadCap(XmlNode xmlNode)
        {
            base.ReadCap(xmlNode);
            this.GetCap().LoadCap(XmlAttributeHelper.SelectNodeOrDummy(xmlNode, "cap"));
        }

        /// <summary>
        /// Writes the same six attributes that DeserializeXml and ReadXml read, with the same
        /// defaults, so written data reads back to the same state.
        /// </summary>
        internal override void WriteXml(XmlWriter xmlWriter)
        {
            base.WriteXml(xmlWriter);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "radius", this.Radius(), GaugeDefaults.DefaultRadius);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "pointerOriginX", this.PointerOriginX(), GaugeDefaults.HalfValueAl);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "pointerOriginY", this.PointerOriginY(), GaugeDefaults.HalfValueAl);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "startAngle", this.StartAngle(), GaugeDefaults.DefaultStartAngle);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "sweepAngle", this.SweepAngle(), GaugeDefaults.DefaultSweepAngle);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "offAngle", this.OffAngle(), double.NaN);
        }

        internal override void WriteCap(XmlWriter xmlWriter)
        {
            base.WriteCap(xmlWriter);
            // The cap element is written only when its properties need serializing, as judged by
            // HasCap.
            if (this.HasCap())
            {
                this.GetCap().SaveCap(xmlWriter);
            }
        }

        /// <summary>
        /// Reads the same attributes with the same defaults as DeserializeXml.
        /// </summary>
        internal override void ReadXml(XmlNode xmlNode)
        {
            base.ReadXml(xmlNode);
            this.SetRadius(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "radius", GaugeDefaults.DefaultRadius));
            this.SetPointerOriginX(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "pointerOriginX", GaugeDefaults.HalfValueAl));
            this.SetPointerOriginY(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "pointerOriginY", GaugeDefaults.HalfValueAl));
            this.SetStartAngle(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "startAngle", GaugeDefaults.DefaultStartAngle));
            this.SetSweepAngle(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "sweepAngle", GaugeDefaults.DefaultSweepAngle));
            this.SetOffAngle(XmlAttributeHelper.ReadDoubleAttribute(xmlNode, "offAngle", double.NaN));
        }

        internal override void ReadCapChild(XmlNode xmlNode)
        {
            base.ReadCapChild(xmlNode);
            this.GetCap().LoadCap(XmlAttributeHelper.SelectNodeOrDummy(xmlNode, "cap"));
        }

        internal override void SerializeXml(XmlWriter xmlWriter)
        {
            base.SerializeXml(xmlWriter);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "radius", this.Radius(), GaugeDefaults.DefaultRadius);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "pointerOriginX", this.PointerOriginX(), GaugeDefaults.HalfValueAl);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "pointerOriginY", this.PointerOriginY(), GaugeDefaults.HalfValueAl);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "startAngle", this.StartAngle(), GaugeDefaults.DefaultStartAngle);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "sweepAngle", this.SweepAngle(), GaugeDefaults.DefaultSweepAngle);
            XmlAttributeHelper.WriteDoubleAttribute(xmlWriter, "offAngle", this.OffAngle(), double.NaN);
        }

        internal override void WriteCapChild(XmlWriter xmlWriter)
        {
            base.WriteCapChild(xmlWriter);
            if (this.HasCap())
            {
                this.GetCap().SaveCap(xmlWriter);
            }
        }

        /// <summary>
        /// In a designer, the host creates the instance so the new component is registered with the
        /// design surface. Otherwise the gauge is constructed directly.
        /// </summary>
        internal override GaugeBase CreateInstance()
        {
            if (this.Site != null)
            {
                IDesignerHost designerHost = (IDesignerHost)this.Site.GetService(typeof(IDesignerHost));
                if (designerHost != null)
                {
                    return (RadialGauge)designerHost.CreateComponent(typeof(RadialGauge));
                }
            }

            return new RadialGauge();
        }

        /// <summary>
        /// Fields are assigned directly, not through the setters, so no checks run and no
        /// Invalidate happens here. The cast throws if gauge is not a RadialGauge.
        /// </summary>
        internal override void CopyFrom(GaugeBase gauge)
        {
            base.CopyFrom(gauge);

            RadialGauge internalRadialGauge = (RadialGauge)gauge;
            this.radius = internalRadialGauge.radius;
            this.pointerOriginX = internalRadialGauge.pointerOriginX;
            this.pointerOriginY = internalRadialGauge.pointerOriginY;
            this.startAngle = internalRadialGauge.startAngle;
            this.sweepAngle = internalRadialGauge.sweepAngle;
            this.offAngle = internalRadialGauge.offAngle;
            this.basePointer.CopyFrom(internalRadialGauge.basePointer);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int ScalePercent()
        {
            // Thickness as a rounded percentage, e.g. a Thickness of 1.234 gives 123.
            return (int)Math.Round(((RadialPointer)this.GetGeometry()).Thickness * 100d);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int CenterX()
        {
            return (int)Math.Round(((RadialPointer)this.GetGeometry()).PointerX);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public int CenterY()
        {
            return (int)Math.Round(((RadialPointer)this.GetGeometry()).PointerY);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double Radius()
        {
            return this.radius;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetRadius(double value)
        {
            // Rejects negative values and repeats, so an unchanged radius does not cause a
            // repaint.
            if (this.radius != value && value >= 0)
            {
                this.radius = value;
                this.Invalidate(true);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double PointerOriginX()
        {
            return this.pointerOriginX;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetPointerOriginX(double value)
        {
            // NaN is rejected here and in the other origin and angle setters, so these fields
            // never hold NaN.
            if (this.pointerOriginX != value && !double.IsNaN(value))
            {
                this.pointerOriginX = value;
                this.Invalidate(true);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double PointerOriginY()
        {
            return this.pointerOriginY;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetPointerOriginY(double value)
        {
            if (this.pointerOriginY != value && !double.IsNaN(value))
            {
                this.pointerOriginY = value;
                this.Invalidate(true);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Cap GetCap()
        {
            return this.basePointer;
        }

        protected bool HasCap()
        {
            // Decides whether WriteCap and WriteCapChild emit the cap element.
            return GaugeHelper.ShouldSerializeProperties(this.basePointer);
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double StartAngle()
        {
            return this.startAngle;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetStartAngle(double value)
        {
            if (this.startAngle != value && !double.IsNaN(value))
            {
                this.startAngle = value;
                this.Invalidate(true);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double SweepAngle()
        {
            return this.sweepAngle;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetSweepAngle(double value)
        {
            if (this.sweepAngle != value && !double.IsNaN(value))
            {
                this.sweepAngle = value;
                this.Invalidate(true);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public double OffAngle()
        {
            return this.offAngle;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public void SetOffAngle(double value)
        {
            // Unlike the other setters, this one accepts NaN, which is how the off-scale angle is
            // cleared.
            if (this.offAngle != value)
            {
                this.offAngle = value;
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// The other methods cast GetGeometry() to RadialPointer, which relies on this override.
        /// </summary>
        internal override GaugeElement CreateGeometry()
        {
            return new RadialPointer(this);
        }

        /// <summary>
        /// True only when an off angle is set and lies at or past the end of the scale. With start
        /// -140 and sweep 280 the end is 140, so an off angle of 150 counts.
        /// </summary>
        internal override bool IsOffScale()
        {
            bool on = false;
            if (!double.IsNaN(this.offAngle))
            {
                double beginOff = this.startAngle;
                double sweep = this.sweepAngle;
                // When reversed, the scale is walked from its other end. The begin moves to start
                // + sweep (140) and the sweep becomes -280, so the end is back at -140 and the
                // test flips to offAngle <= -140.
                if (this.IsReversed)
                {
                    beginOff += sweep;
                    sweep = -sweep;
                }

                if (sweep >= 0)
                {
                    on = this.offAngle >= beginOff + sweep;
                }
                else
                {
                    on = this.offAngle <= beginOff + sweep;
                }
            }

            return on;
        }

        /// <summary>
        /// Turns a point into a fraction of the sweep, where 0 is the start and 1 the end. It
        /// returns 0 when the sweep is zero or the point sits on the origin within Epsilon.
        /// </summary>
        internal override double PointToValue(int xP, int yP)
        {
            RadialPointer pointerOriginXY = (RadialPointer)this.GetGeometry();
            double sweep = pointerOriginXY.SweepAngle;
            double valPP = 0;

            if (sweep != 0)
            {
                double xCoord = xP - pointerOriginXY.PointerX;
                double yCoord = yP - pointerOriginXY.PointerY;
                if (Math.Abs(xCoord) > GaugeDefaults.Epsilon || Math.Abs(yCoord) > GaugeDefaults.Epsilon)
                {
                    // Atan2 takes y first; the result in degrees is normalized the same way as the
                    // start angle so the two can be subtracted.
                    double angle = Math.Atan2(yCoord, xCoord) * GaugeDefaults.RadiansToDegrees;
                    angle = GaugeHelper.NormalizeAngle(angle);
                    double beginScale = GaugeHelper.NormalizeAngle(pointerOriginXY.StartAngle);
                    valPP = (angle - beginScale) / sweep;

                    // it deals with pointers that are on the minimum and maximum values
                    double minPoint = double.NaN;
                    double maxPoint = double.NaN;
                    // A fraction below 0 may be the same direction one full turn later. The angle
                    // is shifted 360 degrees in the sweep's direction and the fraction is
                    // recomputed. How far the first value was below 0 is kept as minPoint.
                    if (valPP < 0)
                    {
                        minPoint = -valPP;
                        angle += Math.Sign(sweep) * 360d;
                        valPP = (angle - beginScale) / sweep;

                        // If the shifted value now overshoots 1, the point lies in the gap past
                        // both ends. maxPoint records how far past the end it is.
                        if (valPP > 1)
                        {
                            maxPoint = valPP - 1;
                        }
                    }
                    else if (valPP > 1)
                    {
                        // The mirror case: a fraction above 1 is retried one turn back, and
                        // minPoint is set if that drops below 0.
                        maxPoint = valPP - 1;
                        angle -= Math.Sign(sweep) * 360d;
                        valPP = (angle - beginScale) / sweep;

                        if (valPP < 0)
                        {
                            minPoint = -valPP;
                        }
                    }

                    // Snaps to whichever end is nearer. For example, a first value of -0.1 that
                    // becomes 1.2 after the shift gives minPoint 0.1 and maxPoint 0.2, so the
                    // result is 0.
                    if (!double.IsNaN(minPoint) && !double.IsNaN(maxPoint))
                    {
                        if (minPoint <= maxPoint)
                        {
                            valPP = 0;
                        }
                        else
                        {
                            valPP = 1;
                        }
                    }
                }
            }

            return valPP;
        }

        /// <summary>
        /// Turns a dragged point into a fraction of the scale, measured relative to a reference
        /// angle so the pointer moves continuously. Returns NaN when the move should be ignored. A
        /// point on the origin returns valPP unchanged.
        /// </summary>
        internal override double PointToValueClamped(int xP, int yP, double valPP, bool constrainedAngle)
        {
            RadialPointer pointerOriginXY = (RadialPointer)this.GetGeometry();
            double xCoord = xP - pointerOriginXY.PointerX;
            double yCoord = yP - pointerOriginXY.PointerY;
            if (Math.Abs(xCoord) < GaugeDefaults.Epsilon && Math.Abs(yCoord) < GaugeDefaults.Epsilon)
            {
                return valPP;
            }

            double valP = pointerOriginXY.SweepAngle;
            double beginScale = pointerOriginXY.StartAngle;
            // The reference angle is the previous fraction's angle when valPP is given. Otherwise
            // it is the pointer's ValueAngle, and otherwise the start angle.
            if (!double.IsNaN(valPP))
            {
                beginScale += valPP * valP;
            }
            else if (!double.IsNaN(pointerOriginXY.ValueAngle))
            {
                beginScale = pointerOriginXY.ValueAngle;
            }

            double angle = Math.Atan2(yCoord, xCoord) * GaugeDefaults.RadiansToDegrees;
            // The difference from the reference is wrapped into (-180, 180], so a point just
            // across 0/360 counts as a small step rather than nearly a full turn.
            angle = GaugeHelper.NormalizeAngle(angle) - GaugeHelper.NormalizeAngle(beginScale);
            if (angle <= -180)
            {
                angle += 360;
            }
            else if (angle > 180)
            {
                angle -= 360;
            }

            // A point more than 100 degrees away on either side is turned half a turn back, e.g.
            // 150 becomes -30. The drag then follows the line through the origin instead of
            // jumping across it.
            if (constrainedAngle)
            {
                if (angle < -100)
                {
                    angle += 180;
                }
                else if (angle > 100)
                {
                    angle -= 180;
                }
            }

            // The reference is added back without normalizing, so the angle stays on the same turn
            // as StartAngle for the fraction below.
            angle = beginScale + angle;

            double oldValPP = 0;
            bool moveIgnored = false;
            // The fraction is clamped to 0..1. moveIgnored marks a clamped result or a zero sweep,
            // which yields 0.
            if (valP == 0)
            {
                moveIgnored = true;
            }
            else
            {
                oldValPP = (angle - pointerOriginXY.StartAngle) / valP;
                if (oldValPP < 0)
                {
                    moveIgnored = true;
                    oldValPP = 0;
                }
                else if (oldValPP > 1)
                {
                    moveIgnored = true;
                    oldValPP = 1;
                }
            }

            if (moveIgnored && !double.IsNaN(pointerOriginXY.ValueAngle))
            {
                // vP1 and vP2 are the low and high ends of the scale in degrees, whatever the sign
                // of the sweep.
                double vP1 = pointerOriginXY.StartAngle;
                double vP2 = vP1 + valP;
                if (vP1 > vP2)
                {
                    double aux = vP1;
                    vP1 = vP2;
                    vP2 = aux;
                }

                // When both the point and the current value angle lie below the low end, the move
                // is dropped (NaN) if the point is nearer the value than the end. With a scale
                // from -140, a value at -170 and a point at -160, 20 > 10 gives NaN.
                if (angle < vP1 && pointerOriginXY.ValueAngle < vP1)
                {
                    if (Math.Abs(vP1 - angle) > Math.Abs(angle - pointerOriginXY.ValueAngle))
                    {
                        oldValPP = double.NaN;
                    }
                }
                else if (angle > vP2 && pointerOriginXY.ValueAngle > vP2)
                {
                    if (Math.Abs(angle - vP2) > Math.Abs(pointerOriginXY.ValueAngle - angle))
                    {
                        oldValPP = double.NaN;
                    }
                }
            }

            return oldValPP;
        }

        /// <summary>
        /// Paints one pointer at the angle for its displayed value. It also records a hit region
        /// for it unless only the shadow is drawn (previewEffect).
        /// </summary>
        internal override void Draw(Graphics g, GaugePointer pointer, bool previewEffect)
        {
            RadialPointer pointerOriginXY = (RadialPointer)this.GetGeometry();
            // The starting length and offset for the pointer. A NaN Length2 or Offset2 falls back
            // to them, so the pointer keeps one size along the whole scale.
            double length = pointer.GetVisible();
            double length2 = pointer.Length2();
            if (double.IsNaN(length2))
            {
                length2 = length;
            }

            double offset = pointer.Offset();
            double offset2 = pointer.Offset2();
            if (double.IsNaN(offset2))
            {
                offset2 = offset;
            }

            double angle;
            double valIP;

            // A displayed value sets the angle and interpolates length and offset linearly. With
            // length 0.5, Length2 1.0 and fraction 0.4, length becomes 0.5 × 0.6 + 1.0 × 0.4 =
            // 0.7.
            if (!double.IsNaN(pointer.GetDisplayedValue()))
            {
                valIP = this.ValueToFraction(pointer.GetDisplayedValue());

                angle = pointerOriginXY.SweepAngle * valIP + pointerOriginXY.StartAngle;
                length = (length2 - length) * valIP + length;
                offset = (offset2 - offset) * valIP + offset;
            }
            else
            {
                // Without a displayed value, ValueAngle is used. Nothing is drawn when it is NaN,
                // and an off-scale gauge uses the second length and offset.
                angle = pointerOriginXY.ValueAngle;
                if (double.IsNaN(angle))
                {
                    return;
                }

                if (this.IsOffScale())
                {
                    length = length2;
                    offset = offset2;
                }
            }

            // Pointer image
            double imageWidth;
            double imageHeight;
            GaugeImage pointerImg = pointer.GetBehavior();
            // A common image with the pointer image's name, when found, replaces the pointer's own
            // image.
            CommonImage2 commonImage = this.FindCommonImage(pointerImg.GetCommonImageName());
            if (commonImage != null)
            {
                pointerImg = commonImage.GetGaugeImage();
            }

            bool imgStyle = pointerImg.TryGetSize(pointerOriginXY.Thickness, out imageWidth, out imageHeight);
            if (imgStyle)
            {
                // A size that reports success but has a zero side draws nothing. This return comes
                // before ApplyClipping, so no clipping needs restoring.
                if (imageWidth == 0 || imageHeight == 0)
                {
                    return;
                }
            }

            this.GetContainer().ApplyClipping(g, this, null, pointer.Clippings());

            double pointeAngle = GaugeHelper.NormalizeAngle(pointer.ShapeAngle());
            // Rotation for the Graphics object, in degrees. The extra 90 degrees makes local -Y
            // point outward along the radius at that angle, so a shape drawn from 0 toward -Y
            // extends away from the origin.
            double pAngle = GaugeHelper.NormalizeAngle(angle + pointeAngle + 90);

            angle *= GaugeDefaults.DegreesToRadians;
            double dist = pointer.OrthogonalOffset() * pointerOriginXY.Thickness;
            // For a negative sweep the sideways offset is negated, so it stays on the same side
            // relative to the direction the scale runs.
            if (pointerOriginXY.SweepAngle < 0)
            {
                dist = -dist;
            }

            offset *= pointerOriginXY.Thickness;
            length *= pointerOriginXY.Thickness;

            double tx;
            double ty;
            double shadowX = 0;
            double shadowY = 0;
            // Only the shadow pass shifts the anchor, by the shadow's computed offsets.
            if (previewEffect)
            {
                shadowX = pointer.Shadow().ComputedOffsetX;
                shadowY = pointer.Shadow().ComputedOffsetY;
            }

            HitRegion hitRegion = null;
            DoubleRectangle brushBound = new DoubleRectangle();
            if (imgStyle)
            {
                // KeepSize uses the image's own size. KeepAspectRatio derives the width from the
                // length, e.g. length 40 with a 20×80 image gives 10. Otherwise the pointer's
                // Width, scaled by Thickness, is used.
                if (pointerImg.GetKeepSize())
                {
                    length = imageHeight;
                    brushBound.Width = imageWidth;
                }
                else if (pointerImg.GetKeepAspectRatio())
                {
                    brushBound.Width = length * imageWidth / imageHeight;
                }
                else
                {
                    brushBound.Width = pointer.Width() * pointerOriginXY.Thickness;
                }

                brushBound.Height = length;

                if (brushBound.Width > 0 && brushBound.Height > 0)
                {
                    // Centered across the radius. The alignment places the image outward from the
                    // anchor (Out), straddling it (Center), or inward (In).
                    brushBound.X = -brushBound.Width * 0.5;

                    C1GaugeAlignment alignment = pointer.Alignment();
                    switch (alignment)
                    {
                        case C1GaugeAlignment.Out:
                            brushBound.Y = -length;
                            break;
                        case C1GaugeAlignment.Center:
                            brushBound.Y = -length * 0.5;
                            break;
                        case C1GaugeAlignment.In:
                            brushBound.Y = 0;
                            break;
                    }

                    // Folds the sideways offset into polar form: offset 3 and dist 4 become offset
                    // 5 with the angle turned by atan2(4, 3), about 53 degrees.
                    if (dist != 0)
                    {
                        angle += Math.Atan2(dist, offset);
                        offset = Math.Sqrt((offset * offset) + (dist * dist));
                    }

                    tx = (Math.Cos(angle) * offset) + pointerOriginXY.PointerX + shadowX;
                    ty = (Math.Sin(angle) * offset) + pointerOriginXY.PointerY + shadowY;

                    g.TranslateTransform((float)tx, (float)ty);
                    g.RotateTransform((float)pAngle);

                    if (previewEffect)
                    {
                        GaugeHelper.DrawWithOpacity(g, pointerImg, brushBound, pointer.Shadow().ComputedOpacity);
                    }
                    else
                    {
                        g.DrawImage(pointerImg.GetRenderedImage(), brushBound.ToRectangleF());

                        // The hit region must be in untransformed coordinates, because the
                        // Graphics transform is reset below. The rectangle is therefore moved with
                        // the same translate and rotate.
                        Matrix m = new Matrix();
                        m.Translate((float)tx, (float)ty);
                        m.Rotate((float)pAngle);

                        Region rgn = new Region(brushBound.ToRectangleF());
                        rgn.Transform(m);
                        m.Dispose();

                        hitRegion = new HitRegion(pointer);
                        hitRegion.Union(rgn);
                        rgn.Dispose();
                    }

                    g.ResetTransform();
                }
            }
            else
            {
                if (dist != 0)
                {
                    angle += Math.Atan2(dist, offset);
                    offset = Math.Sqrt((offset * offset) + (dist * dist));
                }

                tx = (Math.Cos(angle) * offset) + pointerOriginXY.PointerX + shadowX;
                ty = (Math.Sin(angle) * offset) + pointerOriginXY.PointerY + shadowY;

                // After the anchor is placed, offset is reused as the start position along the
                // pointer's axis that is passed to BuildPath for the chosen alignment.
                switch (pointer.Alignment())
                {
                    case C1GaugeAlignment.Out:
                        offset = 0;
                        break;
                    case C1GaugeAlignment.Center:
                        offset = -length * 0.5;
                        break;
                    case C1GaugeAlignment.In:
                        offset = -length;
                        break;
                }

                GraphicsPath graph = pointer.CustomShape().BuildPath(brushBound, offset, length, pointerOriginXY.Thickness);

                g.TranslateTransform((float)tx, (float)ty);
                g.RotateTransform((float)pAngle);

                // The shadow pass fills the shape with the shadow color only, with no border and
                // no hit region.
                if (previewEffect)
                {
                    SolidBrush brush = new SolidBrush(pointer.Shadow().ComputedColor);
                    g.FillPath(brush, graph);
                    brush.Dispose();
                }
                else
                {
                    Brush brush = pointer.Filling().CreateBrush(brushBound);
                    if (brush != null)
                    {
                        g.FillPath(brush, graph);
                        brush.Dispose();
                    }

                    // Brush and pen may each be null, and that part is then skipped; the hit
                    // region is still recorded.
                    Pen pen = pointer.Border().CreatePen(pointerOriginXY.Thickness);
                    if (pen != null)
                    {
                        g.DrawPath(pen, graph);
                        pen.Dispose();
                    }

                    Matrix m = new Matrix();
                    m.Translate((float)tx, (float)ty);
                    m.Rotate((float)pAngle);

                    Region rgn = new Region(graph);
                    rgn.Transform(m);
                    m.Dispose();

                    hitRegion = new HitRegion(pointer);
                    hitRegion.Union(rgn);
                    rgn.Dispose();
                }

                g.ResetTransform();
                graph.Dispose();
            }

            // The hit region is trimmed to the current clip before it goes to the container's
            // bitmap cache. This happens before RestoreClipping, while the pointer's clipping is
            // still in force.
            if (hitRegion != null)
            {
                hitRegion.Intersect(g.Clip);
                this.GetContainer().BitmapCacheValue().Add(hitRegion);
            }

            this.GetContainer().RestoreClipping(g);
        }

        /// <summary>
        /// Paints the cap centered on the pointer origin, either from an image or as a filled
        /// ellipse with its extra circles, and records an elliptical hit region unless only the
        /// shadow is drawn.
        /// </summary>
        internal void DrawCap(Graphics g, bool previewEffect)
        {
            Cap ce = this.GetCap();
            RadialPointer pointerOriginXY = (RadialPointer)this.GetGeometry();
            double imageWidth;
            double imageHeight;
            GaugeImage capImg = ce.IsVisible();
            CommonImage2 commonImage = this.FindCommonImage(capImg.GetCommonImageName());
            if (commonImage != null)
            {
                capImg = commonImage.GetGaugeImage();
            }

            bool imgStyle = capImg.TryGetSize(pointerOriginXY.Thickness, out imageWidth, out imageHeight);
            if (imgStyle)
            {
                if (imageWidth == 0 || imageHeight == 0)
                {
                    return;
                }
            }

            this.GetContainer().ApplyClipping(g, this, null, ce.Clippings());

            HitRegion hitRegion = null;
            // The cap's diameter: its Radius scaled by Thickness, then doubled.
            double width = ce.Radius() * pointerOriginXY.Thickness * 2;

            if (imgStyle)
            {
                DoubleRectangle brushBounds = new DoubleRectangle();
                brushBounds.Width = width;
                brushBounds.Height = width;
                // KeepSize takes the image's size as is. KeepAspectRatio fits the longer side to
                // the diameter, e.g. diameter 20 with a 40×10 image gives 20×5.
                if (capImg.GetKeepSize() || capImg.GetKeepAspectRatio())
                {
                    if (capImg.GetKeepSize())
                    {
                        brushBounds.Width = imageWidth;
                        brushBounds.Height = imageHeight;
                    }
                    else if (imageHeight < imageWidth)
                    {
                        brushBounds.Height = imageHeight * width / imageWidth;
                    }
                    else
                    {
                        brushBounds.Width = imageWidth * width / imageHeight;
                    }
                }

                if (brushBounds.Width > 0 && brushBounds.Height > 0)
                {
                    brushBounds.X = pointerOriginXY.PointerX - (brushBounds.Width * 0.5);
                    brushBounds.Y = pointerOriginXY.PointerY - (brushBounds.Height * 0.5);
                    if (previewEffect)
                    {
                        // The shadow is offset through the Graphics transform, which is reset
                        // right after.
                        g.TranslateTransform((float)ce.Shadow().ComputedOffsetX, (float)ce.Shadow().ComputedOffsetY);
                        GaugeHelper.DrawWithOpacity(g, capImg, brushBounds, ce.Shadow().ComputedOpacity);
                        g.ResetTransform();
                    }
                    else
                    {
                        g.DrawImage(capImg.GetRenderedImage(), brushBounds.ToRectangleF());

                        hitRegion = new HitRegion(ce);
                        hitRegion.UnionEllipse(brushBounds);
                    }
                }
            }
            else
            {
                DoubleRectangle r = new DoubleRectangle(pointerOriginXY.PointerX - (width * 0.5), pointerOriginXY.PointerY - (width * 0.5), width, width);
                if (previewEffect)
                {
                    r.X += ce.Shadow().ComputedOffsetX;
                    r.Y += ce.Shadow().ComputedOffsetY;

                    SolidBrush brush = new SolidBrush(ce.Shadow().ComputedColor);
                    g.FillEllipse(brush, r.ToRectangleF());
                    brush.Dispose();
                }
                else
                {
                    Brush brush = ce.Filling().CreateBrush(r);
                    if (brush != null)
                    {
                        g.FillEllipse(brush, r.ToRectangleF());
                        brush.Dispose();
                    }

                    // Extra circles are drawn after the fill and before the border, so the border
                    // stays on top.
                    foreach (CapCircle circle in ce.MoreCircles())
                    {
                        circle.Draw(g, pointerOriginXY);
                    }

                    Pen pen = ce.Border().CreatePen(pointerOriginXY.Thickness);
                    if (pen != null)
                    {
                        g.DrawEllipse(pen, r.ToRectangleF());
                        pen.Dispose();
                    }

                    hitRegion = new HitRegion(ce);
                    hitRegion.UnionEllipse(r);
                }
            }

            if (hitRegion != null)
            {
                hitRegion.Intersect(g.Clip);
                this.GetContainer().BitmapCacheValue().Add(hitRegion);
            }

            this.GetContainer().RestoreClipping(g);
        }
    }
}
