using System;
using System.Threading;
using System.Windows;
using System.Windows.Media.Animation;

namespace C1.Util
{
    /// <summary>
    /// Implements a Timer class for Silverlight apps (which cannot use System.Timers.Timer):
    /// </summary>
    public class Timer
    {
        Storyboard _sb;
        bool _enabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="Timer"/> class.
        /// </summary>
        public Timer()
        {
            // An empty storyboard runs for its Duration and raises Completed, which gives the
            // tick.
            _sb = new Storyboard();
            _sb.Completed += _sb_Completed;
        }

        /// <summary>
        /// Gets or sets the interval.
        /// </summary>
        public TimeSpan Interval
        {
            // Throws if Duration is Automatic or Forever, i.e. before Interval has been set.
            get { return _sb.Duration.TimeSpan; }
            set { _sb.Duration = new Duration(value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether enabled.
        /// </summary>
        public bool IsEnabled
        {
            get { return _enabled; }
            set
            {
                // Repeating the same value does nothing, so the storyboard is not restarted.
                if (_enabled != value)
                {
                    _enabled = value;
                    if (_enabled)
                    {
                        _sb.Begin();
                    }
                    else
                    {
                        // Stop does not raise Completed, so stopping gives no final Tick.
                        _sb.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            IsEnabled = true;
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            IsEnabled = false;
        }

        /// <summary>
        /// Occurs when [tick].
        /// </summary>
        public event EventHandler Tick;

        void _sb_Completed(object sender, EventArgs e)
        {
            if (Tick != null)
            {
                Tick(this, e);
            }
            // Restart only after the handlers run, so a handler that calls Stop ends the cycle;
            // ticks are spaced by Interval plus handler time.
            if (_enabled)
            {
                _sb.Begin();
            }
        }
    }
}
