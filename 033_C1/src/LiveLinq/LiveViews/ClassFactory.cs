/*
 * Builds, at run time, one generic row class for each distinct list of view properties, and caches
 * a factory for it. GetDynamicRowClass numbers a view's root properties and looks up or emits the
 * class, then closes it over the view's item type. The emitted class, DynamicRowN<T>, derives from
 * ProxyViewRow<T> and takes the real row in its constructor. Each of its typed properties reads
 * and writes that row's positional indexer. DynamicRowClass then wraps every real row in a new
 * instance of that class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;

namespace C1.LiveLinq.LiveViews
{
	static class ClassFactory
	{
		static ClassFactory()
		{
			// The static constructor creates the dynamic assembly once. It can only be run, not
			// saved, and every generated row class is defined in its single module.
			var assemblyBuilder = AppDomain.CurrentDomain.DefineDynamicAssembly(
				new AssemblyName("VelteNor LiveLinq dynamic row classes"),
				AssemblyBuilderAccess.Run);
			_module = assemblyBuilder.DefineDynamicModule("Module" + Thread.CurrentThread.ManagedThreadId, true);
		}

		static readonly object _syncRoot = new object();
		static readonly ModuleBuilder _module;
		/// <summary>
		/// Maps a property layout to the factory built for it, so views with equal definitions
		/// reuse one emitted class. It is read and written only under _syncRoot.
		/// </summary>
		static readonly Dictionary<DynamicRowClassDefinition, DynamicRowClassFactory> _cache = new Dictionary<DynamicRowClassDefinition, DynamicRowClassFactory>();

		/// <summary>
		/// Numbers the root operation's public properties by position, which is the index the
		/// generated accessors pass to the row indexer. It then closes the cached generic class
		/// over the view's item type.
		/// </summary>
		internal static DynamicRowClass GetDynamicRowClass(View view)
		{
			var defs = view.RootOp.PublicProperties.Select((p, i) => new DynamicRowPropertyDefinition
				{
					Name = p.Name,
					PropertyType = p.PropertyType,
					IsReadOnly = p.IsReadOnly,
					PropertyIndex = i,
				});
			var classDef = new DynamicRowClassDefinition(defs.ToArray());
			DynamicRowClassFactory factory = GetFactory(classDef);

			return factory(view.ItemType);
		}

		internal static DynamicRowClassFactory GetFactory(DynamicRowClassDefinition def)
		{
			DynamicRowClassFactory factory;

			// Generation runs inside the lock, which also keeps two threads from incrementing
			// Generator's static _counter at once.
			lock (_syncRoot)
				if (!_cache.TryGetValue(def, out factory))
					_cache[def] = factory = new Generator().Generate(def);

			return factory;
		}

		/// <summary>
		/// Emits one class per Generate call. An instance holds the type builder and its T
		/// parameter only while that class is being built.
		/// </summary>
		private class Generator
		{
			const MethodAttributes accessorAttrs = MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig;

			static int _counter;

			TypeBuilder _type;
			Type _itemType;

			public DynamicRowClassFactory Generate(DynamicRowClassDefinition def)
			{
				_counter++;

				_type = _module.DefineType("DynamicRow" + _counter, TypeAttributes.Public);
				_itemType = _type.DefineGenericParameters("T")[0];

				// Deriving from ProxyViewRow<T> is what lets each created row forward its state
				// and edits to a real ViewRow<T>.
				_type.SetParent(typeof(ProxyViewRow<>).MakeGenericType(_itemType));

				DefineConstructor();
				foreach (var prop in def.Properties)
				{
					Type propertyType = prop.PropertyType;
					bool nullableBoxing = false;

					// Properties of types that are not globally public are exposed as object.
					// Non-nullable value types are widened, so an int property becomes int? and
					// its setter is marked to use StructSet.
					if (!propertyType.IsGloballyPublic())
						propertyType = typeof(object);
					else if (propertyType.IsValueType && !propertyType.IsOfGenericType(typeof(Nullable<>)))
					{
						propertyType = typeof(Nullable<>).MakeGenericType(propertyType);
						nullableBoxing = true;
					}

					var builder = _type.DefineProperty(EscapeName(prop.Name), PropertyAttributes.None, propertyType, null);
					builder.SetGetMethod(DefineGetter(builder, prop.PropertyIndex));
					if (!prop.IsReadOnly)
						builder.SetSetMethod(DefineSetter(builder, prop.PropertyIndex, nullableBoxing));
				}

				var dynamicClass = _type.CreateType();
				// The returned factory closes the generic class over a given item type, for
				// example DynamicRow3<Customer>, and caches its constructor in a DynamicRowClass.
				return itemType => new DynamicRowClass(dynamicClass.MakeGenericType(itemType));
			}

			private ConstructorBuilder DefineConstructor()
			{
				var ctorBuilder = _type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard,
										new[] { typeof(ViewRow<>).MakeGenericType(_itemType) });
				ctorBuilder.DefineParameter(1, ParameterAttributes.In, "realRow");
				var il = ctorBuilder.GetILGenerator();

				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldarg_1);
				// The emitted constructor only hands realRow on to the base proxy constructor.
				il.Emit(OpCodes.Call, typeof(ProxyViewRow<>).GetConstructors().Single());

				il.Emit(OpCodes.Ret);
				return ctorBuilder;
			}

			static MethodInfo _viewRow_getItem = typeof(ViewRow).GetMethod("get_Item", new[] { typeof(int) });
			static MethodInfo _viewRow_setItem = typeof(ViewRow).GetMethod("set_Item", new[] { typeof(int), typeof(object) });
			MethodInfo _structGet = typeof(ViewRow).GetMethod("StructGet", BindingFlags.NonPublic | BindingFlags.Instance);
			MethodInfo _structSet = typeof(ViewRow).GetMethod("StructSet", BindingFlags.NonPublic | BindingFlags.Instance);

			private MethodBuilder DefineGetter(PropertyInfo property, int argument)
			{
				var accessor = _type.DefineMethod("get_" + property.Name, accessorAttrs, property.PropertyType, Type.EmptyTypes);
				var il = accessor.GetILGenerator();

				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldc_I4, argument);
				// A value-typed property is always Nullable<V> at this point, so StructGet<V> is
				// called with the underlying V. A reference-typed property reads the object
				// indexer, and isinst turns a value of another type into null instead of an
				// exception.
				if (property.PropertyType.IsValueType)
					il.Emit(OpCodes.Call, _structGet.MakeGenericMethod(Nullable.GetUnderlyingType(property.PropertyType)));
				else
				{
					il.Emit(OpCodes.Call, _viewRow_getItem);
					if (property.PropertyType != typeof(object))
						il.Emit(OpCodes.Isinst, property.PropertyType);
				}

				il.Emit(OpCodes.Ret);
				return accessor;
			}

			private MethodBuilder DefineSetter(PropertyInfo property, int argument, bool nullableBoxing)
			{
				var accessor = _type.DefineMethod("set_" + property.Name, accessorAttrs, null, new[] { property.PropertyType });
				var il = accessor.GetILGenerator();

				il.Emit(OpCodes.Ldarg_0);
				il.Emit(OpCodes.Ldc_I4, argument);
				il.Emit(OpCodes.Ldarg_1);

				// Widened value types go through StructSet<V>. A property already declared
				// Nullable<V> is boxed, giving null or a boxed V, before the object indexer setter
				// runs.
				if (nullableBoxing)
					il.Emit(OpCodes.Call, _structSet.MakeGenericMethod(Nullable.GetUnderlyingType(property.PropertyType)));
				else
				{
					if (property.PropertyType.IsValueType)
						il.Emit(OpCodes.Box, property.PropertyType);

					il.Emit(OpCodes.Call, _viewRow_setItem);
				}

				il.Emit(OpCodes.Ret);
				return accessor;
			}

			/// <summary>
			/// Example: "2nd value" becomes "_2nd_value". The space turns into an underscore, and a
			/// digit in first position gets an underscore put before it.
			/// </summary>
			private static string EscapeName(string rawName)
			{
				var sb = new StringBuilder(rawName.Length);
				foreach (var c in rawName)
					if (char.IsWhiteSpace(c))
						sb.Append("_");
					else
					{
						if (char.IsDigit(c) && sb.Length == 0)
							sb.Append("_");
						sb.Append(c);
					}
				return sb.ToString();
			}
		}
	}

	/// <summary>
	/// The cache key. Two definitions are equal only when their property lists match element by
	/// element, in order.
	/// </summary>
	struct DynamicRowClassDefinition
	{
		public DynamicRowPropertyDefinition[] Properties;

		public DynamicRowClassDefinition(DynamicRowPropertyDefinition[] properties)
		{
			Properties = properties.ToArray();
		}

		public override int GetHashCode()
		{
			// XOR of the property hashes ignores order, so reordered lists share a hash but Equals
			// still tells them apart.
			int result = 0;
			foreach (var prop in Properties)
				result ^= prop.GetHashCode();
			return result;
		}

		public override bool Equals(object obj)
		{
			return obj is DynamicRowClassDefinition && Equals((DynamicRowClassDefinition)obj);
		}

		public bool Equals(DynamicRowClassDefinition def)
		{
			return Properties.SequenceEqual(def.Properties);
		}
	}

	struct DynamicRowPropertyDefinition
	{
		public string Name;
		public Type PropertyType;
		public int PropertyIndex;
		public bool IsReadOnly;

		/// <summary>
		/// IsReadOnly takes part in equality but not in the hash, which stays consistent because
		/// equal definitions still hash alike.
		/// </summary>
		public bool Equals(DynamicRowPropertyDefinition def)
		{
			return Name == def.Name && PropertyType == def.PropertyType && PropertyIndex == def.PropertyIndex && IsReadOnly == def.IsReadOnly;
		}

		public override bool Equals(object obj)
		{
			return obj is DynamicRowPropertyDefinition && Equals((DynamicRowPropertyDefinition)obj);
		}

		public override int GetHashCode()
		{
			int result = PropertyIndex;
			if (Name != null)
				result ^= Name.GetHashCode();
			if (PropertyType != null)
				result ^= PropertyType.GetHashCode();
			return result;
		}
	}

	/// <summary>
	/// Holds a closed generic row class and its single constructor, so each CreateRow call only
	/// invokes that constructor to wrap the given real row.
	/// </summary>
	class DynamicRowClass
	{
		private Type _type;
		private ConstructorInfo _ctor;

		public DynamicRowClass(Type type)
		{
			_type = type;
			_ctor = type.GetConstructors().Single();
		}

		public ViewRow CreateRow(ViewRow realRow)
		{
			return (ViewRow)_ctor.Invoke(new object[] { realRow });
		}
	}
}
