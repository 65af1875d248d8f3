namespace C1.Phone.RichTextBox
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;

#if EDITOR
  using C1.Phone.RichTextEditor.Documents;
#else
    using C1.Phone.RichTextBox.Documents;
#endif
    
    internal static class ToolTipHelper
    {
        private const int _betweenShowDelay = 100;
        private const int _initialShowDelay = 400;
        private const int _showDuration = 5000;
        private static DispatcherTimer _openTimer;
        private static DispatcherTimer _closeTimer;
        private static ToolTip _currentToolTip;
        private static object _owner;
        private static object _lastEnterSource;
        private static Point _mousePosition;
        private static Size _lastSize;
        private static Key[] _specialKeys = new Key[]
            {
                Key.Alt,
                Key.Back,
                Key.Delete,
                Key.Down,
                Key.End,
                Key.Home,
                Key.Insert,
                Key.Left,
                Key.PageDown,
                Key.PageUp,
                Key.Right,
                Key.Space,
                Key.Up
            };
        private static bool _shouldOpenAgain = true;
        private static DateTime _lastToolTipOpenedTime = DateTime.MinValue;

        public static void CloseToolTip(EventArgs e)
        {
            if (_openTimer != null)
            {
                if (_currentToolTip == null)
                {
                    _openTimer.Stop();
                    _owner = null;
                    _lastEnterSource = null;
                    _lastSize = Size.Empty;
                }
                else
                {
                    KeyEventArgs ke = e as KeyEventArgs;
                    
                    if (ke == null || !_specialKeys.Contains(ke.Key))
                    {
                        CloseAutomaticToolTip();
                    }
                }
            }
        }

        public static void OnMouseMove(MouseEventArgs e)
        {
            _mousePosition = e.GetPosition(null);
        }

        public static void OnMouseEnter(object element, object content)
        {
            if (_lastEnterSource == null || _lastEnterSource != element)
            {
                if (_currentToolTip != null)
                {
                    if (element == null)
                    {
                        return;
                    }

                    CloseAutomaticToolTip();
                }

                _owner = element;
                _lastEnterSource = element;

                if (DateTime.Now - _lastToolTipOpenedTime <= TimeSpan.FromMilliseconds(_betweenShowDelay))
                {
                    OpenAutomaticToolTip(content);
                }
                else
                {
                    if (_openTimer != null)
                    {
                        _openTimer.Stop();
                    }
                    
                    _openTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(_initialShowDelay) };
                    _openTimer.Tick += (s, e) => OpenAutomaticToolTip(content);
                    _openTimer.Start();
                }
            }
        }

        public static void OnMouseLeave()
        {
            if (_currentToolTip == null)
            {
                _openTimer.Stop();
                _owner = null;
                _lastEnterSource = null;
                _lastSize = Size.Empty;
            }
            else
            {
                CloseAutomaticToolTip();
            }

            _shouldOpenAgain = true;
        }

        private static void OpenAutomaticToolTip(object content)
        {
            if (_shouldOpenAgain)
            {
                _openTimer.Stop();

                if (_owner == null)
                {
                    return;
                }

                _currentToolTip = content as ToolTip ?? new ToolTip { Content = content };
                _currentToolTip.Placement = PlacementMode.Top;

                _currentToolTip.HorizontalOffset = _mousePosition.X;
                _currentToolTip.VerticalOffset = _mousePosition.Y;

                _currentToolTip.IsOpen = true;

                if (_closeTimer == null)
                {
                    _closeTimer = new DispatcherTimer();
                    _closeTimer.Tick += (s, e) => CloseAutomaticToolTip();
                }

                _closeTimer.Interval = TimeSpan.FromMilliseconds(_showDuration);
                _closeTimer.Start();
            }
        }

        private static void CloseAutomaticToolTip()
        {
            _closeTimer.Stop();
            
            _currentToolTip.IsOpen = false;

            if (_currentToolTip.Content != null)
            {
                _currentToolTip.Content = null;
            }

            _currentToolTip = null;
            _owner = null;
            _lastEnterSource = null;
            _lastToolTipOpenedTime = DateTime.Now;
            _shouldOpenAgain = false;
            _lastSize = Size.Empty;
        }
    }
}
