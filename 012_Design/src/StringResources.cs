/*
 * Holds constant strings used as designer display text, such as the Brushes category name that the
 * attribute table reads.
 */
using System;


internal static class StringResources
{
    public const String ABOUT = "About";
    /// <summary>
    /// The {0} placeholder is filled in when the string is passed to String.Format.
    /// </summary>
    public const String ABOUTCONTROL = "About {0}...";
    public const String BASICCONTROLS = "Basic Controls";
    public const String CONTROLPARTS = "Control Parts";
    public const String BRUSHES = "Brushes";
    public const String COLORSCHEME = "C1FlexGrid Color Scheme";
    public const String DEFAULT = "Default";
    public const String BLUE = "Blue";
    public const String SILVER = "Silver";
    public const String BLACK = "Black";
}
