/*
 * Wraps a laid-out element in a grid sized to a print page and scales it down to fit, but never
 * up. When auto rotation is on and the page and the content differ in orientation, the grid takes
 * swapped dimensions and is scaled, turned a quarter turn and shifted back into view. The content
 * is measured and arranged first so that its actual size is known, and the grid lays itself out at
 * the end so it is ready to render.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.PdfViewer
{
    internal class PrintPageVisual : Grid
    {
        public PrintPageVisual(FrameworkElement content, Size pageSize, bool autoContentRotation)
        {
            content.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            content.Arrange(new Rect(new Point(), content.DesiredSize));

            Children.Add(content);

            var tg = new TransformGroup();
            RenderTransform = tg;
            
            if (autoContentRotation && 
                (pageSize.Width > pageSize.Height != content.ActualWidth > content.ActualHeight))
            {
                this.Width = pageSize.Height;
                this.Height = pageSize.Width;

                var scale = new ScaleTransform();
                // Example: for an 800 by 600 page and 500 by 1000 content, min(800/1000, 600/500)
                // gives 0.8.
                var scaleFactor = Math.Min(pageSize.Width / content.ActualHeight, pageSize.Height / content.ActualWidth);
                scale.ScaleX = scale.ScaleY = Math.Min(1, scaleFactor);
                tg.Children.Add(scale);

                var rt = new RotateTransform();
                rt.Angle = 90;
                tg.Children.Add(rt);

                // The quarter turn about the origin moves the grid into negative x, so this shift
                // by the page width brings it back onto the page.
                var tt = new TranslateTransform();
                tt.X = pageSize.Width;
                tg.Children.Add(tt);
            }
            else
            {
                this.Width = pageSize.Width;
                this.Height = pageSize.Height;

                var scale = new ScaleTransform();
                var scaleFactor = Math.Min(pageSize.Width / content.ActualWidth, pageSize.Height / content.ActualHeight);
                scale.ScaleX = scale.ScaleY = Math.Min(1, scaleFactor);
                tg.Children.Add(scale);
            }

            Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            Arrange(new Rect(new Point(), DesiredSize));
        }
    }
}
