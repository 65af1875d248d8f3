using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace C1.Util
{
    using C1.Phone;

    /// <summary>
    /// Internal C1.Mobile utility code.
    /// </summary>
    public static class Util
    {
        static Thickness _tEmpty = new Thickness(0);
        static Brush _brTransp = new SolidColorBrush(Colors.Transparent);
        static Brush _brOpaque = new SolidColorBrush(Color.FromArgb(0x80, 0x00, 0x00, 0x00));

        /// <summary>
        /// Gets an empty Thickness object.
        /// </summary>
        public static Thickness ThicknessEmpty
        {
            get { return _tEmpty; }
        }

        /// <summary>
        /// Gets a transparent brush.
        /// </summary>
        public static Brush TransparentBrush
        {
            get { return _brTransp; }
        }

        /// <summary>
        /// Creates a polygon out of the given points.
        /// </summary>
        public static Polygon CreatePolygon(Brush brush, params double[] values)
        {
            var poly = new Polygon();
            poly.VerticalAlignment = VerticalAlignment.Center;
            poly.Margin = new Thickness(4, 0, 4, 0);
            // A null brush falls back to the shared half-transparent black brush.
            poly.Fill = brush != null ? brush : _brOpaque;
            poly.Points = new PointCollection();
            // Points are read in (x, y) pairs; an odd trailing value is ignored, so values { 0, 0,
            // 8, 4 } give two points.
            for (int i = 0; i < values.Length - 1; i += 2)
            {
                poly.Points.Add(new Point(values[i], values[i + 1]));
            }
            return poly;
        }

        /// <summary>
        /// Returns the UI element at the root of the visual tree.
        /// </summary>
        public static UIElement GetRootVisual(DependencyObject obj)
        {
            // Walks up until GetParent returns null; the result is null if that top object is not
            // a UIElement.
            while (true)
            {
                var parent = VisualTreeHelper.GetParent(obj);
                if (parent == null)
                    return obj as UIElement;
                obj = parent;
            }
        }

        /// <summary>
        /// Returns position of the mouse relative to the specified element and if the mouse is not found over the specified element - Silverlight emulator doesn't send proper position (sender = null) when toush leaves an element.
        /// </summary>
        public static Point GetPosition(RoutedEventArgs e, UIElement element)
        {
            return C1InputEventArgs.GetPosition(e, element);
        }

        /// <summary>
        /// Returns all the children of the given element that have a given type.
        /// </summary>
        /// <typeparam name="T">Type of elements to search for.</typeparam>
        /// <param name="e">Parent element to search under.</param>
        /// <returns>An enumeration of elements of the required type.</returns>
        public static IEnumerable<T> GetChildrenOfType<T>(DependencyObject e) where T : DependencyObject
        {
            if (e != null)
            {
                var count = VisualTreeHelper.GetChildrenCount(e);
                for (var i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(e, i);
                    if (child == null) continue;
                    // Depth-first, parent before its descendants; a match is still searched for
                    // matching children of its own.
                    if (child is T) yield return (T)child;
                    foreach (T t in GetChildrenOfType<T>(child))
                        yield return t;
                }
            }
        }

        /// <summary>
        /// Returns the first child of the given element that have a given type.
        /// </summary>
        /// <typeparam name="T">Type of element to search for.</typeparam>
        /// <param name="e">Parent element to search under.</param>
        /// <returns>An element of the required type.</returns>
        public static T GetFirstChildOfType<T>(this FrameworkElement e) where T : DependencyObject
        {
            // The element itself counts as its first child of type T.
            T result = e as T;
            if (result != null)
                return result;
            foreach (T first in GetChildrenOfType<T>(e))
                return first;
            return null;
        }

        /// <summary>
        /// Returns the first parent of the given element that has the given type.
        /// </summary>
        /// <typeparam name="T">Type of element to search for.</typeparam>
        /// <param name="e">Child element to search over.</param>
        /// <returns>An element of the required type.</returns>
        public static T GetParentOfType<T>(DependencyObject e) where T : DependencyObject
        {
            while (e != null)
            {
                // The start element itself is never tested, only its ancestors; returns null when
                // the root is passed.
                e = VisualTreeHelper.GetParent(e);
                if (e is T )
                {
                    return (T)e; 
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if the given type is primitive (not a class or struct).
        /// </summary>
        public static bool IsPrimitive(Type t)
        {
            return t != null && (t == typeof(string) || t.IsPrimitive);
        }

        /// <summary>
        /// Determines whether a control or a child of a control is focused.
        /// </summary>
        public static bool ContainsFocus(this FrameworkElement e)
        {
            var fe = Keyboard.FocusedElement as FrameworkElement;
            while (fe != null && fe != e)
            {
                // Focus inside a popup counts as contained, because a popup's content is not under
                // the owner in the visual tree.
                if (ParentIsPopup(fe))
                    return true;
                fe = VisualTreeHelper.GetParent(fe) as FrameworkElement;
            }
            // True when the focused element is e itself or one of its descendants; false when
            // nothing has focus.
            return fe == e;
        }
        static bool ParentIsPopup(FrameworkElement e)
        {
            while (e != null)
            {
                if (e is Popup)
                    return true;
                // Uses the logical Parent, not the visual parent, because a popup's child has no
                // visual parent leading back to the Popup.
                e = e.Parent as FrameworkElement;
            }
            return false;
        }

        /// <summary>
        /// Clones a binding, including all binding properties.
        /// </summary>
        public static Binding CloneBinding(Binding b)
        {
            // Binding implements ICloneable but it's not useful:
            // use silly reflection to copy all settable properties.
            var c = new Binding();
            foreach (var pi in typeof(Binding).GetProperties())
            {
                if (pi.CanRead && pi.CanWrite)
                {
                    // Some properties throw when set together or after others (for example Source
                    // and ElementName), so failures are skipped.
                    try
                    {
                        var bval = pi.GetValue(b, null);
                        // Only values that differ from a new Binding's defaults are set, so
                        // setting one property does not reset another.
                        if (!object.Equals(bval, pi.GetValue(c, null)))
                        {
                            pi.SetValue(c, bval, null);
                        }
                    }
                    catch { }
                }
            }

            // done
            return c;
        }

        /// <summary>
        /// Sets the ValidatesOnException and NotifyOnValidationError properties on a binding and all sub-bindings.
        /// </summary>
        /// <param name="b">The binding to update.</param>
        /// <param name="validate">Value to set the properties to.</param>
        public static void SetBindingValidation(Binding b, bool validate)
        {
            b.NotifyOnValidationError = validate;
            b.ValidatesOnExceptions = validate;
        }

        /// <summary>
        /// Gets the BindingExpression object associated with an element.
        /// </summary>
        /// <param name="e">Element that is bound.</param>
        /// <param name="child">Child element with the binding.</param>
        /// <param name="dp">Dependency property that is bound if any.</param>
        /// <returns>The BindingExpression object that represents the binding.</returns>
        public static BindingExpression GetBindingExpression(FrameworkElement e, out FrameworkElement child, out DependencyProperty dp)
        {
            child = null;
            dp = null;
            var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;

            // first, look in children searching for dependency properties
            foreach (bool oneBind in new bool[] { true, false })
            {
                // The search covers only descendants of e, never e itself.
                foreach (var fe in Util.GetChildrenOfType<FrameworkElement>(e))
                {
                    // Public static fields, including inherited ones, are scanned to find the
                    // DependencyProperty identifiers of each child type.
                    foreach (var pi in fe.GetType().GetFields(flags))
                    {
                        try
                        {
                            if (pi.GetValue(null) is DependencyProperty d)
                            {
                                var bex = fe.GetBindingExpression(d);
                                if (bex != null && 
                                    (!oneBind || bex.ParentBinding.Mode == BindingMode.TwoWay))
                                {
                                    child = fe;
                                    dp = d;
                                    return bex;
                                }
                            }
                        }
                        catch { }
                    }
                }
            }

            // not found
            return null;
        }

        /// <summary>
        /// Calls UpdateSource to force the value set on an Element's bindings to be applied to the source property.
        /// </summary>
        /// <param name="e">Element that is bound.</param>
        /// <returns>True if the binding source was updated.</returns>
        public static bool UpdateBindingSource(this FrameworkElement e)
        {
            BindingExpression be = GetBindingExpression(e, out FrameworkElement child, out DependencyProperty dp);
            if (be != null)
            {
                be.UpdateSource();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets the current value set on an element's bindings.
        /// </summary>
        /// <param name="e">Element that is bound.</param>
        /// <returns>The current value set on the binding.</returns>
        public static object GetValueFromBindings(this FrameworkElement e)
        {
            var be = GetBindingExpression(e, out FrameworkElement child, out DependencyProperty dp);
            // Null means no binding was found, not that the bound value is null.
            return be != null ? child.GetValue(dp) : null;
        }

        /// <summary>
        /// Cancels all data bindings present in an element's subtree by clearing
        /// the corresponding dependency properties.
        /// </summary>
        /// <param name="e">Element to cancel bindings for.</param>
        public static void CancelBindings(this FrameworkElement e)
        {
            var flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy;
            foreach (var fe in Util.GetChildrenOfType<FrameworkElement>(e))
            {
                foreach (var pi in fe.GetType().GetFields(flags))
                {
                    // Unlike GetBindingExpression this is not wrapped in try, so a field getter
                    // that throws stops the whole call.
                    var d = pi.GetValue(null) as DependencyProperty;
                    if (d != null && fe.GetBindingExpression(d) != null)
                        fe.ClearValue(d);
                }
            }
        }

        /// <summary>
        /// Positions a popup window below its owner element, adjusting as necessary to
        /// keep the popup within the display bounds.
        /// </summary>
        /// <param name="popup">Popup to position.</param>
        /// <param name="owner">Element that owns the popup.</param>
        public static void PositionPopup(Popup popup, FrameworkElement owner)
        {
            // get root element
            var root = GetRootVisual(owner);

            // get bounds of owner element relative to page.
            var ttv = owner.TransformToVisual(root);
            var posOwner = ttv.Transform(new Point(0, 0));
            var posPopup = posOwner;
            posPopup.Y += owner.ActualHeight;

            // reposition popup to avoid hanging outside window
            var fe = popup.Child as FrameworkElement;
            if (fe != null)
            {
                // make sure popup does not extend beyond the height of the display
                if (fe.ActualHeight > 0)
                {
                    double height = fe.ActualHeight;
                    // Candidate position just above the owner, one pixel clear of it.
                    double above = posOwner.Y - height - 1;
                    // Flip above only when the popup overflows the bottom and fits above;
                    // otherwise it stays below and may overflow.
                    if ((posPopup.Y + height) > root.RenderSize.Height && above >= 0)
                    {
                        posPopup.Y = above;
                    }
                }

                // make sure popup does not extend beyond the width of the display
                if (fe.ActualWidth > 0)
                {
                    double width = fe.ActualWidth;
                    if ((posPopup.X + width) > root.RenderSize.Width)
                    {
                        // Shift left to end one pixel inside the right edge, but never past the
                        // left edge.
                        var right = root.RenderSize.Width - width - 1;
                        // Math.Max keeps a popup wider than the screen pinned at x = 0.
                        posPopup.X = Math.Max(0, right);
                    }
                }
            }

            // position the popup
            popup.HorizontalOffset = posPopup.X;
            popup.VerticalOffset = posPopup.Y;
        }

        /// <summary>
        /// Gets the .NET CultureInfo equivalent to an XmlLanguage.
        /// </summary>
        public static CultureInfo GetEquivalentCulture(XmlLanguage lang)
        {
            var info = CultureInfo.CurrentCulture;
            if (lang != null)
            {
                try
                {
                    // An unknown or malformed language tag throws; the current culture is then
                    // kept.
                    info = new CultureInfo(lang.IetfLanguageTag);
                }
                catch { }
            }
            return info;
        }

        /// <summary>
        /// Sets the focus on the given control (even if not focusable).
        /// </summary>
        public static bool SetFocus(this Control ctl)
        {
            return ctl.Focus();
        }
    }
}
