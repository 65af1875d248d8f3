using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Extension helpers for hit-testing grid elements, including content hosted in popups.
    /// </summary>
    static class MouseHandlerExtensions
    {
        /// <summary>
        /// Get the uielements at the given point, use this instead of the VisualTreeHelper.FindElementsInHostCoordinates
        /// </summary>
        /// <param name="element"></param>
        /// <param name="intersectingPoint"></param>
        /// <returns></returns>
        internal static IEnumerable<UIElement> HitTestProjectionWorkaround(this UIElement element, Point intersectingPoint)
        {
            // The hit test starts from the topmost ancestor found by GetTopMostParent, not from
            // the element itself. This lets elements inside a popup and elements in the main tree
            // be found from the same point.
            UIElement rootVisual = element.GetTopMostParent();
            return VisualTreeHelperExtensions.FindElementsInHostCoordinates(intersectingPoint, rootVisual);
        }
        /// <summary>
        /// Look up into the tree to find the topmost parent of this element, also looks in popups 
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        internal static UIElement GetTopMostParent(this UIElement element)
        {
            DependencyObject topMostParent = element;
            while (true)
            {
                // Climb the visual tree. Non-UIElement parents are still followed so the chain
                // does not stop early.
                DependencyObject tmp = VisualTreeHelper.GetParent(topMostParent);
                if (tmp is UIElement)
                    topMostParent = tmp as UIElement;
                else if (tmp != null)
                    topMostParent = tmp;
                else
                {
                    // When GetParent returns null, a FrameworkElement whose logical Parent is a
                    // Popup continues the climb through that popup. Any other element ends the
                    // loop.
                    FrameworkElement fel = topMostParent as FrameworkElement;
                    if (fel != null && fel.Parent is Popup)
                        topMostParent = fel.Parent;
                    else
                        break;
                }
            }
            // Returns null if the last ancestor reached is a DependencyObject that is not a
            // UIElement.
            return topMostParent as UIElement;
        }
        /// <summary>
        /// Perform hittest
        /// </summary>
        /// <param name="element">The element on which hit-test is performed</param>
        /// <param name="intersectingPoint">The intersecting point</param>
        /// <returns>Enumerable list of UIElements</returns>
        internal static IEnumerable<UIElement> HitTest(this UIElement element, Point intersectingPoint)
        {
            // Any exception thrown by the hit test gives an empty list, so callers can enumerate
            // the result without a null check.
            try
            {
                return VisualTreeHelperExtensions.FindElementsInHostCoordinates(intersectingPoint, element);
            }
            catch (Exception)
            {

                return new List<UIElement>();
            }
        }
    }

}
