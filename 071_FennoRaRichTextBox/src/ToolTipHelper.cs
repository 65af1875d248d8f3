/*
 * Shows at most one automatic tooltip at a time, using static state shared by every caller.
 * OnMouseEnter records the owner and either opens at once, if the last tooltip closed under 100 ms
 * ago, or starts a 400 ms open timer. Opening places the tooltip above the target and starts a
 * 5000 ms close timer. Key presses, mouse leave and that timer all end in CloseAutomaticToolTip,
 * which resets the shared fields.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace FennoRa.RichTextBox
{
	internal static class ToolTipHelper
	{
		/// <summary>
		/// With no tooltip showing, this cancels a pending open. With one showing, it closes it
		/// unless the key is in _specialKeys, so navigation keys leave it up.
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
					var keyArgs = e as KeyEventArgs;
					if (keyArgs == null || !_specialKeys.Contains(keyArgs.Key))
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
			// Repeated enters on the same source are ignored, so the delay is not restarted.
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
				// CloseAutomaticToolTip stamps this time, so moving to a new target within 100 ms
				// of a close skips the wait.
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
					// The old timer is stopped so it cannot fire with an earlier call's content.
					_openTimer = new DispatcherTimer
					             	{
					             		Interval = TimeSpan.FromMilliseconds(_initialShowDelay)
					             	};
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
			// Re-enables opening, which closing turns off. A tooltip closed by timeout or key
			// stays closed until the pointer leaves.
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
				ToolTip toolTip = content as ToolTip ?? new ToolTip { Content = content };
				_currentToolTip = toolTip;
				_currentToolTip.Placement = PlacementMode.Top;
				_currentToolTip.SizeChanged += (s, e) =>
				                              	{
					                                  //  if the size changes we need to reposition the tooltip
				                                  	if (_currentToolTip.IsOpen && e.NewSize.Height > 0 && e.NewSize.Width > 0 && _lastSize != e.NewSize)
				                                  	{
				                                  		// Closing and reopening re-places the popup. Offsets
				                                  		// clamp to the root visual: mouse X 900, root width
				                                  		// 1000 and tooltip width 200 give 800.
				                                  		_currentToolTip.IsOpen = false;
				                                  		_currentToolTip.HorizontalOffset = Math.Max(0, Math.Min(_mousePosition.X, Application.Current.RootVisual().RenderSize.Width - e.NewSize.Width));
				                                  		_currentToolTip.VerticalOffset = Math.Max(0, Math.Min(_mousePosition.Y, Application.Current.RootVisual().RenderSize.Height - e.NewSize.Height));
				                                  		_lastSize = e.NewSize;
				                                  		_currentToolTip.IsOpen = true;
				                                  	}
				                                  };
				_currentToolTip.IsOpen = true;
				if (_closeTimer == null)
				{
					_closeTimer = new DispatcherTimer();
					_closeTimer.Tick += (s, e) => CloseAutomaticToolTip();
				}
				// The close timer is created once and reused, so its interval is set on each open.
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
			// This is the close time, which OnMouseEnter compares against.
			_lastToolTipOpenedTime = DateTime.Now;
			_shouldOpenAgain = false;
			_lastSize = Size.Empty;
		}

		private const int _betweenShowDelay = 100;
		private const int _initialShowDelay = 400;
		private const int _showDuration = 5000;
		private static readonly Key[] _specialKeys = new[] { Key.LeftAlt, Key.RightAlt, Key.Back, Key.Delete, Key.Down, Key.End, Key.Home, Key.Insert, Key.Left, Key.PageDown, Key.PageUp, Key.Right, Key.Space, Key.Up };
		private static DispatcherTimer _openTimer;
		private static DispatcherTimer _closeTimer;
		private static ToolTip _currentToolTip;
		private static bool _shouldOpenAgain = true;
		private static object _owner;
		private static object _lastEnterSource;
		private static Point _mousePosition;
		private static Size _lastSize;
		private static DateTime _lastToolTipOpenedTime = DateTime.MinValue;
	}
}
