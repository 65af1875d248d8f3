/*
 * Slides one tab control's presenter and splitter in from one edge by animating a private Time
 * value from 0 (hidden) to 1 (fully open). SetTabControl evicts the current tab control and
 * installs the new one, and installing starts the opening storyboard. Hide starts a closing
 * storyboard from the current Time, and when it completes it calls SetTabControl(null). Every Time
 * change forces a new measure: MeasureOverride scales the dock-axis length by Time, and
 * ArrangeOverride places the full-size content against the far edge and clips it to the panel.
 * Events go to the nearest C1DockControl in the visual ancestry.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.Docking
{
    public class C1DockSlidingPanel : Panel
    {
        /// <summary>
        /// The name "Time" must match the PropertyPath in SetStoryboard, because the storyboard
        /// animates this property through that path.
        /// </summary>
        static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
            "Time", typeof(double), typeof(C1DockSlidingPanel), new PropertyMetadata(0.0, OnTimePropertyChanged)
        );

        /// <summary>
        /// This is the running open or close storyboard. SetStoryboard replaces it and Evict stops
        /// it and clears it.
        /// </summary>
        Storyboard st;

        /// <summary>
        /// A null value means the panel is empty: measure returns Size.Empty and arrange places
        /// nothing.
        /// </summary>
        C1DockTabControl TabControl;

        /// <summary>
        /// This is true while the close animation runs. Hide will not start a second close, and
        /// SetTabControl will reinstall the same tab control so that it reopens.
        /// </summary>
        bool Hiding;

        /// <summary>
        /// MeasureOverride computes this content size, and ArrangeOverride reuses it so the
        /// presenter keeps its full size while the panel is only partly open.
        /// </summary>
        Size fullSize;

        /// <summary>
        /// Climbs visual parents one at a time and returns the first C1DockControl it finds. It
        /// returns null once it passes the visual root.
        /// </summary>
        C1DockControl GetRootVisually()
        {
            DependencyObject o = this;
            while (true)
            {
                o = VisualTreeHelper.GetParent(o);
                if (o == null) return null;
                if (o is C1DockControl) return (C1DockControl)o;
            }
        }

        /// <summary>
        /// Does nothing when no tab control is shown. Otherwise it raises SlidingClosed for the
        /// selected item, drops splitters, collapses the other children unless the tab control is
        /// now Docked or Floating, and then clears the tab control, the clip and the storyboard.
        /// </summary>
        void Evict()
        {
            C1DockControl root = GetRootVisually();

            if (TabControl != null)
            {
                // Fire event C1DockControl.SlidingClosed
                if (root != null) root.OnSlidingClosed(new SlidingEventArgs() { TabItem = TabControl.SelectedItem as C1DockTabItem });

                for (int i = 0; i < Children.Count; i++)
                {
                    if (Children[i] is C1DockSplitter)
                    {
                        Children.RemoveAt(i);
                        // Stepping back keeps the index on the child that moved into the removed
                        // slot.
                        i--;
                    }
                    if (TabControl.DockMode != DockMode.Docked && TabControl.DockMode != DockMode.Floating)
                    {
                        Children[i].Visibility = Visibility.Collapsed;
                    }
                }
                TabControl = null;
                Clip = null;

                if (st != null)
                {
                    // Stopping removes the animation from Time, so Time falls back to its locally
                    // set value.
                    st.Stop();
                    st = null;
                }
            }
        }

        /// <summary>
        /// Completed handler of the opening storyboard.
        /// </summary>
        void Opened(object sender, EventArgs e)
        {
            // Fire event C1DockControl.SlidingOpened
            C1DockControl root = GetRootVisually();
            if (root != null) root.OnSlidingOpened(new SlidingEventArgs() { TabItem = TabControl.SelectedItem as C1DockTabItem });
        }

        /// <summary>
        /// Completed handler of the closing storyboard. Passing null differs from the current tab
        /// control, so this evicts it and leaves the panel empty.
        /// </summary>
        void Closed(object sender, EventArgs e)
        {
            SetTabControl(null);
        }

        /// <summary>
        /// Resets Time to 0 and starts the opening animation. It then removes every child except
        /// the tab control's presenter, points the presenter at the tab control, and pins the panel
        /// to the dock edge.
        /// </summary>
        void Install()
        {
            // Fire event C1DockControl.SlidingOpening
            C1DockControl root = GetRootVisually();

            // Time is set before SetStoryboard, so the duration is scaled by the full distance 1 -
            // 0. With no root that gives the whole 0.2 s.
            Time = 0;
            SetStoryboard(1);
            // SlidingOpening is raised after the storyboard is built but before it begins.
            if (root != null) root.OnSlidingOpening(new SlidingEventArgs() { TabItem = TabControl.SelectedItem as C1DockTabItem });
            st.Completed += Opened;
            st.Begin();

            for (int i = 0; i < Children.Count; i++)
            {
                if (Children[i] == TabControl.Adapter.Presenter)
                {
                    Children[i].Visibility = Visibility.Visible;
                }
                else
                {
                    Children.RemoveAt(i);
                    i--;
                }
            }

            // The presenter is only reassigned when it shows other content, so a tab control that
            // is already attached is not reloaded.
            if (TabControl.Adapter.Presenter.Content != TabControl)
            {
                TabControl.Adapter.Presenter.Content = null;
                TabControl.Adapter.Presenter.Content = TabControl;
            }
            TabControl.Adapter.Presenter.Visibility = Visibility.Visible;

            C1DockControl.AddIfNew(this, TabControl.Adapter.Presenter);
            C1DockControl.AddIfNew(this, TabControl.Splitter);

            // The alignment holds the panel against its dock edge and stretches it along the other
            // axis. The Time-scaled length from MeasureOverride then grows from that edge.
            switch (TabControl.Dock)
            {
                case Dock.Left:
                    HorizontalAlignment = HorizontalAlignment.Left;
                    VerticalAlignment = VerticalAlignment.Stretch;
                    break;
                case Dock.Top:
                    HorizontalAlignment = HorizontalAlignment.Stretch;
                    VerticalAlignment = VerticalAlignment.Top;
                    break;
                case Dock.Right:
                    HorizontalAlignment = HorizontalAlignment.Right;
                    VerticalAlignment = VerticalAlignment.Stretch;
                    break;
                case Dock.Bottom:
                    HorizontalAlignment = HorizontalAlignment.Stretch;
                    VerticalAlignment = VerticalAlignment.Bottom;
                    break;
            }
        }

        /// <summary>
        /// Acts when the tab control changes, or when the same one is mid-close. Example: after
        /// Hide(A), calling SetTabControl(A) evicts A, stops the close, and reopens A from Time 0.
        /// </summary>
        internal void SetTabControl(C1DockTabControl tabControl)
        {
            if (tabControl != TabControl || Hiding)
            {
                Evict();
                TabControl = tabControl;
                Hiding = false;
                if (tabControl != null) Install();
            }
        }

        /// <summary>
        /// Only starts when a tab control is shown and not already closing. The close runs from the
        /// current Time, so an interrupted opening reverses from where it stopped.
        /// </summary>
        internal void Hide()
        {
            if (TabControl != null && !Hiding)
            {
                Hiding = true;

                // Fire event C1DockControl.SlidingClosing
                C1DockControl root = GetRootVisually();
                if (root != null) root.OnSlidingClosing(new SlidingEventArgs() { TabItem = TabControl.SelectedItem as C1DockTabItem });

                // Stop resets Time to its local value (0 from Install). The animated value is
                // therefore read first and written back after the stop.
                double time = Time;
                st.Stop();
                st = null;

                Time = time;
                // Example: with a Time of 0.6 and the 0.2 s default, the close lasts 0.6 × 0.2 =
                // 0.12 s.
                SetStoryboard(0);
                st.Completed += Closed;
                st.Begin();
            }
        }

        /// <summary>
        /// Builds, but does not begin, a storyboard with one animation of Time toward `to`. It has
        /// no From, so it starts at the current value. Callers attach Completed and call Begin.
        /// </summary>
        void SetStoryboard(double to)
        {
            st = new Storyboard();

            C1DockControl root = GetRootVisually();
            // The base duration comes from the root's SlidingDuration, or 0.2 s when the panel has
            // no C1DockControl ancestor.
            TimeSpan duration = (root == null ? TimeSpan.FromSeconds(0.2) : root.SlidingDuration);
            // Scales the base duration by the remaining distance. Example: closing from a Time of
            // 0.25 takes a quarter of the base, and when Time already equals `to` the duration is
            // zero.
            duration = TimeSpan.FromTicks((long)(duration.Ticks * Math.Abs(to - Time)));

            st.Children.Add(
                new DoubleAnimation
                {
                    To = to,
                    Duration = new Duration(duration),
                }
            );

            Storyboard.SetTarget(st, this);
            Storyboard.SetTargetProperty(st, new PropertyPath("Time"));
        }

        double Time
        {
            get { return (double)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        /// <summary>
        /// Each animated change of Time re-measures the panel, which is what moves it on screen.
        /// </summary>
        static void OnTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1DockSlidingPanel).InvalidateMeasure();
        }

        /// <summary>
        /// Splits the dock-axis space between the splitter and the content, capped at DockHeight or
        /// DockWidth, and measures the presenter at that size. The return reports the dock-axis
        /// length times Time and 0 across.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            const double empty = 0;

            if (TabControl == null)
            {
                return Size.Empty;
            }

            // Unbounded measure gives the splitter its natural DesiredSize, which the cases below
            // subtract.
            TabControl.Splitter.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            double height;
            double width;
            if (TabControl.Dock.GetOrientation() == Orientation.Vertical)
            {
                if (availableSize.Height < empty + TabControl.Splitter.DesiredSize.Height)
                {
                    // Here we have too small a space for both our splitter and our content, so the content should be invisible
                    height = empty;
                }
                else if (availableSize.Height < empty + TabControl.Splitter.DesiredSize.Height + TabControl.DockHeight)
                {
                    // Here we have enough space for our splitter, but can only put a little content, which should be clipped
                    height = availableSize.Height - empty - TabControl.Splitter.DesiredSize.Height;
                }
                else
                {
                    // Here we have enough space and can display the content entirely
                    height = TabControl.DockHeight;
                    // Shrinks the claimed height to splitter plus content. Example: 500 available,
                    // splitter 5 and DockHeight 200 give 205, then 102.5 at a Time of 0.5.
                    availableSize.Height = empty + TabControl.Splitter.DesiredSize.Height + TabControl.DockHeight;
                }
                width = availableSize.Width;
            }
            else
            {
                if (availableSize.Width < empty + TabControl.Splitter.DesiredSize.Width)
                {
                    // Here we have too small a space for both our splitter and our content, so the content should be invisible
                    width = empty;
                }
                else if (availableSize.Width < empty + TabControl.Splitter.DesiredSize.Width + TabControl.DockWidth)
                {
                    // Here we have enough space for our splitter, but can only put a little content, which should be clipped
                    width = availableSize.Width - empty - TabControl.Splitter.DesiredSize.Width;
                }
                else
                {
                    // Here we have enough space and can display the content entirely
                    width = TabControl.DockWidth;
                    availableSize.Width = empty + TabControl.Splitter.DesiredSize.Width + TabControl.DockWidth;
                }
                height = availableSize.Height;
            }

            fullSize = new Size(width, height);
            // The presenter is always measured at its full size. The slide comes from arrangement
            // and the clip, not from resizing the content.
            TabControl.Adapter.Presenter.Measure(fullSize);

            // The cross axis reports 0, and the Stretch alignment set in Install supplies that
            // dimension.
            if (TabControl.Dock.GetOrientation() == Orientation.Vertical)
            {
                availableSize.Width = empty;
                availableSize.Height *= Time;
            }
            else
            {
                availableSize.Width *= Time;
                availableSize.Height = empty;
            }
            return availableSize;
        }

        /// <summary>
        /// Arranges nothing while Time is 0. For Left and Top the splitter ends at the far edge
        /// with the content before it. For Right and Bottom the splitter sits at the origin with
        /// the content after it.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            const double empty = 0;

            if (TabControl == null || Time == 0)
            {
                return finalSize;
            }

            ContentPresenter presenter = TabControl.Adapter.Presenter;

            switch (TabControl.Dock)
            {
                case Dock.Left:
                    // Example: a final width of 102.5, content 200 and splitter 5 give left =
                    // -102.5. The content then spans -102.5 to 97.5 and the splitter spans 97.5 to
                    // 102.5.
                    double left = finalSize.Width - fullSize.Width - empty - TabControl.Splitter.DesiredSize.Width;
                    presenter.Arrange(new Rect(left, empty, fullSize.Width, finalSize.Height));
                    TabControl.Splitter.Arrange(new Rect(left + fullSize.Width, empty, TabControl.Splitter.DesiredSize.Width, finalSize.Height));
                    break;
                case Dock.Top:
                    double top = finalSize.Height - fullSize.Height - empty - TabControl.Splitter.DesiredSize.Height;
                    presenter.Arrange(new Rect(empty, top, finalSize.Width, fullSize.Height));
                    TabControl.Splitter.Arrange(new Rect(empty, top + fullSize.Height, finalSize.Width, TabControl.Splitter.DesiredSize.Height));
                    break;
                case Dock.Right:
                    // Content placed beyond finalSize here is cut off by the clip set below.
                    TabControl.Splitter.Arrange(new Rect(empty, empty, TabControl.Splitter.DesiredSize.Width, finalSize.Height));
                    presenter.Arrange(new Rect(empty + TabControl.Splitter.DesiredSize.Width, empty, fullSize.Width, finalSize.Height));
                    break;
                case Dock.Bottom:
                    TabControl.Splitter.Arrange(new Rect(empty, empty, finalSize.Width, TabControl.Splitter.DesiredSize.Height));
                    presenter.Arrange(new Rect(empty, empty + TabControl.Splitter.DesiredSize.Height, finalSize.Width, fullSize.Height));
                    break;
            }

            // The clip hides the part of the full-size content that lies outside the currently
            // revealed area.
            Clip = new RectangleGeometry() { Rect = new Rect(empty, empty, finalSize.Width, finalSize.Height) };
            return finalSize;
        }
    }
}
