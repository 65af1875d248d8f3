/*
 * Copies focus and mouse entry on the grid into IsFocused and IsMouseOver, whose change callbacks
 * switch the focus and common visual states; the constructor subscribes these four handlers.
 */
using System.Windows;
using System.Windows.Input;

namespace FennoRa.Extended
{
    public partial class C1PropertyGrid
    {
        private void C1Control_LostFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = false;
        }

        private void C1Control_GotFocus(object sender, RoutedEventArgs e)
        {
            IsFocused = true;
        }

        private void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            // Other pointer types leave IsMouseOver unchanged, so it tracks only a mouse.
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                IsMouseOver = false;
            }
        }

        private void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {
            if (C1InputEventArgs.GetPointerType(e) == C1PointerDeviceType.Mouse)
            {
                IsMouseOver = true;
            }
        }
    }
}
