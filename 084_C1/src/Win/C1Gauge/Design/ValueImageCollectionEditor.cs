using System;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// ValueImages collection editor.
    /// </summary>
    public class ValueImageCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="ValueImageCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugeValueImage"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public ValueImageCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // Only value image items can be added.
            return new Type[] { typeof(C1GaugeValueImage) };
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
            cf.Text = C1.Util.Localization.ControlLocalizer.GetText("Decorator Value Images"); /*loc*/
        }
    }
}
