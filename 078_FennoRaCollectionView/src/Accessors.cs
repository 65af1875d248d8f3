/*
 * Reads a value out of an item, given a property name or binding path. GetValueAccessor classifies
 * the path with MiscHelpers.GetBindingPathComplexity and picks one of four strategies: return the
 * whole item, read one property through a compiled delegate, walk a dotted chain by reflection, or
 * run a one-time WPF Binding for paths containing '/' or '['. Callers go through ReadValue, which
 * turns any exception from a strategy into null. ArbitraryPropertyValueAccessor wraps the chosen
 * strategy, and PropertyGroupDescriptorAccessor runs a group description's converter on its
 * result.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Data;

namespace FennoRa.CollectionView
{
    /// <summary>
    /// Abstract class that encapsulates cross-runtime operation of reading and storing property values of objects.
    /// </summary>
    internal abstract class ValueAccessorBase : DependencyObject
    {
        /// <summary>
        /// Maps each complexity to its strategy; Complex, and any other value, falls to the general
        /// Binding-based accessor.
        /// </summary>
        internal static ValueAccessorBase GetValueAccessor(string propertyName, MiscHelpers.BindingPathComplexity pathComplexity)
        {
            switch (pathComplexity)
            {
                case MiscHelpers.BindingPathComplexity.Empty:
                    return new EntireValueAccessor();
                case MiscHelpers.BindingPathComplexity.SingleProperty:
                    return new PropertyDescriptorValueAccessor(propertyName);
                case MiscHelpers.BindingPathComplexity.PropertyChain:
                    return new PropertyChainValueAccessor(propertyName);
                default:
                    return new BindingValueAccessor(propertyName);
            }
        }

        public static ValueAccessorBase GetValueAccessor(string propertyName)
        {
            return GetValueAccessor(propertyName, MiscHelpers.GetBindingPathComplexity(propertyName));
        }

        /// <summary>
        /// Returns <i>property's</i> value of given <i>item</i>.
        /// </summary>
        public object ReadValue(object item)
        {
            // Any exception from a strategy, such as a missing property or a failing getter, is
            // swallowed here, so callers see null.
            try
            {
                return ReadValueImpl(item);
            }
            catch
            {
                return null;
            }
        }

        protected abstract object ReadValueImpl(object item);
    }

    internal class PropertyDescriptorValueAccessor : ValueAccessorBase
    {
        private PropertyInfo _propertyDescriptor;
        private string _propertyName;
        /// <summary>
        /// Compiled getter, built lazily from the type of the first non-null item read and reused
        /// for every later item.
        /// </summary>
        private Func<object, object> _accessorFunc;

        public PropertyDescriptorValueAccessor(string propertyName)
        {
            _propertyName = propertyName;
        }

        protected override object ReadValueImpl(object item)
        {
            if(item == null) return null;
            if(_accessorFunc == null) _accessorFunc = GetAccessorFunc(item.GetType(), _propertyName);
            return _accessorFunc.Invoke(item);
        }

        /// <summary>
        /// Builds item =&gt; (object)((T)item).Prop as an expression tree and compiles it, so later
        /// reads skip reflection. Throws ArgumentException when the type has no such public
        /// property, which ReadValue turns into null.
        /// </summary>
        private static Func<object, object> GetAccessorFunc(Type objType, string propName)
        {
            PropertyInfo pi = objType.GetProperty(propName);
            if (pi == null) throw new ArgumentException(String.Format("Property '{0}' is not found on an item of type '{1}'", propName, objType.FullName));
            var pE = System.Linq.Expressions.Expression.Parameter(typeof(Object), "item");
            var convE = System.Linq.Expressions.Expression.TypeAs(pE, objType);
            var propE = System.Linq.Expressions.Expression.Property(convE, pi);
            var convBackE = System.Linq.Expressions.Expression.TypeAs(propE, typeof(Object));
            var getter = System.Linq.Expressions.Expression.Lambda<Func<object, object>>(convBackE, new[] { pE });
            return getter.Compile();
        }
    }

    /// <summary>
    /// Handles dotted paths such as "Author.Name": split into ["Author", "Name"], then each segment
    /// is read from the result of the one before.
    /// </summary>
    internal class PropertyChainValueAccessor : ValueAccessorBase
    {
        readonly string[] _propChain;
        readonly PropertyInfo[] _propDescs;

        public PropertyChainValueAccessor(string path)
        {
            _propChain = path.Split('.');
            _propDescs = new PropertyInfo[_propChain.Length];
        }

        protected override object ReadValueImpl(object item)
        {
            if (item == null) return null;
            for (int i = 0; i < _propDescs.Length; i++)
            {
                PropertyInfo pi = _propDescs[i];
                if (pi == null)
                {
                    // Each segment is resolved against the runtime type of the current object, so
                    // intermediate values of different types are handled.
                    pi = item.GetType().GetProperty(_propChain[i]);
                }
                if (pi != null)
                {
                    item = pi.GetValue(item, null);
                }
                else
                {
                    return null;
                }
                // A null anywhere in the chain ends the walk with null instead of reading a
                // property of null.
                if (item == null) return null;
            }
            return item;
        }
    }

    /// <summary>
    /// Hands the path to the WPF binding engine, so indexers and '/' current-item syntax work;
    /// inheriting DependencyObject lets this instance be the binding target.
    /// </summary>
    internal class BindingValueAccessor : ValueAccessorBase
    {
        /// <summary>
        /// Private target property that only receives the bound value so GetValue can read it back.
        /// </summary>
        private static readonly DependencyProperty ValueSinkProperty = DependencyProperty.Register("ValueSink", typeof(object), typeof(BindingValueAccessor), new PropertyMetadata(null));

        readonly string _path;

        public BindingValueAccessor(string path)
        {
            _path = path;
        }

        protected override object ReadValueImpl(object item)
        {
            if (item == null) return null;
            var binding = new Binding(_path);
            binding.Mode = BindingMode.OneTime;
            binding.Source = item;
            // The OneTime binding is re-set on every call with the new item as Source, and its
            // value is read back at once.
            BindingOperations.SetBinding(this, ValueSinkProperty, binding);
            return GetValue(ValueSinkProperty);
        }
    }

    /// <summary>
    /// Value accessor that returns the whole item instead of its property.
    /// </summary>
    internal class EntireValueAccessor : ValueAccessorBase
    {
        public EntireValueAccessor()
        {
        }

        protected override object ReadValueImpl(object item)
        {
            return item;
        }
    }

    /// <summary>
    /// Value accessor that reads value of a property using property name as well as path 
    /// (e.g: "Author.Name") or Binding syntax (e.g.: "Authors[0].Name");
    /// </summary>
    internal class ArbitraryPropertyValueAccessor : ValueAccessorBase
    {
        private readonly ValueAccessorBase _valueAccessor;

        public ArbitraryPropertyValueAccessor(string propertyName)
        {
            _valueAccessor = GetValueAccessor(propertyName);
        }

        protected override object ReadValueImpl(object item)
        {
            return _valueAccessor.ReadValue(item);
        }
    }

    /// <summary>
    /// Reads the group description's property and, if it has a converter, passes the value through
    /// it with the nesting level as the converter parameter.
    /// </summary>
    internal class PropertyGroupDescriptorAccessor : ArbitraryPropertyValueAccessor
    {
        private readonly IValueConverter _converter;
        private readonly int _level;
        private readonly CultureInfo _culture;

        public PropertyGroupDescriptorAccessor(PropertyGroupDescription propGrDesc, int level, CultureInfo culture)
            : base(propGrDesc.PropertyName)
        {
            _converter = propGrDesc.Converter;
            _level = level;
            // A null culture falls back to the current culture at construction time.
            _culture = culture ?? CultureInfo.CurrentCulture;
        }

        protected override object ReadValueImpl(object item)
        {
            var retVal = base.ReadValueImpl(item);
            if (_converter != null)
                retVal = _converter.Convert(retVal, typeof(object), _level, _culture);
            return retVal;
        }
    }
}
