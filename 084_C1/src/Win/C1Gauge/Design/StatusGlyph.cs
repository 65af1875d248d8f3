/*
 * Draws a rounded, gradient-filled status box with centered text just below the gauge on the
 * designer's adorner layer. The constructor registers the glyph with its GaugeDesignContext, whose
 * SetStatusText stores text here and invalidates the area from GetStatusBounds. Measuring is lazy:
 * Paint and GetStatusBounds measure again only when the text differs from the gauge's
 * CachedStatusText, and Measure updates that cache. Hit testing always returns null, so the glyph
 * never takes mouse input.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;

namespace C1.Win.C1Gauge.Design
{
    internal class StatusGlyph : Glyph
    {
        // Draws a status window below the Gauge.
        private GaugeDesignContext controller;
        /// <summary>
        /// The status box in adorner window coordinates, as last measured.
        /// </summary>
        private Rectangle status;
        /// <summary>
        /// Same position and height as the status box, but its width is the widest ever measured
        /// and never shrinks; Bounds and invalidation use it.
        /// </summary>
        private Rectangle reserved;
        private string statusText;
        
        /// <summary>
        /// Shared for measuring and drawing, so the measured size matches the text as drawn.
        /// </summary>
        private static readonly StringFormat format;
        static StatusGlyph()
        {
            format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            format.Alignment = StringAlignment.Center;
        }

        public StatusGlyph(GaugeDesignContext controller) : base(null)
        {
            // By not pointing to a behavior or passing in a control, we cannot participate in navigation
            // or normal mouse hit testing/cursor logic.
            this.controller = controller;
            // Registering here means the context's SetStatusText can be used as soon as the glyph
            // exists.
            this.controller.SetStatusGlyph(this);
        }
        public override System.Drawing.Rectangle Bounds
        {
            get { return reserved; }
        }
        public override System.Windows.Forms.Cursor GetHitTest(Point p)
        {
            return null;
        }

        public override void Paint(PaintEventArgs e)
        {
            // Nothing is drawn when there is no text or when the gauge suppresses its status.
            if (statusText == null || controller.GetGauge().SuppressStatus) return;
            
            Graphics g = e.Graphics;

            // First, update measurements if we need to.
            if (statusText != controller.GetGauge().CachedStatusText)
            {
                // Measure text and calc bounds.
                Measure(g);
            }
            
            Rectangle status = this.status;

            // Now draw it!
            Brush fill = new LinearGradientBrush(status, Color.White, Color.FromArgb(226, 227, 239), LinearGradientMode.Vertical);
            Pen outline = new Pen(Color.FromArgb(118, 118, 118));
            // Corner radius 2 gives arcs of diameter 4 at each corner.
            FillOutlineRoundedRectangle(g, fill, outline, status, 2);
            fill.Dispose();
            outline.Dispose();

            fill = new SolidBrush(Color.FromArgb(67, 67, 67));
            g.DrawString(statusText, SystemFonts.MessageBoxFont, fill, status, format);
            fill.Dispose();
        }

        // Helpers...
        internal string GetStatusText()
        {
            return statusText;
        }
        internal void SetStatusText(string value)
        {
            statusText = value;
        }
        internal Rectangle GetStatusBounds()
        {
            if (statusText != null && statusText != controller.GetGauge().CachedStatusText)
            {
                // Used when no paint Graphics is at hand; the using block disposes the temporary
                // Graphics.
                using (Graphics g = controller.GetGauge().CreateGraphics())
                {
                    Measure(g);
                }
            }
            return reserved;
        }
        private void Measure(Graphics g)
        {
            // Example: a measured 83.6x15.2 becomes 84.6x17.2 after padding and is truncated to
            // 84x17. For a gauge 100 high with adorner origin (40,60), the box ends up at
            // (40,162).
            SizeF sizef = g.MeasureString(statusText, SystemFonts.MessageBoxFont, PointF.Empty, format);
            // We add padding to the measured string, then place it just below the lower-left corner of the Gauge object.
            sizef.Width += 1;
            sizef.Height += 2;
            status = new Rectangle(0, controller.GetGauge().Height + 2, (int)sizef.Width, (int)sizef.Height);

            // Convert to adorner window coordinates.
            Point windowOffset = this.controller.GetAdornerOrigin();
            status.X += windowOffset.X;
            status.Y += windowOffset.Y;

            // Allow for larger update rect for both old and new status after measuring happens.
            this.reserved = new Rectangle(status.X, status.Y, Math.Max(status.Width, reserved.Width), status.Height);

            // Storing the text on the gauge lets the next Paint or GetStatusBounds skip measuring.
            controller.GetGauge().CachedStatusText = this.statusText;
        }

        // Convenience method to fill and outline.
        private static void FillOutlineRoundedRectangle(Graphics g, Brush fill, Pen outline, Rectangle rect, int radius)
        {
            using (GraphicsPath path = new GraphicsPath())
            {
                int diameter = radius * 2;
                // Arcs run clockwise from the top-left (180°), top-right (270°), bottom-right (0°)
                // and bottom-left (90°) corners, joined by the straight edges.
                path.AddArc(rect.Left, rect.Top, diameter, diameter, 180, 90);
                path.AddLine(rect.Left + radius, rect.Top, rect.Right - radius, rect.Top);
                path.AddArc(rect.Right - diameter, rect.Top, diameter, diameter, 270, 90);
                path.AddLine(rect.Right, rect.Top + radius, rect.Right, rect.Bottom - radius);
                path.AddArc(rect.Right - diameter, rect.Bottom - diameter, diameter, diameter, 0, 90);
                path.AddLine(rect.Right - radius, rect.Bottom, rect.Left + radius, rect.Bottom);
                path.AddArc(rect.Left, rect.Bottom - diameter, diameter, diameter, 90, 90);
                path.AddLine(rect.Left, rect.Bottom - radius, rect.Left, rect.Top + radius);

                // The caller's smoothing mode is restored afterwards so the shared Graphics is
                // left unchanged.
                SmoothingMode oldMode = g.SmoothingMode;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                // A null brush or pen skips that step, so the helper can fill only or outline
                // only.
                if (fill != null)
                {
                    g.FillPath(fill, path);
                }
                if (outline != null)
                {
                    g.DrawPath(outline, path);
                }

                g.SmoothingMode = oldMode;
            }
        }
    }
}
