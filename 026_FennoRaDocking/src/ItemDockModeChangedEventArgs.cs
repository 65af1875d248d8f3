namespace FennoRa.Docking {
    using System;

    /// <summary>
    /// Provides data for the < see cref="C1DockTabControl.ItemDockModeChanged"/> event.
    /// </summary>
    public class ItemDockModeChangedEventArgs : EventArgs {
        /// <summary>
        /// Creates a new instance of the ItemDockModeChangedEventArg class.
        /// </summary>
        internal ItemDockModeChangedEventArgs() {
        }

        /// <summary>
        /// Gets the < see cref="C1DockTabControl"/>
        /// containing the < see cref="C1DockTabItem"/> whose < see cref="C1DockTabItem.DockMode"/> property has changed.
        /// </summary>
        public C1DockTabControl TabControl {
            get;
            // All setters are internal, so only the docking library fills these arguments; callers
            // outside it only read them.
            internal set;
        }

        /// <summary>
        /// Gets the former value of the < see cref="C1DockTabControl"/>'s  < see cref="C1DockTabItem.DockMode"/> property.
        /// </summary>
        public DockMode OldValue {
            get;
            // This is the mode before the change, which lets a handler compare it with NewValue
            // and react only to particular transitions.
            internal set;
        }

        /// <summary>
        /// Gets the new value of the < see cref="C1DockTabControl.SelectedItem"/>'s < see cref="C1DockTabItem.DockMode"/> property.
        /// </summary>
        public DockMode NewValue {
            get;
            internal set;
        }
    }
}
