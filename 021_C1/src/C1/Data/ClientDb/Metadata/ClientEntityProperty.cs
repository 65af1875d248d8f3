/*
 * Wraps a reflected CLR property with entity metadata: its declaring entity type, its navigation
 * key, lazily built get and set delegates, and order keys for remote queries. The accessors are
 * built once per property by invoking the generic Compile through reflection with the runtime
 * declaring and property types, which yields typed delegates behind object signatures.
 * ClientEntityPropertyCollection keeps an entity's properties in order and adds a lookup by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using C1.LiveLinq;
using SmartAssembly.Attributes;

namespace C1.Data.ClientDb.Metadata
{
    internal abstract class ClientEntityProperty
    {
        public ClientEntityType DeclaringType { get; private set; }
        public string Name { get { return ClrProperty.Name; } }
        public PropertyInfo ClrProperty { get; private set; }
        public Type ClrDeclaringType { get { return ClrProperty.DeclaringType; } }
        public Type ClrPropertyType { get { return ClrProperty.PropertyType; } }
        public Type ClrElementType { get { return ClrPropertyType.GetSequenceElementType(); } }

        public ClientEntityProperty(ClientEntityType declaringType, PropertyInfo clrProperty)
        {
            DeclaringType = declaringType;
            ClrProperty = clrProperty;
        }

        public abstract bool IsKey { get; }
        public bool IsNavigationProperty { get { return NavigationPropertyKey != null; } }
        /// <summary>
        /// Computed on first use and cached with a separate flag, so a null result, meaning no
        /// navigation property, is also computed only once.
        /// </summary>
        public ClientEntityProperty NavigationPropertyKey
        {
            get
            {
                if (!_navigationPropertyKeyIsComputed)
                {
                    _navigationPropertyKey = GetNavigationPropertyKey();
                    _navigationPropertyKeyIsComputed = true;
                }
                return _navigationPropertyKey;
            }
        }

        private ClientEntityProperty _navigationPropertyKey;
        private bool _navigationPropertyKeyIsComputed;

        protected abstract ClientEntityProperty GetNavigationPropertyKey();
        /// <summary>
        /// The base answer is always loaded; subclasses can override it.
        /// </summary>
        public virtual bool IsLoaded(object entity)
        {
            return true;
        }

        public abstract bool IsCollection { get; }



        /// <summary>
        /// Looked up by name with static and non-public flags, so renaming Compile or making it
        /// public or an instance method leaves this null, and Accessors then fails.
        /// </summary>
        private MethodInfo _compileMethod = typeof(ClientEntityProperty).GetMethod("Compile", BindingFlags.Static | BindingFlags.NonPublic);

        [DoNotPrune]
        [DoNotObfuscate]
        static internal Tuple<Func<object, object>, Action<object, object>> Compile<TEntity, TProperty>(PropertyInfo property)
        {
            var typedGetter = property.GetGetMethod().CreateDelegate<Func<TEntity, TProperty>>();
            var getter = new Func<object, object>(x => typedGetter((TEntity)x));
            Action<object, object> setter = null;
            var setterMethod = property.GetSetMethod();
            if (setterMethod != null)
            {
                var typedSetter = setterMethod.CreateDelegate<Action<TEntity, TProperty>>();
                setter = new Action<object, object>((x, v) => typedSetter((TEntity)x, (TProperty)v));
            }
            return Tuple.Create(getter, setter);
        }

        /// <summary>
        /// Built on first access by closing Compile over the declaring and property types, for
        /// example Compile&lt;Order, int&gt; for an int property declared on Order; later calls
        /// reuse the tuple.
        /// </summary>
        private Tuple<Func<object, object>, Action<object, object>> Accessors
        {
            get
            {
                if (_accessors == null)
                {
                    _accessors = (Tuple<Func<object, object>, Action<object, object>>)_compileMethod.MakeGenericMethod(ClrDeclaringType, ClrPropertyType).Invoke(null, new[] { ClrProperty });
                }
                return _accessors;
            }
        }
        private Tuple<Func<object, object>, Action<object, object>> _accessors;

        /// <summary>
        /// Read-only means Compile found no public setter.
        /// </summary>
        public bool IsReadOnly    { get { return Accessors.Item2 == null; } }
        public object GetValue(object entity)
        {
            return Accessors.Item1(entity);
        }
        /// <summary>
        /// The setter casts value to the property type.
        /// </summary>
        public void   SetValue(object entity, object value)
        {
            // A value of the wrong type throws InvalidCastException inside the setter delegate,
            // and null for a value-type property also throws.
            if (IsReadOnly)
                throw new InvalidOperationException();
            Accessors.Item2(entity, value);
        }

        public override string ToString()
        {
            return StringExtensions.InvariantFormat("{0}.{1}", DeclaringType, Name);
        }

        /// <summary>
        /// Builds x =&gt; x.Property typed on the declaring type; it serves as the key selector for
        /// remote ordering.
        /// </summary>
        internal LambdaExpression AsLambda()
        {
            var x = Expression.Parameter(ClrDeclaringType, "x");
            return Expression.Lambda(
                Expression.Property(x, ClrProperty), x
            );
        }

        internal object AsRemoteQueryOrderKey(bool ascending)
        {
            // Only the ascending key is cached; a descending key is created on each call.
            var key = ascending ? _remoteQueryOrderKey : null;
            if (key == null)
            {
                // Reflection is needed because the generic arguments are known only at run time;
                // the lambda and the direction are passed to the constructor.
                key = ReflectionExtensions.CreateInstance<object>(
                    typeof(RemoteQueryOrderKey<,>).MakeGenericType(ClrDeclaringType, ClrPropertyType),
                    new object[] { AsLambda(), ascending }
                );
                if (ascending)
                    _remoteQueryOrderKey = key;
            }
            return key;
        }
        /// <summary>
        /// The same cached ascending key that AsRemoteQueryOrderKey(true) returns.
        /// </summary>
        public object RemoteQueryOrderKey
        {
            get
            {
                if (_remoteQueryOrderKey == null)
                {
                    _remoteQueryOrderKey = AsRemoteQueryOrderKey(ascending: true);
                }
                return _remoteQueryOrderKey;
            }
        }

        private object _remoteQueryOrderKey;
    }

    /// <summary>
    /// When two properties share a name, the list keeps both and the name index keeps the later
    /// one.
    /// </summary>
    internal class ClientEntityPropertyCollection : System.Collections.ObjectModel.ReadOnlyCollection<ClientEntityProperty>
    {
        Dictionary<string, ClientEntityProperty> _index;

        public ClientEntityPropertyCollection(IEnumerable<ClientEntityProperty> properties)
            : base(properties.ToList())
        {
            _index = new Dictionary<string, ClientEntityProperty>();
            foreach (var p in properties)
                _index[p.Name] = p;
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public ClientEntityProperty this[string name]
        {
            get
            {
                ClientEntityProperty result;
                _index.TryGetValue(name, out result);
                return result;
            }
        }
    }
}
