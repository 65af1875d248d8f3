/*
 * Gives how a length is expressed: automatic, pixels or percent.
 */
namespace C1.Phone.RichTextBox.Documents
{
    public enum C1LengthUnitType { Auto, Pixel, Percent }
}
