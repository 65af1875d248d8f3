/*
 * Extension helpers that build, look up and adapt PropertyDescriptors. They reflect a type's
 * readable, non-indexed properties and its non-private fields into ClrMember descriptors, walking
 * from the type to its bases with the first name found winning. They wrap descriptors for type
 * conversion or read-only access, build comparers that order items by a descriptor's value, and
 * turn a descriptor into a LambdaExpression. A static table lists the public instance properties
 * declared directly on DependencyObject, which IsPublic and PublicOnly then report as not public.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using C1.LiveLinq.Comparers;
using C1.LiveLinq.Listeners;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using SmartAssembly.Attributes;

namespace C1.LiveLinq.Metadata
{
  // ReSharper disable RedundantTypeArgumentsOfMethod

  [DoNotObfuscate, DoNotPrune]
  internal static class PropertyDescriptorExtensions
  {
    /// <summary>
    /// The table is built once and keyed by exact type, so it matches only descriptors whose
    /// ComponentType is DependencyObject itself, not a subclass.
    /// </summary>
    private static Dictionary<Type, HashSet<string>> _hiddenProperties = new[] { typeof(DependencyObject) }.ToDictionary(t => t, t => new HashSet<string>(t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(m => m.Name)));

    internal static ViewRowPropertyDescriptorCollection CreateRowProperties(this PropertyDescriptorCollection itemProperties, UpdaterProperty[] updaterProperties)
    {
      // When updaterProperties is non-null it is indexed in step with itemProperties, so it needs
      // at least as many entries.
      if(itemProperties.Count == 0)
      {
        return ViewRowPropertyDescriptorCollection.Empty;
      }
      var viewRowProperties = new ViewRowPropertyDescriptor[itemProperties.Count];
      for(int i = 0; i < itemProperties.Count; i++)
      {
        UpdaterProperty updaterProperty = null;
        if(updaterProperties != null)
        {
          updaterProperty = updaterProperties[i];
        }
        viewRowProperties[i] = new ViewRowPropertyDescriptor(itemProperties[i], updaterProperty);
      }
      return new ViewRowPropertyDescriptorCollection(viewRowProperties);
    }

    internal static PropertyDescriptor ToProperty(this LambdaExpression expression)
    {
      var path = PropertyPath.From(expression);
      // Returns null when the expression is not a property path.
      if (path == null)
        return null;
      return path.AsProperty();
    }

    internal static ClrMember CreatePropertyDescriptor(MemberInfo member, Type componentType)
    {
      var property = member as PropertyInfo;
      if(property != null)
      {
        // Write-only and indexed properties yield null, which tells the caller to skip the member.
        if(!property.CanRead || property.GetIndexParameters().Length > 0)
        {
          return null;
        }
        return new ClrProperty(property);
      }
      var field = member as FieldInfo;
      if(field != null)
      {
        return new ClrField(field);
      }
      return null;
    }

    private static string ObtainPropertyName(FieldInfo field)
    {
      string result = field.Name;
      // Returns the text between a leading '<' and its matching '>', counting nested brackets. For
      // example, "<A<B>>x" gives "A<B>". If the brackets never balance, the name falls through to
      // the prefix check below.
      if (result.Length >= 3 && result[0] == '<')
      {
        int counter = 1;
        for (int i = 1; i < result.Length; ++i)
        {
          switch(result[i])
          {
            case '>':
              if(--counter == 0)
              {
                return result.Substring(1, i - 1);
              }
              continue;
            case '<':
              ++counter;
              continue;
          }
        }
      }
      // A leading "_" or "$" is stripped, so "_count" gives "count". Any other name gives null.
      if (field.Name.StartsWith("_") || field.Name.StartsWith("$"))
      {
        return field.Name.Substring(1);
      }
      return null;
    }

    private static bool PropertyIsAllowed(PropertyInfo prop)
    {
      return true;
    }

    public static IEnumerable<ClrMember> GetClrPropertiesAndFields(Type componentType)
    {
      return GetClrPropertiesAndFields(componentType, false);
    }

    public static IEnumerable<ClrMember> GetClrPropertiesAndFields(Type componentType, bool declaredOnly)
    {
      // DeclaredOnly makes each GetMembers call return a single level, while the loop walks the
      // base chain itself.
      var bindingFlags = ReflectionExtensions.AllInstanceMembers | BindingFlags.DeclaredOnly;
      HashSet<string> names = new HashSet<string>();
      List<ClrMember> result = new List<ClrMember>();

      // Derived types come first, so a base member whose descriptor name is already taken is
      // dropped. With declaredOnly set, only componentType itself is scanned.
      for (Type type = componentType; type != null; type = type.BaseType)
      {
        // Properties are always considered, but fields only when non-private. Members that are not
        // visible to LiveLinq, or that are marked with an Ignore attribute, are excluded.
        var items =
          from prop in type.GetMembers(bindingFlags)
            where (prop.MemberType == MemberTypes.Property && PropertyIsAllowed(prop as PropertyInfo) || (prop.MemberType == MemberTypes.Field && ((FieldInfo)prop).IsPrivate == false))
                && prop.IsVisibleToLiveLinq()
          let attr = (PropertyDescriptorAttribute)Attribute.GetCustomAttribute(prop, typeof(PropertyDescriptorAttribute))
          where attr == null || attr.Ignore == false
          let descr = CreatePropertyDescriptor(prop, componentType)
          where descr != null
          select new { m = prop, descr };
        foreach (var item in items)
        {
          if (names.Add(item.descr.Name))
          {
            result.Add(item.descr);
          }
        }
        if (declaredOnly) break;
      }
      return result;
    }

    internal static PropertyDescriptorCollection CreateProperties(this Type componentType)
    {
      return CreateClrMemberPropertyDescriptors(componentType);
    }

    internal static PropertyDescriptorCollection CreateClrMemberPropertyDescriptors(Type componentType)
    {
      return new PropertyDescriptorCollection(GetClrPropertiesAndFields(componentType).Cast<PropertyDescriptor>().ToArray());
    }

    internal static PropertyDescriptor FindByMember(this PropertyDescriptorCollection collection, MemberInfo member)
    {
      member = member.Normalize();
      // The collection indexer returns null when no descriptor has that name. In that case the
      // name given in the member's attribute is tried next.
      PropertyDescriptor result = collection[member.Name];
      if (result == null)
      {
        var attr = (PropertyDescriptorAttribute) Attribute.GetCustomAttribute(member, typeof (PropertyDescriptorAttribute));
        if (attr != null && !string.IsNullOrEmpty(attr.Name))
        {
          result = collection[attr.Name];
        }
      }
      return result;
    }

    internal static PropertyDescriptor[] SelectArray(this PropertyDescriptorCollection properties, Func<PropertyDescriptor, PropertyDescriptor> selector)
    {
      if(properties.Count == 0)
      {
        return EmptyArray<PropertyDescriptor>.Instance;
      }
      List<PropertyDescriptor> baseProperties = new List<PropertyDescriptor>(properties.Count);
      for(int i = 0; i < properties.Count; ++i)
      {
        var property = selector(properties[i]);
        // Null selector results are dropped, so the array can be shorter than the input.
        if (property != null)
        {
          baseProperties.Add(property);
        }
      }
      return baseProperties.ToArray();
    }

    internal static PropertyDescriptorCollection SelectCollection(this PropertyDescriptorCollection properties, Func<PropertyDescriptor, PropertyDescriptor> selector)
    {
      var data = properties.SelectArray(selector);
      // An empty result returns the shared empty collection instead of a new one.
      if(data.Length == 0) return PropertyDescriptorCollection.Empty;
      return new PropertyDescriptorCollection(data);
    }

    // note: convertMethod should be either static method (then parameter defines type to convert from and return value - type to convert to)
    // or instance method (then return value - type to convert to)
    internal static PropertyDescriptor Cast(this PropertyDescriptor property, Type destType, MethodInfo convertMethod)
    {
      // When the types already match, the original descriptor is returned without a wrapper.
      if(property.PropertyType == destType)
      {
        return property;
      }
      return new ConvertPropertyDescriptor(property, destType, convertMethod);
    }

    internal static PropertyDescriptorCollection MakeReadOnly(this PropertyDescriptorCollection properties)
    {
      return properties.SelectCollection(p => p.MakeReadOnly());
    }

    internal static PropertyDescriptor MakeReadOnly(this PropertyDescriptor property)
    {
      if(property.IsReadOnly)
      {
        return property;
      }
      // Wraps the descriptor with an explicit read-only override and keeps its component type.
      return new PropertyDescriptorDecorator(property, property.ComponentType, true);
    }

    internal enum DifferentTypeComparison
    {
      Default = 0,
      CompareTypeNames = 1
    }

    internal static IComparer<T> CreateItemComparer<T>(PropertyDescriptor property, bool ascending)
    {
      return CreateItemComparer<T>(property, ascending, DifferentTypeComparison.Default);
    }

    internal static IComparer<T> CreateItemComparer<T>(PropertyDescriptor property, bool ascending, DifferentTypeComparison options)
    {
      TypeInfo.IsComparable(property.PropertyType);
      return CreateItemComparer<T>(x => property.GetValue(x), property.PropertyType, ascending, options);
    }

    internal static IComparer<T> CreateItemComparer<T>(Func<T, object> sortKeySelector, Type sortKeyType, bool ascending, DifferentTypeComparison options)
    {
      bool useCompareProperty = false;
      PropertyInfo compareProperty = null;
      // For key types that do not implement IComparable, a display property chosen for the type is
      // compared instead when one is found. If the choice succeeds without yielding a property and
      // the type is not atomic, the ToString texts are compared instead.
      if (sortKeyType != null && !sortKeyType.ImplementsInterface(typeof(IComparable)))
      {
        useCompareProperty = sortKeyType.TryChooseDisplayProperty(out compareProperty, false);
      }
      Comparison<object> valueComparer = (x, y) =>
      {
        // Reference-equal values, including two nulls, compare as 0. Null or DBNull sorts first,
        // with x checked before y. So (null, 5) gives -1, (5, DBNull) gives 1, and (null, DBNull)
        // gives -1.
        if(x == y)
          return 0;
        if(x == null || x as DBNull != null)
          return -1;
        if(y == null || y as DBNull != null)
          return 1;
        if (useCompareProperty && sortKeyType.IsInstanceOfType(x) && sortKeyType.IsInstanceOfType(y))
        {
          if(compareProperty != null)
          {
            x = compareProperty.GetValue(x, null);
            y = compareProperty.GetValue(y, null);
          }
          else if (!sortKeyType.IsAtomic())
          {
            x = x.ToString();
            y = y.ToString();
          }
        }
        try
        {
          // Comparer.Default throws ArgumentException for values it cannot order, such as an int
          // against a string. With CompareTypeNames the runtime type names are compared instead,
          // e.g. "Int32" against "String", which puts ints first.
          return Comparer.Default.Compare(x, y);
        }
        catch(ArgumentException)
        {
          if(options == DifferentTypeComparison.Default)
          {
            throw;
          }
          return x.GetType().Name.CompareTo(y.GetType().Name);
        }
      };
      // Keys are extracted on every comparison rather than cached.
      Comparison<T> comparison = (x, y) => valueComparer(sortKeySelector(x), sortKeySelector(y));
      var comparer = comparison.CreateComparer<T>();
      // Descending order is obtained by negating the ascending comparer.
      if (!ascending) comparer = comparer.Negate();
      return comparer;
    }

    [DoNotObfuscate]
    public static bool IsPublic(this PropertyDescriptor propertyDescriptor)
    {
      HashSet<string> hidden;
      // The hidden-property table takes priority, then the descriptor's own IsPublic. Any other
      // descriptor counts as public.
      if(_hiddenProperties.TryGetValue(propertyDescriptor.ComponentType, out hidden) && hidden.Contains(propertyDescriptor.Name))
      {
        return false;
      }
      var ipd = propertyDescriptor as IPropertyDescriptor;
      if(ipd != null)
      {
        return ipd.IsPublic;
      }
      return true;
    }

    public static PropertyChangeListener<object> CreateListener(this PropertyDescriptor propertyDescriptor)
    {
      // Descriptors that cannot create their own listener get the default listener for their
      // component type.
      var ipd = propertyDescriptor as IPropertyDescriptor;
      if(ipd != null)
      {
        return ipd.CreateListener();
      }
      return PropertyChangeListener.CreateDefault(propertyDescriptor.ComponentType);
    }

    [DoNotObfuscate, DoNotPrune]
    public static IEnumerable<PropertyDescriptor> PublicOnly(this PropertyDescriptorCollection baseCollection)
    {
      return baseCollection.Cast<PropertyDescriptor>().Where(pd => pd.IsPublic());
    }

    public static PropertyDescriptor CreateIndexer(this PropertyInfo property, LambdaExpression getter, LambdaExpression setter)
    {
      return new ClrProperty(property, getter, setter);
    }

    public static LambdaExpression ToExpression(this MemberInfo propertyOrField)
    {
      var param = Expression.Parameter(propertyOrField.DeclaringType, "x");
      // Builds x => x.Member, with x typed as the member's declaring type.
      return Expression.Lambda(Expression.MakeMemberAccess(param, propertyOrField), param);
    }

    public static LambdaExpression ToExpression(this PropertyDescriptor propertyDescriptor)
    {
      var expressionProvider = propertyDescriptor as IExpressionProvider;
      if(expressionProvider != null)
      {
        var expr = expressionProvider.AsExpression();
        if (expr != null)
          return expr;
      }
      // Fallback order: the provider's expression if it is non-null, then the first CLR member
      // with the descriptor's name, then a call to the descriptor's GetValue. For example, a
      // descriptor of type int with no CLR member gives x => (int)descriptor.GetValue((object)x).
      var metaInfo = propertyDescriptor.ComponentType.GetMember(propertyDescriptor.Name).FirstOrDefault();
      if(metaInfo != null)
      {
        return metaInfo.ToExpression();
      }
      var param = Expression.Parameter(propertyDescriptor.ComponentType, "x");
      Expression node = param;
      // The parameter is boxed only when needed, because GetValue takes an object.
      if(node.Type != typeof(object))
      {
        node = Expression.Convert(node, typeof(object));
      }
      Expression body = Expression.Call(Expression.Constant(propertyDescriptor), "GetValue", Type.EmptyTypes, node);
      if(body.Type != propertyDescriptor.PropertyType)
      {
        body = Expression.Convert(body, propertyDescriptor.PropertyType);
      }
      return Expression.Lambda(body, param);
    }

    public static Type GetElementType(this PropertyDescriptor property)
    {
      var providers = property as IElementTypeProvider;
      // Without a provider, the element type comes from the property type treated as a sequence.
      if(providers == null)
        return property.PropertyType.GetSequenceElementType();
      return providers.ElementType;
    }
  }
}
