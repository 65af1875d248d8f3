/*
 * Debounces calls on the dispatcher thread. Each distinct delegate gets one DispatcherTimer in a
 * static dictionary shared by all callers, and calling again before it ticks restarts it, so the
 * method runs once, delay after the last call. Delegates compare equal when target and method
 * match, so a fresh method-group delegate for the same instance method finds the existing timer.
 */
using System;
using System.Collections.Generic;
using System.Windows.Threading;

namespace FennoRa.DataGrid.Filters
{
    internal static class DelayHelper
    {
        static readonly Dictionary<object, DispatcherTimer> _timers = new Dictionary<object, DispatcherTimer>();

        internal static void ExecuteDelayed(Action method)
        {
            // Uses a one-second delay.
            ExecuteDelayed(method, new TimeSpan(0, 0, 1));
        }

        internal static void ExecuteDelayed(Action method, TimeSpan delay)
        {
            EventHandler action;
            DispatcherTimer timer;
            if (!_timers.TryGetValue(method, out timer))
            {
                timer = new DispatcherTimer() { Interval = delay };
                timer.Tick += action = (s, e) =>
                {
                    // The timer stops before the method runs and its entry is removed afterwards,
                    // so the next call creates a new timer.
                    timer.Stop();
                    method();
                    _timers.Remove(method);
                };
                _timers.Add(method, timer);
            }
            else if (timer.IsEnabled)
            {
                timer.Stop();
            }
            timer.Interval = delay;
            timer.Start();
        }

        internal static void ExecuteDelayed<T>(Action<T> method, TimeSpan delay, T parameter)
        {
            EventHandler action;
            DispatcherTimer timer;
            // Keyed on the method only, not the parameter; a later call overwrites Tag, so the
            // pending call runs with the last parameter given.
            if (!_timers.TryGetValue(method, out timer))
            {
                timer = new DispatcherTimer() { Interval = delay };
                timer.Tick += action = (s, e) =>
                {
                    timer.Stop();
                    method((T)timer.Tag);
                    _timers.Remove(method);
                };
                _timers.Add(method, timer);
            }
            else if (timer.IsEnabled)
            {
                timer.Stop();
            }
            timer.Interval = delay;
            timer.Tag = parameter;
            timer.Start();
        }
    }
}
