namespace FennoRa.Carousel
{
    /// <summary>
    /// Which point of an item's width sits on the path: its left edge, its middle or its right edge.
    /// </summary>
    public enum HorizontalItemAnchor
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Which point of an item's height sits on the path: its top edge, its middle or its bottom edge.
    /// </summary>
    public enum VerticalItemAnchor
    {
        Top,
        Center,
        Bottom
    }
}
