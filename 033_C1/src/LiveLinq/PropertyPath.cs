/*
 * Holds an immutable, ordered array of property descriptors that describes a navigation path such
 * as Address.City. The path can be built from expression trees, combined with other paths and
 * converted to a single PropertyDescriptor. ExpressionAnalyzer reads a lambda body from its
 * outermost member access inward, prepending each recognised link, and accepts a result only if
 * the walk ends at a parameter. Descriptors that can describe their own path are spliced in as
 * their links, which keeps paths flat. AsProperty caches the single-descriptor form, turning paths
 * longer than one into a CompositePropertyDescriptor. Equality compares links in order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Linq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Metadata;

namespace C1.LiveLinq
{
    /// <summary>
    /// Representation of an ordered list of <see cref="PropertyDescriptor"/>'s.
    /// Should be treated as an immutable list.
    /// Guarantees proper implementations of Equals(), and provides useful interop methods.
    /// </summary>
    internal sealed class PropertyPath : IEnumerable<PropertyDescriptor>
    {
        /// <summary>
        /// Shared zero-length path, returned by From when allowEmpty is set and no links are found.
        /// </summary>
        public static readonly PropertyPath Empty = new PropertyPath(EmptyArray<PropertyDescriptor>.Instance);

        /// <summary>
        /// Never reassigned or modified after construction. Every editing method returns a new
        /// path.
        /// </summary>
        internal readonly PropertyDescriptor[] _props;

        /// <summary>
        /// Cache for AsProperty. CompositePropertyDescriptor.GetPath presets it so the path maps
        /// back to that same descriptor.
        /// </summary>
        internal PropertyDescriptor _asSingleProp;

        /// <summary>
        /// On an empty path, First and Last are null, so ComponentType and PropertyType below are
        /// null too.
        /// </summary>
        public PropertyDescriptor First { get { return _props.FirstOrDefault(); } }
        public PropertyDescriptor Last { get { return _props.LastOrDefault(); } }

        public Type ComponentType { get { return First == null ? null : First.ComponentType; } }
        public Type PropertyType { get { return Last == null ? null : Last.PropertyType; } }

        public int Length { get { return _props.Length; } }
        public bool IsEmpty { get { return Length == 0; } }

        /// <summary>
        /// Taken from AsProperty. Empty gives "", one link gives its own name, and longer paths
        /// give the dotted composite name.
        /// </summary>
        public string Name
        {
            get
            {
                var prop = AsProperty();
                return prop == null ? string.Empty : prop.Name;
            }
        }

        /// <summary>
        /// An empty path has no property, so it counts as read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                var prop = AsProperty();
                return prop == null || prop.IsReadOnly;
            }
        }

        public PropertyPath(IEnumerable<PropertyDescriptor> props)
        {
            // ToArray always makes a new array, so later changes to the caller's sequence or array
            // do not affect this path.
            _props = props.ToArray();
        }

        public PropertyPath(params PropertyDescriptor[] props)
        {
            _props = props.ToArray();
        }

        public PropertyPath(PropertyDescriptor property)
        {
            _props = new[] {property};
        }

        /// <summary>
        /// A descriptor that can describe its own path is expanded into its links. For example,
        /// appending composite A.B to {X} gives {X, A, B}, not {X, A.B}.
        /// </summary>
        PropertyDescriptor[] ToArray(PropertyDescriptor prop)
        {
            var x = prop as IPropertyPathProvider;
            return x != null ? x.GetPath()._props : new[] { prop };
        }

        /// <summary>
        /// Adds elements at first to the current path.
        /// For example { A, B, C }.AddFirst({ x, y, z }) = { x, y, z, A, B, C }
        /// Does not affect an actual path.
        /// </summary>
        /// <returns>New path, with added elements.</returns>
        public PropertyPath AddFirst(PropertyDescriptor[] props)
        {
            return new PropertyPath(props.Concat(_props));
        }

        public PropertyPath AddFirst(PropertyDescriptor property)
        {
            return AddFirst(ToArray(property));
        }

        public PropertyPath AddFirst(PropertyPath path)
        {
            return AddFirst(path._props);
        }

        /// <summary>
        /// Adds elements at the end of the current path.
        /// For example { A, B, C }.AddLast({ x, y, z }) = { A, B, C, x, y, z }
        /// Does not affect an actual path.
        /// </summary>
        /// <returns>New path, with added properties.</returns>
        public PropertyPath AddLast(PropertyDescriptor[] props)
        {
            return new PropertyPath(_props.Concat(props));
        }

        public PropertyPath AddLast(PropertyDescriptor property)
        {
            return AddLast(ToArray(property));
        }

        public PropertyPath AddLast(PropertyPath path)
        {
            return AddLast(path._props);
        }

        /// <summary>
        /// Removes the first element from the current path.
        /// For example { A, B, C }.RemoveFirst() = { B, C }
        /// Does not affect an actual path.
        /// </summary>
        /// <returns>New path, without the first element.</returns>
        public PropertyPath RemoveFirst()
        {
            return RemoveFirst(1);
        }

        /// <summary>
        /// Removes the first elements from the current path.
        /// For example { A, B, C }.RemoveFirst(2) = { C }
        /// Does not affect an actual path.
        /// </summary>
        /// <returns>New path, without the first N == <b>count</b> elements.</returns>
        public PropertyPath RemoveFirst(int count)
        {
            // A zero count returns this same instance. Immutability allows the two to share the
            // array.
            if (count == 0)
                return this;

            // A count of Length or more yields an empty path.
            return new PropertyPath(_props.Skip(count));
        }

        /// <summary>
        /// Removes one element from the end of the current path.
        /// For example { A, B, C }.RemoveLast() = { A, B }
        /// Does not affect an actual path.
        /// </summary>
        /// <returns>New path, without the last element.</returns>
        public PropertyPath RemoveLast()
        {
            return RemoveLast(1);
        }

        /// <summary>
        /// Removes the N == <b>count</b> last elements from the current path.
        /// For example { A, B, C, D, E }.RemoveLast(2) = { A, B, C }
        /// Does not affect an actual path.
        /// </summary>
        /// <returns>New path, without the last elements.</returns>
        public PropertyPath RemoveLast(int count)
        {
            if (count == 0)
                return this;

            // A count greater than Length makes Take's argument negative, which also yields an
            // empty path.
            return new PropertyPath(this.Take(_props.Length - count));
        }

        /// <summary>
        /// Checks if the <b>path</b> specifies the starting N == <b>path.Length</b> elements of the current path.
        /// For example {A, B, C, D, E}.StartsWith({A, B, C}) -> true
        ///             {A, B, C}.StartsWith({A, B, C, D, E}) -> false
        ///             {A, C, B, D, E}.StartsWith({A, B}) -> false
        /// </summary>
        public bool StartsWith(PropertyPath path)
        {
            return StartsWith(path._props);
        }

        /// <summary>
        /// Checks if the <b>path</b> specifies the starting N == <b>path.Length</b> elements of the current path.
        /// For example {A, B, C, D, E}.StartsWith({A, B, C}) -> true
        ///             {A, B, C}.StartsWith({A, B, C, D, E}) -> false
        ///             {A, C, B, D, E}.StartsWith({A, B}) -> false
        /// </summary>
        public bool StartsWith(params PropertyDescriptor[] path)
        {
            // A longer prefix cannot match, and the check also keeps Take from returning fewer
            // elements than path.
            if (path.Length > Length) return false;

            var thisPathBegin = this.Take(path.Length);

            // Compares this path's first path.Length links with path, accepting a match under
            // SequenceEqual in either order.
            return thisPathBegin.SequenceEqual(path) ||
                   path.SequenceEqual(thisPathBegin);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #region Implementation of IEnumerable<PropertyDescriptor>

        public IEnumerator<PropertyDescriptor> GetEnumerator()
        {
            return new ArrayEnumerator<PropertyDescriptor>(_props);
        }

        #endregion

        public PropertyDescriptor this[int index]
        {
            get { return _props[index]; }
        }

        public override string ToString()
        {
            // Dotted link names, for example "Address.City". An empty path gives whatever
            // ConcatString returns for no items.
            return _props.ConcatString(p => p.Name, ".");
        }

        /// <summary>
        /// Lazily fills the cache. An empty path produces null, so nothing is cached and the work
        /// repeats on each call. A single link returns that link itself, and longer paths get one
        /// CompositePropertyDescriptor that later calls reuse.
        /// </summary>
        public PropertyDescriptor AsProperty()
        {
            if (_asSingleProp == null)
                _asSingleProp = ToProperty(null,null);

            return _asSingleProp;
        }

        public PropertyDescriptor ToProperty(PropertyDescriptor end)
        {
            return ToProperty(null, end);
        }

        /// <summary>
        /// Builds a single descriptor with optional extra links at each end. Examples: {} with end
        /// E gives E; {A} with no end gives A; {A} with end E gives the composite A.E; {A, B} with
        /// begin X and end E gives X.A.B.E. Begin is used only when a composite is built.
        /// </summary>
        public PropertyDescriptor ToProperty(PropertyDescriptor begin, PropertyDescriptor end)
        {
            switch (Length)
            {
                case 0:
                    if (end == null)
                        return null;
                    return end;
                case 1:
                    if (end == null)
                        return First;
                    break;
            }

            return new CompositePropertyDescriptor(ToArray(begin, end));
        }

        /// <summary>
        /// Sizes the array for the optional ends. Example: Length 2 with both ends gives 4 slots,
        /// holding begin at 0, the links at 1 and 2, and end at 3.
        /// </summary>
        PropertyDescriptor[] ToArray(PropertyDescriptor begin, PropertyDescriptor end)
        {
            if (Length == 0 && end == null && begin == null)
                return EmptyArray<PropertyDescriptor>.Instance;

            int capacity = Length;

            if (end != null) ++capacity;
            if (begin != null) ++capacity;

            var result = new PropertyDescriptor[capacity];

            if (begin != null) result[0] = begin;

            _props.CopyTo(result, begin == null ? 0 : 1);

            if (end != null) result[result.Length - 1] = end;

            return result;
        }

        /// <summary>
        /// Lets a path be passed where a PropertyDescriptor is expected. A null path throws
        /// NullReferenceException here, and an empty path converts to null.
        /// </summary>
        public static implicit operator PropertyDescriptor(PropertyPath path)
        {
            return path.AsProperty();
        }

        public static PropertyPath From(PropertyDescriptor property)
        {
            var x = property as IPropertyPathProvider;
            // Descriptors that can describe their own path, such as composites, come back
            // flattened into their links. Other descriptors give a one-link path.
            return x != null ? x.GetPath() : new PropertyPath(property);
        }

        public bool Equals(PropertyPath obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return _props.SequenceEqual(obj._props);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, and links are then compared in order by their own
            // Equals.
            if (obj.GetType() != typeof(PropertyPath)) return false;
            return Equals((PropertyPath)obj);
        }

        public override int GetHashCode()
        {
            // XOR of the link hashes ignores order, and duplicate links cancel out. For example,
            // {A, A} hashes to 0. Equal paths still always hash the same.
            int hashCode = 0;
            foreach (var prop in _props)
                hashCode ^= prop.GetHashCode();

            return hashCode;
        }
        #region ToPropertyPath implementation

        public static PropertyPath From(LambdaExpression expression)
        {
            // Only the first lambda parameter is accepted as the root of the path.
            return From(expression.Body, expression.Parameters[0]);
        }

        public static PropertyPath From(Expression expression, ParameterExpression parameter)
        {
            ParameterExpression parameterExpression;

            var path = From(expression, out parameterExpression);

            // Returns null when the chain is rooted at a different parameter expression, even one
            // with the same name.
            return ReferenceEquals(parameterExpression, parameter) ? path : null;
        }

        public static PropertyPath From(Expression expression, out ParameterExpression parameter)
        {
            return From(expression, false, out parameter);
        }

        public static PropertyPath From(Expression expression, bool allowEmpty, out ParameterExpression parameter)
        {
            // A new analyzer is used on each call because it keeps the path under construction in
            // _path.
            var analyzer = new ExpressionAnalyzer();

            return analyzer.Read(expression, allowEmpty, out parameter);
        }

        class ExpressionAnalyzer
        {
            /// <summary>
            /// Name of explicit conversion operators. ReadNode uses it to recognise casts of
            /// XElement or XAttribute.
            /// </summary>
            const string ExplicitConversationOperatorName = "op_Explicit";
            const string XmlHintsContainerClass = "C1.LiveLinq.Xml.XmlExtensions";
            const string AttributeHint = "IndexedAttribute";
            /// <summary>
            /// Name of the element hint method, checked after the attribute hint in ReadNode.
            /// </summary>
            const string ElementHint = "IndexedElement";

            /// <summary>
            /// Collects links from the innermost to the outermost. Reset at the start of every
            /// Read.
            /// </summary>
            LinkedList<PropertyDescriptor> _path;

            /// <summary>
            /// Example: for x =&gt; x.Address.City, the body's City access is read first and
            /// prepended. Its target x.Address gives Address, which is prepended ahead of City. The
            /// target x matches no reader, so the loop stops with {Address, City} and x as the
            /// parameter.
            /// </summary>
            public PropertyPath Read(Expression expression, bool allowEmpty, out ParameterExpression parameter)
            {
                _path = new LinkedList<PropertyDescriptor>();

                while (true)
                {
                    Expression next;
                    var property = Read(expression, out next);
                    if (property == null) break;
                    _path.AddFirst(property);
                    expression = next;
                }

                // The chain is valid only if what remains, after StripConversion, is a parameter.
                // A chain ending at a constant or method call returns null.
                parameter = expression.StripConversion() as ParameterExpression;

                if (parameter == null)
                    return null;

                // No links means the body is the parameter itself, as in x => x. That counts as a
                // path only when allowEmpty is set.
                if (_path.Count == 0)
                    return allowEmpty ? Empty : null;

                return new PropertyPath(_path);
            }

            PropertyDescriptor Read(Expression expression, out Expression next)
            {
                // Order matters. ReadNode comes first so XML Element/Attribute calls, and their
                // Value or cast wrappers, become XML properties before the generic readers can
                // claim them. Each reader returns null on no match, which passes control down the
                // ?? chain.
                return
                    ReadNode(expression, out next) ??
                    ReadPropertyOrField(expression, out next) ??
                    ReadIndexer(expression, out next) ??
                    ReadPropertyDescriptorGetValueCall(expression, out next) ??
                    ReadConversion(expression, out next);
            }

            static PropertyDescriptor ReadPropertyOrField(Expression expression, out Expression next)
            {
                next = null;
                if (expression.NodeType != ExpressionType.MemberAccess)
                    return null;

                var member = (MemberExpression)expression;

                // Static members have no target expression, so they cannot start or continue a
                // chain.
                if (member.Expression == null)
                    return null;

                // The member must map to a known descriptor of its declaring type. Members without
                // one end the chain at this node.
                var property = TypeInfo.GetProperties(member.Member.DeclaringType).FindByMember(member.Member.Normalize());
                if (property == null)
                    return null;

                next = member.Expression;
                return property;
            }

            static PropertyDescriptor ReadIndexer(Expression expression, out Expression next)
            {
                next = null;
                if (expression.NodeType != ExpressionType.Call)
                    return null;

                var call = (MethodCallExpression)expression;

                if (call.Object == null)
                    return null;

                // Accepts instance calls whose method normalises to a PropertyInfo, such as an
                // indexer getter. Plain method calls are rejected here.
                var property = call.Method.Normalize() as PropertyInfo;
                if (property == null)
                    return null;

                next = call.Object;
                var getAccessor = GenerateGetAccessor(call);
                LambdaExpression setAccessor = null;
                // Non-public setters count too. If there is no setter, the indexer descriptor gets
                // a null set accessor.
                var setMethod = property.GetSetMethod(true);
                if (setMethod != null)
                    setAccessor = GenerateSetAccessor(getAccessor, setMethod);

                return property.CreateIndexer(getAccessor, setAccessor);
            }

            /// <summary>
            /// Makes a one-parameter getter over the indexed object. If the object is not already a
            /// parameter, that subexpression is replaced by a new parameter, so a.Items.get_Item(0)
            /// becomes x =&gt; x.get_Item(0). The index arguments are kept as they are.
            /// </summary>
            private static LambdaExpression GenerateGetAccessor(MethodCallExpression getExpression)
            {
                Expression body;
                ParameterExpression parameter;
                if (getExpression.Object.NodeType == ExpressionType.Parameter)
                {
                    parameter = (ParameterExpression)getExpression.Object;
                    body = getExpression;
                }
                else
                {
                    parameter = Expression.Parameter(getExpression.Object.Type, "x");
                    body = getExpression.Replace(getExpression.Object, parameter);
                }
                return Expression.Lambda(body, parameter);
            }

            /// <summary>
            /// Reuses the getter's index arguments and appends the value. For example, get_Item(i)
            /// becomes (x, value) =&gt; x.set_Item(i, value).
            /// </summary>
            private static LambdaExpression GenerateSetAccessor(LambdaExpression getAccessor, MethodInfo setMethod)
            {
                var parameter0 = getAccessor.Parameters[0];
                var parameter1 = Expression.Parameter(getAccessor.Body.Type, "value");

                var getExpression = (MethodCallExpression)getAccessor.Body;
                var args = new Expression[getExpression.Arguments.Count + 1];
                getExpression.Arguments.CopyTo(args, 0);
                args[args.Length - 1] = parameter1;

                var body = Expression.Call(parameter0, setMethod, args);

                return Expression.Lambda(body, parameter0, parameter1);
            }

            /// <summary>
            /// Recognises LINQ to XML access. An outer explicit cast from XElement or XAttribute
            /// sets the result type to the cast target. An outer string Value property sets it to
            /// string. Otherwise the call's own type is used. The inner call must be
            /// XContainer.Element, XElement.Attribute, or a static hint method whose first argument
            /// is the source. Example: (int)x.Attribute("id") yields an XAttributeProperty named id
            /// of type int, with x as next.
            /// </summary>
            static PropertyDescriptor ReadNode(Expression expression, out Expression next)
            {
                next = null;

                Type resultType;

                if (expression.NodeType == ExpressionType.Convert)
                {
                    // test operator hint
                    var unary = (UnaryExpression)expression;
                    if (unary.Method == null || unary.Method.Name != ExplicitConversationOperatorName)
                        return null;

                    if (unary.Method.DeclaringType != typeof(XElement) && unary.Method.DeclaringType != typeof(XAttribute))
                        return null;

                    expression = unary.Operand;
                    resultType = unary.Type;
                }
                else if (expression.NodeType == ExpressionType.MemberAccess)
                {
                    var member = (MemberExpression)expression;

                    var property = member.Member.Normalize() as PropertyInfo;
                    if (property == null ||
                        property.Name != "Value" ||
                        property.PropertyType != typeof(string))
                        return null;

                    expression = member.Expression;
                    resultType = typeof(string);
                }
                else
                {
                    resultType = expression.Type;
                }
                

                if (expression.NodeType != ExpressionType.Call)
                    return null;

                var call = (MethodCallExpression)expression;

                var method = call.Method;

                bool isAttribute;

                var arg0 = call.Arguments.ElementAtOrDefault(0);

                // Instance calls continue from their target object. The static hint branch below
                // replaces this with the first argument, and moves the name to the second.
                next = call.Object;

                if (method.DeclaringType == typeof(XContainer))
                {
                    if (method.Name != "Element")
                        return null;

                    isAttribute = false;
                }
                else if (method.DeclaringType == typeof(XElement))
                {
                    if (method.Name != "Attribute")
                        return null;

                    isAttribute = true;
                }
                else if (method.DeclaringType != null && method.DeclaringType.FullName == XmlHintsContainerClass)
                {
                    if (method.Name == AttributeHint)
                    {
                        isAttribute = true;
                    }
                    else if (method.Name == ElementHint)
                    {
                        isAttribute = false;
                    }
                    else
                    {
                        return null;
                    }
                    next = call.Arguments[0];
                    arg0 = call.Arguments[1];
                }
                else
                {
                    return null;
                }

                // The name expression is evaluated now through Eval, so names that depend on any
                // parameter are rejected.
                if (arg0.Contains(ExpressionType.Parameter))
                    return null;

                var name = arg0.Eval<XName>();

                return isAttribute ?
                    new XAttributeProperty(name, resultType) :
                    (PropertyDescriptor)new XElementProperty(name, resultType);
            }

            PropertyDescriptor ReadConversion(Expression expression, out Expression next)
            {
                next = null;
                if (expression.NodeType != ExpressionType.Convert)
                    return null;

                var convert = (UnaryExpression)expression;

                // Reads the operand with the full reader chain, then wraps the result in a cast to
                // the conversion type using the conversion's operator method. A cast over anything
                // unrecognised stops the chain.
                var primary = Read(convert.Operand, out next);

                if (primary == null)
                    return null;

                return primary.Cast(convert.Type, convert.Method);
            }

            /// <summary>
            /// Recognises descriptor.GetValue(arg) where the descriptor expression involves no
            /// parameter. That expression is evaluated to obtain the link, and arg becomes the next
            /// node.
            /// </summary>
            PropertyDescriptor ReadPropertyDescriptorGetValueCall(Expression expression, out Expression next)
            {
                next = null;

                if (expression.NodeType != ExpressionType.Call)
                    return null;

                var call = (MethodCallExpression)expression;

                if (!typeof(PropertyDescriptor).IsAssignableFrom(call.Method.DeclaringType) ||
                    (call.Method.Name != "GetValue") ||
                    call.Arguments.Count != 1)
                    return null;

                if (call.Object == null || call.Object.Contains(ExpressionType.Parameter))
                    return null;

                next = call.Arguments[0];

                return call.Object.Eval<PropertyDescriptor>();
            }
        }

        #endregion

        #region ExtractAll

        /// <summary>
        /// Collects every path in the lambda body that is rooted at one of the lambda's parameters.
        /// A node that forms such a path is recorded and not examined further. Any other node is
        /// passed to PushContent, so its contents are visited in later iterations. Bare parameter
        /// references do not count, because From here does not allow empty paths.
        /// </summary>
        public static IEnumerable<KeyValuePair<ParameterExpression, PropertyPath>> ExtractAll(LambdaExpression lambda)
        {
            var paths = new List<KeyValuePair<ParameterExpression, PropertyPath>>();

            var stack = new Expressions.ExpressionStack();

            stack.Push(lambda.Body);

            while(stack.Count > 0)
            {
                var expr = stack.Pop();

                ParameterExpression parameter;

                var path = From(expr, out parameter);

                if(path != null && lambda.Parameters.Contains(parameter))
                {
                    paths.Add(new KeyValuePair<ParameterExpression, PropertyPath>(parameter, path));
                }
                else
                {
                    stack.PushContent(expr);
                }
            }

            return paths;
        }

        #endregion
    }
}
