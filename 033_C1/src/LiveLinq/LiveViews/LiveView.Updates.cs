using System.Threading;

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// Class that keeps track of current "time" (i.e. a global counter that is incremented
    /// each time an event is raised or a source is changed).
    /// </summary>
    internal class Time
    {
        /// <summary>
        /// Shared by all views in the process, and it never decreases. It is incremented
        /// atomically, so ticks can come from any thread.
        /// </summary>
        private static long _currentTime = 0L;

        /// <summary>
        /// Gets the current time.
        /// </summary>
        internal static long Current { get { return _currentTime; } }

        /// <summary>
        /// Increments the time.
        /// </summary>
        internal static long Increment()
        {
            return Interlocked.Increment(ref _currentTime);
        }
    }
}
