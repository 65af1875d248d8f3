using System;

namespace FennoRa.Docking
{
    /// <summary>
    /// Provides data for <see cref="C1DockControl.PickerLoading"/>: the picker about to show while a
    /// pane is dragged, the pane being dragged and the pane that the picker docks to (none for the
    /// outer picker, which docks to the edges of the dock control). A handler may change the
    /// picker, for example hide some of its parts.
    /// </summary>
    public class PickerLoadingEventArgs : EventArgs
    {
        internal PickerLoadingEventArgs(C1DockPicker picker, C1DockTabControl sourceTabControl, C1DockTabControl targetTabControl)
        {
            Picker = picker;
            SourceTabControl = sourceTabControl;
            TargetTabControl = targetTabControl;
        }

        /// <summary>Gets the picker about to show.</summary>
        public C1DockPicker Picker { get; private set; }

        /// <summary>Gets the pane being dragged.</summary>
        public C1DockTabControl SourceTabControl { get; private set; }

        /// <summary>Gets the pane under the mouse that the picker docks to; null for the outer picker.</summary>
        public C1DockTabControl TargetTabControl { get; private set; }
    }
}
