/*
 * Drives a single hover tooltip shared by all callers through static state and two dispatcher
 * timers. OnMouseEnter records the hovered element and either opens the tooltip at once or starts
 * a 400 ms open timer, while OnMouseMove keeps the pointer position that later sets the tooltip's
 * offsets. Opening the tooltip starts a 5000 ms close timer. CloseAutomaticToolTip clears the
 * shared state, stamps the close time and blocks any further opening until OnMouseLeave allows it
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Linq;

namespace C1.Phone.RichTextBox
{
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

        /// <summary>
        /// When a tooltip is shown, a key event for one of these keys leaves it open in
        /// CloseToolTip; any other key or event closes it.
        /// </summary>
        private static Key[] _specialKeys = { Key.LeftAlt, Key.RightAlt, Key.Back, Key.Delete, Key.Down, Key.End, Key.Home, Key.Insert, Key.Left, Key.PageDown, Key.PageUp, Key.Right, Key.Space, Key.Up };

        /// <summary>
        /// Set false on every close and true only in OnMouseLeave, so once a tooltip closes, none
        /// opens again until the pointer leaves.
        /// </summary>
        private static bool _shouldOpenAgain = true;

        /// <summary>
        /// Despite its name, this is set when a tooltip closes, and OnMouseEnter measures the 100
        /// ms quick-reopen window from it.
        /// </summary>
        private static DateTime _lastToolTipOpenedTime = DateTime.MinValue;

        private static Size _lastSize;
        /// <summary>
        /// With no tooltip shown, this cancels a pending open; with one shown, it closes it. If no
        /// open timer was ever created, it does nothing.
        /// </summary>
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
                    var kea = e as KeyEventArgs;
                    if (kea == null || !_specialKeys.Contains(kea.Key))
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
            // Entering the same element again does nothing, so its pending open timer is not
            // restarted.
            if (_lastEnterSource == null || _lastEnterSource != element)
            {
                if (_currentToolTip != null)
                {
                    // A null element leaves an open tooltip in place.
                    if (element == null)
                    {
                        return;
                    }
                    else
                    {
                        CloseAutomaticToolTip();
                    }
                }

                _owner = element;
                _lastEnterSource = element;

                // For example, entering an element 80 ms after the last close opens at once, but
                // at 150 ms the 400 ms delay applies.
                if ((DateTime.Now - _lastToolTipOpenedTime) <= TimeSpan.FromMilliseconds(_betweenShowDelay))
                {
                    OpenAutomaticToolTip(content);
                }
                else
                {
                    // The previous timer is stopped so that its handler, which captured older
                    // content, cannot fire.
                    if (_openTimer != null) { _openTimer.Stop(); }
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
                // A null owner means the hover was cleared before the timer ticked.
                if (_owner == null)
                {
                    return;
                }

                // A ToolTip passed as content is shown as it is; any other content is wrapped in a
                // new ToolTip.
                _currentToolTip = content as ToolTip;
                if (content is ToolTip == false)
                {
                    _currentToolTip = new ToolTip { Content = content };
                }
                _currentToolTip.Placement = PlacementMode.Top;
                // The offsets use the last OnMouseMove position, which GetPosition(null) measures
                // from the root.
                _currentToolTip.HorizontalOffset = _mousePosition.X;
                _currentToolTip.VerticalOffset = _mousePosition.Y;
                _currentToolTip.IsOpen = true;

                // The close timer is created once and reused; Start restarts the full 5000 ms on
                // each open.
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

            // This starts the window in which the next enter opens without delay.
            _lastToolTipOpenedTime = DateTime.Now;

            _shouldOpenAgain = false;

            _lastSize = Size.Empty;
        }
    }
}
