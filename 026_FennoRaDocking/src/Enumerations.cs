/*
 * Enumerations: display modes, drop positions, low/high sides, content kinds.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Docking
{
    public enum DockMode
    {
        Docked,
        Sliding,
        Floating,
        Hidden,
    }

    public enum DropPosition
    {
        Left,
        Top,
        Right,
        Bottom,
        Over,
    }

    internal enum Heading
    {
        Lo,
        Hi,
    }

    internal enum ContentType{ Tab, Group }
}
