/*
 * Turns a one- or two-parameter lambda into property bindings and uses them to keep view rows
 * current, to wire updater properties back to source properties, to say whether result members
 * still hold argument references, and to build property descriptors for the result.
 * PropertyBindingResolver walks the lambda body and yields a PropertyBindingMap in one of two
 * modes. In property-chain mode the whole body is one member path off a parameter. Otherwise it
 * holds one binding per result member, each pairing a target member path with a source function.
 * Until _bindings is assigned, most queries answer null or false, or fall back to plain reflection
 * over the types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using System.Reflection;
using System.ComponentModel;

namespace C1.LiveLinq.LiveViews.Transformation
{
    /// <summary>
    /// The debugger shows the lambda that GetFunction returns, so each instance can be told apart
    /// by its function.
    /// </summary>
    [DebuggerDisplay("{Function}")]
    internal abstract class Transformation<TResult> : IViewResultInfo, IArgRefPreservation
    {
        /// <summary>
        /// Keyed on the open generic type, so every TResult shares one tracing switch; it is read
        /// once per closed type.
        /// </summary>
        private static readonly bool Tracing = Trace.IsEnabledFor(typeof(Transformation<>));
        /// <summary>
        /// Rows of anonymous result types are never maintained in place: TryMaintainRow bails out
        /// for them and UpdateRow falls back to Retransform.
        /// </summary>
        private readonly bool _resultIsAnonymous = ReflectionExtensions.IsAnonymous(typeof(TResult));

        /// <summary>
        /// Null until resolved; holds either a PropertyChain or a set of bindings keyed by target
        /// property name.
        /// </summary>
        internal PropertyBindingMap _bindings;
        private ViewImpl<TResult> _owner;
        /// <summary>
        /// While nonzero, UpdateRow skips its early Modify notification for changed-argument
        /// modifications; an unpinning row still raises it.
        /// </summary>
        internal int _suppressRaiseModified = 0;

        /// <summary>
        /// Given a source parameter ordinal, says whether source properties reached through that
        /// parameter may receive updates.
        /// </summary>
        protected delegate bool IsUpdateTargetDelegate(int sourcePropertyParamOrdinal);

        protected abstract LambdaExpression GetFunction();

        /// <summary>
        /// Builds a fresh result item for the row; UpdateRow calls it when the current item cannot
        /// be kept and updated in place.
        /// </summary>
        public abstract TResult Retransform(ViewRow<TResult> row);

        /// <summary>
        /// May return null for a parameter with no known source; every caller here checks for that.
        /// </summary>
        protected abstract IViewResultInfo GetSourceInfo(int paramOrdinal);

        public abstract bool IsResultPreservesArgRef { get; }

        protected Transformation()
        {
        }

        /// <summary>
        /// Requires resolved bindings; walks the dictionary's values.
        /// </summary>
        internal IEnumerable<PropertyBinding> EnumerateBindings()
        {
            return _bindings.Values;
        }

        #region Binding retrieval
        /// <summary>
        /// Matches on the top-level target property name only, and returns the first match in
        /// dictionary order.
        /// </summary>
        public ExpressionBinding GetBindingByTargetPropertyName(string propertyName)
        {
            return _bindings.Values.FirstOrDefault(p => p.TargetProperty.Name == propertyName);
        }

        /// <summary>
        /// Chain mode hands the question to the source of the chained parameter. For a chain x
        /// =&gt; x.Customer and target Name, it asks that source for Customer.Name. A null target
        /// in binding mode yields a ResultBinding over the whole function; any other target gets
        /// the first binding whose path is a prefix of it.
        /// </summary>
        public ExpressionBinding GetBindingOf(PropertyPath targetProperty)
        {
            if (_bindings == null)
                return null;

            if (_bindings.IsPropertyChain)
            {
                var source = GetSourceInfo(_bindings.PropertyChain.ParamOrdinal);
                if (source == null)
                    return null;

                var path = _bindings.PropertyChain.Path;
                if (targetProperty != null)
                    path = path.AddLast(targetProperty);

                return source.GetBindingOf(path);
            }

            if (targetProperty == null)
                return new ResultBinding(Function);

            return _bindings.TryFind(targetProperty);
        }
        #endregion

        public LambdaExpression Function
        {
            get { return GetFunction(); }
        }

        public ViewImpl<TResult> Owner
        {
            get
            {
                return _owner;
            }
            set
            {
                // OnOwnerChanged runs only when a different owner is set, so assigning the same
                // owner again has no effect.
                if (_owner == value)
                {
                    return;
                }

                _owner = value;
                OnOwnerChanged();
            }
        }

        protected virtual void OnOwnerChanged()
        {
        }

        /// <summary>
        /// True once bindings have been assigned, whether as a chain or as a member map.
        /// </summary>
        public bool AreBindingsResolved
        {
            get { return _bindings != null; }
        }

        #region Property Chain

        /// <summary>
        /// Reads _bindings directly, so it may only be called after resolution.
        /// </summary>
        public bool IsPropertyChain
        {
            get
            {
                return _bindings.IsPropertyChain;
            }
        }

        internal PropertyChain AsPropertyChain
        {
            get
            {
                return _bindings.PropertyChain;
            }
        }

        /// <summary>
        /// Describes a body that is nothing more than a member path off one parameter, for example
        /// p =&gt; p.Customer.Address. ParamOrdinal is 0 or 1. Path may be empty, in which case the
        /// result is the parameter itself.
        /// </summary>
        internal class PropertyChain
        {
            internal readonly int ParamOrdinal;
            internal readonly PropertyPath Path;

            public PropertyChain(int paramOrdinal, PropertyPath path)
            {
                ParamOrdinal = paramOrdinal;
                Path = path;
            }
        }
        #endregion

        #region Row maintenance

        /// <summary>
        /// Updates the existing result object property by property instead of replacing it. It
        /// returns false, and leaves the rest to the caller, when that cannot work: a value-type
        /// result (the item would be a copy), an anonymous type, unresolved bindings, a null item,
        /// or a changed value on a read-only target property. stateIsChanged is true only if at
        /// least one setter ran.
        /// </summary>
        protected bool TryMaintainRow(ViewRow<TResult> row, int ordinal, out bool stateIsChanged)
        {
            stateIsChanged = false;

            TResult targetItem = row.Item;
            if (typeof(TResult).IsValueType || _resultIsAnonymous || _bindings == null || targetItem == null)
            {
                return false;
            }

            foreach (var binding in _bindings.Values)
            {
                var newValue = binding.InvokeSourceFunction(row);
                var actualValue = binding.TargetProperty.AsProperty().GetValue(targetItem);
                // object.Equals compares boxed values by value, so an unchanged int or string is
                // not written again.
                if (!Equals(newValue, actualValue))
                {
                    if (binding.TargetProperty.IsReadOnly)
                    {
                        return false;
                    }

                    stateIsChanged = true;
                    Trace.WriteLineIf(Tracing, "New value for {0}: {1}", binding.TargetProperty.Name, newValue);
                    binding.TargetProperty.AsProperty().SetValue(targetItem, newValue);
                }
            }

            return true;
        }

        /// <summary>
        /// Brings a row up to date after a source change and returns whether the row was reported
        /// as changed. It first tries in-place maintenance, then falls back to Retransform, and
        /// reports a replacement through Owner.OnReplaced. The _isUpdating counter is raised for
        /// the whole call and restored in finally, even on exceptions.
        /// </summary>
        protected bool UpdateRow(ViewRow<TResult> row, bool resultHasRefToChangedArg, int ordinal, bool isModification)
        {
            row._isUpdating++;

            try
            {
                Trace.WriteLineIf(Tracing, "Row maintenance: " + row);

                // && binds tighter than ||, so an unpinning row always raises Modify here. A
                // changed-argument modification raises it only while _suppressRaiseModified is
                // zero.
                if (row.IsUnpinning || (resultHasRefToChangedArg && isModification) && _suppressRaiseModified == 0)
                {
                    Owner.OnChanged(row, RowChangeType.Modify, ordinal);
                }

                bool stateIsChanged;

                // Chain-mode results are never maintained member by member; they always go through
                // Retransform.
                if (_bindings != null && !IsPropertyChain && TryMaintainRow(row, ordinal, out stateIsChanged))
                {
                    // A Modify is raised even without new values when the result holds a reference
                    // to the changed argument, because that object's contents changed.
                    if (stateIsChanged || resultHasRefToChangedArg)
                    {
                        Owner.OnChanged(row, RowChangeType.Modify, ordinal);
                    }

                    Trace.WriteLineIf(Tracing, "Row has been maintained: " + row);
                    return true;
                }

                var replacement = Retransform(row);
                // An identical replacement needs no notification unless the result refers to the
                // changed argument.
                if (!resultHasRefToChangedArg && row.ItemIs(replacement))
                {
                    return false;
                }

                Trace.WriteLineIf(Tracing, "Replacing item: {0} -> {1}", row.Item, replacement);
                Trace.IncrementIndent();

                // The previous item is captured before assignment so OnReplaced can pass both the
                // old and the new item.
                var previousItem = row.Item;
                row.Item = replacement;

                Owner.OnReplaced(row, previousItem, ordinal);
                Trace.DecrementIndent();

                Trace.WriteLineIf(Tracing, "Row item has been reevaluated: " + row.Item);
                return true;
            }
            finally
            {
                row._isUpdating--;
            }
        }
        
        #endregion

        #region Updater
        /// <summary>
        /// A property with no source stays updatable only if it is stored in the view and its
        /// descriptor is writable. A property with a source stays updatable only if that source can
        /// be updated.
        /// </summary>
        protected void InitUpdaterProperties(UpdaterProperty[] properties)
        {
            foreach (var property in properties)
            {
                var hasSource = property.SourceProperty == null 
                    ? property.IsViewStored && !property.Descriptor.IsReadOnly 
                    : property.SourceProperty.CanBeUpdated;

                if(!hasSource)
                {
                    property.MakeNotUpdatable();
                }
            }
        }

        /// <summary>
        /// Links each target updater property to a source property and returns the source
        /// properties that updates should be written to. It returns an empty array when bindings
        /// are unresolved.
        /// </summary>
        protected UpdaterProperty[] CreateSourceProperties(UpdaterProperty[] targetProperties, IsUpdateTargetDelegate isUpdateTarget)
        {
            if (_bindings == null)
            {
                return EmptyArray<UpdaterProperty>.Instance;
            }

            if (_bindings.IsPropertyChain)
            {
                return CreatePropertyChainSourceProperties(targetProperties, isUpdateTarget);
            }

            return CreateBoundSourceProperties(targetProperties, isUpdateTarget);
        }

        private UpdaterProperty[] CreatePropertyChainSourceProperties(UpdaterProperty[] targetProperties, IsUpdateTargetDelegate isUpdateTarget)
        {
            // A chain body refers to exactly one parameter; nested lambdas are skipped while
            // walking, and Single throws if that does not hold.
            var arg = Function.Body.Expand(x => x.NodeType != ExpressionType.Lambda).OfType<ParameterExpression>().Single();
            var argOrdinal = Function.Parameters.IndexOf(arg);
            // If the chained parameter does not take updates, no source properties are made and
            // the targets keep no SourceProperty.
            if (!isUpdateTarget(argOrdinal))
            {
                return EmptyArray<UpdaterProperty>.Instance;
            }

            var sourceProperties = new UpdaterProperty[targetProperties.Length];
            for (int i = 0; i < targetProperties.Length; i++)
            {
                var property = targetProperties[i];
                // Prefixes the chain path to each target path: with chain Customer and target
                // Name, the source property is Customer.Name. Targets and sources pair up index by
                // index.
                property.SourceProperty = sourceProperties[i] = new UpdaterProperty(property.Path.AddFirst(_bindings.PropertyChain.Path));
            }
            return sourceProperties;
        }

        /// <summary>
        /// Returns the first binding whose target path is a prefix of the given path, with that
        /// prefix's length. For target Customer.Name and a binding on Customer, the length is 1. It
        /// returns null and 0 when none matches.
        /// </summary>
        private PropertyBinding FindBinding(PropertyPath targetPropertyPath, out int targetPropertyLength)
        {
            foreach (var binding in EnumerateBindings())
            {
                var bindingPath = binding.TargetProperty;
                if (targetPropertyPath.StartsWith(bindingPath))
                {
                    targetPropertyLength = bindingPath.Length;
                    return binding;
                }
            }

            targetPropertyLength = 0;
            return null;
        }

        /// <summary>
        /// For each target, finds the covering binding and resolves the source path behind it.
        /// Targets that resolve to the same (parameter ordinal, source path) share one source
        /// property object, so an update reaches that source once. The result holds only the
        /// distinct sources whose parameter is an update target.
        /// </summary>
        private UpdaterProperty[] CreateBoundSourceProperties(IEnumerable<UpdaterProperty> targetProperties, IsUpdateTargetDelegate isUpdateTarget)
        {
            var sourceMap = new SourcePropertyMap();
            int targetPropertyLength;

            foreach (var targetProperty in targetProperties)
            {
                targetProperty.Binding = FindBinding(targetProperty.Path, out targetPropertyLength);

                if (targetProperty.Binding == null)
                {
                    // Here the target is a proper prefix of some binding, for example target
                    // Address with binding Address.City. No single binding represents it, so it is
                    // marked as not stored in the view.
                    if (EnumerateBindings().Any(b => b.TargetProperty.StartsWith(targetProperty.Path)))
                    {
                        targetProperty.MakeNotViewStored();
                    }
                    continue;
                }

                var sp = ResolveSourceProperty(targetProperty, targetPropertyLength);
                if (sp != null)
                {
                    // The flag is computed before deduplication; when an earlier entry exists,
                    // that entry and its flag are used instead.
                    sp.IsUpdateTarget = isUpdateTarget(sp.ParameterOrdinal);
                    if (sourceMap.TryGetValue(targetProperty.Binding.DependParamOrdinal, sp.Path, out var existing))
                        sp = existing;
                    else
                        sourceMap.Add(targetProperty.Binding.DependParamOrdinal, sp.Path, sp);

                    targetProperty.SourceProperty = sp.Property;
                }

                // Targets with no resolvable source, or whose source parameter takes no updates,
                // are made read-only.
                if (sp == null || !sp.IsUpdateTarget)
                {
                    targetProperty.MakeNotUpdatable();
                    continue;
                }
            }

            return sourceMap.Values.Where(p => p.IsUpdateTarget).Select(p => p.Property).ToArray();
        }

        // may return null if the property cannot be resolved
        private static SourcePropertyInfo ResolveSourceProperty(UpdaterProperty targetProperty, int targetPropertyLength)
        {
            // Maps a target path to a path on the binding's source parameter; it returns null when
            // there is none.
            if (targetProperty.Binding == null)
            {
                return null;
            }

            PropertyPath sourcePath = null;
            if (targetProperty.Binding.SourceProperty != null)
            {
                // With binding Total <- Order.Amount, target Total.Value maps to
                // Order.Amount.Value. The part of the target beyond the binding is appended.
                sourcePath = targetProperty.Binding.SourceProperty;

                var suffix = targetProperty.Path.RemoveFirst(targetProperty.Binding.TargetProperty.Length);
                if (suffix.Length > 0)
                {
                    sourcePath = sourcePath.AddLast(suffix);
                }
            }
            else if (targetProperty.Binding.DoesTargetPropertyReturnSourceItem())
            {
                // For an identity binding such as Cust <- c, target Cust.Name maps to Name on the
                // parameter. The target Cust alone is the source item, not a property, so it stays
                // null.
                if (targetProperty.Path.Length != targetPropertyLength)
                {
                    sourcePath = targetProperty.Path.RemoveFirst(targetPropertyLength);
                }
            }

            if (sourcePath == null)
            {
                return null;
            }

            return new SourcePropertyInfo(sourcePath, targetProperty.Binding.DependParamOrdinal);
        }
        #endregion

        #region IArgRefPreservation implementation

        /// <summary>
        /// Answers whether the object found at the given result path is a reference taken from an
        /// argument. In chain mode the path is extended by the chain and passed to the source.
        /// Otherwise it uses the first binding at or below the path, or else asks the source behind
        /// a binding that covers only part of the path.
        /// </summary>
        public bool DoesResultPreserveArgRef(PropertyPath property)
        {
            if (_bindings == null)
                return false;

            if (_bindings.IsPropertyChain)
            {
                var transformation = GetSourceInfo(_bindings.PropertyChain.ParamOrdinal);
                return transformation != null && transformation.DoesResultPreserveArgRef(_bindings.PropertyChain.Path.AddLast(property));
            }

            foreach (var binding in EnumerateBindings())
            {
                var p1 = binding.TargetProperty;
                if (p1.StartsWith(property))
                {
                    // The binding lies at or under the asked path, so its own preservation decides
                    // the answer, even if later bindings would also match.
                    return DoesPreserveArgRef(binding);
                }

                if (property.StartsWith(p1))
                {
                    // The remainder after the binding's target, for example B when asking about
                    // A.B against a binding on A, is asked of that binding's source.
                    var p2 = property.RemoveFirst(binding.TargetProperty.Length);
                    var preservation = GetArgRefPreservation(binding);

                    if (preservation != null && preservation.DoesResultPreserveArgRef(p2))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Answers whether the result holds a reference from the given argument. A chain with an
        /// empty path is the argument itself, so that case is true without consulting the source.
        /// </summary>
        public bool DoesResultPreserveArgRef(int argOrdinal)
        {
            if (_bindings == null)
            {
                return false;
            }

            if (_bindings.IsPropertyChain)
            {
                if (_bindings.PropertyChain.ParamOrdinal != argOrdinal)
                    return false;

                if (_bindings.PropertyChain.Path.Length == 0)
                    return true;

                var transformation = GetSourceInfo(argOrdinal);
                return transformation != null && transformation.DoesResultPreserveArgRef(_bindings.PropertyChain.Path);
            }

            // In binding mode it is enough that one binding depending on that argument preserves
            // its reference.
            return _bindings.Values.Where(b => b.DependParamOrdinal == argOrdinal).Any(DoesPreserveArgRef);
        }

        /// <summary>
        /// A binding with a source property preserves the reference only if its source does so for
        /// that path. An identity binding preserves it for a reference-type target always, and for
        /// a value-type target only when the source result itself preserves argument references.
        /// </summary>
        public bool DoesPreserveArgRef(PropertyBinding binding)
        {
            IArgRefPreservation preservation = GetArgRefPreservation(binding);

            if (binding.SourceProperty != null)
            {
                return preservation != null && preservation.DoesResultPreserveArgRef(binding.SourceProperty); 
            }

            return binding.DoesTargetPropertyReturnSourceItem() && (!binding.TargetProperty.PropertyType.IsValueType || (preservation != null && preservation.IsResultPreservesArgRef));
        }
        #endregion

        /// <summary>
        /// Keys source properties by parameter ordinal and source path so that equal sources on the
        /// same parameter are merged in CreateBoundSourceProperties.
        /// </summary>
        private class SourcePropertyMap : Dictionary<SourcePropertyMap.PathAndParam, SourcePropertyInfo> 
        {
            public struct PathAndParam
            {
                public PropertyPath Path;
                public int ParameterOrdinal;

                public bool Equals(PathAndParam other)
                {
                    // Paths are compared with object.Equals, so merging depends on PropertyPath's
                    // own equality.
                    return Equals(other.Path, Path) && other.ParameterOrdinal == ParameterOrdinal;
                }

                public override bool Equals(object obj)
                {
                    if (ReferenceEquals(null, obj)) return false;
                    if (obj.GetType() != typeof(PathAndParam)) return false;
                    return Equals((PathAndParam)obj);
                }

                public override int GetHashCode()
                {
                    return ((Path != null ? Path.GetHashCode() : 0) * 397) ^ ParameterOrdinal;
                }
            }

            public bool TryGetValue(int paramOrdinal, PropertyPath path, out SourcePropertyInfo property)
            {
                var pathAndParam = new PathAndParam { ParameterOrdinal = paramOrdinal, Path = path };
                return TryGetValue(pathAndParam, out property);
            }

            public void Add(int paramOrdinal, PropertyPath path, SourcePropertyInfo property)
            {
                var pathAndParam = new PathAndParam { ParameterOrdinal = paramOrdinal, Path = path };
                Add(pathAndParam, property);
            }
        }

        /// <summary>
        /// The source info of the binding's parameter doubles as its reference-preservation oracle;
        /// it can be null.
        /// </summary>
        protected IArgRefPreservation GetArgRefPreservation(PropertyBinding binding)
        {
            return GetSourceInfo(binding.DependParamOrdinal);
        }

        #region IViewResultInfo

        /// <summary>
        /// Orders descriptors by the order in which their bindings were added; properties without a
        /// binding sort last at int.MaxValue. OrderBy is stable, so ties keep their incoming order.
        /// </summary>
        public PropertyDescriptorCollection SortProperties(PropertyDescriptorCollection props)
        {
            var orderedProps = props.Cast<PropertyDescriptor>().OrderBy(p => GetUserOrdinalForOrderBy(PropertyPath.From(p)));
            return new PropertyDescriptorCollection(orderedProps.ToArray());
        }

        public int? GetUserOrdinal(PropertyPath path)
        {
            // Falls back to a name lookup when no binding covers the path.
            var binding = GetBindingOf(path) ?? GetBindingByTargetPropertyName(path.Name);
            return binding == null ? (int?)null : binding.UserPropertyOrdinal;
        }

        private int GetUserOrdinalForOrderBy(PropertyPath path)
        {
            return GetUserOrdinal(path) ?? int.MaxValue;
        }

        internal static PropertyDescriptorCollection FallbackCreateItemPropertiesOf(PropertyPath nonEmptyPath)
        {
            return TypeInfo.GetProperties(nonEmptyPath.PropertyType);
        }

        /// <summary>
        /// Produces the properties shown for the item at a result path. In chain mode the request
        /// goes to the source. At the root it uses the extended type, or TResult, sorted by user
        /// ordinal. Below a binding with a source property or an identity binding, the source is
        /// asked with the mapped path. At exactly a binding's target it uses the binding's extended
        /// type if there is one. Every other case falls back to reflection.
        /// </summary>
        public PropertyDescriptorCollection CreateItemPropertiesOf(PropertyPath path)
        {
            if (_bindings != null) // resolved
            {
                if (_bindings.IsPropertyChain)
                {
                    var chain = _bindings.PropertyChain;

                    var source = GetSourceInfo(chain.ParamOrdinal);
                    if (source != null)
                    {
                        return source.CreateItemPropertiesOf(chain.Path.AddLast(path));
                    }
                }
                else
                {
                    if (path.Length == 0)
                    {
                        return SortProperties(TypeInfo.GetProperties(GetExtendedType() ?? typeof(TResult)));
                    }

                    var binding = GetBindingOf(path) as PropertyBinding;
                    if (binding != null)
                    {
                        if (binding.SourceProperty != null  || binding.DoesTargetPropertyReturnSourceItem())
                        {
                            var source = GetSourceInfo(binding.DependParamOrdinal);
                            if (source != null)
                            {
                                // The part of the path under the binding is rebased onto the
                                // binding's source property, for example Total.X with source
                                // Amount becomes Amount.X. An identity binding leaves it as it is.
                                var sourcePath = path.RemoveFirst(binding.TargetProperty.Length);
                                if (binding.SourceProperty != null)
                                    sourcePath = binding.SourceProperty.AddLast(sourcePath);

                                return source.CreateItemPropertiesOf(sourcePath);
                            }
                        }

                        if (path.Length == binding.TargetProperty.Length)
                        {
                            var extendedType = GetExtendedType(binding);
                            if(extendedType != null)
                            {
                                var props = TypeInfo.GetProperties(extendedType).Cast<PropertyDescriptor>()
                                    .OrderBy(p => GetUserOrdinalForOrderBy(binding.TargetProperty.AddLast(p)));

                                return new PropertyDescriptorCollection(props.ToArray());
                            }
                        }
                    }
                }
            }

            // fallback
            if (path.Length == 0)
            {
                // A chain whose source is null, or an unresolved transformation, also ends up
                // here.
                return TypeInfo.GetProperties<TResult>();
            }
            return FallbackCreateItemPropertiesOf(path);
        }

        public PropertyDescriptorCollection CreateItemProperties()
        {
            return CreateItemPropertiesOf(PropertyPath.Empty);
        }

        public Type GetExtendedType()
        {
            return GetExtendedType(GetBindingOf(null));
        }

        /// <summary>
        /// Only a source function whose body, after stripping conversions, has a type implementing
        /// IViewRowItem gives an extended type; any other binding gives null.
        /// </summary>
        public Type GetExtendedType(ExpressionBinding binding)
        {
            if (binding != null)
            {
                var expr = binding.SourceFunction.Body.StripConversion();
                if (typeof(IViewRowItem).IsAssignableFrom(expr.Type))
                {
                    return expr.Type;
                }
            }
            return null;
        }
        #endregion

        #region Property Binding Resolution
        /// <summary>
        /// Stores bindings under TargetProperty.Name. Each added binding receives the current count
        /// as its user ordinal, so ordinals follow insertion order. A second binding with the same
        /// name replaces the first.
        /// </summary>
        internal class PropertyBindingMap : Dictionary<string, PropertyBinding>
        {
            public void Add(PropertyBinding binding)
            {
                binding.UserPropertyOrdinal = Count;
                this[binding.TargetProperty.Name] = binding;
            }

            public PropertyChain PropertyChain { get; set; }

            public bool IsPropertyChain
            {
                get
                {
                    return PropertyChain != null;
                }
            }

            /// <summary>
            /// The first binding in enumeration order whose target path is a prefix of the given
            /// path wins.
            /// </summary>
            internal bool TryGetValue(PropertyPath targetProperty, out PropertyBinding binding)
            {
                binding = null;
                foreach (var b in Values)
                {
                    if (targetProperty.StartsWith(b.TargetProperty))
                    {
                        binding = b;
                        return true;
                    }
                }
                return false;
            }

            internal PropertyBinding TryFind(PropertyPath targetProperty)
            {
                PropertyBinding binding;
                TryGetValue(targetProperty, out binding);
                return binding;
            }
        }

        /// <summary>
        /// Walks a lambda body and records one binding for each leaf expression that is assigned to
        /// a result member. _returnPath is a stack of the members from the result root down to the
        /// current position. Each visit returns false when some part of the body cannot be bound,
        /// which makes the whole resolution fail.
        /// </summary>
        internal abstract class PropertyBindingResolver<TParam1, TParam2> : ExpressionVisitor<bool>
        {
            private readonly LinkedList<MemberInfo> _returnPath = new LinkedList<MemberInfo>();

            /// <summary>
            /// Source functions are compared by structure, with parameters matched by position. A
            /// later binding whose source function is equivalent to an earlier one reuses that
            /// binding's source property. The first registration for a function wins.
            /// </summary>
            private readonly Dictionary<LambdaExpression, PropertyPath> _sourceProperties
                = new Dictionary<LambdaExpression, PropertyPath>(new ExpressionEqualityComparer(
                    ExpressionComparisonOptions.ParametersByIndex));

            #region Source/Target function

            public IPropertyProvider Param1PropertiesProvider { get; set; }
            public IPropertyProvider Param2PropertiesProvider { get; set; }

            #endregion

            #region Processing bindings
            private ParameterExpression _param1;
            private ParameterExpression _param2;

            private PropertyBindingMap _bindings;

            /// <summary>
            /// Returns the bindings, or null when the body fits neither a property chain nor a
            /// bindable shape. The finally block resets per-call state so the resolver can be used
            /// again. The map to return is read before finally clears the field.
            /// </summary>
            public PropertyBindingMap Resolve(LambdaExpression function)
            {
                _param1 = function.Parameters[0];
                _param2 = function.Parameters.Count == 2
                              ? function.Parameters[1] : null;

                _bindings = new PropertyBindingMap();

                try
                {
                    var resolved = ReadPropertyChain(function);
                    if (!resolved)
                    {
                        // Only when the body is not a plain member path is it visited
                        // structurally, with outer conversions removed.
                        resolved = Visit(function.Body.StripConversion());
                    }

                    if (resolved)
                    {
                        return _bindings;
                    }

                    return null;
                }
                finally
                {
                    _bindings = null;
                    _returnPath.Clear();
                }
            }

            private void AddBinding(PropertyBinding binding)
            {
                _bindings.Add(binding);
                if (binding.SourceProperty == null)
                    return;

                // Only bindings with a source property are recorded for later reuse, keyed by the
                // source function without its result conversion.
                var queryFunc = binding.SourceFunction.RemoveResultConversion();
                PropertyPath propertyPath;

                if (_sourceProperties.TryGetValue(queryFunc, out propertyPath))
                    return;

                _sourceProperties.Add(queryFunc, binding.SourceProperty);
            }

            protected PropertyBinding CreateBinding(LambdaExpression targetFunc, LambdaExpression sourceFunc)
            {
                PropertyPath propertyPath;
                // When no equivalent source function was seen before, propertyPath stays null and
                // the binding gets no source property.
                _sourceProperties.TryGetValue(sourceFunc.RemoveResultConversion(), out propertyPath);
                return CreateBinding(targetFunc, sourceFunc, propertyPath);
            }

            protected static LambdaExpression PrepareSourceFunc(LambdaExpression targetFunc,
                                                                LambdaExpression sourceFunction)
            {
                // Casts the source function's result to the target member's type so that both
                // sides of the binding agree.
                return sourceFunction.MakeReturnType(targetFunc.Body.Type);
            }

            protected abstract PropertyBinding CreateBinding(LambdaExpression targetFunction,
                                                             LambdaExpression sourceFunc, PropertyPath sourceProperty);

            protected abstract LambdaExpression CreateIdentitySourceFunction(int paramOrdinal);

            #endregion

            #region Property Chains

            private bool ReadPropertyChain(LambdaExpression function)
            {
                var expr = function.Body;

                ParameterExpression p;
                // PropertyPath.From yields null unless the body is a member path off a parameter,
                // and it reports that parameter through p.
                var path = PropertyPath.From(expr, true, out p);
                if (path == null)
                    return false;

                // Any parameter other than the first counts as ordinal 1.
                var paramOrdinal = p == _param1 ? 0 : 1;
                _bindings.PropertyChain = new PropertyChain(paramOrdinal, path);

                return true;
            }
            #endregion

            #region ExpressionVisitor
            /// <summary>
            /// Any expression not handled more specifically becomes a leaf binding. The current
            /// return path is the target, and the expression, wrapped as a function of the
            /// parameters, is the source. With an empty return path the body is not a member
            /// construction, so resolution fails.
            /// </summary>
            protected override bool DefaultVisit(Expression exp)
            {
                var returnPathFunc = GetReturnPathFunction();
                if (returnPathFunc == null)
                {
                    return false;
                }

                var sourceFunc = _param2 == null
                                     ? exp.Function(_param1)
                                     : exp.Function(_param1, _param2);

                AddBinding(CreateBinding(returnPathFunc, sourceFunc));
                return true;
            }

            private static PropertyDescriptorCollection GetProperties(Type type)
            {
                PropertyDescriptorCollection props;
                if (type == typeof (TResult))
                    props = TypeInfo.GetProperties<TResult>();
                else
                    props = TypeInfo.GetProperties(type);
                return props;
            }

            /// <summary>
            /// A parameter assigned directly to a member becomes an identity binding for that
            /// parameter. Parameters of nested lambdas are rejected.
            /// </summary>
            protected override bool VisitParameter(ParameterExpression exp)
            {
                if (exp != _param1 && exp != _param2)
                {
                    return false;
                }

                var returnPathFunc = GetReturnPathFunction();
                if (returnPathFunc == null)
                {
                    return false;
                }

                LambdaExpression queryFunc = _param2 != null
                                    ? (exp != _param1
                                           ? (LambdaExpression)IdentityFunction<TParam1, TParam2>.Lambda2
                                           : IdentityFunction<TParam1, TParam2>.Lambda1)
                                    : IdentityFunction<TParam1>.Lambda;
                AddBinding(CreateBinding(returnPathFunc, queryFunc));
                return true;
            }

            /// <summary>
            /// Turns the return path into an accessor lambda: the stack [Customer, Name] gives x
            /// =&gt; x.Customer.Name, with x typed as the first member's declaring type. It returns
            /// null at the root.
            /// </summary>
            private LambdaExpression GetReturnPathFunction()
            {
                if (_returnPath.Count == 0)
                    return null;

                var param = Expression.Parameter(_returnPath.First.Value.DeclaringType, "x");
                Expression expr = param;
                foreach (var member in _returnPath)
                {
                    // A Convert is inserted when a member is declared on a type the current
                    // expression is not assignable to.
                    if (!member.DeclaringType.IsAssignableFrom(expr.Type))
                        expr = Expression.Convert(expr, member.DeclaringType);
                    expr = Expression.MakeMemberAccess(expr, member.Normalize());
                }

                return Expression.Lambda(expr, param);
            }

            protected override bool VisitNew(NewExpression nex)
            {
                // Members is null for ordinary constructor calls, whose arguments cannot be mapped
                // to result members; anonymous-type construction supplies them.
                if (nex.Members == null)
                    return false;

                for (int i = 0; i < nex.Members.Count; i++)
                {
                    _returnPath.AddLast(nex.Members[i]);
                    try
                    {
                        if (!Visit(nex.Arguments[i].StripConversion()))
                            return false;
                    }
                    finally
                    {
                        // Each argument's member is popped in finally, so an early false return
                        // still leaves the stack balanced.
                        _returnPath.RemoveLast();
                    }
                }

                return true;
            }

            /// <summary>
            /// True when the expression references either lambda parameter.
            /// </summary>
            private bool ContainsAtLeastOneOfParameters(Expression expression)
            {
                if (_param2 == null)
                {
                    return expression.Contains(_param1);
                }

                return expression.Expand().Any(x => x == _param1 || x == _param2);
            }

            #region Member initialization

            /// <summary>
            /// Gives the declared type of a field or a property; any other member kind makes the
            /// cast throw.
            /// </summary>
            protected static Type GetBoundPropertyType(MemberInfo memberInfo)
            {
                var fieldInfo = memberInfo as FieldInfo;
                if (fieldInfo != null)
                    return fieldInfo.FieldType;

                return ((PropertyInfo)memberInfo).PropertyType;
            }

            protected override bool VisitMemberInit(MemberInitExpression exp)
            {
                // The non-short-circuit | makes the base visit run even when the bindings fail,
                // and the result is true if either side succeeds.
                return VisitBindings(exp.Bindings, exp.NewExpression.Type)
                       | base.VisitMemberInit(exp);
            }

            /// <summary>
            /// List initializers cannot be bound. Nested member initializers such as Address = {
            /// City = ... } are visited recursively. Each plain assignment pushes its member,
            /// visits its value, and pops the member in finally.
            /// </summary>
            private bool VisitBindings(IEnumerable<MemberBinding> bindings, Type ownerType)
            {
                var ownerProperties = GetProperties(ownerType);

                foreach (var member in bindings)
                {
                    if (member.BindingType == MemberBindingType.ListBinding)
                    {
                        return false;
                    }

                    if (member.BindingType == MemberBindingType.MemberBinding)
                    {
                        var memberMember = member as MemberMemberBinding;
                        if (!VisitBindings(memberMember.Bindings, memberMember.Member.GetValueType()))
                        {
                            return false;
                        }
                        continue;
                    }

                    var assignment = (MemberAssignment)member;

                    _returnPath.AddLast(assignment.Member);
                    try
                    {
                        if (!Visit(assignment.Expression.StripConversion()))
                        {
                            return false;
                        }
                    }
                    finally
                    {
                        _returnPath.RemoveLast();
                    }
                }

                return true;
            }
            #endregion

            #endregion
        }
        #endregion
    }
}
