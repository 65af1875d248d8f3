using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FennoRa.RichTextBox;
using System.Windows.Data;
using FennoRa.Toolbar;
using FennoRa;
using static FennoRa.Extensions;
using System.Globalization;
using RTBResources = FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar;

#if WPF
namespace C1.WPF.RichTextBox
#else
namespace FennoRa.RichTextBox
#endif 
{
    /// <summary>
    /// Encapsulates the <see cref="C1ComboBox"/> functionality as an independent zoom element for 
    /// <see cref="C1RichTextBox"/>.  The functionality is identical to that of <see cref="C1ComboBox"/>.
    /// </summary>
    public class C1ZoomComboTool : C1ComboBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ZoomComboTool"/> class.
        /// </summary>
        public C1ZoomComboTool()
        {
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
            DefaultStyleKey = typeof(C1ZoomComboTool);
            ToolTipService.SetToolTip(this, RTBResources.View_Zoom);

            SetBinding(C1ComboBox.SelectedItemProperty, new Binding() { Mode = BindingMode.TwoWay, Converter = new ZoomScaleConverter() }
                .From(this, x => x.RichTextBox.Zoom));

            ItemsSource = new double[] { 25, 50, 75, 100, 125, 150, 175 };
        }

        /// <summary>
        /// Gets or sets the <see cref="C1RichTextBox"/> used by the control.
        /// </summary>
        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }


        /// <summary>
        /// Identifies the <see cref="RichTextBox"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1ZoomComboTool));

        // converts number to percent
        class ZoomScaleConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value is double)
                {
                    var scale = (double)value;
                    return Math.Round(scale * 100);
                } else
                {
                    return 100.0;
                }
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var scale = 100.0;
                if (value is double)
                {
                    scale = (double)value;
                } else if(value != null)
                {
                    if (!double.TryParse(value.ToString(), out scale))
                        scale = 100.0;
                }
                return Math.Min(Math.Max(scale, 10), 999) / 100.0;
            }
        }
    }
}
