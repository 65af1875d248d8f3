/*
 * Base descriptor for values stored as text in an XML node: subclasses locate the node and move
 * strings in and out, while this class converts between that text and the declared value type.
 * Reads go through the type's TypeConverter and writes through ToString. A null value, or for
 * Nullable<T> one that the compiled null test flags, clears the node instead of writing text.
 */
using System.Linq;
using System.Linq.Expressions;
using System;
using System.Xml.Linq;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.Metadata
{
    abstract class XNodeProperty<TNode> : PropertyDescriptorBase
        where TNode: XContainer
    {
        private readonly TypeConverter _valueConverter;
        private readonly bool _valueIsNullable;
        private Func<object, bool> _isNull;
        private Type _valueType;

        public XName NodeName { get; private set; }

        public override Type PropertyType { get { return _valueType; } }

        public override Type ComponentType { get { return typeof(TNode); } }

        private Expression<Func<object, bool>> BuildIsNullLambda(Type valueType)
        {
            // The int? template only fixes the shape of the test; the replacement below rebuilds
            // its Convert and TypeIs nodes so the cast and the type test target valueType.
            Expression<Func<object, bool>> nullableExp = x => x is Nullable<int>   ? false : !((Nullable<int>)x).HasValue;

            //convert x as nullableInt -> x as valueType
            //convert x as nullableInt.HasValue -> nothing            
            var nonNullableExp = nullableExp.Body.Replace(x =>
                x.NodeType == ExpressionType.Convert  ? Expression.Convert (((UnaryExpression)  x).Operand   , valueType) :
                x.NodeType == ExpressionType.TypeIs   ? Expression.TypeIs  (((TypeBinaryExpression)x).Expression, valueType) :
                ExpressionExtensions.Nothing);

            return Expression.Lambda<Func<object, bool>>(nonNullableExp, nullableExp.Parameters.ToArray());
        }

        protected XNodeProperty(XName nodeName, Type valueType):base(nodeName.ToString(), EmptyArray<Attribute>.Instance)
        {
            NodeName = nodeName;
            _valueType = valueType;
            _valueConverter = TypeDescriptor.GetConverter(valueType);
            _valueIsNullable = valueType.IsOfGenericType(typeof(Nullable<>));
            // Three kinds of null test: compiled from the template for Nullable<T>, always false
            // for other value types, and a plain null check for reference types.
            if (_valueIsNullable)
            {
                _isNull = BuildIsNullLambda(valueType).Compile();
            }
            else if (valueType.IsValueType)
            {
                _isNull = _ => false;
            }
            else
            {
                _isNull = _ => _ == null;
            }
        }

        protected abstract string GetNodeValue(TNode node);
        protected abstract void SetNodeValue(TNode node, string value);
        protected abstract void ClearNodeValue(TNode node);

        protected sealed override object GetValueCore(object component)
        {
            var node = (TNode)component;
            var stringValue = GetNodeValue(node);

            // A missing node reads as null, and string properties get the raw text, empty string
            // included.
            if (stringValue == null || _valueType == typeof(string))
                return stringValue;

            // For other types, empty text, as left by ClearNodeValue, reads as null instead of
            // being handed to the converter.
            if (stringValue.Length == 0)
                return null;

            // For example, for an int property the text "42" converts to the boxed int 42.
            return _valueConverter.ConvertFromString(stringValue);
        }

        protected sealed override void SetValueCore(object component, object value)
        {
            var node = (TNode)component;

            // The null test is consulted only for Nullable<T>; for every other type only a null
            // value clears the node.
            if (value == null || _valueIsNullable && _isNull(value))
            {
                ClearNodeValue(node);
            }
            else
            {
                // The value is written as its ToString text and read back later through the
                // TypeConverter.
                SetNodeValue(node, value.ToString());
            }
        }

        public bool Equals(XNodeProperty<TNode> obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Equal only when the base descriptor agrees and both use the same XName; an attribute
            // and an element descriptor differ in generic type, so Equals(object) never matches
            // them.
            return base.Equals(obj) && Equals(obj.NodeName, NodeName);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return Equals(obj as XNodeProperty<TNode>);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() * 397 ^ NodeName.GetHashCode();
        }
    }
}
