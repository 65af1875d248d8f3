#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Links one editor style property to the CSS properties it corresponds to. Apply copies values
    /// from HTML to a text element, and Compute copies them back.
    /// </summary>
    internal class StyleMapping
    {
        public StyleProperty StyleProperty { get; private set; }
        public IEnumerable<CssProperty> CssProperties { get; private set; }
        public Action<C1HtmlElement, C1TextElement> Apply { get; private set; }
        public Action<C1TextElement, C1HtmlElement> Compute { get; private set; }

        public StyleMapping(
            StyleProperty styleProperty,
            IEnumerable<CssProperty> cssProperties,
            Action<C1HtmlElement, C1TextElement> apply,
            Action<C1TextElement, C1HtmlElement> compute)
        {
            this.StyleProperty = styleProperty;
            // The CSS properties are copied so that later changes to the caller's sequence do not
            // affect this mapping.
            this.CssProperties = new List<CssProperty>(cssProperties);
            this.Apply = apply;
            this.Compute = compute;
        }

    }

}
