/*
 * Wraps an existing PropertyDescriptor and forwards reads and writes to it, while letting the
 * caller override the name, component type, property type and read-only flag. GetTarget is the
 * hook that decides which object the wrapped descriptor receives. ConvertPropertyDescriptor builds
 * on this to expose the wrapped value as another type. It converts on read through a supplied
 * method or Convert.ChangeType, and converts back on write. Equality is arranged so that a plain
 * decorator with no read-only override compares and hashes like the descriptor it wraps.
 */
using System.ComponentModel;
using System;
using System.Linq.Expressions;
using System.Threading;

namespace C1.LiveLinq.Metadata
{
  using System.Reflection;

  internal class PropertyDescriptorDecorator : PropertyDescriptorBase, IExpressionProvider
  {
    protected readonly PropertyDescriptor _baseProperty;
    private readonly Type _componentType;
    /// <summary>
    /// Null means no override: IsReadOnly then falls back to the wrapped descriptor.
    /// </summary>
    private readonly bool? _isReadOnly;
    private readonly string _name;
    private readonly Type _propertyType;

    public override Type ComponentType
    {
      get { return _componentType; }
    }

    public override Type PropertyType
    {
      get { return _propertyType; }
    }

    public override bool IsPublic
    {
      get { return _baseProperty.IsPublic(); }
    }

    public override string Name
    {
      get { return _name; }
    }

    internal PropertyDescriptorDecorator(PropertyDescriptor baseProperty)
      : this(baseProperty, baseProperty.ComponentType)
    {
    }

    internal PropertyDescriptorDecorator(PropertyDescriptor baseProperty, Type componentType)
      : this(baseProperty, componentType, null)
    {
    }

    internal PropertyDescriptorDecorator(PropertyDescriptor baseProperty, Type componentType, bool? isReadOnly)
      : this(null, baseProperty, componentType, null, isReadOnly)
    {
    }

    internal PropertyDescriptorDecorator(string name, PropertyDescriptor baseProperty, Type componentType, Type propertyType, bool? isReadOnly)
      : base(baseProperty)
    {
      _baseProperty = baseProperty;
      _componentType = componentType;
      // A null name or property type falls back to the wrapped descriptor's value.
      _name = name ?? _baseProperty.Name;
      _propertyType = propertyType ?? _baseProperty.PropertyType;
      _isReadOnly = isReadOnly;
    }

    public virtual object GetTarget(object component)
    {
      return component;
    }

    protected override object GetValueCore(object component)
    {
      return _baseProperty.GetValue(GetTarget(component));
    }

    protected override void SetValueCore(object component, object value)
    {
      // A write to a read-only property is silently ignored rather than rejected.
      if (IsReadOnly) return;
      _baseProperty.SetValue(GetTarget(component), value);
    }

    public override bool IsReadOnly
    {
      get { return _isReadOnly ?? _baseProperty.IsReadOnly; }
    }

    public bool Equals(PropertyDescriptorDecorator obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // Besides base equality, this requires the same runtime type, the same wrapped descriptor
      // and the same read-only override. The name and type override fields are not compared here.
      return base.Equals(obj)
        && Equals(obj.GetType(), GetType())
        && Equals(obj._baseProperty, _baseProperty)
        && Equals(obj._isReadOnly, _isReadOnly);
    }

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      var decorator = obj as PropertyDescriptorDecorator;
      if(decorator != null) return Equals(decorator);
      // A non-decorator object can equal only an exact PropertyDescriptorDecorator with no
      // read-only override that wraps it. GetHashCode returns the wrapped hash in exactly that
      // case, so hashing stays consistent.
      return GetType() == typeof(PropertyDescriptorDecorator) && _isReadOnly == null && _baseProperty.Equals(obj);
    }

    public override int GetHashCode()
    {
      if(GetType() == typeof(PropertyDescriptorDecorator) && _isReadOnly == null) return _baseProperty.GetHashCode();
      // In every other case the wrapped hash is XORed with the runtime type's hash, and with the
      // override's hash when one is set.
      int result = _baseProperty.GetHashCode() ^ GetType().GetHashCode();
      if(_isReadOnly != null) result ^= _isReadOnly.GetHashCode();
      return result;
    }

    LambdaExpression IExpressionProvider.AsExpression()
    {
      // Returns null when the wrapped descriptor cannot supply an expression.
      var ep = _baseProperty as IExpressionProvider;
      if (ep == null) return null;
      return ep.AsExpression();
    }
  }

  internal sealed class ConvertPropertyDescriptor : PropertyDescriptorDecorator
  {
    private readonly Type _destType;
    /// <summary>
    /// Chosen once in the constructor and reused on every read.
    /// </summary>
    private Func<object, object> _convertTo;

    public override Type PropertyType
    {
      get { return _destType; }
    }

    public ConvertPropertyDescriptor(PropertyDescriptor baseProperty, Type destType)
      : this(baseProperty, destType, null)
    {
    }

    public ConvertPropertyDescriptor(PropertyDescriptor baseProperty, Type destType, MethodInfo convertToMethod)
      : base(baseProperty)
    {
      _destType = destType;
      if(convertToMethod != null)
      {
        // A static method receives the value as its single argument. An instance method is invoked
        // on the value itself with no arguments.
        if(convertToMethod.IsStatic)
        {
          _convertTo = x => convertToMethod.Invoke(null, new object[] { x });
        }
        else
        {
          _convertTo = x => convertToMethod.Invoke(x, null);
        }
      }
      else
      {
        _convertTo = x =>
          {
            if(x != null)
            {
              // Values already assignable are returned unchanged. Otherwise they are converted
              // with the current culture, e.g. int 5 to long gives 5L. Null converts to the
              // default of a value type, e.g. 0 for int.
              return _destType.IsAssignableFrom(x.GetType()) ? x : Convert.ChangeType(x, _destType, Thread.CurrentThread.CurrentCulture);
            }
            if(_destType.IsValueType)
            {
              return _destType.GetDefaultValue();
            }
            return x;
          };
      }
    }

    protected override object GetValueCore(object component)
    {
      var x = base.GetValueCore(component);
      // Null is returned as is, without conversion, even when the destination type is a value
      // type.
      if(x == null) return x;
      return _convertTo(x);
    }

    protected override void SetValueCore(object component, object value)
    {
      // Null is stored without any conversion.
      if(value != null)
      {
        // The value is converted back to the wrapped property type before being stored.
        value = _baseProperty.PropertyType.IsInstanceOfType(value) ? value : Convert.ChangeType(value, _baseProperty.PropertyType, System.Globalization.CultureInfo.CurrentCulture);
      }
      base.SetValueCore(component, value);
    }

    private bool CanConvertFromToSourceValue
    {
      get
      {
        // Example: an int property exposed as long is writable because both types are primitive.
        // The same property exposed as string is not writable.
        return _baseProperty.PropertyType.IsAssignableFrom(_destType)
          || (_baseProperty.PropertyType.IsPrimitive && _destType.IsPrimitive);
      }
    }

    public override bool IsReadOnly
    {
      // Read-only when the wrapped property is, or when values of the destination type cannot be
      // written back.
      get { return base.IsReadOnly || !CanConvertFromToSourceValue; }
    }

    public override bool Equals(object obj)
    {
      if (base.Equals(obj)) return true;
      // Also equals the wrapped descriptor itself when the destination type derives from the
      // wrapped property type. The hash is therefore the wrapped descriptor's hash alone.
      return _destType.IsSubclassOf(_baseProperty.PropertyType) && _baseProperty.Equals(obj);
    }

    public override int GetHashCode()
    {
      return _baseProperty.GetHashCode();
    }
  }
}
