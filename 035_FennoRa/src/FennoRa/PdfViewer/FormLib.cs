/*
 * Holds a bookmark wrapper over PDF outline nodes and the converter the toolbar's zoom combo uses.
 * Bookmark exposes a node's title, its children as new Bookmark objects and a 1-based target page.
 * ZoomTypeConverter renders items through PdfZoomConverter and remembers each result, so displayed
 * text can be turned back into the original item. Typed percentages fall back to parsing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using C1.C1Zip;

namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Represent a PDF bookmark.
    /// </summary>
    public class Bookmark
    {
        /// <summary>
        /// Must be assigned before any member is read, since every property dereferences it.
        /// </summary>
        internal PdfOutlineNode Node;

        /// <summary>Get the title of this node.</summary>
        public string Title
        {
            get
            {
                return Node.Title;
            }
        }

        /// <summary>
        /// Get the children of this node.
        /// </summary>
        public IEnumerable<Bookmark> Children
        {
            get
            {
                // Each enumeration wraps every child node in a fresh Bookmark, so repeated
                // enumerations yield different wrapper objects over the same nodes.
                foreach (PdfOutlineNode child in Node.Children)
                {
                    Bookmark childbm = new Bookmark();
                    childbm.Node = child;
                    yield return childbm;
                }
            }
        }

        /// <summary>
        /// Get the desitnation page of this node.
        /// </summary>
        public int Page
        {
            get
            {
                // Converts the node's zero-based page index to a 1-based page number, matching
                // what GoToPage receives from the toolbar.
                return Node.TargetPage.PageIndex + 1;
            }
        }
    }

    internal class ZoomTypeConverter: TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (value != null)
            {
                PdfZoomConverter converter = new PdfZoomConverter();
                object obj = converter.Convert(value, destinationType, null, null);
                if (obj != null)
                {
                    // Records display text against the item it came from, so ConvertFrom can
                    // return mode items that would not parse as numbers.
                    this._cache[obj] = value;
                    return obj;
                }
            }
            return null;
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                string strValue = value.ToString().Trim();
                object o;
                // A cache hit returns the original item; otherwise a trailing % is stripped and
                // digits only are parsed. NumberStyles.None rejects signs, spaces and decimals, so
                // "150%" gives 1.5, while "1.5" or "abc" fall through to 1.0.
                if (this._cache.TryGetValue(strValue, out o))
                {
                    return o;
                }
                if (strValue.EndsWith("%"))
                {
                    strValue = strValue.Substring(0, strValue.Length - 1);
                }
                int result;
                if (int.TryParse(strValue, NumberStyles.None, CultureInfo.InvariantCulture, out result))
                {
                    return ((double)result) / 100d;
                }
            }
            return 1.0;
        }

        /// <summary>
        /// Keyed by converted display value, and filled by every successful ConvertTo call.
        /// </summary>
        private Dictionary<object, object> _cache = new Dictionary<object, object>();
    }
}
