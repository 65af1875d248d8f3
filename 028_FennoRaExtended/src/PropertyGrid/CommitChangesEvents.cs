using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Controls;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Carries the list before and after an edit; setting Cancel keeps the editor in editing mode.
    /// </summary>
    public class CommitChangesEventsArgs : EventArgs
    {
        public IList OldList { get; set; }
        public IList NewList { get; set; }

        /// <summary>
        /// Cancel this request, and editor will stay in editing mode.
        /// </summary>
        public bool Cancel { get; set; }
    }

    public class PropertyCommitChangesEventsArgs : CommitChangesEventsArgs
    {
        /// <summary>
        /// Only code in this assembly can set the name.
        /// </summary>
        public string PropertyName { get; internal set; }
    }
}
