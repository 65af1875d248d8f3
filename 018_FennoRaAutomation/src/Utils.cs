using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace FennoRa.Automation
{
    /// <summary>
    /// Contains visual tree helper methods
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Returns the root and all its descendants in the visual tree
        /// </summary>
        /// <param name="root">root object</param>
        public static IEnumerable<DependencyObject> GetVisualTreeChildren(DependencyObject root)
        {
            // The root is yielded first, so the sequence is in pre-order and never empty.
            yield return root;
            // Child count is re-read on every pass; a node with no children yields only itself.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); ++i)
            {
                DependencyObject dobj = VisualTreeHelper.GetChild(root, i);
                // recursively drill down the tree
                foreach (DependencyObject child in GetVisualTreeChildren(dobj))
                {
                    yield return child;
                }
            }
        }
    }
}
