namespace C1.LiveLinq.LiveViews
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Reflection.Emit;
	using C1.LiveLinq.Expressions;
	using C1.LiveLinq.Metadata;

	using ReflectionExtensions = C1.ReflectionExtensions;
	using C1.LiveLinq.Client.LiveViews;

	/// <summary>
	/// Helper class for run-time enhancement of the result type of a LiveLinq-\/views. <em>Not part of the public API.</em>
	/// </summary>
	internal class ViewItemEnhancement
	{
		#region API

		/// <summary>
		/// Collection of all <see cref="Type">types</see> that are known <em>not</em> to have virtual properties.
		/// To prevent unnecessary type-enhancements, add to this collection the type of all your data model's entities
		/// before enabling LiveLinq (i.e. before calling <see cref="EntityManager.CollectionChanged"/> for the first time).
		/// </summary>
		public static readonly HashSet<Type> TypesWithoutVirtualProperties = new HashSet<Type>();

		#endregion API

		#region Nested types

		/// <summary>
		/// The result of generating an extended class built from a given set of scalar proeprties.
		/// </summary>
		public struct GeneratorResult
		{
			/// <summary>
			/// The generated type
			/// </summary>
			public Type GeneratedClass { get; set; }

			///<summary>
			/// Mapping from a scalar property name to the corresponding backing field of the generated type.
			///</summary>
			public Dictionary<string, FieldInfo> StorageFields { get; set; }
		}

		/// <summary>
		/// Description of a type to be extended.
		/// </summary>
		public class ClassDefinition
		{
			public virtual Type BaseType
			{
				get { return typeof(object); }
			}
		}

		/// <summary>
		/// Description of a new type built from a given set of scalar proeprties
		/// </summary>
		public class NewClassDefinition : ClassDefinition, IEquatable<NewClassDefinition>
		{
			/// <summary>
			/// List of properties along with their type
			/// </summary>
			public List<Tuple<string, Type>> Properties { get; set; }

			/// <summary>
			/// Constructor
			/// </summary>
			public NewClassDefinition()
			{
				Properties = new List<Tuple<string, Type>>();
			}

			/// <summary>
			/// Objects equality
			/// </summary>
			/// <param name="other">The object to verify.</param>
			public bool Equals(NewClassDefinition other)
			{
				// Equality ignores the order of properties, but GetSequenceHashCode is
				// order-based, so two equal definitions listing properties in different orders may
				// hash apart and each get their own type.
				return Properties.SetEquals(other.Properties);
			}

			/// <summary>
			/// Objects equality
			/// </summary>
			/// <param name="obj">The object to verify.</param>
			public override bool Equals(object obj)
			{
				var other = obj as NewClassDefinition;
				return other != null && Equals(other);
			}

			/// <summary>
			/// Gets the hashcode.
			/// </summary>
			/// <returns>The hashcode.</returns>
			public override int GetHashCode()
			{
				return Properties.GetSequenceHashCode();
			}
		}



		/// <summary>
		/// Description of a type extended with a given set of scalar proeprties
		/// </summary>
		public class ExtendedClassDefinition : ClassDefinition, IEquatable<ExtendedClassDefinition>
		{
			private readonly Type _baseType;
			public readonly IList<PropertyInfo> Properties;
			
			public override Type BaseType
			{
				get { return _baseType; }
			}

			public ExtendedClassDefinition(Type baseType, IEnumerable<PropertyInfo> properties)
			{
				_baseType = baseType;
				Properties = properties.ToList().AsReadOnly();
			}

			public bool Equals(ExtendedClassDefinition key)
			{
				// Equality ignores property order, and the XOR hash below does too, so equal
				// definitions always share a hash bucket.
				return key.BaseType == BaseType
					&& Properties.Count == key.Properties.Count
					&& Properties.All(key.Properties.Contains);
			}

			public override bool Equals(object obj)
			{
				return obj is ExtendedClassDefinition && Equals((ExtendedClassDefinition)obj);
			}

			public override int GetHashCode()
			{
				int hash = BaseType.GetHashCode();
				foreach (PropertyInfo p in Properties)
					hash ^= p.GetHashCode();
				return hash;
			}
		}

		/// <summary>
		/// Base type for class enhancement generator.
		/// </summary>
		private abstract class Generator
		{
			/// <summary>
			/// Returns a list of properties (name plus type) that should be defined for a given type.
			/// </summary>
			/// <param name="def">The class described by <see cref="ClassDefinition"/>.</param>
			/// <returns>The set of properties to define.</returns>
			protected abstract IEnumerable<Tuple<string, Type>> GetProperties(ClassDefinition def);

			/// <summary>
			/// Creates additional properties in <paramref name="type"/> and fills the <see cref="storageFields"/>
			/// member with mapping properties names to backing fields if any.
			/// </summary>
			/// <param name="def">The class description used by <see cref="GetProperties"/> too.</param>
			/// <param name="type">The class that is being generated.</param>
			/// <param name="helper">The generated helper method.</param>
			/// <param name="storageFields">Return the mapping from a property name to the corresponding backing field.</param>
			protected abstract void ImplementProperties(ClassDefinition def, TypeBuilder type, MethodInfo helper, Dictionary<string, FieldInfo> storageFields);

			/// <summary>
			/// Creates a type with the specified properties that forwards all constructors of its base class.
			/// </summary>
			/// <param name="def">The class described by <see cref="ClassDefinition"/>.</param>
			/// <param name="newTypeName">The short name of the type to generate; the namespace name is the declaring type.</param>
			/// <returns>The generated type and the list of additional fields that have no corresponding base property.</returns>
			internal GeneratorResult GenerateExtendedType(ClassDefinition def, string newTypeName)
			{
				// Both interfaces are implemented by the generated type itself, so a base type
				// that already has them would get a second, conflicting implementation; such types
				// are rejected up front.
				if (typeof(System.ComponentModel.IEditableObject).IsAssignableFrom(def.BaseType))
					throw new NotSupportedException(EMLiveViews.ViewItemEnhancement_BaseTypeImplementsIEditableObject.InvariantFormat(def.BaseType));
				if (typeof(IViewRowItem).IsAssignableFrom(def.BaseType))
					throw new NotSupportedException(EMLiveViews.ViewItemEnhancement_BaseTypeImplementsIViewRowItem.InvariantFormat(def.BaseType));

				// The generated type is declared under this class's full name, so its name never
				// clashes with user types; the suffix from GetExtendedType keeps names unique per
				// cached definition.
				var attributes = TypeAttributes.Public | TypeAttributes.Class | TypeAttributes.AutoClass | TypeAttributes.BeforeFieldInit;
				// use a nested type to avoid polluting the global namespace
				TypeBuilder type = TypeGeneration.Module.DefineType(typeof(ViewItemEnhancement).FullName + "." + newTypeName, attributes, def.BaseType);
				MethodInfo helper = DefineHelper(type);
				ImplementIViewRowItem(type, helper);
				ImplementIEditingObject(type);
				DefineToStringMethod(type, helper);

				// Only constructors whose parameter types are public all the way out are cloned,
				// because the generated type lives in another module and must be able to name
				// those types. A base constructor left out here has no counterpart on the
				// generated type, and ExtendMemberInit then finds no constructor for it.
				foreach (ConstructorInfo ctor in def.BaseType.GetConstructors())
				{
					if (ctor.GetParameters().All(p => p.ParameterType.IsGloballyPublic()))
						CloneConstructor(type, ctor);
				}

				// The map holds builder fields, which cannot be used once the type is created; the
				// loop after CreateType looks each one up again by name on the finished type.
				var storageFields = new Dictionary<string, FieldInfo>();
				ImplementProperties(def, type, helper, storageFields);

				GeneratorResult result = new GeneratorResult();
				result.GeneratedClass = type.CreateType();
				result.StorageFields = new Dictionary<string, FieldInfo>();
				foreach (var storageField in storageFields)
					result.StorageFields.Add(storageField.Key, result.GeneratedClass.GetField(storageField.Value.Name));
				return result;
			}

			/// <summary>
			/// Creates a constructor in the type being built that has the same signature as the one from the type's
			/// base class, and that simply forwards to the base class constructor.
			/// </summary>
			/// <param name="type">The type that is being built.</param>
			/// <param name="baseCtor">The constructor to forward. Its parameters' types must be accessible
			/// from the generated class.</param>
			/// <returns>The builder for the new constructor.</returns>
			private ConstructorBuilder CloneConstructor(TypeBuilder type, ConstructorInfo baseCtor)
			{
				ParameterInfo[] parameters = baseCtor.GetParameters();
				Type[] parameterTypes = parameters.Select(p => p.ParameterType).ToArray();

				ConstructorBuilder ctor = type.DefineConstructor(baseCtor.Attributes, baseCtor.CallingConvention, parameterTypes);
				for (int i = 0; i < parameters.Length; i++)
					ctor.DefineParameter(i + 1, parameters[i].Attributes, parameters[i].Name);

				ILGenerator gen = ctor.GetILGenerator();
				gen.Emit(OpCodes.Ldarg_0); // this
				for (int i = 0; i < parameters.Length; i++)
					gen.Emit(OpCodes.Ldarg, i + 1);
				gen.Emit(OpCodes.Call, baseCtor);
				gen.Emit(OpCodes.Ret);

				return ctor;
			}

			/// <summary>
			/// Defines the helper method and field in <paramref name="type"/>.
			/// </summary>
			/// <param name="type">The type that is being built.</param>
			/// <returns>The helper method</returns>
			private MethodInfo DefineHelper(TypeBuilder type)
			{
				// The helper instance is created lazily by ___getHelper on first use, not in the
				// cloned constructors, so it exists even when a base constructor calls a virtual
				// property before construction ends.
				FieldBuilder helperField = type.DefineField("_____helper", typeof(ViewItemEnhancementHelper), FieldAttributes.Private);
				MethodBuilder helperMethod = type.DefineMethod("___getHelper", MethodAttributes.Private | MethodAttributes.HideBySig, typeof(ViewItemEnhancementHelper), Type.EmptyTypes);

				ILGenerator gen = helperMethod.GetILGenerator();

				Label end = gen.DefineLabel();
				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Ldfld, helperField); // this._____helper
				// Lazy initialisation without locking: two threads reaching this point together on
				// the same item may each create a helper, and the last store wins.
				gen.Emit(OpCodes.Brtrue_S, end); // if (this._____helpder != null) goto end;
				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Newobj, typeof(ViewItemEnhancementHelper).GetConstructors().Single()); // new ViewItemEnhancementHelper(this)
				gen.Emit(OpCodes.Stfld, helperField); // this._____helper = new ViewItemEnhancementHelper(this)

				gen.MarkLabel(end);
				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Ldfld, helperField); // this._____helper
				gen.Emit(OpCodes.Ret); // return this._____helper

				return helperMethod;
			}

			/// <summary>
			/// Implements the <see cref="IViewRowItem"/> interface on <paramref name="type"/>.
			/// </summary>
			/// <param name="type">The type that is being built, that thus becomes an item in a view.</param>
			/// <param name="helper">The helper method that returns the <see cref="ViewItemEnhancementHelper"/> instance associated with a given item.</param>
			private void ImplementIViewRowItem(TypeBuilder type, MethodInfo helper)
			{
				type.AddInterfaceImplementation(typeof(IViewRowItem));

				// implement the Row property first, because we need the OnPropertyChanged helper method,
				// which is defined as a property of the row object.
				DefineRowProperty(type, helper);

				// Looked up before the INotifyPropertyChanged branch because only the else branch
				// replaces it; if the base type already has the event, this base method, or null,
				// is what ImplementOnPropertyChanged uses.
				MethodInfo baseOnPropertyChanged = type.BaseType.GetMethod(
					"OnPropertyChanged",
					BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
					null,
					new Type[] { typeof(string) },
					null
				);

				if (typeof(System.ComponentModel.INotifyPropertyChanged).IsAssignableFrom(type.BaseType))
				{
					// the base type already implements INotifyPropertyChanged,
					// thus we simply override the appropriate members and forward them to helper

					InterfaceMapping im = type.BaseType.GetInterfaceMap(typeof(System.ComponentModel.INotifyPropertyChanged));
					// The interface map gives the base type's actual add/remove methods, including
					// explicit implementations, so the new methods can override them by slot even
					// when they are not public.
					for (int k = 0; k < im.InterfaceMethods.Length; k++)
					{
						MethodInfo impl = null;
						if (im.InterfaceMethods[k].Name == "add_PropertyChanged")
							impl = OverridePropertyChanged(type, im.TargetMethods[k], true, helper);
						else if (im.InterfaceMethods[k].Name == "remove_PropertyChanged")
							impl = OverridePropertyChanged(type, im.TargetMethods[k], false, helper);

						// Methods other than the two event accessors get no override and keep the
						// base implementation.
						if (impl != null)
							type.DefineMethodOverride(impl, im.InterfaceMethods[k]);
					}
					// Handlers of a private base event are held by the helper only, so the helper
					// raises the notifications.
					if (im.TargetMethods.Any(m => m.IsPrivate))
						baseOnPropertyChanged = null;
				}
				else
				{
					// define INotifyPropertyChanged, implemented by helper.
					ImplementINotifyPropertyChanged(type, helper, out baseOnPropertyChanged);
				}

				ImplementOnPropertyChanged(type, helper, baseOnPropertyChanged);
			}

			/// <summary>
			/// Implements the <see cref="System.ComponentModel.IEditableObject"/> interface on <paramref name="type"/>,
			/// delegating members to Row if it implements the interface.
			/// </summary>
			/// <param name="type">The type that is being built, that thus becomes an item in a view.</param>
			private void ImplementIEditingObject(TypeBuilder type)
			{
				MethodInfo getRowMethod = typeof(IViewRowItem).GetMethod("GetRow");
				type.AddInterfaceImplementation(typeof(System.ComponentModel.IEditableObject));

				foreach (MethodInfo method in typeof(System.ComponentModel.IEditableObject).GetMethods())
				{
					// NewSlot gives these methods their own slots; the base type cannot already
					// have IEditableObject because GenerateExtendedType rejects that case.
					MethodBuilder methodBuilder = type.DefineMethod(method.Name, MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.NewSlot);
					ILGenerator gen = methodBuilder.GetILGenerator();
					gen.DeclareLocal(typeof(ViewRow));
					var endLabel = gen.DefineLabel();

					// Load the row, i.e. this.GetRow()
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Callvirt, getRowMethod);
					gen.Emit(OpCodes.Stloc_0);

					// If the row is null, we don't call the editable object methods, just return
					gen.Emit(OpCodes.Ldloc_0);
					// Items not yet attached to a row make BeginEdit, EndEdit and CancelEdit
					// no-ops instead of failing on a null row.
					gen.Emit(OpCodes.Brfalse_S, endLabel);

					gen.Emit(OpCodes.Ldloc_0);
					// Invoke this method on the return value.
					gen.Emit(OpCodes.Callvirt, method);

					gen.MarkLabel(endLabel);
					gen.Emit(OpCodes.Ret);

					type.DefineMethodOverride(methodBuilder, method);
				}
			}

			/// <summary>
			/// Defines the GetRow and SetRow methods of <see cref="IViewRowItem"/> in <paramref name="type"/>.
			/// </summary>
			/// <param name="type">The class that is being built.</param>
			/// <param name="helper">Reference to the <see cref="ViewItemEnhancementHelper"/> instance.</param>
			private void DefineRowProperty(TypeBuilder type, MethodInfo helper)
			{
				const MethodAttributes attrs = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.NewSlot;

				// MethodBuilder.SetReturnType and SetParameters signatures are inconsistent
				// w.r.t. List<_> and array overloads.

				// get

				MethodBuilder get = type.DefineMethod("GetRow", attrs);
				get.SetReturnType(typeof(ViewRow));
				ILGenerator gen = get.GetILGenerator();

				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Call, helper); // this.___getHelper()
				gen.Emit(OpCodes.Call, helper.ReturnType.GetMethod("get_Row")); // this.___getHelper().Row

				gen.Emit(OpCodes.Ret); // return this.___getHelper().Row

				// set

				MethodBuilder set = type.DefineMethod("SetRow", attrs, CallingConventions.Standard, typeof(void), new Type[] { typeof(ViewRow) });
				// Parameter position 0 names the return value in Reflection.Emit, not the first
				// argument; the argument itself keeps no name.
				set.DefineParameter(0, ParameterAttributes.None, "value");

				gen = set.GetILGenerator();

				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Call, helper); // this.___getHelper()
				gen.Emit(OpCodes.Ldarg_1); // value
				gen.Emit(OpCodes.Call, helper.ReturnType.GetMethod("set_Row")); // this.___getHelper().Row = value

				gen.Emit(OpCodes.Ret); // return
			}

			/// <summary>
			/// Defines the <see cref="object.ToString"/> method in <paramref name="type"/> by calling the appropriate method on the helper instance.
			/// </summary>
			/// <param name="type">The class that is being built.</param>
			/// <param name="helper">Reference to the <see cref="ViewItemEnhancementHelper"/> instance.</param>
			private void DefineToStringMethod(TypeBuilder type, MethodInfo helper)
			{
				MethodBuilder method = type.DefineMethod("ToString", MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig);
				method.SetReturnType(typeof(string));
				ILGenerator gen = method.GetILGenerator();

				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Call, helper); // this.___getHelper()
				gen.Emit(OpCodes.Call, helper.ReturnType.GetMethod("RowToString")); // this.___getHelper().RowToString()

				gen.Emit(OpCodes.Ret);
			}

			/// <summary>
			/// Defines the explicit implementation of the <c>OnPropertyChanged</c> method defined
			/// in the private part of the <see cref="IViewRowItem"/> interface.
			/// </summary>
			/// <param name="type">The type that is being enhanced.</param>
			/// <param name="helper">The <see cref="ViewItemEnhancementHelper"/> method.</param>
			/// <param name="baseOnPropertyChanged">Optionally the method to call if it exists.</param>
			private void ImplementOnPropertyChanged(TypeBuilder type, MethodInfo helper, MethodInfo baseOnPropertyChanged)
			{
				const MethodAttributes attrs = MethodAttributes.Private | MethodAttributes.Virtual | MethodAttributes.HideBySig;
				MethodBuilder method = type.DefineMethod("IViewRowItem.OnPropertyChanged", attrs, typeof(void), new Type[] { typeof(string) });
				method.DefineParameter(1, ParameterAttributes.None, "propertyName");

				type.DefineMethodOverride(method, typeof(IViewRowItem).GetMethod("OnPropertyChanged"));

				ILGenerator gen = method.GetILGenerator();
				gen.Emit(OpCodes.Ldarg_0); // this

				// A private base OnPropertyChanged cannot be called from the derived type, so it
				// is treated like a missing one and the helper fallback is used.
				if (baseOnPropertyChanged != null && (baseOnPropertyChanged.IsPublic || baseOnPropertyChanged.IsFamily))
				{
					// call the base method
					gen.Emit(OpCodes.Ldarg_1); // this, propertyName
					gen.Emit(OpCodes.Call, baseOnPropertyChanged); // this.base.OnPropertyChanged(propertyName)
				}
				else
				{
					// a base virtual method doesn't exist:
					// fall back to explicit implementation of INotifyPropertyChanged

					gen.Emit(OpCodes.Call, helper); // this.___getHelper()
					gen.Emit(OpCodes.Ldarg_1); // this.___getHelper(), propertyName
					gen.Emit(OpCodes.Call, typeof(ViewItemEnhancementHelper).GetMethod("OnPropertyChanged")); // this.___getHelper().OnPropertyChanged(propertyName)
				}

				gen.Emit(OpCodes.Ret);
			}

			/// <summary>
			/// Defines an explicit implementation of the <see cref="System.ComponentModel.INotifyPropertyChanged"/> events,
			/// and the <c>OnPropertyChanged</c> method defined in the private part of the <see cref="IViewRowItem"/> interface.
			/// </summary>
			/// <param name="type">The type that is being enhanced.</param>
			/// <param name="helper">The <see cref="ViewItemEnhancementHelper"/> method.</param>
			/// <param name="onPropertyChanged">The <c>OnPropertyChanged</c> method of the <see cref="IViewRowItem"/> interface.</param>
			private void ImplementINotifyPropertyChanged(TypeBuilder type, MethodInfo helper, out MethodInfo onPropertyChanged)
			{
				// NewSlot is required because these methods are new members of the generated type
				// and must not silently take over a base method with the same name and signature.
				const MethodAttributes attrs = MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.HideBySig | MethodAttributes.NewSlot;

				type.AddInterfaceImplementation(typeof(System.ComponentModel.INotifyPropertyChanged));

				Func<string, MethodBuilder> defineMethod = methodName =>
				{
					MethodInfo method = typeof(ViewItemEnhancementHelper).GetMethod(methodName);
					ParameterInfo[] parameters = method.GetParameters();
					MethodBuilder impl = type.DefineMethod(method.Name, attrs, method.ReturnType, parameters.Select(p => p.ParameterType).ToArray());
					for (int i = 0; i < parameters.Length; i++)
						impl.DefineParameter(i + 1, parameters[i].Attributes, parameters[i].Name);

					ILGenerator gen = impl.GetILGenerator();
					gen.Emit(OpCodes.Ldarg_0); // this
					gen.Emit(OpCodes.Call, helper); // this.___getHelper()
					for (int i = 0; i < parameters.Length; i++)
						gen.Emit(OpCodes.Ldarg, i + 1);
					gen.Emit(OpCodes.Call, method);
					gen.Emit(OpCodes.Ret);

					// OnPropertyChanged has no counterpart on INotifyPropertyChanged, so only the
					// two event accessors get an interface override.
					MethodInfo impled = typeof(System.ComponentModel.INotifyPropertyChanged).GetMethod(methodName);
					if (impled != null)
						type.DefineMethodOverride(impl, impled);
					return impl;
				};

				EventBuilder eventBuilder = type.DefineEvent("PropertyChanged", EventAttributes.None, typeof(System.ComponentModel.PropertyChangedEventHandler));
				eventBuilder.SetAddOnMethod(defineMethod("add_PropertyChanged"));
				eventBuilder.SetRemoveOnMethod(defineMethod("remove_PropertyChanged"));

				onPropertyChanged = defineMethod("OnPropertyChanged");
			}

			/// <summary>
			/// If <paramref name="baseMethod"/> is an implementation of INotifyPropertyChanged, defines an override calling the helper method that emulates this event.
			/// Since most APIs that support INotifiyPropertyChanged require an explicit implementation, we've to take care of it here; otherwise the LiveView won't be updated when this properties change.
			/// </summary>
			/// <param name="type">The class that is being built.</param>
			/// <param name="baseMethod">The method that is being overriden; should be the @add or @remove method of the INotifyPropertyChanged interface.</param>
			/// <param name="increase">True iff <paramref name="baseMethod"/> is the @add method.</param>
			/// <param name="helper">The MethodInfo object for the <c>_____helper</c> method defined in the new type.</param>
			/// <returns>The method builder object for the new method.</returns>
			private MethodInfo OverridePropertyChanged(TypeBuilder type, MethodInfo baseMethod, bool increase, MethodInfo helper)
			{
				ParameterInfo param = baseMethod.GetParameters().Single();
				// The attributes follow the base accessor, so a virtual base accessor is
				// overridden in place; for a final one, which is what a non-virtual interface
				// implementation compiles to, NewSlot is added.
				MethodAttributes attributes = GetAccessorAttributes(baseMethod);
				MethodBuilder newMethod = type.DefineMethod(baseMethod.Name, attributes, baseMethod.ReturnType, new Type[] { param.ParameterType });
				newMethod.DefineParameter(1, ParameterAttributes.None, "value");
				ILGenerator gen = newMethod.GetILGenerator();

				// The handler is first registered with the helper and then passed on to the base
				// accessor when it is not private, so subscribers are reached both by the helper's
				// notifications and by the base type's own events.
				gen.Emit(OpCodes.Ldarg_0);
				gen.Emit(OpCodes.Call, helper);
				gen.Emit(OpCodes.Ldarg_1);
				string helperMethod = increase ? "add_PropertyChanged" : "remove_PropertyChanged";
				gen.Emit(OpCodes.Call, helper.ReturnType.GetMethod(helperMethod));
				if (!baseMethod.IsPrivate)
				{
					gen.Emit(OpCodes.Ldarg_0);
					gen.Emit(OpCodes.Ldarg_1);
					gen.Emit(OpCodes.Call, baseMethod);
				}
				gen.Emit(OpCodes.Ret);

				return newMethod;
			}

			/// <summary>
			/// Adds a read-write property to the <paramref name="type"/> currently generated.
			/// </summary>
			/// <param name="type">The current type.</param>
			/// <param name="name">Property name.</param>
			/// <param name="propType">Property type.</param>
			/// <param name="helper">The method returning the <see cref="ViewItemEnhancementHelper"/> instance.</param>
			/// <param name="propToOverride">The overriden property, suitable for reflection, or <c>null</c>.</param>
			/// <param name="storageField">The field storing the property value or <c>null</c>.</param>
			/// <returns>The property builder corresponding to the new property.</returns>
			protected PropertyBuilder DefineProperty(TypeBuilder type, string name, Type propType, MethodInfo helper, PropertyInfo propToOverride, out FieldInfo storageField)
			{
				// The property type is widened to its nearest public base type so the generated
				// module can reference it. For example, an internal class deriving from a public
				// one is stored and exposed as the public base.
				for (; !propType.IsGloballyPublic(); propType = propType.BaseType) { }

				bool useStorageField = true;
				if (propToOverride != null)
				{
					// A non-virtual getter cannot be overridden, so the generated accessor would
					// never run when the property is accessed through the base type. This is only
					// allowed for types registered in TypesWithoutVirtualProperties.
					if (!propToOverride.GetGetMethod(true).IsVirtual)
					{
						if (!ViewItemEnhancement.TypesWithoutVirtualProperties.Contains(type.BaseType) &&
							!ViewItemEnhancement.TypesWithoutVirtualProperties.Contains(propToOverride.DeclaringType))
							throw new PropertyIsNotVirtualException(propToOverride, null, type.BaseType);

						// the non-virtual base accessors are called directly
						useStorageField = false;
					}
				}

				storageField = null;
				if (useStorageField)
				{
					// The field is public so expression trees built in other assemblies can bind
					// initialisers to it directly, which skips the setter and its change tracking
					// at construction time.
					FieldBuilder buf = type.DefineField("__LiveLinqStorageFor____" + name, propType, FieldAttributes.Public);
					buf.SetCustomAttribute(CreatePropertyDescriptorAttribute(name, false));
					storageField = buf;
				}

				PropertyBuilder prop = type.DefineProperty(name, PropertyAttributes.None, propType, null);
				// The property is marked as ignored and its storage field carries the name
				// instead, so the name is not reported twice.
				prop.SetCustomAttribute(CreatePropertyDescriptorAttribute(null, true));
				prop.SetGetMethod(DefineGetter(type, name, propToOverride, helper, propType, storageField));
				prop.SetSetMethod(DefineSetter(type, name, propToOverride, helper, propType, storageField));
				return prop;
			}

			/// <summary>
			/// Creates a custom attribute builder initialized with a <see cref="PropertyDescriptorAttribute"/>.
			/// </summary>
			/// <param name="name">The original name for this property (may be <c>null</c>).</param>
			/// <param name="ignore">Whether the property should be indexed.</param>
			/// <returns>The custom attribute builder.</returns>
			private CustomAttributeBuilder CreatePropertyDescriptorAttribute(string name, bool ignore)
			{
				Type attrType = typeof(PropertyDescriptorAttribute);
				ConstructorInfo attrInit = attrType.GetConstructors().Single();
				return new CustomAttributeBuilder(attrInit, EmptyArray<object>.Instance, new PropertyInfo[] { attrType.GetProperty("Name"), attrType.GetProperty("Ignore") }, new object[] { name, ignore });
			}

			/// <summary>
			/// Returns the attributes for the getter and setter method of the property currently being defined.
			/// </summary>
			/// <param name="baseMethod">The accessor method defined in the base class of the generated class; may be <c>null</c>.</param>
			/// <returns>The requested attributes.</returns>
			private MethodAttributes GetAccessorAttributes(MethodInfo baseMethod)
			{
				MethodAttributes mAttrs = MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName;
				// the new property overrides the base property
				if (baseMethod != null && baseMethod.IsVirtual)
				{
					mAttrs |= MethodAttributes.Virtual;
					// A final virtual base method cannot be overridden, so NewSlot defines a new
					// slot with the same name; the interface override in ImplementIViewRowItem
					// then maps the interface to it.
					if (baseMethod.IsFinal)
					{
						mAttrs |= MethodAttributes.NewSlot;
					}
				}
				return mAttrs;
			}

			/// <summary>
			/// Defines a property getter implementation that calls the <see cref="ViewItemEnhancementHelper.Get{T}"/> method.
			/// </summary>
			/// <param name="type">The type that is being built.</param>
			/// <param name="propName">Name of the property to define.</param>
			/// <param name="baseProp">The property that is being overridden, or null.</param>
			/// <param name="helper">The MethodInfo identifying the <c>_____helper</c> method.</param>
			/// <param name="propType">The actual property type.</param>
			/// <returns>The MethodBuilder for the method being defined.</returns>
			private MethodBuilder DefineGetter(TypeBuilder type, string propName, PropertyInfo baseProp, MethodInfo helper, Type propType, FieldInfo storeField)
			{
				MethodInfo originalGetter = baseProp == null ? null : baseProp.GetGetMethod(true);

				string getterName = originalGetter == null ? "get_" + propName : originalGetter.Name;

				MethodBuilder methodBuilder = type.DefineMethod(getterName, GetAccessorAttributes(originalGetter), propType, Type.EmptyTypes);
				ILGenerator gen = methodBuilder.GetILGenerator();
				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Call, helper); // this.___getHelper()
				gen.Emit(OpCodes.Ldstr, propName); // this.___getHelper(), "EmployeeName"
				gen.Emit(OpCodes.Ldarg_0); // this.___getHelper(), "EmployeeName", this
				if (storeField != null)
					gen.Emit(OpCodes.Ldfld, storeField); // this.___getHelper(), "EmployeeName", this.EmployeeName
				else
				gen.Emit(OpCodes.Call, originalGetter); // this.___getHelper(), "EmployeeName", this.get_EmployeeName()
				// The helper's Get receives the raw stored value and decides what the getter
				// returns.
				gen.Emit(OpCodes.Call, helper.ReturnType.GetMethod("Get").MakeGenericMethod(methodBuilder.ReturnType)); // this.___getHelper().Get<string>("EmployeeName", this.get_EmployeeName())
				gen.Emit(OpCodes.Ret); // return this.___getHelper().Get<string>("EmployeeName", this.get_EmployeeName())

				return methodBuilder;
			}

			/// <summary>
			/// Defines a property setter implementation that calls the <see cref="ViewItemEnhancementHelper.Set{T}"/> method.
			/// </summary>
			/// <param name="type">The type that is being built.</param>
			/// <param name="propName">Name of the property to define.</param>
			/// <param name="baseProp">The property that is being overridden, or null.</param>
			/// <param name="helper">The MethodInfo identifying the <c>_____helper</c> method.</param>
			/// <param name="propType">The actual property type.</param>
			/// <returns>The MethodBuilder for the method being defined.</returns>
			private MethodBuilder DefineSetter(TypeBuilder type, string propName, PropertyInfo baseProp, MethodInfo helper, Type propType, FieldInfo storeField)
			{
				MethodInfo originalSetter = baseProp == null ? null : baseProp.GetSetMethod(true);

				string setterName = originalSetter == null ? "set_" + propName : originalSetter.Name;

				MethodBuilder methodBuilder = type.DefineMethod(setterName, GetAccessorAttributes(originalSetter), typeof(void), new Type[] { propType });
				methodBuilder.DefineParameter(1, ParameterAttributes.None, "value");
				ILGenerator gen = methodBuilder.GetILGenerator();
				Label updatedLabel = gen.DefineLabel();
				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Call, helper); // this.___getHelper()
				gen.Emit(OpCodes.Ldstr, propName); // this.___getHelper(), "EmployeeName"
				gen.Emit(OpCodes.Ldarg_1); // this.___getHelper(), "EmployeeName", value
				gen.Emit(OpCodes.Call, helper.ReturnType.GetMethod("Set").MakeGenericMethod(propType)); // bool updated = this.___getHelper().Set<string>("EmployeeName", value)
				// When the helper's Set returns true it has handled the value itself, and the
				// store into the field or base setter is skipped; only on false is the value
				// written locally.
				gen.Emit(OpCodes.Brtrue, updatedLabel); // if (updated) goto updated;
				gen.Emit(OpCodes.Ldarg_0); // this
				gen.Emit(OpCodes.Ldarg_1); // this, value
				if (storeField != null)
					gen.Emit(OpCodes.Stfld, storeField); // first a set this.EmployeeName = value
				else
				gen.Emit(OpCodes.Call, originalSetter); // this.set_EmployeeName(value)

				gen.MarkLabel(updatedLabel);
				gen.Emit(OpCodes.Ret); // return / updated: return

				return methodBuilder;
			}
		}

		/// <summary>
		/// Generator to copy a type and to apply getters and setter to the properties specified in another type.
		/// </summary>
		private class ExtendedClassGenerator : Generator
		{
			protected override IEnumerable<Tuple<string, Type>> GetProperties(ClassDefinition def)
			{
				var extDef = (ExtendedClassDefinition)def;
				return extDef.Properties.Select(p => Tuple.Create(p.Name, p.PropertyType));
			}

			protected override void ImplementProperties(ClassDefinition def, TypeBuilder type, MethodInfo helper, Dictionary<string, FieldInfo> storageFields)
			{
				var extDef = (ExtendedClassDefinition)def;

				// define all properties taken from the given extDef
				foreach (PropertyInfo extProp in extDef.Properties)
				{
					FieldInfo storageField;
					// Only properties backed by a storage field are recorded; a property using
					// non-virtual base accessors has none, so callers must use TryGetValue.
					DefineProperty(type, extProp.Name, extProp.PropertyType, helper, extProp, out storageField);
					if (storageField != null)
						storageFields.Add(extProp.Name, storageField);
				}
			}
		}

		/// <summary>
		/// Generator to create new object providing typed getter and setter for all given new properties.
		/// </summary>
		private class NewClassGenerator : Generator
		{
			protected override IEnumerable<Tuple<string, Type>> GetProperties(ClassDefinition def)
			{
				var newDef = (NewClassDefinition)def;
				return newDef.Properties;
			}

			protected override void ImplementProperties(ClassDefinition def, TypeBuilder type, MethodInfo helper, Dictionary<string, FieldInfo> storageFields)
			{
				var newDef = (NewClassDefinition)def;
				// define all properties given through newDef, which form a scalar type
				foreach (Tuple<string, Type> newProp in newDef.Properties)
				{
					string propertyName = newProp.Item1;
					Type propertyType = newProp.Item2;
					FieldInfo storageField;
					// No base property is passed in, so a storage field is always created here and
					// the Add never receives null. A duplicate property name would make Add throw.
					DefineProperty(type, propertyName, propertyType, helper, null, out storageField);
					storageFields.Add(propertyName, storageField);
				}
			}
		}


		/// <summary>
		/// Return the already created extended type for the given class definition, or a new one if no one exists.
		/// </summary>
		/// <param name="def">The class definition of the type to extend.</param>
		/// <returns>The extended type.</returns>
		public static GeneratorResult GetExtendedType(ClassDefinition def)
		{
			// The lock covers both the lookup and the generation, so the same definition is never
			// emitted twice. A counter advanced under the lock makes each name suffix unique, for example
			// Order_Extended0, then Order_Extended1.
			GeneratorResult type;

			// exactly one thread can get a new node at a time
			lock (_typeCache)
			{
				if (!_typeCache.TryGetValue(def, out type))
				{
					string name = string.Format("{0}_Extended{1}", def.BaseType.Name, _typeCounter++);
					ViewItemEnhancement.Generator generator;
					if (def is ExtendedClassDefinition)
						generator = new ExtendedClassGenerator();
					else
						generator = new NewClassGenerator();
					_typeCache[def] = type = generator.GenerateExtendedType(def, name);
				}
			}

			return type;
		}

		#endregion Nested types

		#region Operations

		/// <summary>
		/// Keys rely on the definitions' value equality, so equal projections reuse one generated
		/// type. Entries are never removed, so every distinct definition keeps its type for the
		/// life of the process.
		/// </summary>
		private static Dictionary<ClassDefinition, GeneratorResult> _typeCache = new Dictionary<ClassDefinition, GeneratorResult>();
		/// <summary>
		/// Number of type names handed out so far; read and incremented under the lock on <see cref="_typeCache"/>.
		/// </summary>
		private static int _typeCounter;
		/// <summary>
		/// Replaces all <see cref="LambdaExpression">expression trees</see> and uses of implicitly emitted delegates in the <paramref name="expression"/>
		/// with the same ones but with only reference to extended or new types that have implicitly emitted getters and setters for scalar properties.
		/// </summary>
		/// <param name="expression">The tree to traverse.</param>
		/// <returns>A new lambda expression.</returns>
		public static LambdaExpression ExtendTypes(LambdaExpression expression)
		{
			return (LambdaExpression)expression.Replace(x =>
			{
				if (x.NodeType == ExpressionType.Quote)
					return x; // nothing special to do, or just transform the inner lambda expression, but quotes are rare

				MemberInitExpression memberInit = x as MemberInitExpression;
				if (memberInit != null)
				{
					try
					{
						return ExtendMemberInit(memberInit);
					}
					catch (PropertyIsNotVirtualException e)
					{
						// The exception is thrown again with the whole lambda attached, so the
						// message can show the query and not just the inner initialiser.
						throw new PropertyIsNotVirtualException(e.Property, expression, e.ResultType);
					}
				}

				// Only anonymous constructions boxed to object are rewritten; the cast keeps the
				// node's type, so the surrounding tree stays well-typed.
				if (x.NodeType == ExpressionType.Convert && x.Type == typeof(object))
				{
					var c = (UnaryExpression)x;
					var newAnonymous = AsNewAnonymous(c.Operand);
					if (newAnonymous != null)
						return System.Linq.Expressions.Expression.Convert(ExtendAnonymous(newAnonymous), typeof(object));
				}

				return ExpressionExtensions.Nothing;
			});
		}

		private static bool ShouldRaiseException(LambdaExpression lambda, NewExpression nex)
		{
			// Any projection that is not the lambda body itself counts as a failure case.
			if (nex != lambda.Body)
				return true;

			var lambdaParams = lambda.Parameters;
			// Lambdas with "$VB$" parameter names are exempt from the exception.
			if (lambdaParams.Any(p => p.Name.StartsWith("$VB$")))
				return false;

			var nexArgs = nex.Arguments;
			// A two-argument constructor that just pairs the two lambda parameters, in either
			// order, is treated as exempt.
			if (lambdaParams.Count == 2 && nexArgs.Count == 2)
			{
				var p1 = lambdaParams[0];
				var p2 = lambdaParams[1];
				var a1 = nexArgs[0];
				var a2 = nexArgs[1];
				if ((a1 == p1 && a2 == p2) || (a1 == p2 && a2 == p1))
					return false;
			}

			if (lambdaParams.Count == 1 && nexArgs.Count == 2)
			{
				var p1 = lambdaParams[0];
				var a1 = nexArgs[0];
				{
					if (a1 == p1)
						return false;
				}
			}

			// For VB anonymous types, the case where the leading members just pass through the
			// lambda parameters under the same names is treated as exempt.
			if (nex.Type.Name.StartsWith("VB$AnonymousType") && nex.Members != null && nex.Members.Count > lambda.Parameters.Count)
				if (lambda.Parameters.Select((p, i) => (nex.Arguments[i] == p) && nex.Members[i].Name == p.Name).All(x => x))
					return false;

			return true;
		}

		internal static NewExpression AsNewAnonymous(Expression expr)
		{
			NewExpression nex = expr as NewExpression;
			if (nex == null)
				return null;
			// A NewExpression with Members all being properties is treated as an anonymous-style
			// projection; plain constructor calls have no Members.
			if (nex.Members == null || !nex.Members.All(m => m is PropertyInfo))
				return null;
			return nex;
		}

		private static Expression ExtendMemberInit(MemberInitExpression memberInit)
		{
			Expression noChange = ExpressionExtensions.Nothing;
			ConstructorInfo ctor = memberInit.NewExpression.Constructor;
			// Types already marked as enhanced are left unchanged, so they are not subclassed
			// again.
			var CustomAttribute = memberInit.NewExpression.Type.IsDefined(typeof (EnhancedObjectAttribute), true);
			if (CustomAttribute)
			{
				return noChange;
			}
			// The replacement constructor must be callable from the generated module, so
			// non-public constructors or parameter types disable the rewrite.
			if (ctor == null || !ctor.IsGloballyPublic() || !ctor.GetParameters().All(p => p.ParameterType.IsGloballyPublic()))
				return noChange;

			Type newType = memberInit.NewExpression.Type;

			// do not try to extend sealed or non-class types
			if (newType.IsSealed || !newType.IsClass)
				return noChange;

			var getters = memberInit.Bindings.OfType<MemberBinding>()
				.Select(b => new { b, prop = b.Member as PropertyInfo })
				.Where(a => a.prop != null)
				.Select(a => a.prop)
				.ToList();

			if (!getters.Any())
				return noChange; // no property is initialized

			// define a new type
			var property = new ExtendedClassDefinition(memberInit.NewExpression.Type, getters);
			Type[] ctorParamTypes = ctor.GetParameters().Select(p => p.ParameterType).ToArray();
			var generatorResult = GetExtendedType(property);

			// Looked up by the original parameter types; it is null if that constructor was not
			// cloned.
			ConstructorInfo newCtor = generatorResult.GeneratedClass.GetConstructor(ctorParamTypes);

			MemberBinding[] initializers = memberInit.Bindings.Select(b =>
			{
				var assignment = b as MemberAssignment;
				var prop = b.Member as PropertyInfo; // since we created a new type with all necessary properties
				FieldInfo storeField;
				// Bindings for properties with a storage field write the field directly; all other
				// bindings, including those through non-virtual base accessors, stay as they were.
				if (assignment != null && prop != null && generatorResult.StorageFields.TryGetValue(prop.Name, out storeField))
					return System.Linq.Expressions.Expression.Bind(storeField, assignment.Expression);
				return b;
			}).ToArray();

			// The result is cast back to the original type so consumers of the tree still see the
			// declared projection type.
			return System.Linq.Expressions.Expression.Convert(
				System.Linq.Expressions.Expression.MemberInit(
					System.Linq.Expressions.Expression.New(newCtor, memberInit.NewExpression.Arguments),
					initializers
				),
				memberInit.Type
			);
		}

		private static Expression ExtendAnonymous(NewExpression newAnonymous)
		{
			var newDef = new NewClassDefinition();
			foreach (PropertyInfo property in newAnonymous.Members)
				newDef.Properties.Add(Tuple.Create(property.Name, property.PropertyType));
			GeneratorResult generatorResult = GetExtendedType(newDef);

			MemberBinding[] initializers = new MemberBinding[newAnonymous.Members.Count];
			for (int i = 0; i < initializers.Length; i++)
			{
				PropertyInfo prop = (PropertyInfo)newAnonymous.Members[i];
				// NewClassGenerator gives every property a storage field, so this indexer lookup
				// always finds one.
				FieldInfo storeField = generatorResult.StorageFields[prop.Name];
				initializers[i] = System.Linq.Expressions.Expression.Bind(storeField, newAnonymous.Arguments[i]);
			}

			return System.Linq.Expressions.Expression.MemberInit(
				System.Linq.Expressions.Expression.New(generatorResult.GeneratedClass),
				initializers
			);
		}

		/// <summary>
		/// If <paramref name="expression"/> has an anonymous type as a result, it is converted to boxed <c>object</c> so that a cast can be done.
		/// </summary>
		/// <param name="expression">Any expression; must be a lambda expression.</param>
		/// <returns>The updated lambda expression, or <c>null</c> if the result type was not an anonymous type.</returns>
		internal static LambdaExpression ConvertToDynamic(LambdaExpression expression)
		{
			NewExpression newAnonymous = AsNewAnonymous(expression.Body);
			if (newAnonymous != null)
				return System.Linq.Expressions.Expression.Lambda(System.Linq.Expressions.Expression.Convert(newAnonymous, typeof(object)), expression.Parameters.ToArray());

			// A body that is already an anonymous construction boxed to object is accepted
			// unchanged.
			if (expression.Body.Type == typeof(object) && AsNewAnonymous(expression.Body.StripConversion()) != null)
				return expression; // already good ...

			return null; // representation not suitable for value type projection
		}

		#endregion Operations
	}
}
