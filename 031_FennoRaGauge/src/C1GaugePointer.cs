using System.Windows;
using System.Windows.Controls;

#if FENNORA
namespace FennoRa.Gauge
#else
namespace C1.Phone.Gauge
#endif
{
    /// <summary>
    /// The pointer of a gauge. Its template's "Root" element is the pointer's shape; the sizes are
    /// fractions of the gauge's size.
    /// </summary>
    [TemplatePart(Name = RootElementName, Type = typeof(UIElement))]
    public class C1GaugePointer : Control
    {
        internal const string RootElementName = "Root";

        public static readonly DependencyProperty PointerWidthProperty = DependencyProperty.Register("PointerWidth", typeof(double), typeof(C1GaugePointer), new PropertyMetadata(0.04, OnSizeChanged));
        public static readonly DependencyProperty PointerLengthProperty = DependencyProperty.Register("PointerLength", typeof(double), typeof(C1GaugePointer), new PropertyMetadata(0.4, OnSizeChanged));
        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(C1GaugePointer), new PropertyMetadata(0.0, OnSizeChanged));

        /// <summary>Gets or sets the pointer's width as a fraction of the gauge's width.</summary>
        public double PointerWidth
        {
            get { return (double)GetValue(PointerWidthProperty); }
            set { SetValue(PointerWidthProperty, value); }
        }

        /// <summary>Gets or sets the pointer's length as a fraction of the gauge's height.</summary>
        public double PointerLength
        {
            get { return (double)GetValue(PointerLengthProperty); }
            set { SetValue(PointerLengthProperty, value); }
        }

        /// <summary>Gets or sets how far (a fraction of the gauge's height) the pointer's base stands from its origin.</summary>
        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        /// <summary>The pointer's shape: the template's root.</summary>
        internal UIElement MyContent
        {
            get { return GetTemplateChild(RootElementName) as UIElement; }
        }

        private static void OnSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1GaugePointer)d).InvalidateMeasure();
        }
    }

    /// <summary>
    /// The pointer of a linear gauge: a bar across the scale at the pointer's value, turned with
    /// the gauge's orientation.
    /// </summary>
    public class C1LinearGaugePointer : C1GaugePointer
    {
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1LinearGaugePointer), new PropertyMetadata(Orientation.Horizontal));

        public C1LinearGaugePointer()
        {
            DefaultStyleKey = typeof(C1LinearGaugePointer);
        }

        /// <summary>Gets or sets the orientation of the gauge's scale.</summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
    }
}
