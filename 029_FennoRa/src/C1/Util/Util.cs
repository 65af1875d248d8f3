namespace C1.Util
{
    using System;
    using System.Collections;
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

    // static helper methods
    /// <summary>
    /// Static utility class.
    /// </summary>
    public static class Util
    {
        // "static" brushes
        static Thickness _tEmpty = new Thickness(0.0);
        /// <summary>
        /// Half-transparent black, used as the polygon fill when no brush is given.
        /// </summary>
        static Brush _brTransp = new SolidColorBrush(Colors.Transparent);
        static Brush _brOpaque = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0));
        /// <summary>
        /// Gets an empty <see cref="Thickness"/>.
        /// </summary>
        public static Thickness ThicknessEmpty { get { return _tEmpty; } }
        /// <summary>
        /// Gets a transparent <see cref="Brush"/>.
        /// </summary>
        public static Brush TransparentBrush { get { return _brTransp; } }

        /// <summary>
        /// Creates a Polygon object.
        /// </summary>
        /// <param name="brush">Fill brush.</param>
        /// <param name="values">Points describing the polygon,</param>
        /// <returns>A polygon object</returns>
        public static Polygon CreatePolygon(Brush brush, params double[] values)
        {
            // Builds a centered polygon from flat x,y pairs. For example, (0,0, 8,0, 4,4) gives a
            // three-point triangle. An odd trailing value is ignored.
            Polygon poly = new Polygon();
            poly.VerticalAlignment = VerticalAlignment.Center;
            poly.Margin = new Thickness(4, 0, 4, 0);
            poly.Fill = brush != null ? brush : _brOpaque;
            poly.Points = new PointCollection();
            for (int i = 0; i < values.Length - 1; i += 2)
            {
                poly.Points.Add(new Point(values[i], values[i + 1]));
            }
            return poly;
        }
        /// <summary>
        /// Returns the root element of the control's "visual universe".
        /// </summary>
        /// <param name="obj">Control to be examined.</param>
        /// <returns>The root visual object.</returns>
        public static UIElement GetRootVisual(DependencyObject obj)
        {
            // Climbs visual parents until none is left, so the result is the topmost ancestor. It
            // returns null if that ancestor is not a UIElement.
            for (DependencyObject o = obj; o != null; o = VisualTreeHelper.GetParent(obj))
            {
                obj = o;
            }
            return obj as UIElement;
        }
        /// <summary>
        /// Gets the position of the mouse pointer within a given <see cref="UIElement"/>.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// <param name="element">Element that defines the coordinate system.</param>
        /// <returns></returns>
        public static Point GetPosition(RoutedEventArgs e, UIElement element)
        {
            var mea = e as MouseEventArgs;
            return mea.GetPosition(element);
        }
        /// <summary>
        ///  Returns all descendants of the given element that match a given type.
        /// </summary>
        /// <typeparam name="T">Type of children to return.</typeparam>
        /// <param name="e">The parent element.</param>
        /// <returns>The children element of the given type.</returns>
        public static IEnumerable<T> GetChildrenOfType<T>(DependencyObject e)
            where T : DependencyObject
        {
            if (e != null)
            {
                // Depth-first, pre-order: a matching child is yielded before its own descendants.
                // The starting element itself is never yielded.
                var count = VisualTreeHelper.GetChildrenCount(e);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(e, i);
                    if (child != null)
                    {
                        if (child is T)
                        {
                            yield return (T)child;
                        }
                        foreach (var g in Util.GetChildrenOfType<T>(child))
                        {
                            yield return g;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns first descendant of the given element that match a given type.
        /// </summary>
        /// <typeparam name="T">The type of element to return.</typeparam>
        /// <param name="e">The parent element.</param>
        /// <returns>The descendant element.</returns>
        public static T GetFirstChildOfType<T>(this FrameworkElement e) where T : DependencyObject
        {
            // The element itself is tested first, then its descendants in depth-first order.
            var t = e as T;
            if (t != null) return t;
            foreach (var c in Util.GetChildrenOfType<T>(e))
            {
                return c;
            }
            return default(T);
        }
        /// <summary>
        /// Gets the first ancestor of a given element that matches a given type.
        /// </summary>
        /// <typeparam name="T">The type of ancestor to return.</typeparam>
        /// <param name="e">The child element.</param>
        /// <returns>The ancestor element.</returns>
        public static T GetParentOfType<T>(DependencyObject e)
            where T : DependencyObject
        {
            // The search starts at the parent, so the starting element is never returned even if
            // it matches.
            while (e != null)
            {
                e = VisualTreeHelper.GetParent(e);
                if (e is T)
                {
                    return (T)e;
                }
            }
            return default(T);
        }
        /// <summary>
        /// Returns whether a type is a .NET primitive (String or IsPrimitive).
        /// </summary>
        /// <param name="t">The type to inspect.</param>
        /// <returns>Whether the type is a .NET primitive.</returns>
        public static bool IsPrimitive(Type t)
        {
            return t != null && (t == typeof(string) || t.IsPrimitive);
        }
        /// <summary>
        /// Whether an element is contained in the focused element.
        /// </summary>
        /// <param name="e">The element.</param>
        /// <returns></returns>
        public static bool ContainsFocus(this FrameworkElement e)
        {
            var fe = Keyboard.FocusedElement as FrameworkElement;
            // Walks up the visual tree from the focused element. Focus inside any popup counts as
            // contained, because popup content is not a visual descendant of the owner.
            while (fe != null && fe != e)
            {
                if (ParentIsPopup(fe))
                {
                    return true;
                }
                fe = VisualTreeHelper.GetParent(fe) as FrameworkElement;
            }
            return fe == e;
        }
        // ** implementation
        // check whether an element is a popup or has a popup anywhere in its parent chain
        static bool ParentIsPopup(FrameworkElement e)
        {
            // Uses the logical Parent, not the visual parent, because the popup is reached through
            // its Child's logical parent chain.
            for (var fe = e; fe != null; fe = fe.Parent as FrameworkElement)
            {
                if (fe is Popup)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Clones a binding.
        /// </summary>
        /// <param name="b">The binding to clone.</param>
        /// <returns>The new binding.</returns>
        public static Binding CloneBinding(Binding b)
        {
            var bCopy = new Binding();
            // Copies every read/write public property of Binding by reflection. Values that equal
            // the new binding's defaults are skipped, so mutually exclusive source properties are
            // not set together. A property whose get or set throws is left at its default.
            foreach (var pi in typeof(Binding).GetProperties())
            {
                if (pi.CanRead && pi.CanWrite)
                {
                    try
                    {
                        var val = pi.GetValue(b, null);
                        if (!object.Equals(val, pi.GetValue(bCopy, null)))
                        {
                            pi.SetValue(bCopy, val, null);
                        }
                    }
                    catch { }
                }
            }
            return bCopy;
        }
        /// <summary>
        /// Sets the NotifyOnValidationError, ValidatesOnExceptions, ValidatesOnDataErrors and ValidatesOnNotifyDataErrors
        /// flags of a binding.
        /// </summary>
        /// <param name="b">Binding to be modified.</param>
        /// <param name="validate">Whether to enable or disable these flags.</param>
        public static void SetBindingValidation(Binding b, bool validate)
        {
            b.NotifyOnValidationError = validate;
            b.ValidatesOnExceptions = validate;
            b.ValidatesOnDataErrors = validate;
            b.ValidatesOnNotifyDataErrors = validate;
        }
        /// <summary>
        /// Finds the first dependency property(and the FrameworkElement that owns it) for which a BindingExpression exists in the visual tree.
        /// </summary>
        /// <param name="e">The element to search.</param>
        /// <param name="child">The child element that has a binding expression.</param>
        /// <param name="dp">The dependency property that has a binding expression.</param>
        /// <returns>The <see cref="BindingExpression"/> if found, null otherwise.</returns>
        public static BindingExpression GetBindingExpression(FrameworkElement e, out FrameworkElement child, out DependencyProperty dp)
        {
            child = null;
            dp = null;
            // Two passes: the first accepts only TwoWay bindings, the second any mode. A TwoWay
            // binding anywhere in the tree wins over an earlier OneWay one.
            foreach (var twoWays in new bool[] { true, false })
            {
                foreach (FrameworkElement c in Util.GetChildrenOfType<FrameworkElement>(e))
                {
                    foreach (var p in Util.GetDependencyProperties(c.GetType()))
                    {
                        try
                        {
                            // Some properties throw when queried; those are skipped.
                            var be = c.GetBindingExpression(p);
                            if (be != null && (!twoWays || be.ParentBinding.Mode == BindingMode.TwoWay))
                            {
                                child = c;
                                dp = p;
                                return be;
                            }
                        }
                        catch { }
                    }
                }
            }
            return null;
        }
        static IEnumerable<DependencyProperty> GetDependencyProperties(Type type)
        {
            // Public static fields, including inherited ones, are where dependency property
            // identifiers are registered.
            BindingFlags flags = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            FieldInfo[] infos = type.GetFields(flags);
            for (int i = 0; i < infos.Length; i++)
            {
                var fi = infos[i];
                var dp = fi.GetValue(null) as DependencyProperty;
                if (dp != null)
                {
                    yield return dp;
                }
            }
        }
        /// <summary>
        /// Forces an update of the the source of a binding expression in the visual tree.
        /// </summary>
        /// <remarks>
        /// This was necessary because editors that don't have focus do not push their contents to the data source.
        /// </remarks>
        /// <param name="e">The element whose binding will be updated.</param>
        /// <returns>An update indicator value.</returns>
        public static bool UpdateBindingSource(this FrameworkElement e)
        {
            FrameworkElement child;
            DependencyProperty dp;
            // Only the first binding found is pushed to its source. The rules are those of
            // GetBindingExpression.
            var b = Util.GetBindingExpression(e, out child, out dp);
            if (b != null)
            {
                b.UpdateSource();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gets value from a binding expression, if it exists.
        /// </summary>
        /// <param name="e">The given element.</param>
        /// <returns>Any value from binding, if available, or null.</returns>
        public static object GetValueFromBindings(this FrameworkElement e)
        {
            FrameworkElement child;
            DependencyProperty dp;
            var b = Util.GetBindingExpression(e, out child, out dp);
            if (b == null) return null;
            // Reads the current target value of the bound property, not the source value.
            return child.GetValue(dp);
        }
        /// <summary>
        /// Cancels all binding expressions in the visual tree for a given element.
        /// </summary>
        /// <param name="e">The given element.</param>
        public static void CancelBindings(this FrameworkElement e)
        {
            foreach (FrameworkElement c in Util.GetChildrenOfType<FrameworkElement>(e))
            {
                foreach (var p in Util.GetDependencyProperties(c.GetType()))
                {
                    if (c.GetBindingExpression(p) != null)
                    {
                        // ClearValue removes the binding, so edits are not written back and the
                        // property returns to its default or style value.
                        c.ClearValue(p);
                    }
                }
            }
        }

        /// <summary>
        /// Positions a popup window.
        /// </summary>
        /// <param name="popup">The popup object.</param>
        /// <param name="owner">The owner frameworkelement.</param>
        public static void PositionPopup(Popup popup, FrameworkElement owner)
        {
            // get root visual in case the grid it contained inside other container control
            var root = Util.GetRootVisual(owner);
            // Owner's top-left corner in root coordinates. The popup is placed just below the
            // owner by default.
            var gt = ((UIElement)owner).TransformToVisual(root);
            Point pt = gt.Transform(new Point(0, 0));
            Point ptPopup = pt;
            ptPopup.Y += owner.ActualHeight;
            var child = popup.Child as FrameworkElement;
            if (child != null)
            {
                if (child.ActualHeight > 0)
                {
                    double childHeight = child.ActualHeight;
                    double newY = pt.Y - childHeight - 1;
                    // Flips the popup above the owner only if it overflows the bottom and fits
                    // above. For example, with owner Y 300, height 20, root height 400 and child
                    // height 150: 320+150 > 400, so Y becomes 300-150-1 = 149.
                    if (ptPopup.Y + childHeight > root.RenderSize.Height && newY >= 0)
                    {
                        ptPopup.Y = newY;
                    }
                }
                // A child that has not been measured yet (size 0) is not adjusted.
                if (child.ActualWidth > 0)
                {
                    double childWidth = child.ActualWidth;
                    if (ptPopup.X + childWidth > root.RenderSize.Width)
                    {
                        // Shifts left so the right edge stays inside the root, clamped at 0. For
                        // example, with root width 500, child width 200 and X 400, X becomes 299.
                        double newX = root.RenderSize.Width - childWidth - 1;
                        ptPopup.X = Math.Max(0, newX);
                    }
                }
            }
            // position control (the offsets are in root coordinates)
            popup.PlacementTarget = root;
            popup.Placement = PlacementMode.Relative;
            popup.HorizontalOffset = ptPopup.X;
            popup.VerticalOffset = ptPopup.Y;
        }

        /// <summary>
        /// Given an XmlLanguage object (from e.g. DependencyObject.Language) returns
        /// the equivalent CultureInfo.
        /// </summary>
        /// <param name="lang">XML language object.</param>
        /// <returns>The equivalent CultureInfo object.</returns>
        public static CultureInfo GetEquivalentCulture(XmlLanguage lang)
        {
            CultureInfo xmlCulture = CultureInfo.CurrentCulture;
            if (lang != null)
            {
                try
                {
                    // An unknown or invalid tag falls back to the current culture.
                    xmlCulture = new CultureInfo(lang.IetfLanguageTag);
                }
                catch { }
            }
            return xmlCulture;
        }
        /// <summary>
        /// Sets the focus to a control.
        /// </summary>
        /// <param name="ctl">The control receiving focus.</param>
        /// <returns>Focus indicator.</returns>
        public static bool SetFocus(this Control ctl)
        {
            return ctl.Focus();
        }
    }
}
