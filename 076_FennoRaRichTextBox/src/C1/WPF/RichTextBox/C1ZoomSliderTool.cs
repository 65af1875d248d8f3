using System.Windows;
using System.Windows.Controls;
using FennoRa.RichTextBox;
using System.Windows.Data;
using static FennoRa.Extensions;
using RTBResources = FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar;

#if WPF
namespace C1.WPF.RichTextBox
#else
namespace FennoRa.RichTextBox
#endif 
{
    /// <summary>
    /// Represents zoom slider for <see cref="C1RichTextBox"/> control.
    /// </summary>
    public class C1ZoomSliderTool : Slider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ZoomSliderTool"/> class.
        /// </summary>
        public C1ZoomSliderTool()
        {
            C1RichTextTool.Initialize(this, RichTextBoxProperty);

            ToolTipService.SetToolTip(this, RTBResources.View_Zoom);
            Minimum = 0.25;
            Maximum = 1.75;
            SmallChange = 0.05;
            LargeChange = 0.25;
            Width = 100.0;

            SetBinding(Slider.ValueProperty, new Binding() { Mode = BindingMode.TwoWay }
                .From(this, x => x.RichTextBox.Zoom));
        }

        /// <summary>
        /// Gets or sets the <see cref="C1RichTextBox"/> object to which the control refers.
        /// </summary>
        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="RichTextBox"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1ZoomSliderTool));
    }

}
