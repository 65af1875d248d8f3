/*
 * Removes an element from its ItemsControl parent, then removes each parent that becomes empty,
 * stopping at a C1DockControl, a non-empty parent, or none.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Docking
{
    internal static class Extensions
    {
        public static void Orphan(this FrameworkElement element)
        {
            while (true)
            {
                // The cast throws when a parent is not an ItemsControl.
                ItemsControl parent = (ItemsControl)element.Parent;
                if (parent == null) return;
                parent.Items.Remove(element);
                if (parent is C1DockControl) return;
                if (parent.Items.Count > 0) return;
                element = parent;
            }
        }
    }
}
