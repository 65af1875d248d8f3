using System;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// Defines a style property for the document. The style property has a default value and defines whether it is inherited from the parent element.
    /// </summary>
    public class StyleProperty
    {
        private object _defaultValue;

        public object DefaultValue
        {
            get
            {
                // Without a decoder the stored value is returned as given; with one the stored
                // form is the encoded value.
                if (Decode == null)
                    return _defaultValue;
                else
                    return Decode(_defaultValue);
            }
            internal set
            {
                _defaultValue = Encode == null ? value : Encode(value);
            }
        }

        public bool Inherited { get; private set; }

        internal Func<Object, Object> Encode { get; private set; }

        internal Func<Object, Object> Decode { get; private set; }

        /// <summary>
        /// Returns the encoded form, which is what Encode produced from the default.
        /// </summary>
        internal Object CodedDefaultValue
        {
            get { return _defaultValue; }
        }

        public StyleProperty(Object defaultValue)
        {
            _defaultValue = defaultValue;
            this.Inherited = false;
        }

        public StyleProperty(Object defaultValue = null, bool inherited = false)
        {
            _defaultValue = defaultValue;
            this.Inherited = inherited;
        }

        internal StyleProperty(Object defaultValue, Func<object, object> encode, Func<object, object> decode = null)
        {
            // The encoder runs once here, so it must accept the default value passed in.
            _defaultValue = encode(defaultValue);
            Encode = encode;
            Decode = decode;
            this.Inherited = true;
        }

        internal StyleProperty(Object defaultValue, Func<object, object> encode, Func<object, object> decode, bool inherited)
        {
            _defaultValue = encode(defaultValue);
            Encode = encode;
            Decode = decode;
            this.Inherited = inherited;
        }

        /// <summary>
        /// Wraps typed encode and decode; the stored default becomes a boxed uint, and Decode casts
        /// its input to uint, so it throws for anything else.
        /// </summary>
        internal static StyleProperty Create<Type>(Object defaultValue, Func<Type, uint> encode, Func<uint, Type> decode)
        {
            return new StyleProperty(defaultValue, o => encode((Type)o), o => decode((uint)o));
        }
    }
}
