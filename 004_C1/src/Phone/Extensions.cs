using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
  /// <summary>
  /// Static helpers for the grid controls: visual-tree walking, clipping, scrolling, hit testing,
  /// bindings and reflection by path.
  /// </summary>
  public static class Extensions
  {
    /// <summary>
    /// Runs the action once Application.Current.RootVisual exists. Until then it reposts itself to
    /// the dispatcher, so it may run on a later dispatcher pass than the call.
    /// </summary>
    internal static void OnRootVisualSetted(Action a)
    {
      // The delegate is declared before it is assigned so the lambda can re-queue itself by name.
      Action tryRoot = null;
      tryRoot = () =>
        {
          if (Application.Current.RootVisual() != null)
          {
            a();
          }
          else
          {
            // wait until root visual has been setted
            new Grid().Dispatcher.BeginInvoke(tryRoot);
          }
        };
      tryRoot();
    }

    #region FindParent/GetAllParents/RemoveFromParent

    /// <summary>
    /// Returns the nearest visual ancestor of type T. The element itself is never tested.
    /// </summary>
    public static T FindParent<T>(this FrameworkElement elem) where T : FrameworkElement
    {
      if (elem == null) return default(T);
      FrameworkElement currentElem = elem;
      while (VisualTreeHelper.GetParent(currentElem) is FrameworkElement)
      {
        currentElem = VisualTreeHelper.GetParent(currentElem) as FrameworkElement;
        if (currentElem is T)
        {
          return currentElem as T;
        }
      }
      return default(T);
    }


    public static IList<FrameworkElement> GetAllParents(this FrameworkElement elem)
    {
      List<FrameworkElement> result = new List<FrameworkElement>();
      if (elem == null) return result;
      FrameworkElement currentElem = elem;
      while (VisualTreeHelper.GetParent(currentElem) is FrameworkElement)
      {
        currentElem = VisualTreeHelper.GetParent(currentElem) as FrameworkElement;
        result.Add(currentElem);
      }
      return result;
    }

    /// <summary>
    /// Lazy walk up the visual tree. It stops at the first parent that is not a FrameworkElement.
    /// </summary>
    internal static IEnumerable<FrameworkElement> GetParents(this FrameworkElement elem, bool includeSelf = true)
    {
      if (elem == null)
      {
        yield break;
      }
      if (includeSelf)
      {
        yield return elem;
      }
      FrameworkElement current = elem;
      while ((current = VisualTreeHelper.GetParent(current) as FrameworkElement) != null)
      {
        yield return current;
      }
    }

    internal static IEnumerable<T> GetAllChildren<T>(this FrameworkElement elem) where T : FrameworkElement
    {
      if (elem == null)
      {
        yield return default(T);
      }
      if (elem is T)
      {
        yield return elem as T;
      }
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(elem); i++)
      {
        var childElment = VisualTreeHelper.GetChild(elem, i) as FrameworkElement;
        if (childElment != null)
        {
          foreach (var child in GetAllChildren<T>(childElment))
          {
            yield return child;
          }
        }
      }
    }


    /// <summary>
    /// Searches the element and then its ancestors. The nearest group with the given name wins, and
    /// null means none was found.
    /// </summary>
    public static VisualStateGroup GetVisualStateGroup(this FrameworkElement root, string groupName)
    {
      var parents = GetParents(root, true);
      foreach (var element in parents)
      {
        var states = VisualStateManager.GetVisualStateGroups(element);
        foreach (var s in states)
        {
          var visualState = s as VisualStateGroup;
          if (visualState != null && visualState.Name == groupName)
          {
            return visualState;
          }

        }
      }
      return null;
    }

    /// <summary>
    /// Collects the element and its ancestors. At a visual root whose logical parent is an open
    /// Popup, it continues from the popup's parent. A closed popup ends the chain.
    /// </summary>
    internal static List<FrameworkElement> GetParentsPopup(this FrameworkElement current)
    {
      List<FrameworkElement> result = new List<FrameworkElement>();
      while (current != null)
      {
        result.Add(current);
        var parent = VisualTreeHelper.GetParent(current) as FrameworkElement;
        if (parent != null)
        {
          current = parent;
        }
        else
        {
          var popup = current.Parent as Popup;
          if (popup == null || !popup.IsOpen)
          {
            break;
          }
          current = (FrameworkElement)popup.Parent;
        }
      }
      return result;
    }


    /// <summary>
    /// Follows logical Parent links, not visual ones, and returns the topmost FrameworkElement
    /// reached.
    /// </summary>
    internal static FrameworkElement GetRoot(this FrameworkElement elem)
    {
      FrameworkElement result = elem;
      while (result.Parent is FrameworkElement)
      {
        result = (FrameworkElement)result.Parent;
      }
      return result;
    }

    /// <summary>
    /// Detaches the element by clearing the slot that holds it, which depends on the parent's type.
    /// For a Border parent, the child is swapped for an empty Border instead of null.
    /// </summary>
    internal static void RemoveFromParent(this FrameworkElement elem)
    {
      if (elem == null) return;
      var parent = VisualTreeHelper.GetParent(elem);
      if (parent == null) return;

      if (parent is Panel)
      {
        (parent as Panel).Children.Remove(elem);
      }
      else if (parent is ContentControl)
      {
        (parent as ContentControl).Content = null;
      }
      else if (parent is ContentPresenter)
      {
        (parent as ContentPresenter).Content = null;
      }
      else if (parent is ItemsControl)
      {
        (parent as ItemsControl).Items.Remove(elem);
      }
      else if (parent is Border)
      {
        (parent as Border).Child = new Border();
      }
      else if (parent is Popup)
      {
        (parent as Popup).Child = null;
      }
      else
      {
        throw new ArgumentException("Cannot remove an element from a " + elem.Parent.GetType().Name);
      }
    }

    /// <summary>
    /// Breadth-first search, so the shallowest matching element is returned, and the root itself is
    /// checked first.
    /// </summary>
    internal static FrameworkElement FindChild(this FrameworkElement root, Predicate<FrameworkElement> pred)
    {
      var q = new Queue<DependencyObject>();
      q.Enqueue(root);
      while (q.Count > 0)
      {
        var d = q.Dequeue();
        if (d is FrameworkElement && pred(d as FrameworkElement))
        {
          return d as FrameworkElement;
        }
        else if (d != null)
        {
          for (var i = 0; i < VisualTreeHelper.GetChildrenCount(d); i++)
          {
            q.Enqueue(VisualTreeHelper.GetChild(d, i));
          }
        }
      }

      return null;
    }


    /// <summary>
    /// Intersects the root bounds with each ancestor's Clip, layout clip and, if the predicate
    /// allows, its RenderSize. The result is in the coordinates of the element at location.
    /// </summary>
    internal static Rect GetAccumulatedClip(this FrameworkElement element, Point location, Predicate<FrameworkElement> clipParentRenderSize = null)
    {
      Rect accumClip;
      // The starting clip is the whole root visual, so a clip can only shrink from there.
      var root = PlatformIndependent.C1GetRootVisual(element);
      accumClip = new Rect(0, 0, root.ActualWidth, root.ActualHeight);

      // Intersects one rectangle, given in a parent's own coordinates, into accumClip. Example:
      // accumClip (0,0,480,800), clip (0,0,100,50) and local (10,20) give (10,20,100,50).
      Action<Rect, Point> clipNewRect = (clip, local) =>
      {
        clip.X = clip.X + local.X;
        clip.Y = clip.Y + local.Y;

        var newRight = Math.Min(accumClip.Right, clip.Right);
        var newBottom = Math.Min(accumClip.Bottom, clip.Bottom);
        accumClip.X = Math.Max(accumClip.X, clip.X);
        accumClip.Y = Math.Max(accumClip.Y, clip.Y);
        // Width and height are clamped at 0, so rectangles that do not overlap give an empty clip
        // instead of a negative size.
        accumClip.Width = Math.Max(newRight - accumClip.X, 0.0);
        accumClip.Height = Math.Max(newBottom - accumClip.Y, 0.0);
      };

      // Includes the element itself and steps through open popups, so a popup's content is clipped
      // by the tree that hosts the popup.
      var parentsPopup = GetParentsPopup(element);
      foreach (var parent in parentsPopup)
      {
        // Offsets are measured against the last collected ancestor, which is the same frame as
        // accumClip.
        Point local = parent.C1TransformToVisual(parentsPopup.Last()).Transform(new Point(0, 0));
        if (parent.Clip != null)
        {
          clipNewRect(parent.Clip.Bounds, local);
        }

        var layoutC = LayoutInformation.GetLayoutClip(parent);
        if (layoutC != null)
        {
          clipNewRect(layoutC.Bounds, local);
        }
        // A null predicate means every parent's RenderSize is applied.
        if ((clipParentRenderSize == null) || clipParentRenderSize(parent))
        {
          clipNewRect(new Rect(0, 0, parent.RenderSize.Width, parent.RenderSize.Height), local);
        }
      }

      {
        Rect result = new Rect();
        // This moves the clip into element-local coordinates. Width and Height reduce to
        // accumClip.Width and Height, because result.X equals accumClip.X - location.X.
        result.X = accumClip.X - location.X;
        result.Y = accumClip.Y - location.Y;
        result.Width = accumClip.Width + accumClip.X - location.X - result.X;
        result.Height = accumClip.Height + accumClip.Y - location.Y - result.Y;
        return result;
      }
    }

    /// <summary>
    /// Works out the element's offset from the root visual first. If TransformToVisual throws
    /// ArgumentException, it returns an empty Rect.
    /// </summary>
    internal static Rect GetAccumulatedClip(this FrameworkElement element, Predicate<FrameworkElement> clipParentRenderSize = null)
    {
      Point location = new Point();
      try
      {
        location = element.C1TransformToVisual(PlatformIndependent.C1GetRootVisual(element)).Transform(new Point(0, 0));
      }
      catch (ArgumentException)
      {
        return new Rect();
      }
      return element.GetAccumulatedClip(location, clipParentRenderSize);
    }

    internal static Size ActualSize(this FrameworkElement element)
    {
      return new Size(element.ActualWidth, element.ActualHeight);
    }
    #endregion

    /// <summary>
    /// Copies each Setter's value onto the element as a local value. Each element gets its own
    /// DoubleCollection copy instead of the style's instance.
    /// </summary>
    internal static void ApplyStyle(this FrameworkElement element, Style style)
    {
      foreach (var s in style.Setters.OfType<Setter>())
      {
        object value = s.Value;
        // clone DoubleCollection values
        if (s.Value is DoubleCollection)
        {
          DoubleCollection dc = new DoubleCollection();
          foreach (Double d in (s.Value as DoubleCollection))
          {
            dc.Add(d);
          }
          value = dc;
        }
        element.SetValue(s.Property, value);
      }
    }

    internal static Binding From<T>(this Binding binding, T source, Expression<Func<T, object>> expr)
    {
      binding.Source = source;
      binding.Path = new PropertyPath(GetPropertyPath<T>(expr)); 
      return binding;
    }

    internal static Binding From<T>(this Binding binding, T source, Expression<Func<T, object>> expr, IValueConverter converter)
    {
      binding.Converter = converter;
      return binding.From(source, expr);
    }

    internal static Binding From<T>(this Binding binding, Expression<Func<T, object>> expr) 
    {
      binding.Path = new PropertyPath(GetPropertyPath<T>(expr));
      return binding;
    }

    public static void SetBinding<T>(this FrameworkElement target, DependencyProperty dp, T source, Expression<Func<T, object>> expr)
    {
      SetBinding(target, dp, source, GetPropertyPath<T>(expr), null);
    }

    public static void SetBinding<T>(this FrameworkElement target, DependencyProperty dp, T source,  Expression<Func<T, object>> expr, IValueConverter converter)
    {
      SetBinding(target, dp, source, GetPropertyPath<T>(expr), converter);
    }

    [Obsolete("Use generic overload instead in order to check sourceProperty existence at compilation time.", true)]
    public static void SetBinding(this FrameworkElement target, DependencyProperty dp, object source, string sourcePropertyName)
    {
      SetBinding(target, dp, source, sourcePropertyName, null);
    }

    static object _bindingMarker = new object();

    /// <summary>
    /// Binds only if the property has no local value, or if it already holds a binding made here.
    /// Those bindings carry _bindingMarker as ConverterParameter, so values and bindings set
    /// elsewhere are never overwritten.
    /// </summary>
    internal static void SetBinding(this FrameworkElement target, DependencyProperty dp, object source, string sourcePropertyName, IValueConverter converter)
    {
      var existingValue = target.ReadLocalValue(dp);
      var existingBinding = existingValue as BindingExpression;
      if (ReferenceEquals(existingValue, DependencyProperty.UnsetValue) ||
          (existingBinding != null && ReferenceEquals(existingBinding.ParentBinding.ConverterParameter, _bindingMarker)))
      {
        target.SetBinding(dp, new Binding(sourcePropertyName)
        {
          Source = source,
          Converter = converter,
          ConverterParameter = _bindingMarker
        });

        // remove setted value if value defined in the style of element
        if (target.Style != null && target.Style.Contains(dp))
        {
          target.ClearValue(dp);
        }
      }
    }

    /// <summary>
    /// Recursive over the whole subtree, so the cost grows with the number of descendants.
    /// </summary>
    internal static void InvalidateVisualTree(this FrameworkElement target)
    {
      target.InvalidateMeasure();
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(target); i++)
      {
        var fe = VisualTreeHelper.GetChild(target, i) as FrameworkElement;
        if (fe != null)
        {
          InvalidateVisualTree(fe);
        }
      }
    }

    /// <summary>
    /// Invalidates measure from 'from' upward, including target. If target is not an ancestor,
    /// every ancestor is invalidated.
    /// </summary>
    internal static void InvalidateVisualTree(this FrameworkElement target, FrameworkElement from)
    {
      foreach (var element in from.GetParents())
      {
        element.InvalidateMeasure();
        if (element == target)
        {
          break;
        }
      }
    }

    internal static void InvalidateVisualTreeArrange(this FrameworkElement target)
    {
      target.InvalidateArrange();
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(target); i++)
      {
        var fe = VisualTreeHelper.GetChild(target, i) as FrameworkElement;
        if (fe != null)
        {
          InvalidateVisualTreeArrange(fe);
        }
      }
    }

    internal static bool Contains(this Style style, DependencyProperty dependencyProperty)
    {
      foreach (var setter in style.Setters.OfType<Setter>())
      {
        if (setter.Property == dependencyProperty)
        {
          return true;
        }
      }
      return false;
    }

    internal static void ScrollIntoView(this ScrollViewer sv, FrameworkElement elem)
    {
      // The element's origin, plus the current offsets, is turned into content coordinates for the
      // rect handed to ScrollIntoView.
      var ePoint = elem.C1TransformToVisual(sv).Transform(new Point(sv.HorizontalOffset, sv.VerticalOffset));
      Rect r = new Rect(ePoint, new Point(ePoint.X + elem.ActualWidth, ePoint.Y + elem.ActualHeight));
      sv.ScrollIntoView(r);
    }

    /// <summary>
    /// Scrolls as little as needed. If r's left or top edge lies before the offset, that edge is
    /// aligned. Otherwise, if r runs past the viewport, its right or bottom edge is aligned.
    /// Example: offset 0, viewport 400, r.Right 500 gives offset 100.
    /// </summary>
    internal static void ScrollIntoView(this ScrollViewer sv, Rect r)
    {
      if (sv.HorizontalOffset > r.Left)
      {
        sv.ScrollToHorizontalOffset(r.Left);
      }
      else if (sv.HorizontalOffset < r.Right - sv.ViewportWidth)
      {
        sv.ScrollToHorizontalOffset(r.Right - sv.ViewportWidth);
      }

      if (sv.VerticalOffset > r.Top)
      {
        sv.ScrollToVerticalOffset(r.Top);
      }
      else if (sv.VerticalOffset < r.Bottom - sv.ViewportHeight)
      {
        sv.ScrollToVerticalOffset(r.Bottom - sv.ViewportHeight);
      }
    }

    /// <summary>
    /// True only when r fits inside the viewport on both axes, with the offsets shifted by the left
    /// and top padding.
    /// </summary>
    internal static bool IsVisible(this ScrollViewer sv, Rect r)
    {
      return sv.HorizontalOffset <= r.Left + sv.Padding.Left &&
          sv.HorizontalOffset >= r.Right - sv.ViewportWidth + sv.Padding.Left &&
          sv.VerticalOffset <= r.Top + sv.Padding.Top &&
          sv.VerticalOffset >= r.Bottom - sv.ViewportHeight + sv.Padding.Top;
    }

    #region copy/opposite/bool

    internal static Run Copy(this Run run)
    {
      Run c = new Run();
      c.FontFamily = run.FontFamily;
      c.FontSize = run.FontSize;
      c.FontStretch = run.FontStretch;
      c.FontStyle = run.FontStyle;
      c.FontWeight = run.FontWeight;
      c.Foreground = run.Foreground;
      c.Language = run.Language;
      c.Text = run.Text;
      c.TextDecorations = run.TextDecorations;
      return c;
    }

    internal static System.Windows.Controls.Orientation Opposite(this System.Windows.Controls.Orientation value)
    {
      return value == System.Windows.Controls.Orientation.Horizontal ? System.Windows.Controls.Orientation.Vertical : System.Windows.Controls.Orientation.Horizontal;
    }

    internal static Visibility ToVisibility(this bool b)
    {
      return b ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Hidden states other than Visible map to false.
    /// </summary>
    internal static bool ToBool(this Visibility v)
    {
      return v == Visibility.Visible ? true : false;
    }
    #endregion

    #region Reflection

    internal static T GetPropertyValue<T>(this object target, string path)
    {
      if (target == null) return default(T);
      if (string.IsNullOrEmpty(path))
      {
        return target is T ? (T)target : default(T);
      }
      var value = target.GetPropertyValue(path);
      if (value == null) return default(T);
      return (T)value;
    }

    /// <summary>
    /// Resolves a path such as "Items[2].Name". It splits at the first '.', so "Items[2]" is
    /// resolved first and then "Name" is read on that result.
    /// </summary>
    internal static object GetPropertyValue(this object target, string path)
    {
      if (target == null) return null;
      if (string.IsNullOrEmpty(path))
      {
        return target;
      }

      if (path.Contains("."))
      {
        var newTarget = target.GetPropertyValue(path.Substring(0, path.IndexOf('.')));
        return newTarget.GetPropertyValue(path.Substring(path.IndexOf('.') + 1));
      }
      else
      {
        // For "Items[2]", it reads Items and then recurses with "[2]". With an empty root name,
        // the int "Item" indexer is used. An index that is not an integer goes to the string
        // indexer.
        if (path.Contains("["))
        {
          var rootName = path.Substring(0, path.IndexOf('['));
          var indexInString = path.Substring(path.IndexOf('[') + 1, path.IndexOf(']') - path.IndexOf('[') - 1);
          PropertyInfo info = null;
          int index = -1;
          if (int.TryParse(indexInString, out index))
          {
            if (string.IsNullOrEmpty(rootName))
            {
              info = target.GetType().GetProperty("Item", null, new Type[] { typeof(int) });
              return info.GetValue(target, new object[] { index });
            }
            var rootObject = target.GetPropertyValue(rootName);
            return rootObject.GetPropertyValue(path.Substring(path.IndexOf('['), path.IndexOf(']') - path.IndexOf('[') + 1));
          }
          else
          {
            if (string.IsNullOrEmpty(rootName))
            {
              info = target.GetType().GetProperty("Item", null, new Type[] { typeof(string) });
              return info.GetValue(target, new object[] { indexInString });
            }
            var rootObject = target.GetPropertyValue(rootName);
            return rootObject.GetPropertyValue(path.Substring(path.IndexOf('['), path.IndexOf(']') - path.IndexOf('[') + 1));
          }
        }
        else
        {
          Type type = target.GetType();
          PropertyInfo info = type.GetProperty(path);
          // An unknown simple property name gives null instead of throwing.
          if (info == null) return null;
          return info.GetValue(target, null);
        }
      }
    }

    /// <summary>
    /// Mirrors the path rules of GetPropertyValue. Every segment before the last is read, and only
    /// the final segment is written.
    /// </summary>
    internal static void SetPropertyValue<T>(this object target, string path, T value, IValueConverter converter, object converterParameter, CultureInfo culture)
    {
      // A null target or empty path is ignored silently.
      if (target == null || string.IsNullOrEmpty(path)) return;
      if (path.Contains("."))
      {
        var newTarget = target.GetPropertyValue(path.Substring(0, path.IndexOf('.')));
        newTarget.SetPropertyValue(path.Substring(path.IndexOf('.') + 1), value, converter, converterParameter, culture);
      }
      else
      {
        if (path.Contains("["))
        {
          var rootName = path.Substring(0, path.IndexOf('['));
          var indexInString = path.Substring(path.IndexOf('[') + 1, path.IndexOf(']') - path.IndexOf('[') - 1);
          PropertyInfo info = null;
          int index = -1;
          if (int.TryParse(indexInString, out index))
          {
            if (string.IsNullOrEmpty(rootName))
            {
              info = target.GetType().GetProperty("Item", null, new Type[] { typeof(int) });
              info.SetValue(target, value, new object[] {index}, converter, converterParameter, culture);
            }
            else
            {
              var rootObject = target.GetPropertyValue(rootName);
              rootObject.SetPropertyValue(path.Substring(path.IndexOf('['), path.IndexOf(']') - path.IndexOf('[') + 1), value, converter, converterParameter, culture);
            }
          }
          else
          {
            if (string.IsNullOrEmpty(rootName))
            {
              info = target.GetType().GetProperty("Item", null, new Type[] { typeof(string) });
              info.SetValue(target, value, new object[] { indexInString }, converter, converterParameter, culture);
            }
            else
            {
              var rootObject = target.GetPropertyValue(rootName);
              rootObject.SetPropertyValue(path.Substring(path.IndexOf('['), path.IndexOf(']') - path.IndexOf('[') + 1), value, converter, converterParameter, culture);
            }
          }
        }
        else
        {
          Type type = target.GetType();
          PropertyInfo info = type.GetProperty(path);
          info.SetValue(target, value, null, converter, converterParameter, culture);
        }
      }
    }

    /// <summary>
    /// The converter runs only when the value's runtime type differs from the property type. A
    /// value of the exact type is stored unchanged.
    /// </summary>
    internal static void SetValue(this PropertyInfo propertyInfo, object target, object value, object[] index, IValueConverter converter, object converterParameter, CultureInfo culture)
    {
      if (converter != null && value != null && propertyInfo.PropertyType != value.GetType())
      {
        value = converter.Convert(value, propertyInfo.PropertyType, converterParameter, culture);
      }
      propertyInfo.SetValue(target, value, index);
    }

    #endregion

    #region New, IsNullableType, IsNumeric, GetEnumValues

    /// <summary>
    /// Requires a public parameterless constructor. Otherwise it throws InvalidOperationException
    /// naming the type.
    /// </summary>
    public static T New<T>(this Type type)
    {
      var ctor = type.GetConstructor(new Type[] { });

      //there are reports about that you should have a default parameterless ctor                
      if (ctor == null)
        throw new InvalidOperationException(string.Format("Cannot find a default constructor for type {0}", type.FullName));

      return (T)ctor.Invoke(new object[] { });
    }

    public static T New<T>(this Type type, Action<T> initializers)
    {
      T obj = type.New<T>();

      if (initializers != null)
        initializers(obj);

      return obj;
    }

    /// <summary>
    /// Whether the char is the first of a surrogate pair.
    /// </summary>
    public static bool IsHighSurrogate(this char c)
    {
      return char.IsHighSurrogate(c);
    }

    /// <summary>
    /// Whether the char is the second of a surrogate pair.
    /// </summary>
    public static bool IsLowSurrogate(this char c)
    {
      return char.IsLowSurrogate(c);
    }

    /// <summary>
    /// Example: int? gives int. A non-nullable type is returned as is.
    /// </summary>
    public static Type GetNonNullableType(this Type type)
    {
      return IsNullableType(type) ? type.GetGenericArguments()[0] : type;
    }

    public static bool IsNullableType(this Type type)
    {
      return
        type != null &&
        type.IsGenericType &&
        type.GetGenericTypeDefinition() == typeof(Nullable<>);
    }

    public static bool IsNumeric(this Type type)
    {
      return type == typeof(double) ||
             type == typeof(float) ||
             type == typeof(int) ||
             type == typeof(uint) ||
             type == typeof(Int64) ||
             type == typeof(UInt64) ||
             type == typeof(Int16) ||
             type == typeof(UInt16) ||
             type == typeof(sbyte) ||
             type == typeof(byte) ||
             type == typeof(decimal);
    }

    public static bool IsNumericIntegral(this Type type)
    {
      return type == typeof(int) ||
             type == typeof(uint) ||
             type == typeof(Int64) ||
             type == typeof(UInt64) ||
             type == typeof(Int16) ||
             type == typeof(UInt16) ||
             type == typeof(sbyte) ||
             type == typeof(byte);
    }

    public static bool IsNumericIntegralSigned(this Type type)
    {
      return type == typeof(int) ||
             type == typeof(Int64) ||
             type == typeof(Int16) ||
             type == typeof(sbyte);
    }

    public static bool IsNumericIntegralUnsigned(this Type type)
    {
      return type == typeof(uint) ||
             type == typeof(UInt64) ||
             type == typeof(UInt16) ||
             type == typeof(byte);
    }

    public static bool IsNumericNonIntegral(this Type type)
    {
      return type == typeof(double) ||
             type == typeof(float) ||
             type == typeof(decimal);
    }

    /// <summary>
    /// Public static fields only. IsSpecialName skips the enum's backing value field. Names that
    /// alias the same value are added once, in declaration order.
    /// </summary>
    public static IList<T> GetEnumValues<T>(this Type enumType)
    {
      if (enumType == null)
        throw new ArgumentNullException("enumType");

      if (!enumType.IsEnum)
        throw new InvalidOperationException(string.Format("{0} should be a an EnumType", enumType.Name));

      var result = new List<T>();
      foreach (var field in enumType.GetFields())
      {
        if (!field.IsSpecialName)
        {
          var obj = (T)field.GetValue(enumType);
          if (!result.Contains(obj))
          {
            result.Add(obj);
          }
        }
      }
      return result;
    }
    #endregion

    /// <summary>
    /// generate absolute uri from string uri
    /// </summary>
    /// <param name="uriString">relative uri or absolute uri</param>
    /// <returns></returns>
    public static Uri GetAbsoluteUri(string uriString)
    {
      if (!uriString.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
      {
        if (uriString.StartsWith("/"))
        {
          uriString = uriString.Substring(1);
        }
        // the application's own folder, as the plug-in resolved an empty URI to its package
        Uri appURI = new Uri(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + "/");
        string baseString = appURI.AbsoluteUri.Split(new[] { '#' })[0];
        int pos = baseString.LastIndexOf('/');
        uriString = baseString.Substring(0, pos + 1) + uriString;
      }

      return new Uri(uriString, UriKind.Absolute);
    }

    /// <summary>
    /// TwoWay, so edits to either side flow back to the other.
    /// </summary>
    static internal void Bind(FrameworkElement source, DependencyProperty sourceDProperty, FrameworkElement target, string targetPropertyPath)
    {
      source.SetBinding(sourceDProperty, new Binding(targetPropertyPath) { Mode = BindingMode.TwoWay, Source = target });
    }

    internal static IEnumerable<UIElement> HitTestProjectionWorkaround(this UIElement element, Point intersectingPoint)
    {
      return element.HitTest(intersectingPoint);
    }

    /// <summary>
    /// Climbs visual parents. When there are none left, it jumps across a hosting Popup through the
    /// logical parent, and it stops at the first element not hosted in a popup.
    /// </summary>
    internal static UIElement GetTopMostParent(this UIElement element)
    {
      DependencyObject current = element;
      while (true)
      {
        var parent = VisualTreeHelper.GetParent(current);
        if (parent is UIElement)
        {
          current = (UIElement)parent;
        }
        else if (parent != null)
        {
          current = parent;
        }
        else
        {
          var fe = current as FrameworkElement;
          if (fe == null || !(fe.Parent is Popup))
          {
            break;
          }
          current = fe.Parent;
        }
      }
      return current as UIElement;
    }

    /// <summary>
    /// Hit-test failures are reported as an empty list, never as an exception.
    /// </summary>
    internal static IEnumerable<UIElement> HitTest(this UIElement element, Point intersectingPoint)
    {
      try
      {
        return VisualTreeHelperExtensions.FindElementsInHostCoordinates(intersectingPoint, element);
      }
      catch (Exception)
      {
        return new List<UIElement>();
      }
    }
    internal static IEnumerable<UIElement> HitTest(this UIElement element, Rect intersectingRect)
    {      
      try
      {
        return VisualTreeHelperExtensions.FindElementsInHostCoordinates(intersectingRect, element);
      }
      catch (Exception)
      {
        return new List<UIElement>();
      }
    }

    /// <summary>
    /// If the transform cannot be computed, the identity is returned, so callers get untranslated
    /// coordinates instead of an exception.
    /// </summary>
    public static GeneralTransform C1TransformToVisual(this UIElement element, UIElement visual)
    {
      try
      {
        return element.TransformToVisual(visual);
      }
      catch
      {
        return new MatrixTransform() { Matrix = Matrix.Identity };
      }
    }

    internal static void WriteFocusedElement()
    {
      var element = PlatformIndependent.GetKeyboardFocusedElement();
      var elementName = (string)element.GetValue(FrameworkElement.NameProperty);
      var name = (string.IsNullOrEmpty(elementName)) ? "no-name" : elementName;
      if (element != null) 
      {
        var res = string.Format("{0} ({1})", name, element.GetType().Name);
      }
    }

    /// <summary>
    /// Gets the kind of device that raised an input event.
    /// </summary>
    public static C1PointerDeviceType GetPointerType(this RoutedEventArgs e)
    {
      return C1InputEventArgs.GetPointerType(e);
    }

    internal static bool TryCaptureMouse(this UIElement element)
    {
      return element.CaptureMouse();
    }

    internal static IEnumerable<FrameworkElement> GetVisualChildren(this FrameworkElement node)
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
      {
        var item = VisualTreeHelper.GetChild(node, i) as FrameworkElement;
        yield return item;
      }
    }

    internal static IEnumerable<FrameworkElement> GetLogicalDescendents(this FrameworkElement node)
    {
      for (int i = 0; i < VisualTreeHelper.GetChildrenCount(node); i++)
      {
        var item = VisualTreeHelper.GetChild(node, i) as FrameworkElement;
        yield return item;
        foreach (var logicalChild in item.GetLogicalDescendents())
        {
          yield return logicalChild;
        }
      }
    }

    /// <summary>
    /// A realized container's visual parent is the items host panel. With no container, the first
    /// child of the first ItemsPresenter found under the template root is used. Returns null if
    /// neither is found.
    /// </summary>
    internal static Panel GetItemsHost(this ItemsControl control)
    {
      if (control == null)
        throw new ArgumentNullException("control");
      var container = control.ItemContainerGenerator.ContainerFromIndex(0);
      if (container != null)
      {
        // if there is a materialized container then its _must_ be a child of the 
        // ItemsHost panel.
        return VisualTreeHelper.GetParent(container) as Panel;
      }
      else
      {
        var borderDirect = control.GetVisualChildren().FirstOrDefault();
        if (borderDirect != null)
        {
          var itemsPresenter = borderDirect.GetLogicalDescendents().OfType<ItemsPresenter>().FirstOrDefault();
          if (itemsPresenter != null && VisualTreeHelper.GetChildrenCount(itemsPresenter) > 0)
          {
            return VisualTreeHelper.GetChild(itemsPresenter, 0) as Panel;
          }
        }
        return null;
      }
    }

    public static double Distance(this Point p1, Point p2)
    {
      return (Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2)));
    }

    /// <summary>
    /// Returns true at the first value found in the list. An empty values array gives false.
    /// </summary>
    public static bool ContainsAny<T>(this List<T> list, params T[] values)
    {
      var res = false;
      foreach (var v in values)
      {
        res = list.Contains(v);
        if (res) break;
      }
      return res;
    }

    /// <summary>
    /// Turns a lambda such as x =&gt; x.A.B into "A.B". It walks from the outer member inward to
    /// the parameter, then reverses the names.
    /// </summary>
    internal static string GetPropertyPath<T>(Expression<Func<T, object>> expression)
    {
      IList<string> pList = new List<string>();
      var body = expression.Body;      
      while (body.NodeType != ExpressionType.Parameter)
      {
        switch (body.NodeType)
        {
          // A Convert node appears when a value-type member is boxed to object. Its operand is the
          // real member access.
          case ExpressionType.Convert:
          case ExpressionType.ConvertChecked:
          case ExpressionType.MemberAccess:
            var me = body.NodeType == ExpressionType.MemberAccess ? (MemberExpression)body : (MemberExpression)((UnaryExpression)body).Operand;
            if (me.Member.MemberType != MemberTypes.Property && me.Member.MemberType != MemberTypes.Field)
            {
              throw new InvalidOperationException("The member '" + me.Member.Name + "' is a " + me.Member.MemberType + " but a Property or Field is expected.");
            }
            pList.Add(me.Member.Name);
            body = me.Expression;
            break;
          case ExpressionType.Call:
            var mce = (MethodCallExpression)body;
            throw new InvalidOperationException("The member '" + mce.Method.Name + "' is a method call but a Property or Field was expected.");
          default:
            throw new InvalidOperationException("The expression NodeType '" + body.NodeType + "' is not supported, expected MemberAccess, Convert, or Call.");
        }

      }
      return string.Join(".", pList.Reverse().ToArray());
    }

    /// <summary>
    /// The visual parent is preferred. The logical Parent is used only when there is no visual
    /// parent.
    /// </summary>
    internal static DependencyObject GetVisualOrLogicalParent(this DependencyObject obj)
    {
      var parent = VisualTreeHelper.GetParent(obj);
      if (parent != null) return parent;

      var feParent = obj as FrameworkElement;
      if (feParent == null) return null;

      return feParent.Parent;
    }

    /// <summary>
    /// Also true when both are the same object. The walk uses the visual parent and falls back to
    /// the logical parent.
    /// </summary>
    internal static bool IsVisualOrLogicalParentOf(this DependencyObject parent, DependencyObject descendant)
    {
      while (descendant != null)
      {
        if (descendant == parent) return true;
        descendant = descendant.GetVisualOrLogicalParent();
      }
      return false;
    }
  }
}
