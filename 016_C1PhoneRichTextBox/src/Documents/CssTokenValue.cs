#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
	using System.Collections.Generic;

    /// <summary>
    /// One token: its kind and the matched text, or the decoded text for strings.
    /// </summary>
    internal class CssTokenValue
    {
        public CssToken Token;
        public string Value;
        public CssTokenValue(CssToken token, string value)
        {
            this.Token = token;
            this.Value = value;
        }
    }

	internal class TokenList : List<CssTokenValue> { }
}
