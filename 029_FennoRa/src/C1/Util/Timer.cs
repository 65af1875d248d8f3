using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Threading;

namespace C1.Util
{
    /// <summary>
    /// Simple timer classs.
    /// </summary>
    public class Timer
    {
        // hold Storyboard used to animate timer
        Storyboard _sb;
        // hold enabled status
        bool _enabled;
        /// <summary>
        /// Initializes a new instance of the <see cref="Timer"/> class.
        /// </summary>
        public Timer()
        {
            // An empty storyboard does nothing but run for its Duration. Its Completed event
            // serves as the tick.
            _sb = new Storyboard();
            _sb.Completed += new EventHandler(_sb_Completed);
        }
        /// <summary>
        /// Gets or sets the timer interval.
        /// </summary>
        public TimeSpan Interval
        {
            get { return _sb.Duration.TimeSpan; }
            set { _sb.Duration = new Duration(value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the timer is running.
        /// </summary>
        public bool IsEnabled
        {
            get { return _enabled; }
            set
            {
                // Repeated sets with the same value do not restart the storyboard.
                if (_enabled != value)
                {
                    _enabled = value;
                    if (_enabled)
                    {
                        _sb.Begin();
                    }
                    else 
                    {
                        _sb.Stop();
                    }
                }
            }
        }
        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void Start()
        {
            IsEnabled = true;
        }
        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Stop()
        {
            IsEnabled = false;
        }
        /// <summary>
        /// Occurs when timter interval has elapsed.
        /// </summary>
        public event EventHandler Tick;
        /// <summary>
        /// Tick is raised before the restart, so a handler that stops the timer prevents the next
        /// tick.
        /// </summary>
        void _sb_Completed(object sender, EventArgs e)
        {
            if (Tick != null)
            {
                Tick(this, e);
            }
            if (_enabled)
            {
                // The timer repeats by restarting the storyboard, so each interval starts after
                // the previous tick has been handled.
                _sb.Begin();
            }
        }
    }
}
