using System;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// ValueColor-collection-editor.
    /// </summary>
    public class ValueColorCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="ValueColorCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugeValueColor"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public ValueColorCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // Only value color items can be added.
            return new Type[] { typeof(C1GaugeValueColor) };
        }

        protected override string GetDisplayText(object value)
        {
            if (value == null)
            {
                return base.GetDisplayText(value);
            }
            // Items are shown by their own ToString; null falls back to the base text.
            return value.ToString();
        }

        protected override void UpdateFormCaption(System.Windows.Forms.Form cf)
        {
            // A fixed caption replaces the one built from the type and property name.
            cf.Text = C1.Util.Localization.ControlLocalizer.GetText("Decorator Value Colors"); /*loc*/
        }
    }
}
