using System;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Clipping-collection-editor.
    /// </summary>
    public class ClippingCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="ClippingCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugeClipping"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public ClippingCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // Only C1GaugeClipping items can be added.
            return new Type[] { typeof(C1GaugeClipping) };
        }

        protected override string GetDisplayText(object value)
        {
            // Items are shown by their own ToString; null falls back to the base text.
            if (value == null)
            {
                return base.GetDisplayText(value);
            }
            return value.ToString();
        }

        protected override void UpdateFormCaption(System.Windows.Forms.Form cf)
        {
            // A fixed caption replaces the base caption, which is built from the type and property
            // name.
            cf.Text = C1.Util.Localization.ControlLocalizer.GetText("Shape Clippings"); /*loc*/
        }
    }
}
