using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace FennoRa.Docking
{
    /// <summary>
    /// The window of a floating pane or group: a <see cref="C1Window"/> placed in the dock control's
    /// floating host (a canvas) at its Left and Top. Closing it hides its pane (the dock control
    /// cancels the close and sets the pane's DockMode to Hidden).
    /// </summary>
    public class C1DockWindow : C1Window, IWindow
    {
        public C1DockWindow()
        {
            SetBinding(Canvas.LeftProperty, new Binding("Left") { Source = this });
            SetBinding(Canvas.TopProperty, new Binding("Top") { Source = this });
            Closed += (s, e) =>
            {
                if (Canvas != null)
                {
                    Canvas.Children.Remove(this);
                }
            };
        }

        /// <summary>The canvas that hosts the window (the dock control's floating host).</summary>
        internal Canvas Canvas { get; set; }

        ContentControl IWindow.AsControl
        {
            get { return this; }
        }

        DependencyProperty IWindow.WidthProperty
        {
            get { return WidthProperty; }
        }

        DependencyProperty IWindow.HeightProperty
        {
            get { return HeightProperty; }
        }

        DockAdapter IWindow.Adapter { get; set; }

        /// <summary>
        /// A window of one pane shows the header of the pane's selected tab; a window of a group shows none.
        /// </summary>
        ContentType IWindow.ContentType
        {
            set
            {
                var adapter = ((IWindow)this).Adapter;
                if (value == ContentType.Tab && adapter != null && adapter.Control is C1DockTabControl)
                {
                    SetBinding(HeaderProperty, new Binding("SelectedItem.Header") { Source = adapter.Control });
                }
                else
                {
                    ClearValue(HeaderProperty);
                }
            }
        }

        void IWindow.Show()
        {
            if (Canvas == null)
            {
                Show();
                return;
            }
            if (Parent != Canvas)
            {
                Canvas.Children.Add(this);
            }
            Visibility = Visibility.Visible;
        }

        void IWindow.Hide()
        {
            Hide();
            Visibility = Visibility.Collapsed;
        }
    }
}
