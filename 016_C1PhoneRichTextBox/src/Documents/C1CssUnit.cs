/*
 * Lists the length units a CSS value can be written in.
 */
namespace C1.Phone.RichTextBox.Documents
{
    internal enum C1CssUnit
    {
        Em,
        Ex,
        Px,
        In,
        Cm,
        Mm,
        Pt,
        Pc,
        Percent,
        Number
    }
}
