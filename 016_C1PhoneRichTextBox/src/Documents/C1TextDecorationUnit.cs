namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Gives the units a decoration's thickness or offset is measured in.
    /// </summary>
    public enum C1TextDecorationUnit
    {
        Pixel,
        Font,
        Line
    }
}
