using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Collections.Generic;

namespace FennoRa.Chart3D
{
    /// <summary>
    /// Represents a legend for <see cref="C1Chart3D"/> control.
    /// </summary>
    public class C1Chart3DLegend : Control
    {
        #region Static members
        #region ** properties
        /// <summary>
        /// The registration is private, so the chart link can be set only through the internal
        /// Chart property.
        /// </summary>
        private static readonly DependencyProperty ChartProperty =
            DependencyProperty.Register("Chart", typeof(C1Chart3D), typeof(C1Chart3DLegend), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets a value indicating the orientation of the legend.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(LegendOrientation), typeof(C1Chart3DLegend), new PropertyMetadata(LegendOrientation.Auto, OnOrientationChanged));
        
        /// <summary>
        /// Gets or sets the format to be applied to the legend color map item's text representing the values.
        /// </summary>
        public static readonly DependencyProperty FormatStringProperty =
            DependencyProperty.Register("FormatString", typeof(string), typeof(C1Chart3DLegend), new PropertyMetadata(""));

        /// <summary>
        /// Gets or sets the position of the legend.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register("Position", typeof(LegendPosition), typeof(C1Chart3DLegend), new PropertyMetadata(LegendPosition.Right, OnPositionChanged));

        /// <summary>
        /// Gets or sets a value indicating the position of the legend labels relative to the legend color map.
        /// </summary>
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.Register("LabelPosition", typeof(LegendLabelPosition), typeof(C1Chart3DLegend), new PropertyMetadata(LegendLabelPosition.Far, OnOrientationChanged));

        /// <summary>
        /// Gets or sets a value indicating whether the legend items should be listed in reverse order or not.
        /// </summary>
        public static readonly DependencyProperty ReversedProperty =
            DependencyProperty.Register("Reversed", typeof(bool), typeof(C1Chart3DLegend), new PropertyMetadata(false, OnPositionChanged));
        #endregion
        #endregion

        #region ** fields
        private Canvas cnv;
        private Rectangle rectColorMap;
        private Size levelSize = new Size();
        /// <summary>
        /// This is the strip thickness across the legend's direction. It is also the offset at
        /// which labels start on the near side.
        /// </summary>
        private double clrMapSize = 40;
        private List<FrameworkElement> _levels = new List<FrameworkElement>();
        #endregion

        #region ** ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="C1Chart3DLegend"/> class.
        /// </summary>
        public C1Chart3DLegend()
        {            
            DefaultStyleKey = typeof(C1Chart3DLegend);
        }        
        #endregion

        #region ** properties
        /// <summary>
        /// Gets or sets a reference to the <see cref="C1Chart3D"/> that the legend is associated with.
        /// </summary>
        internal C1Chart3D Chart
        {
            get { return (C1Chart3D)GetValue(ChartProperty); }
            set { SetValue(ChartProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating the orientation of the legend.
        /// </summary>
        public LegendOrientation Orientation
        {
            get { return (LegendOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        private static void OnOrientationChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var legend = (C1Chart3DLegend)obj;
            // Label position shares this handler. It only needs a new measure, not a chart update.
            legend.InvalidateMeasure();
        }

        /// <summary>
        /// Gets or sets the format to be applied to the legend color map item's text representing the values.
        /// </summary>
        public string FormatString
        {
            get { return (string)GetValue(FormatStringProperty); }
            set { SetValue(FormatStringProperty, value); }
        }

        /// <summary>
        /// Gets or sets the position of the legend.
        /// </summary>
        public LegendPosition Position
        {
            get { return (LegendPosition)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }
        private static void OnPositionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var legend = (C1Chart3DLegend)obj;
            // Position and Reversed changes relayout only while a chart is attached. The chart is
            // also told to move the legend, because measuring again alone does not reposition it.
            if (legend.Chart != null)
            {
                legend.InvalidateMeasure();
                // workaround for strange bahavior of InvalidateMeasure() when dimension weights change:
                legend.Chart.UpdateLegendPosition();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the position of the legend labels relative to the legend color map.
        /// </summary>
        public LegendLabelPosition LabelPosition
        {
            get { return (LegendLabelPosition)GetValue(LabelPositionProperty); }
            set { SetValue(LabelPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the legend items should be listed in reverse order or not.
        /// </summary>
        public bool Reversed
        {
            get { return (bool)GetValue(ReversedProperty); }
            set { SetValue(ReversedProperty, value); }
        }
        #endregion

        #region ** overrides
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass)
        /// call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before
        /// a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            
            // The template must supply parts with these names. Measure and arrange use them
            // without checking.
            cnv = GetTemplateChild("canvas") as Canvas;
            rectColorMap = GetTemplateChild("rectColorMap") as Rectangle;            
        }

        private System.Windows.Controls.Orientation FindOrientation()
        {
            switch (Orientation)
            {
                case LegendOrientation.Horizontal:
                    return System.Windows.Controls.Orientation.Horizontal;
                case LegendOrientation.Vertical:
                    return System.Windows.Controls.Orientation.Vertical;
                case LegendOrientation.Auto:
                    if (Position == LegendPosition.Bottom || Position == LegendPosition.Top)
                        return System.Windows.Controls.Orientation.Horizontal;
                    else if (Position == LegendPosition.Left || Position == LegendPosition.Right)
                        return System.Windows.Controls.Orientation.Vertical;
                    // Auto with any other position falls through to horizontal.
                    break;
            }
            return System.Windows.Controls.Orientation.Horizontal;
        }
        
        protected override Size MeasureOverride(Size availableSize)
        {
            // Labels and canvas children are rebuilt on every measure pass, so the chart's current
            // range and colors are always reflected. Arrange re-adds the strip and labels because
            // the canvas was emptied here.
            _levels.Clear();
            cnv.Children.Clear();

            if (HasLegend)
            {
                // fill colors and labels to canvas:
                var min = Chart.View3D.Min.C;
                var max = Chart.View3D.Max.C;
                var cvs = Chart.GetColorValues(min, max);                
                // This precision is used to round the labels only when FormatString is empty.
                var prec = Utils.NicePrecision(max - min);                
                var n = cvs.Count;

                // levelSize is reset here and then grows to the largest label, so all cells share
                // one size.
                levelSize = new Size();
                var orn = FindOrientation();
                var brush = new LinearGradientBrush() { StartPoint = new System.Windows.Point(), EndPoint = orn == System.Windows.Controls.Orientation.Horizontal ? new System.Windows.Point(1, 0) : new System.Windows.Point(0, 1) };

                for (int i = 0; i < n; i++)
                {
                    var ics = Reversed ? n - i - 1 : i;
                    var lev = CreateLevel(cvs[ics], prec);
                    _levels.Add(lev);
                    // Labels are measured before they join the canvas, so their size comes from
                    // this call.
                    lev.Measure(availableSize);
                    
                    var sz = GetSize(lev);
                    if (sz.Width > levelSize.Width)
                        levelSize.Width = sz.Width;
                    if (sz.Height > levelSize.Height)
                        levelSize.Height = sz.Height;

                    // color map:
                    var offset = (cvs[ics].Value - cvs[0].Value) / (cvs[n - 1].Value - cvs[0].Value);
                    if (Reversed)
                    {
                        // Flipping the offset keeps each color under its own label once the labels
                        // are listed in reverse order.
                        offset = 1 - offset;
                    }
                    brush.GradientStops.Add(new GradientStop() { Color = cvs[ics].Color, Offset = offset });
                }

                // to separate labels from border:
                levelSize.Width += 4;
                levelSize.Height += 4;

                // size:
                if (orn == System.Windows.Controls.Orientation.Horizontal)
                {
                    cnv.Width = levelSize.Width * n;
                    cnv.Height = levelSize.Height + clrMapSize;

                    rectColorMap.Height = clrMapSize;
                    // The strip spans n - 1 label cells and starts half a cell in, so its two ends
                    // line up with the centers of the first and last labels. With 5 labels in
                    // 30-wide cells the canvas is 150 wide and the strip runs from 15 to 135.
                    rectColorMap.Width = levelSize.Width * (n - 1);
                }
                else
                {
                    cnv.Height = levelSize.Height * n;
                    cnv.Width = levelSize.Width + clrMapSize;

                    rectColorMap.Width = clrMapSize;
                    rectColorMap.Height = levelSize.Height * (n - 1);
                }
                rectColorMap.Fill = brush;
            }
            else
            {
                cnv.Width = cnv.Height = 0;
            }

            // The canvas has been sized by this point, so the template's own measure sees the
            // legend's final extent.
            return base.MeasureOverride(availableSize);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (HasLegend)
            {
                var isHoriz = FindOrientation() == System.Windows.Controls.Orientation.Horizontal;
                // When true, the strip takes the top or left edge and the labels follow it. This
                // is the layout for labels on the right of a right-hand legend, below a bottom
                // legend, or on the near side of a left or top legend.
                var isNear = (Position == LegendPosition.Left && LabelPosition == LegendLabelPosition.Near)
                    || (Position == LegendPosition.Right && LabelPosition == LegendLabelPosition.Far)
                    || (Position == LegendPosition.Top && LabelPosition == LegendLabelPosition.Near)
                    || (Position == LegendPosition.Bottom && LabelPosition == LegendLabelPosition.Far);

                // color map:
                if (isHoriz)
                {
                    // This half-cell indent goes with the n - 1 strip length set during measure.
                    // Change both together.
                    Canvas.SetLeft(rectColorMap, 0.5 * levelSize.Width);
                    if (isNear)
                    {
                        Canvas.SetTop(rectColorMap, 0);
                    }
                    else
                    {
                        Canvas.SetTop(rectColorMap, levelSize.Height);
                    }
                }
                else
                {
                    if (isNear)
                    {
                        Canvas.SetLeft(rectColorMap, 0);
                    }
                    else
                    {
                        Canvas.SetLeft(rectColorMap, levelSize.Width);
                    }
                    Canvas.SetTop(rectColorMap, 0.5 * levelSize.Height);
                }
                // The strip is a template part, so it is added back only when the measure pass has
                // removed it.
                if (!cnv.Children.Contains(rectColorMap))
                    cnv.Children.Add(rectColorMap);

                // labels:
                var m = _levels.Count;
                for (int i = 0; i < m; i++)
                {
                    // Positions come from the label's index in _levels, which measure already
                    // built in reversed order when needed. The direction of this loop only affects
                    // the order in which labels are added to the canvas.
                    var ics = Reversed ? m - i - 1 : i;
                    var sz = GetSize(_levels[ics]);
                    if (isHoriz)
                    {
                        // Each label is centered in its cell, so it sits under the matching
                        // gradient stop.
                        Canvas.SetLeft(_levels[ics], ics * levelSize.Width + 0.5 * (levelSize.Width - sz.Width));
                        if (isNear)
                        {
                            Canvas.SetTop(_levels[ics], clrMapSize);
                        }
                        else
                        {
                            Canvas.SetTop(_levels[ics], 0);
                        }
                    }
                    else
                    {
                        Canvas.SetTop(_levels[ics], ics * levelSize.Height + 0.5 * (levelSize.Height - sz.Height));
                        if (isNear)
                        {
                            Canvas.SetLeft(_levels[ics], clrMapSize);
                        }
                        else
                        {
                            // On the far side the labels are right-aligned, so they end flush
                            // against the strip that starts at levelSize.Width.
                            Canvas.SetLeft(_levels[ics], levelSize.Width - sz.Width);
                        }
                    }

                    // A label is added to the canvas only once. Later arrange passes just move it.
                    if (!cnv.Children.Contains(_levels[ics]))
                        cnv.Children.Add(_levels[ics]);
                }
            }
            return base.ArrangeOverride(finalSize);
        }
        #endregion

        #region ** implementation
        private FrameworkElement CreateLevel(ColorValue cv, int prec)
        {
            double v = cv.Value;            
            // An explicit FormatString takes precedence over rounding to the computed precision.
            var s = string.IsNullOrEmpty(FormatString) ? System.Math.Round(v, prec).ToString() : v.ToString(FormatString);
            return new TextBlock() { Text = s };
        }

        private Size GetSize(FrameworkElement el)
        {
            // The measured size comes first. A zero dimension falls back to the rendered size.
            var sz = el.DesiredSize;
            if (sz.Width == 0)
                sz.Width = el.ActualWidth;
            if (sz.Height == 0)
                sz.Height = el.ActualHeight;
            return sz;
        }

        private bool HasLegend
        {
            get
            {
                // A legend is shown only for a chart with data that draws color zones or contours,
                // or that has a floor or ceiling shown.
                if (Chart == null || Chart.Children.Count == 0)
                    return false;
                var ct = Chart.ChartType;
                return ct == Chart3DType.SurfaceContour
                    || ct == Chart3DType.SurfaceWireframeContour
                    || ct == Chart3DType.SurfaceZone 
                    || ct == Chart3DType.SurfaceZoneContour
                    || Chart.FloorAppearance != PlaneAppearance.None
                    || Chart.CeilAppearance != PlaneAppearance.None;
            }
        } 
        #endregion
    }
}
