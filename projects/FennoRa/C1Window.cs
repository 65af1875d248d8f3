/*
 * Hosts a templated content control in a popup placed over the application's root visual, so it
 * behaves as a floating window that can be moved, resized, minimized, maximized and closed. Show
 * creates the hosting popup on first use and positions it from Left and Top. Later changes to Left
 * and Top move the popup through UpdatePosition. ShowModal first opens a second popup holding a
 * dimming rectangle, then shows the window. WindowState changes save the floating bounds before
 * leaving Floating and restore them on return. OnApplyTemplate wires the optional template parts
 * to Close, the state toggles, header dragging and corner resizing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace FennoRa
{
    /// <summary>
    /// A window that floats over the application's root visual: it has a header that drags it,
    /// buttons that minimize, maximize and close it, a grip that resizes it, and it can be shown
    /// modally (an overlay then blocks the rest of the application).
    /// </summary>
    [TemplatePart(Name = HeaderElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = ContentElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = CloseButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = MinimizeButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = MaximizeButtonElementName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = ResizeElementName, Type = typeof(FrameworkElement))]
    public class C1Window : ContentControl
    {
        /// <summary>
        /// Names of the template parts looked up in OnApplyTemplate; any part the template lacks is
        /// simply skipped there.
        /// </summary>
        internal const string HeaderElementName = "Header";
        internal const string ContentElementName = "Content";
        internal const string CloseButtonElementName = "CloseButton";
        internal const string MinimizeButtonElementName = "MinimizeButton";
        internal const string MaximizeButtonElementName = "MaximizeButton";
        internal const string ResizeElementName = "Resize";

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(C1Window), new PropertyMetadata(null));
        public static readonly DependencyProperty ShowMinimizeButtonProperty = DependencyProperty.Register("ShowMinimizeButton", typeof(bool), typeof(C1Window), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowMaximizeButtonProperty = DependencyProperty.Register("ShowMaximizeButton", typeof(bool), typeof(C1Window), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowCloseButtonProperty = DependencyProperty.Register("ShowCloseButton", typeof(bool), typeof(C1Window), new PropertyMetadata(true));
        public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register("IsResizable", typeof(bool), typeof(C1Window), new PropertyMetadata(true));
        public static readonly DependencyProperty ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1Window), new PropertyMetadata(null));
        public static readonly DependencyProperty ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1Window), new PropertyMetadata(null));
        /// <summary>
        /// Left and Top call UpdatePosition on change, so setting either one moves an open popup at
        /// once.
        /// </summary>
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(C1Window), new PropertyMetadata(0.0, (s, e) => ((C1Window)s).UpdatePosition()));
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(C1Window), new PropertyMetadata(0.0, (s, e) => ((C1Window)s).UpdatePosition()));
        /// <summary>
        /// The callback passes the old state so OnWindowStateChanged can tell whether it is leaving
        /// Floating and must save the restore bounds.
        /// </summary>
        public static readonly DependencyProperty WindowStateProperty = DependencyProperty.Register("WindowState", typeof(C1WindowState), typeof(C1Window), new PropertyMetadata(C1WindowState.Floating, (s, e) => ((C1Window)s).OnWindowStateChanged((C1WindowState)e.OldValue)));

        /// <summary>
        /// Popup hosting this control; it is null until the first Show and becomes null again after
        /// Close, which IsOpen relies on.
        /// </summary>
        private Popup _popup;
        /// <summary>
        /// Popup holding the dimming rectangle; it is created on the first ShowModal and reused by
        /// later calls, and Close does not discard it.
        /// </summary>
        private Popup _overlay;
        private FrameworkElement _elementHeader;
        private FrameworkElement _elementContent;
        /// <summary>
        /// Set by CenterOnScreen while it cannot center reliably yet, so the SizeChanged handler in
        /// the constructor retries once a size is known.
        /// </summary>
        private bool _centerPending;
        /// <summary>
        /// Floating position and size, captured whenever the state leaves Floating and applied when
        /// it returns to Floating.
        /// </summary>
        private Rect _restoreBounds;

        public C1Window()
        {
            // Makes the theme's default style for this type supply the template with the named
            // parts.
            DefaultStyleKey = typeof(C1Window);
            SizeChanged += (s, e) =>
            {
                // CenterOnScreen only changes Left and Top, not the size, so retrying here cannot
                // trigger another SizeChanged on its own.
                if (_centerPending)
                {
                    CenterOnScreen();
                }
            };
        }

        /// <summary>
        /// Occurs when the window is about to close; a handler may cancel it.
        /// </summary>
        public event CancelEventHandler Closing;

        /// <summary>
        /// Occurs when the window has closed.
        /// </summary>
        public event EventHandler Closed;

        #region properties

        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public bool ShowMinimizeButton
        {
            get { return (bool)GetValue(ShowMinimizeButtonProperty); }
            set { SetValue(ShowMinimizeButtonProperty, value); }
        }

        public bool ShowMaximizeButton
        {
            get { return (bool)GetValue(ShowMaximizeButtonProperty); }
            set { SetValue(ShowMaximizeButtonProperty, value); }
        }

        public bool ShowCloseButton
        {
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the grip in the corner resizes the window.
        /// </summary>
        public bool IsResizable
        {
            get { return (bool)GetValue(IsResizableProperty); }
            set { SetValue(IsResizableProperty, value); }
        }

        public Brush ButtonBackground
        {
            get { return (Brush)GetValue(ButtonBackgroundProperty); }
            set { SetValue(ButtonBackgroundProperty, value); }
        }

        public Brush ButtonForeground
        {
            get { return (Brush)GetValue(ButtonForegroundProperty); }
            set { SetValue(ButtonForegroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the distance of the window from the left of the root visual.
        /// </summary>
        public double Left
        {
            get { return (double)GetValue(LeftProperty); }
            set { SetValue(LeftProperty, value); }
        }

        /// <summary>
        /// Gets or sets the distance of the window from the top of the root visual.
        /// </summary>
        public double Top
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        public C1WindowState WindowState
        {
            get { return (C1WindowState)GetValue(WindowStateProperty); }
            set { SetValue(WindowStateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the result of the window when it is used as a dialog.
        /// </summary>
        public MessageBoxResult DialogResult { get; set; }

        /// <summary>
        /// Gets whether the window is shown.
        /// </summary>
        public bool IsOpen
        {
            // False before the first Show and after Close, because both of those leave _popup
            // null.
            get { return _popup != null && _popup.IsOpen; }
        }

        #endregion

        #region showing and closing

        /// <summary>
        /// Shows the window.
        /// </summary>
        public void Show()
        {
            // The popup is created lazily; after Close discards it, the next Show builds a new one
            // around the same control.
            if (_popup == null)
            {
                _popup = CreatePopup(this);
            }
            // Positions the popup before it opens, because Left and Top may have been set while
            // _popup was still null and UpdatePosition did nothing then.
            UpdatePosition();
            _popup.IsOpen = true;
        }

        /// <summary>
        /// Shows the window over an overlay that keeps the user from using the rest of the
        /// application until the window closes.
        /// </summary>
        public void ShowModal()
        {
            var root = PlatformIndependent.C1GetRootVisual(this);
            if (_overlay == null)
            {
                // A black rectangle with alpha 0x40 (about a quarter opaque) that dims the
                // application behind the dialog.
                _overlay = CreatePopup(new Rectangle { Fill = new SolidColorBrush(Color.FromArgb(0x40, 0, 0, 0)) });
            }
            if (root != null)
            {
                // The overlay is sized only here, from the root's size at the time of the call.
                var rect = (Rectangle)_overlay.Child;
                rect.Width = root.ActualWidth;
                rect.Height = root.ActualHeight;
            }
            // The overlay opens before the window's popup, so the window opens after it.
            _overlay.IsOpen = true;
            Show();
        }

        /// <summary>
        /// Hides the window without closing it.
        /// </summary>
        public void Hide()
        {
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
            if (_overlay != null)
            {
                _overlay.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes the window, unless a handler of <see cref="Closing"/> cancels.
        /// </summary>
        public void Close()
        {
            var args = new CancelEventArgs();
            // Handlers get a shared CancelEventArgs; if any of them sets Cancel, the window stays
            // as it is and Closed is not raised.
            if (Closing != null)
            {
                Closing(this, args);
            }
            if (args.Cancel)
            {
                return;
            }
            Hide();
            if (_popup != null)
            {
                // Detaching the child releases this control from the discarded popup, so a later
                // Show can make it the child of a new one.
                _popup.Child = null;
                _popup = null;
            }
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Brings the window in front of the other windows.
        /// </summary>
        public void BringToFront()
        {
            if (IsOpen)
            {
                // Closing and reopening the popup is how the window is restacked; the IsOpen check
                // keeps this from showing a window that is hidden or closed.
                _popup.IsOpen = false;
                _popup.IsOpen = true;
            }
        }

        /// <summary>
        /// Moves the window to the center of the root visual (once its size is known).
        /// </summary>
        public void CenterOnScreen()
        {
            var root = PlatformIndependent.C1GetRootVisual(this);
            // Uses the rendered size when there is one, and otherwise the set Width and Height,
            // which are NaN when left at their default.
            double width = ActualWidth > 0 ? ActualWidth : Width;
            double height = ActualHeight > 0 ? ActualHeight : Height;
            // Stays pending while the window is not open, even if it was centered now. Later size
            // changes then keep re-centering until a SizeChanged that occurs while the window is
            // open clears the flag.
            _centerPending = root == null || double.IsNaN(width) || double.IsNaN(height) || !IsOpen;
            if (root != null && !double.IsNaN(width) && !double.IsNaN(height))
            {
                // For example, a 300 by 200 window in an 800 by 600 root gets Left 250 and Top
                // 200; a window wider than the root is clamped to 0 instead of a negative offset.
                Left = Math.Max(0, (root.ActualWidth - width) / 2);
                Top = Math.Max(0, (root.ActualHeight - height) / 2);
            }
        }

        /// <summary>
        /// Hides the header of the window, so that its content fills it.
        /// </summary>
        public void HideHeader()
        {
            if (_elementHeader != null)
            {
                _elementHeader.Visibility = Visibility.Collapsed;
            }
        }

        private Popup CreatePopup(UIElement child)
        {
            // StaysOpen keeps clicks elsewhere from closing the window. AllowsTransparency lets
            // the dimming overlay and any see-through parts of the template show the content
            // beneath them.
            return new Popup
            {
                Child = child,
                AllowsTransparency = true,
                StaysOpen = true,
                Placement = PlacementMode.Relative,
                PlacementTarget = PlatformIndependent.C1GetRootVisual(this),
            };
        }

        private void UpdatePosition()
        {
            // This does nothing before the first Show; Show calls it again once the popup exists.
            if (_popup != null)
            {
                _popup.HorizontalOffset = Left;
                _popup.VerticalOffset = Top;
            }
        }

        #endregion

        #region template

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _elementHeader = GetTemplateChild(HeaderElementName) as FrameworkElement;
            _elementContent = GetTemplateChild(ContentElementName) as FrameworkElement;
            var close = GetTemplateChild(CloseButtonElementName) as ButtonBase;
            var minimize = GetTemplateChild(MinimizeButtonElementName) as ButtonBase;
            var maximize = GetTemplateChild(MaximizeButtonElementName) as ButtonBase;
            var resize = GetTemplateChild(ResizeElementName) as FrameworkElement;
            if (close != null)
            {
                close.Click += (s, e) => Close();
            }
            if (minimize != null)
            {
                // Each button toggles between its own state and Floating: clicking minimize while
                // minimized restores the window instead of leaving it minimized.
                minimize.Click += (s, e) => WindowState = WindowState == C1WindowState.Minimized ? C1WindowState.Floating : C1WindowState.Minimized;
            }
            if (maximize != null)
            {
                maximize.Click += (s, e) => WindowState = WindowState == C1WindowState.Maximized ? C1WindowState.Floating : C1WindowState.Maximized;
            }
            if (_elementHeader != null)
            {
                var move = new C1DragHelper(_elementHeader, C1DragHelperMode.TranslateXY, 1, true);
                move.DragDelta += (s, e) =>
                {
                    // A maximized window ignores header drags, so it stays pinned at 0,0 covering
                    // the root.
                    if (WindowState != C1WindowState.Maximized)
                    {
                        Left += e.DeltaTranslation.X;
                        Top += e.DeltaTranslation.Y;
                    }
                };
                // Clicking the header restacks the window above the others.
                _elementHeader.MouseLeftButtonDown += (s, e) => BringToFront();
            }
            if (resize != null)
            {
                var size = new C1DragHelper(resize, C1DragHelperMode.TranslateXY, 1, true);
                size.DragDelta += (s, e) =>
                {
                    // Resizing only works while the window is floating, because the maximized and
                    // minimized sizes are set by OnWindowStateChanged.
                    if (IsResizable && WindowState == C1WindowState.Floating)
                    {
                        // The new size is the rendered size plus the drag, clamped to the min and
                        // max. For example, ActualWidth 300 dragged by 20 with MinWidth 0 and
                        // MaxWidth Infinity gives Width 320. If MinWidth exceeds MaxWidth,
                        // MinWidth wins.
                        Width = Math.Max(MinWidth, Math.Min(MaxWidth, ActualWidth + e.DeltaTranslation.X));
                        Height = Math.Max(MinHeight, Math.Min(MaxHeight, ActualHeight + e.DeltaTranslation.Y));
                    }
                };
            }
            // Applies the current state to the content part, for a window that was minimized
            // before its template was applied.
            UpdateContentVisibility();
        }

        private void OnWindowStateChanged(C1WindowState oldState)
        {
            // Bounds are saved only when leaving Floating. Going from Minimized to Maximized or
            // back keeps the earlier floating bounds, so the window still restores to them.
            if (oldState == C1WindowState.Floating)
            {
                _restoreBounds = new Rect(Left, Top, Width, Height);
            }
            switch (WindowState)
            {
                case C1WindowState.Maximized:
                    var root = PlatformIndependent.C1GetRootVisual(this);
                    // Setting Left and Top runs their callbacks, which move the open popup to the
                    // root's corner.
                    Left = Top = 0;
                    if (root != null)
                    {
                        Width = root.ActualWidth;
                        Height = root.ActualHeight;
                    }
                    break;
                case C1WindowState.Minimized:
                    // NaN height lets the window size to its content. With the content part
                    // collapsed below, that leaves just the header showing.
                    Height = double.NaN;
                    break;
                default:
                    // Width and Height saved as NaN come back as NaN, so a window that was
                    // auto-sized before is auto-sized again.
                    Left = _restoreBounds.Left;
                    Top = _restoreBounds.Top;
                    Width = _restoreBounds.Width;
                    Height = _restoreBounds.Height;
                    break;
            }
            UpdateContentVisibility();
        }

        private void UpdateContentVisibility()
        {
            if (_elementContent != null)
            {
                _elementContent.Visibility = WindowState == C1WindowState.Minimized ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        #endregion
    }
}
