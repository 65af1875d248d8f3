/*
 * Window contract: position and size with its width and height dependency properties,
 * show/hide/close, a cancellable Closing event, a settable ContentType and a DockAdapter.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Docking
{
    internal interface IWindow
    {
        ContentControl AsControl { get; }

        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }

        DependencyProperty WidthProperty { get; }
        DependencyProperty HeightProperty { get; }

        void Show();
        void Hide();
        void Close();

        ContentType ContentType { set; }

        event CancelEventHandler Closing;

        DockAdapter Adapter { get; set; }
    }
}
