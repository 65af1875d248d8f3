using System;
using System.Collections.Generic;

namespace C1.Data.DataSource
{
    internal static class DataSourceUtil
    {
        /// <summary>
        /// Binding path segments that start with this name commands of a view source rather than
        /// values, so a filter key cannot be bound to them.
        /// </summary>
        internal const string CommandPrefix = "Command";
    }
}

namespace C1.Data
{
    /// <summary>
    /// Raised before a virtual view releases cached items; the ranges marked in use are kept.
    /// </summary>
    public class ItemsReleasingEventArgs : EventArgs
    {
        private readonly List<KeyValuePair<int, int>> _inUse = new List<KeyValuePair<int, int>>();

        public void MarkRangeAsInUse(int first, int count)
        {
            _inUse.Add(new KeyValuePair<int, int>(first, count));
        }

        internal bool IsInUse(int index)
        {
            return _inUse.Exists(r => index >= r.Key && index < r.Key + r.Value);
        }
    }
}
