/*
 * A string dictionary that ignores key case and whose indexer returns null for a missing key
 * instead of throwing.
 */
namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public class NameValueCollection : Dictionary<string, string>
    {
        public NameValueCollection()
            : base(System.StringComparer.OrdinalIgnoreCase)
        {
        }

        /// <summary>
        /// Setting adds or replaces a value. The base indexer still throws when it is reached
        /// through a Dictionary reference.
        /// </summary>
        public new string this[string key]
        {
            get
            {
                string value;
                if (!this.TryGetValue(key, out value))
                {
                    return null;
                }
                return value;
            }
            set
            {
                base[key] = value;
            }
        }
    }
}
