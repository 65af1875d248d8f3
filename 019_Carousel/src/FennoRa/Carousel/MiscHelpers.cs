/*
 * Helpers that walk the WPF visual tree. One climbs upward from an object to the first ancestor
 * whose runtime type matches any of the given types. Another searches downward, depth first,
 * through a ScrollViewer's visual tree for a ScrollBar with a given name. The remaining helpers
 * compare a dependency property's current value with its metadata default, and check whether
 * keyboard focus lies inside an element by using IsAncestorOf.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace FennoRa.Carousel
{
    internal static class MiscHelpers
    {
        public const string ScrollViewerVertScrollBarName = "VerticalScrollBar";
        public const string ScrollViewerHorzScrollBarName = "HorizontalScrollBar";

        public static DependencyObject FindParentOfType(DependencyObject forObject, bool exactMatch, params Type[] types)
        {
            if (forObject == null || types == null || types.Length == 0)
            {
                return null;
            }

            // When exactMatch is false, a parent also matches if its type derives from or
            // implements a listed type; when true, only the exact runtime type matches.
            bool isAssignableFrom = !exactMatch;

            // The walk begins at the parent, so forObject itself is never returned even if its own
            // type matches.
            for (DependencyObject parent = VisualTreeHelper.GetParent(forObject); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                Type parentType = parent.GetType();
                foreach (Type type in types)
                {
                    if (type.Equals(parentType) || (isAssignableFrom && type.IsAssignableFrom(parentType)))
                    {
                        return parent;
                    }
                }
            }

            return null;
        }

        public static ScrollBar GetScrollViewerScrollBar(ScrollViewer viewer, bool isVertical)
        {
            return FindScrollViewerScrollBar(viewer, isVertical ? ScrollViewerVertScrollBarName : ScrollViewerHorzScrollBarName);
        }

        private static ScrollBar FindScrollViewerScrollBar(DependencyObject rootControl, string scrollBarName)
        {
            // Stopping at a ScrollContentPresenter keeps the search out of the scrolled content,
            // so a ScrollBar inside that content is not found.
            if (rootControl == null || rootControl is ScrollContentPresenter)
            {
                return null;
            }

            ScrollBar coll = rootControl as ScrollBar;
            if (coll != null && coll.Name == scrollBarName)
            {
                return coll;
            }

            int numChildren = VisualTreeHelper.GetChildrenCount(rootControl);
            // Children are visited in index order and depth first, so the first matching ScrollBar
            // found is the one returned.
            for (int i = 0; i < numChildren; i++)
            {
                ScrollBar found = FindScrollViewerScrollBar(VisualTreeHelper.GetChild(rootControl, i), scrollBarName);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        public static bool IsDefaultValue(DependencyObject obj, DependencyProperty prop)
        {
            // The default is read from the metadata for obj's runtime type, which can differ from
            // the default registered on the owner type.
            return obj.GetValue(prop) == prop.GetMetadata(obj.GetType()).DefaultValue;
        }

        public static bool IsKeyboardFocusWithin(UIElement element)
        {
            if (element == null)
            {
                return false;
            }
            DependencyObject focusedObject = Keyboard.FocusedElement as DependencyObject;
            // This is null when nothing has keyboard focus or when the focused element is not a
            // DependencyObject.
            if (focusedObject == null)
            {
                return false;
            }
            // This also returns true when the focused element is the element itself, because
            // IsAncestorOf starts its walk at the descendant.
            return element.IsAncestorOf(focusedObject);
        }
    }
}
