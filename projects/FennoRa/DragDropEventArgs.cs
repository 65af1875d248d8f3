using System;
using System.Windows;

namespace FennoRa
{
    /// <summary>
    /// The data of a drag and drop of the controls' items (the tree view's DragStart, DragOver and
    /// DragDrop, as the analytics handler of the tree view reads them): the dragged item and the
    /// effect of the drop.
    /// </summary>
    public class DragDropEventArgs : EventArgs
    {
        /// <summary>What the drop does with the dragged item.</summary>
        public DragDropEffects Effect { get; set; }

        /// <summary>The dragged item.</summary>
        public object DragSource { get; set; }
    }
}
