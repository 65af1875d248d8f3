#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
    /// <summary>
    /// A lexical unit from RtfParser. Parameter has meaning only when HasParameter is true. Value
    /// is null for group and Eof tokens.
    /// </summary>
    internal class RtfToken
    {
        public RtfTokenType Type;
        public string Value;
        public bool HasParameter;
        public int Parameter;

        public RtfToken(RtfTokenType type, string value)
        {
            Type = type;
            Value = value;
        }

        public RtfToken(RtfTokenType type):this(type, null)
        {
        }

        /// <summary>
        /// Default constructor yields an Eof token with no value.
        /// </summary>
        public RtfToken()
            : this(RtfTokenType.Eof, null)
        {
        }
    }
}
