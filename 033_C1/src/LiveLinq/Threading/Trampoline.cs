using System;
using System.Collections.Generic;

namespace C1.LiveLinq.Threading
{
    /// <summary>
    /// Runs the work of one thread without re-entrance: work posted while the trampoline runs is
    /// queued and done after the current work, in the order it was posted, instead of inside the
    /// handler that raised it.
    /// </summary>
    internal sealed class Trampoline
    {
        [ThreadStatic]
        private static Trampoline _current;

        private readonly Queue<Action> _posted = new Queue<Action>();
        private bool _running;

        public static Trampoline Current
        {
            get { return _current ?? (_current = new Trampoline()); }
        }

        public bool IsRunning
        {
            get { return _running; }
        }

        /// <summary>
        /// Queues the action while the trampoline runs; otherwise runs it now.
        /// </summary>
        public void Post(Action action)
        {
            if (_running)
                _posted.Enqueue(action);
            else
                EnsureRunning(action);
        }

        public void EnsureRunning(Action action)
        {
            EnsureRunning<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Runs the function; when the trampoline was not running yet, it runs for the call and
        /// also does the work posted meanwhile before it returns.
        /// </summary>
        public T EnsureRunning<T>(Func<T> func)
        {
            if (_running)
                return func();
            _running = true;
            try
            {
                var result = func();
                RunPosted();
                return result;
            }
            finally
            {
                _running = false;
            }
        }

        /// <summary>
        /// Does the work posted so far; returns whether there was any.
        /// </summary>
        public bool ExecutePostedTasks()
        {
            if (_posted.Count == 0)
                return false;
            if (_running)
                RunPosted();
            else
                EnsureRunning(RunPosted);
            return true;
        }

        /// <summary>
        /// An action that posts the given one to this trampoline when it is called.
        /// </summary>
        public Action MakePosted(Action action)
        {
            return () => Post(action);
        }

        private void RunPosted()
        {
            while (_posted.Count > 0)
                _posted.Dequeue()();
        }
    }

    internal static class TrampolineExtensions
    {
        /// <summary>
        /// Runs the action through the synchronization context of the calling thread, if any.
        /// </summary>
        public static void PostToCurrent(this Action action)
        {
            Synced.PostToCurrent(action);
        }
    }
}
