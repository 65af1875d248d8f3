namespace FennoRa.Docking {
    using System;

    /// <summary>
    /// Provides data for Sliding events.
    /// </summary>
    public class SlidingEventArgs : EventArgs {
        /// <summary>
        /// Creates a new instance of the SlidingEventArgs class.
        /// </summary>
        internal SlidingEventArgs() {
        }

        /// <summary>
        /// Gets the < see cref="C1DockTabItem"/>
        /// which is the source of the event.
        /// </summary>
        public C1DockTabItem TabItem {
            get;
            // The setter is internal and the constructor is internal, so handlers always receive
            // an instance the library filled in.
            internal set;
        }
    }
}
