/*
 * Registers the Brush and IconTemplate dependency properties. Every change to Brush, whether it
 * comes from the setter, a binding or a submenu click, goes through OnBrushPropertyChanged. That
 * callback passes the old and new values to BrushChanged subscribers.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.RichTextBox
{
    public partial class C1ColorPickerMenuItem
    {
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(C1ColorPickerMenuItem),
            new PropertyMetadata(new PropertyChangedCallback(OnBrushPropertyChanged)));

        /// <summary>
        /// OnAfterApplyTemplate reads IconTemplate once, when the template is applied, to shape the
        /// icon that shows the current Brush.
        /// </summary>
        public static readonly DependencyProperty IconTemplateProperty =
            DependencyProperty.Register("IconTemplate", typeof(DataTemplate), typeof(C1ColorPickerMenuItem), null);

        /// <summary>
        /// Gate for BrushChanged. It starts true; while it is false, Brush values still change but
        /// no event is raised.
        /// </summary>
        private bool _throwBrushChanged = true;

    

        private static void OnBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = d as C1ColorPickerMenuItem;
            // The event fires only when there is at least one subscriber and the gate is open.
            if (target.BrushChanged != null && target._throwBrushChanged)
            {
                target.BrushChanged(target, new PropertyChangedEventArgs<Brush>()
                {
                    OldValue = (Brush)e.OldValue,
                    NewValue = (Brush)e.NewValue
                });
            }
        }

        public Brush Brush
        {
            get
            {
                return (Brush)this.GetValue(BrushProperty);
            }
            set
            {
                SetValue(BrushProperty, value);
            }
        }

        public DataTemplate IconTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(IconTemplateProperty);
            }
            set
            {
                this.SetValue(IconTemplateProperty, value);
            }
        }

    }
}
