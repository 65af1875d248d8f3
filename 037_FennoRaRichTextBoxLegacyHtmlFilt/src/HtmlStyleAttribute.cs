/*
 * Names the style properties the filter distinguishes: text and font settings, box spacing and
 * borders, list markers, sizes and line height, table border layout, list images, text indent and
 * display.
 */
namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    internal enum HtmlStyleAttribute
    {
        BackgroundColor,
        Color,
        Cursor,
        FontFamily,
        FontSize,
        FontStyle,
        FontWeight,
        TextAlignment,
        TextDecoration,
        VerticalAlign,
        Visibility,

        Padding,
        Margin,
        Border,
        BorderColor,

        MarkerStyle,

        Width,
        Height,
        LineHeight,

        // Table attributes
        BorderCollapse,
        BorderSpacing,

        // List attributes
        ListStyleImage,

        TextIndent,

        Display
    }
}
