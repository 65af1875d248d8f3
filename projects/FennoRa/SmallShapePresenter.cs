/*
 * Draws a geometry as a small glyph filled with Fill. The glyph is shrunk when needed so it fits,
 * but never enlarged, and it is centered at a whole-pixel offset. Measure asks for the geometry's
 * bounds, and render scales and translates the geometry into the space actually given.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace FennoRa
{
    /// <summary>
    /// Draws a small glyph (an arrow, a check mark, a cross) from its geometry: scaled to fit,
    /// centered, and snapped to whole pixels so that it stays sharp.
    /// </summary>
    public class SmallShapePresenter : FrameworkElement
    {
        /// <summary>
        /// Data affects measure because the desired size comes from the geometry's bounds.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(SmallShapePresenter), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(SmallShapePresenter), new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.AffectsRender));

        public SmallShapePresenter()
        {
            SnapsToDevicePixels = true;
        }

        public Geometry Data
        {
            get { return (Geometry)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public Brush Fill
        {
            get { return (Brush)GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var bounds = Data == null ? Rect.Empty : Data.Bounds;
            // An empty or missing geometry asks for no space; otherwise the bounds are capped by
            // the available size.
            return bounds.IsEmpty ? new Size() : new Size(Math.Min(bounds.Width, availableSize.Width), Math.Min(bounds.Height, availableSize.Height));
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var data = Data;
            // Bounds of zero width or height would divide by zero when the scale is computed, so
            // such a geometry is not drawn.
            if (data == null || data.Bounds.IsEmpty || data.Bounds.Width == 0 || data.Bounds.Height == 0)
            {
                return;
            }
            var bounds = data.Bounds;
            // The scale never exceeds 1, so the glyph shrinks to fit but is not enlarged.
            double scale = Math.Min(1, Math.Min(ActualWidth / bounds.Width, ActualHeight / bounds.Height));
            // Subtracting the scaled bounds origin moves the geometry's own offset out before
            // centering, and rounding keeps the offset whole. For example, bounds 8 by 4 at 0,0 in
            // a 10 by 10 element give scale 1, x 1 and y 3.
            double x = Math.Round((ActualWidth - bounds.Width * scale) / 2 - bounds.X * scale);
            double y = Math.Round((ActualHeight - bounds.Height * scale) / 2 - bounds.Y * scale);
            // The transform pushed here applies only to the DrawGeometry that follows, and Pop
            // removes it.
            drawingContext.PushTransform(new MatrixTransform(scale, 0, 0, scale, x, y));
            drawingContext.DrawGeometry(Fill, null, data);
            drawingContext.Pop();
        }
    }
}
