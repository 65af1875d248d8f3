using System.Windows;
using System.ComponentModel;
using FennoRa.Chart;
namespace FennoRa.Chart.Editor
{
    /// <summary>
    /// Provides options for controling settings for the label and tootip of a <see cref="C1Chart"/>.
    /// </summary>
    public class ChartEditorOptions : DependencyObject
    {
        /// <summary>
        /// Attached to a C1Chart; this is the label options value, null until set.
        /// </summary>
        public static readonly DependencyProperty LabelOptionsProperty =
            DependencyProperty.RegisterAttached("LabelOptions", typeof(LabelOptions), typeof(ChartEditorOptions), new PropertyMetadata(null));

        /// <summary>
        /// Gets the value of the attached property for a given dependency object.
        /// </summary>
        /// <param name="obj">the object from which to read the property value.</param>
        /// <returns>Returns the value of the attached property for a given dependency object.</returns>
        public static LabelOptions GetLabelOptions(C1Chart obj)
        {
            return (LabelOptions)obj.GetValue(LabelOptionsProperty);
        }

        /// <summary>
        /// Sets the value of the attached property for a given dependency object. 
        /// </summary>
        /// <param name="obj">The object to which the property value is written.</param>
        /// <param name="value">Gets and sets the value of the attached property for a given dependency object.</param>
        public static void SetLabelOptions(C1Chart obj, LabelOptions value)
        {
            obj.SetValue(LabelOptionsProperty, value);
        }

        /// <summary>
        /// Uses the same LabelOptions type as the labels, so tooltips take the same settings as
        /// labels.
        /// </summary>
        public static readonly DependencyProperty TooltipOptionsProperty =
            DependencyProperty.RegisterAttached("TooltipOptions", typeof(LabelOptions), typeof(ChartEditorOptions), new PropertyMetadata(null));

        /// <summary>
        /// Gets the value of the attached property for a given dependency object.
        /// </summary>
        /// <param name="obj">The object from which the property value is read.</param>
        /// <returns>Gets the value of the attached property for a given dependency object.</returns>
        public static LabelOptions GetTooltipOptions(C1Chart obj)
        {
            return (LabelOptions)obj.GetValue(TooltipOptionsProperty);
        }

        /// <summary>
        /// Sets the value of the attached property for a given dependency object. 
        /// </summary>
        /// <param name="obj">The object to which the property value is written.</param>
        /// <param name="value">Gets and sets the value of the attached property for a given dependency object.</param>
        public static void SetTooltipOptions(C1Chart obj, LabelOptions value)
        {
            obj.SetValue(TooltipOptionsProperty, value);
        }
    }
}
