/*
 * Turns an HTML string into a flat list of fragments for text runs, start tags and end tags, with
 * a computed style on each start tag that is kept. Parse drives an HtmlReader node by node. It
 * feeds the text of style elements into a shared StyleSheet and calls BuildStyle for each element,
 * so only rules read earlier in the document reach later elements. Content before body or inside
 * head is dropped by clearing the list, and script content is left out. Each HtmlFragment keeps a
 * copy of the reader's current node, because the reader reuses one node object for every read.
 */
namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    using System.Text;
    using System.Xml;
    using System.Windows.Browser;
    using System.Collections.Generic;
    using System.Globalization;

    internal class HtmlParser
    {
        /// <summary>
        /// Comment nodes match no case below and are dropped. Reading stops after the closing body
        /// tag, so nothing after it reaches the list.
        /// </summary>
        public HtmlFragmentList Parse(string html)
        {
            StyleSheet styleSheet = new StyleSheet();
            HtmlFragmentList fragList = new HtmlFragmentList();
            HtmlReader hr = new HtmlReader(html);

            // isStyle marks that the next text node is CSS. inScript suppresses fragments until
            // the end tag of script or ?xml:namespace.
            bool skipBody = false, isStyle = false, inScript = false;
            while (hr.Read() && !skipBody)
            {
                switch (hr.NodeType)
                {
                    case XmlNodeType.Text:
                    case XmlNodeType.Whitespace:
                        // Only the first text node after a style start tag is parsed as CSS.
                        // isStyle is then reset, so any later text is treated as content.
                        if (isStyle)
                        {
                            styleSheet.ParseSheet(hr.Value);
                            isStyle = false;
                        }
                        else if (!inScript)
                        {
                            fragList.Add(new HtmlFragment(hr, null));
                        }
                        break;
                    case XmlNodeType.Element:
                        switch (hr.CompleteName)
                        {
                            // An opening body tag drops everything collected so far, such as head
                            // text. The body element itself is then added as the first fragment.
                            case "body":
                                fragList.Clear();
                                break;
                            case "style":
                                isStyle = true;
                                break;
                            case "script":
                            case "?xml:namespace":
                                inScript = true;
                                break;
                        }

                        // The flags are set above, before this check, so a script start tag is
                        // itself left out, while a style tag is kept with its computed style.
                        if (!inScript)
                        {
                            HtmlStyle style = BuildStyle(hr, styleSheet);
                            fragList.Add(new HtmlFragment(hr, style));
                        }
                        break;
                    case XmlNodeType.EndElement:
                        switch (hr.CompleteName)
                        {
                            // A closing head tag clears the list too, so head content is dropped
                            // even when no body tag follows.
                            case "head":
                                fragList.Clear();
                                break;
                            // The loop condition tests this flag after the next Read, so the
                            // closing body tag is the last fragment added.
                            case "body":
                                skipBody = true;
                                break;
                            // inScript is cleared before the check below, so the closing script
                            // tag itself is added.
                            case "script":
                            case "?xml:namespace":
                                inScript = false;
                                break;
                        }

                        if (!inScript)
                        {
                            fragList.Add(new HtmlFragment(hr, null));
                        }
                        break;
                }
            }
            return fragList;
        }

        /// <summary>
        /// Builds an element's style by merging, in this order, the sheet rules for the tag name,
        /// for the class and for the id, then styles made from legacy presentation attributes, then
        /// the inline style attribute. Attribute lookups ignore case and yield null when the
        /// attribute is absent, so bgColor matches a stored bgcolor.
        /// </summary>
        static private HtmlStyle BuildStyle(HtmlReader hr, StyleSheet styleSheet)
        {
            HtmlStyle style = new HtmlStyle();

            // tag-specific
            string nodeName = hr.Name;
            if (!string.IsNullOrEmpty(nodeName))
            {
                HtmlStyle tagStyle = styleSheet.GetStyle(nodeName);
                style.MergeWith(tagStyle);
            }

            // class-specific
            string classValue = hr.Attributes["class"];
            if (!string.IsNullOrEmpty(classValue))
            {
                // The whole class value forms one selector key, so class="a b" looks up ".a b".
                HtmlStyle classStyle = styleSheet.GetStyle("." + classValue);
                style.MergeWith(classStyle);
            }

            // id-specific
            string idValue = hr.Attributes["id"];
            if (!string.IsNullOrEmpty(idValue))
            {
                HtmlStyle idStyle = styleSheet.GetStyle("#" + idValue);
                style.MergeWith(idStyle);
            }

            // tag attributes
            if (hr.Attributes.Count > 0)
            {
                // For example, <font face="Arial" color="red"> builds
                // "font-family:Arial;color:red;", which is merged as one style.
                if (nodeName == "font")
                {
                    string fontFace = hr.Attributes["face"];
                    string textColor = hr.Attributes["color"];
                    string fontSize = HtmlStyle.ConvertOldFontSize(hr.Attributes["size"]);
                    string attStyle = string.Empty;
                    if (fontFace != null)
                    {
                        attStyle += string.Format(CultureInfo.InvariantCulture, "font-family:{0};", fontFace);
                    }
                    if (fontSize != null)
                    {
                        attStyle += string.Format(CultureInfo.InvariantCulture, "font-size:{0};", fontSize);
                    }
                    if (textColor != null)
                    {
                        attStyle += string.Format(CultureInfo.InvariantCulture, "color:{0};", textColor);
                    }
                    if (attStyle.Length > 0)
                    {
                        HtmlStyle fontStyle = new HtmlStyle(attStyle);
                        style.MergeWith(fontStyle);
                    }
                }
                else if (nodeName == "img")
                {
                    string width = hr.Attributes["width"];
                    string height = hr.Attributes["height"];
                    string hspace = hr.Attributes["hspace"];
                    string vspace = hr.Attributes["vspace"];
                    string border = hr.Attributes["border"];
                    string attStyle = string.Empty;
                    if (width != null)
                    {
                        attStyle += string.Format(CultureInfo.InvariantCulture, "width:{0};", width);
                    }
                    if (height != null)
                    {
                        attStyle += string.Format(CultureInfo.InvariantCulture, "height:{0};", height);
                    }
                    if (hspace != null)
                    {
                        attStyle += string.Format(CultureInfo.InvariantCulture, "margin-left:{0};", hspace);
                    }
                    if (vspace != null)
                    {
                        attStyle += string.Format(CultureInfo.InvariantCulture, "margin-top:{0};", vspace);
                    }
                    if (border != null)
                    {
                        // border="2" becomes "border:solid 2;". hspace and vspace set only the
                        // left and top margins.
                        attStyle += string.Format(CultureInfo.InvariantCulture, "border:solid {0};", border);
                    }
                    if (attStyle.Length > 0)
                    {
                        HtmlStyle imgStyle = new HtmlStyle(attStyle);
                        style.MergeWith(imgStyle);
                    }
                }
                else if (nodeName == "ol" || nodeName == "ul")
                {
                    string type = hr.Attributes["type"];
                    if (type != null)
                    {
                        // For example, type="a" gives "list-style-type:a".
                        string attStyle = string.Format(CultureInfo.InvariantCulture, "list-style-type:{0}", type);
                        HtmlStyle listStyle = new HtmlStyle(attStyle);
                        style.MergeWith(listStyle);
                    }
                }
                else if (nodeName == "body")
                {
                    string bga = hr.Attributes["bgColor"];
                    if (bga != null)
                    {
                        string attStyle = string.Format(CultureInfo.InvariantCulture, "background-color:{0}", bga);
                        HtmlStyle newStyle = new HtmlStyle(attStyle);
                        style.MergeWith(newStyle);
                    }
                }
                else
                {
                    // Only tags not handled above have align turned into text-align, so align on
                    // img, font, ol, ul or body is ignored.
                    string align = hr.Attributes["align"];
                    if (align != null)
                    {
                        string attStyle = string.Format(CultureInfo.InvariantCulture, "text-align:{0}", align);
                        HtmlStyle newStyle = new HtmlStyle(attStyle);
                        style.MergeWith(newStyle);
                    }
                }
            }

            // style attribute
            string styleValue = hr.Attributes["style"];
            // The inline style attribute is merged last. An empty value is skipped.
            if (styleValue != null && styleValue.Length > 0)
            {
                HtmlStyle elementStyle = new HtmlStyle(styleValue);
                style.MergeWith(elementStyle);
            }

            return style;
        }
    }

    /// <summary>
    /// Represents a node found in an HTML document.
    /// </summary>
    public class HtmlFragment
    {
        HtmlNode _node;
        HtmlStyle _style;

        /// <summary>
        /// The reader is one mutable node reused by every Read, so the fragment takes a memberwise
        /// copy. The copy gets its own attribute collection when the node has attributes. The style
        /// is null for text and end-tag fragments.
        /// </summary>
        internal HtmlFragment(HtmlReader hr, HtmlStyle style)
        {
            _node = hr.Clone();
            _style = style;
        }

        /// <summary>
        /// Gets a <see cref="HtmlNode"/> corresponding to this fragment.
        /// </summary>
        public HtmlNode Node
        {
            get { return _node; }
        }

        /// <summary>
        /// Gets the <see cref="XmlNodeType"/> of the fragment's node.
        /// </summary>
        public XmlNodeType NodeType
        {
            get { return _node.NodeType; }
        }

        internal HtmlStyle Style
        {
            get { return _style; }
        }

        /// <summary>
        /// Text and whitespace show their value in quotes, such as 'Hello'. Other nodes show the
        /// type, the name, the IsDiv flag and each style key:value pair inside braces, such as
        /// "[EndElement] &lt;p&gt; True {  }" when there is no style.
        /// </summary>
        public override string ToString()
        {
            if (Node.NodeType == XmlNodeType.Text || Node.NodeType == XmlNodeType.Whitespace)
            {
                return string.Format(CultureInfo.InvariantCulture, "'{0}'", Node.Value);
            }
            else
            {
                StringBuilder sb = new StringBuilder();
                if (Style != null)
                {
                    foreach (HtmlStyleAttribute att in Style.Keys)
                    {
                        sb.AppendFormat(CultureInfo.InvariantCulture,"{0}:{1};", att, Style[att]);
                    }
                }

                return string.Format(CultureInfo.InvariantCulture, "[{0}] <{1}> {2} {{ {3} }}", Node.NodeType, Node.Name, Node.IsDiv, sb.ToString());
            }
        }
    }

    /// <summary>
    /// Represents a list of <see cref="HtmlFragment"/>s.
    /// </summary>
    public class HtmlFragmentList : List<HtmlFragment>
    {

    }
}
