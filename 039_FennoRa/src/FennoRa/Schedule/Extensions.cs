/*
 * Helpers that climb the WPF element tree: finding the nearest ancestor two elements share,
 * testing whether keyboard focus is at or inside an element, and testing whether an element's
 * topmost ancestor is a kept-alive Page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace FennoRa.Schedule
{
    public static class Extensions
    {
        /// <summary>
        /// Both walks start at the parent, so neither element itself is tested; the first ancestor
        /// of otherElement also found above element is returned, and null means no shared
        /// FrameworkElement ancestor.
        /// </summary>
        internal static FrameworkElement FindCommonVisualAncestor(this FrameworkElement element, FrameworkElement otherElement)
        {
            List<FrameworkElement> ancestors = new List<FrameworkElement>();
            FrameworkElement current = element, parent = null;
            while ((parent = VisualTreeHelper.GetParent(current) as FrameworkElement) != null)
            {
                current = parent;
                ancestors.Add(current);
            }
            current = otherElement;
            while ((parent = VisualTreeHelper.GetParent(current) as FrameworkElement) != null)
            {
                current = parent;
                if (ancestors.Contains(current))
                    return current;
            }
            return null;
        }

        /// <summary>
        /// Climbs from the keyboard-focused element, so nested focus counts as focus on this
        /// element.
        /// </summary>
        internal static bool HasFocus(this FrameworkElement element)
        {
            DependencyObject focused = Keyboard.FocusedElement as DependencyObject;
            while (focused != null)
            {
                if (object.ReferenceEquals(focused, element))
                    return true;
                focused = VisualTreeHelper.GetParent(focused);
            }
            return false;
        }

        internal static bool IsInAlivePage(this FrameworkElement elem)
        {
            FrameworkElement par, fe = elem;
            // Uses the logical Parent first, falling back to the visual parent, until neither is a
            // FrameworkElement.
            while ((par = (fe.Parent ?? VisualTreeHelper.GetParent(fe)) as FrameworkElement) != null)
                fe = par;
            // True only when the root is a Page that navigation keeps alive.
            return fe is Page && (fe as Page).KeepAlive; 
        }
    }
}
