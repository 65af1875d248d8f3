using System.Windows;
using System.Windows.Media;

namespace FennoRa.Carousel
{
    /// <summary>
    /// Collection of helper extension methods. Available as extended members of the <see cref="System.Windows.UIElement" /> class when referencing the <b>FennoRa.Carousel</b> control assembly.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Return true if this element has the specified descendant in the visual tree.
        /// </summary>
        /// <param name="elem">this element.</param>
        /// <param name="descendant">Dependency object to check.</param>
        /// <returns>
        /// True if this element has the specified descendant in the visual tree; otherwise, false.
        /// </returns>
        public static bool IsAncestorOf(this UIElement elem, DependencyObject descendant)
        {
            // Returns false if either argument is null; returns true if descendant is elem itself.
            if ((elem == null) || (descendant == null))
            {
                return false;
            }

            DependencyObject parent = descendant;
            while (parent != null)
            {
                if (parent == elem)
                {
                    return true;
                }

                // Only visual parents are followed, so elements placed in a Popup, which has no
                // visual parent link, are not found under the element that owns the popup.
                parent = VisualTreeHelper.GetParent(parent);
            }

            return false;
        }
    }
}
