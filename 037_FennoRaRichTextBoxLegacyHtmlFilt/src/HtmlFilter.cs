using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;
using System.Windows.Media.Imaging;
using System.Windows.Browser;
using System.Xml;
using System.Text;
using FennoRa.RichTextBox.Documents;


namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    /// <summary>
    /// Represent a HTML filter that parse HTML and convert into a rich text document object.
    /// </summary>
    public class HtmlFilter
    {
        internal static readonly StyleProperty HtmlNodeProperty = new StyleProperty(null, false);
        static CultureInfo _ic = CultureInfo.InvariantCulture;

        const int CSS_BUILTINCOUNT = 4;
        const string CSS_P = "margin-bottom:7.5pt;";
        const string CSS_BOLD = "font-weight:bold;";
        const string CSS_ITALIC = "font-style:italic;";
        const string CSS_HYPERLINK = "color:Blue;text-decoration:underline;";

        private Regex cssWidthRegex =
            new Regex(@"\bwidth\s*:\s*(.*?)\s*(;|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase);

        /// <summary>
        /// Convert an HTML string to a <see cref="C1Document"/> object.
        /// </summary>
        /// <param name="html">The HTML string.</param>
        /// <returns></returns>
        public C1Document ConvertToDocument(string html)
        {
            return ParseDocument(html, null);
        }

        /// <summary>
        /// Convert an HTML string to a <see cref="C1Document"/> object.
        /// </summary>
        /// <param name="html">The HTML string.</param>
        /// <param name="baseUri">The base URI.</param>
        /// <returns></returns>
        public C1Document ConvertToDocument(string html, Uri baseUri)
        {
            return ParseDocument(html, baseUri);
        }

        /// <summary>
        /// Convert a <see cref="C1Document"/> object into an HTML string.
        /// </summary>
        /// <param name="doc">The <see cref="C1Document"/> object.</param>
        /// <returns></returns>
        public string ConvertFromDocument(C1Document doc)
        {
            return GetHtml(doc, true);
        }

        /// <summary>
        /// Convert a <see cref="C1Document"/> object into an HTML string.
        /// </summary>
        /// <param name="doc">The <see cref="C1Document"/> object.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns></returns>
        public string ConvertFromDocument(C1Document doc, HtmlEncoding encoding)
        {
            return GetHtml(doc, encoding == HtmlEncoding.StyleSheet);
        }

        // --- parse HTML

        C1Document ParseDocument(string html, Uri baseUri)
        {
            // parse HTML
            var parser = new HtmlParser();
            var hfList = parser.Parse(html);

            // create doc element
            var doc = new C1Document();
            if (hfList.Count > 0)
            {
                var hf = hfList[0];
                // process body component
                if (hf.Node.Name == "body")
                {
                    hf.Style.Apply(doc);
                    hfList.RemoveAt(0);
                }
            }

            // add children -- do not wrap inlines with paragraph tag, for now
            var parent = (C1TextElement)doc;
            // Each call consumes exactly one fragment, so the loop always ends. The returned
            // element is the container the next fragment goes into.
            while (hfList.Count > 0)
            {
                parent = ParseHtmlFragment(hfList, baseUri, parent);
            }

            // done
            return doc;
        }

        C1TextElement ParseHtmlFragment(HtmlFragmentList list, System.Uri baseUri, C1TextElement parent)
        {
            var hf = list[0];
            list.RemoveAt(0);

            // and call the fragment parser
            switch (hf.NodeType)
            {
                case XmlNodeType.Element:
                    parent = ParseElement(hf, baseUri, parent);
                    break;
                case XmlNodeType.EndElement:
                    parent = ParseEndElement(hf, baseUri, parent);
                    break;
                case XmlNodeType.Whitespace:
                    parent = ParseWhitespace(hf, baseUri, parent);
                    break;
                case XmlNodeType.Text:
                    parent = ParseText(hf, baseUri, parent);
                    break;
                case XmlNodeType.Attribute:
                    // discard element
                    break;
                case XmlNodeType.SignificantWhitespace:
                    // discard element
                    break;
            }

            // done
            return parent;
        }

        C1TextElement ParseElement(HtmlFragment hf, Uri baseUri, C1TextElement parent)
        {
            // open new tag
            var element = ParseTag(hf, baseUri, parent);
            if (element == null)
                return parent;

            // apply style
            hf.Style.Apply(element);

            // add id attribute
            SetElementId(element, hf.Node);

            // add name attribute
            SetElementName(element, hf.Node);

            // add tooltip attribute
            SetElementToolTip(element, hf.Node);

            // store source tag in element
            element.SetValue<HtmlNode>(HtmlNodeProperty, hf.Node);

            // Clear double-spaced list
            C1List list = element as C1List;
            if (list != null)
            {
                // A list nested anywhere inside another list loses its bottom margin, to avoid
                // double spacing after the inner list.
                for (var p = parent; p != null; p = p.Parent)
                {
                    if (p is C1List)
                    {
                        // Set bottom margin to zero
                        Thickness margin = list.Margin;
                        list.Margin = new Thickness(margin.Left, margin.Top, margin.Right, 0);
                        break;
                    }
                }
            }

            // add new element to parent
            parent = AddChild(parent, element);

            // done, return parent
            return parent;
        }

        C1TextElement ParseEndElement(HtmlFragment hf, Uri baseUri, C1TextElement parent)
        {
            return CloseTag(hf, baseUri, parent);
        }

        C1TextElement ParseWhitespace(HtmlFragment hf, Uri baseUri, C1TextElement parent)
        {
            if (hf.Node.Value.Length > 0)
            {
                // for all whitespace except for space.
                // don't ignore single-space
                Tag t;
                // Whitespace is kept only if, walking backward from the end of the parent's
                // content, a non-tag symbol such as text is reached before a block or document
                // tag. Whitespace at the start of a block, or right after a block, is dropped.
                foreach (var p in parent.ContentEnd.Enumerate(LogicalDirection.Backward))
                {
                    t = p.Symbol as Tag;
                    if (t == null)
                    {
                        ParseText(hf, baseUri, parent);
                        break;
                    }

                    if (t.Element is C1Block || t.Element is C1Document)
                    {
                        break;
                    }
                }
            }
            return parent;
        }

        C1TextElement ParseText(HtmlFragment hf, Uri baseUri, C1TextElement parent)
        {
            // for text just insert a text symbol
            var uie = ParseTag(hf, baseUri, parent) as C1Run;
            if (uie == null)
            {
                return parent;
            }

            // add to parent
            parent = AddChild(parent, uie);
            return parent;
        }

        C1TextElement AddChild(C1TextElement parent, C1TextElement child)
        {
            // help inserting children in proper containers
            if (parent is C1Table &&
                child is C1TableRowGroup &&
                parent.Children.Count > 0)
            {
                // thead should come first, tfoot should come last
                Func<C1TextElement, string> GetTagName = el =>
                {
                    var htmlNode = el.GetValue<HtmlNode>(HtmlNodeProperty);
                    return htmlNode == null ? "" : htmlNode.Name;
                };
                // A thead arriving after other row groups is moved to the front, unless the first
                // child is already a thead.
                if (GetTagName(child) == "thead" &&
                    GetTagName(parent.Children.First()) != "thead")
                {
                    parent.Children.Insert(0, child);
                    return child;
                }
                // Any later row group is inserted before an existing tfoot, so the tfoot stays
                // last.
                if (GetTagName(parent.Children.Last()) == "tfoot")
                {
                    parent.Children.Insert(parent.Children.Count - 1, child);
                    return child;
                }
            }

            // innappropriate block parents are not allowed
            while (child is C1Block && parent is C1Paragraph)
            {
                parent = parent.Parent;
            }

            // A list item directly inside another list item is lifted so that both items share the
            // outer list.
            while (child is C1ListItem && parent is C1ListItem)
            {
                // nested list items are innaproppiate
                parent = parent.Parent;
            }

            // Inlines must be placed in a Paragraph
            if (child is C1Inline && parent is C1Document)
            {
                var paragraph = new C1Paragraph();
                parent.Children.Add(paragraph);
                parent = paragraph;
            }

            parent.Children.Add(child);

            // Blocks and spans become the new current parent, so later fragments go inside them.
            // Runs, images and other inlines keep the current parent, because no end tag will pop
            // them.
            if (!(child is C1Inline) || child is C1Span)
            {
                // blocks and spans are child containers
                parent = child;
            }

            // done
            return parent;
        }

        /// <summary>
        /// Parses a given <code>HtmlFragment</code> and returns a <see cref="C1TextElement"/>
        ///  to represent it in the <see cref="C1Document"/>.
        /// </summary>
        /// <param name="hf">The html fragment being parsed.</param>
        /// <param name="baseUri">
        /// The base <see cref="Uri"/> that is used for resolving relative paths.
        /// Can be null.
        /// </param>
        /// <param name="parent">The parent <see cref="C1TextElement"/>.</param>
        /// <returns>
        /// The <see cref="C1TextElement"/> that was created to represent the
        /// given <see cref="HtmlFragment"/> or null if none was created.
        /// </returns>
        protected virtual C1TextElement ParseTag(HtmlFragment hf, Uri baseUri, C1TextElement parent)
        {
            // text: return inline ui container
            const string namespace_O = "urn:schemas-microsoft-com:office:office";
            if (hf.NodeType == XmlNodeType.Text ||
                hf.NodeType == XmlNodeType.Whitespace)
            {
                return new C1Run { Text = DecodeText(hf.Node.Value)};
            }

            // ignore third-party tags
            if (hf.Node.Namespace == namespace_O)
            {
                return null;
            }
            switch (hf.Node.Name)
            {
                // lists
               case "ul":
                    return new C1List();
                case "ol":
                    return new C1List { MarkerStyle = TextMarkerStyle.Decimal };
                case "li": 
                    return new C1ListItem();

                // blocks
                case "br":
                case "hr": 
                    return new C1Run { Text = "\n" };
                case "a":
                    var hlink = new C1Hyperlink();
                    if (hf.Node.Attributes.ContainsKey("href"))
                    {
                        hlink.NavigateUri = ResolveUri(hf.Node.Attributes["href"], baseUri);
                    }
                    hlink.TargetName = hf.Node.Attributes["target"];
                    return hlink;
                case "img":
                    var img = new Image();
                    var src = hf.Node.Attributes["src"];
                    if (!string.IsNullOrEmpty(src))
                    {
                        // The empty handler keeps a failed image load from surfacing as an
                        // unhandled error.
                        img.ImageFailed += (s, e) => { /* do nothing */};
                        img.Source = new BitmapImage(ResolveUri(src, baseUri));
                    }
                    if (hf.Style.ContainsKey(HtmlStyleAttribute.Width))
                    {
                        img.Width = (double)hf.Style[HtmlStyleAttribute.Width];
                    }
                    if (hf.Style.ContainsKey(HtmlStyleAttribute.Height))
                    {
                        img.Height = (double)hf.Style[HtmlStyleAttribute.Height];
                    }
                    // Stretch.Fill is used only when both dimensions were given. With just one,
                    // the image keeps its own aspect behaviour.
                    if (!double.IsNaN(img.Width) && !double.IsNaN(img.Height))
                    {
                        img.Stretch = Stretch.Fill;
                    }
                    return new C1InlineUIContainer { Content = img };
                case "p":
                    return new C1Paragraph();
                case "table":
                    return new C1Table();
                case "thead":
                case "tbody":
                case "tfoot":
                    return new C1TableRowGroup();
                case "tr":
                    return new C1TableRow();
                case "td":
                case "th":
                    var cell = new C1TableCell();
                    int span;
                    // A missing attribute is turned into "" so that TryParse fails and the cell
                    // keeps its default span.
                    if (int.TryParse(hf.Node.Attributes["colspan"] ?? "", out span))
                    {
                        cell.ColumnSpan = span;
                    }
                    if (int.TryParse(hf.Node.Attributes["rowspan"] ?? "", out span))
                    {
                        cell.RowSpan = span;
                    }
                    return cell;
                case "col":
                    // Column definitions are recorded only when the direct parent is a table. Null
                    // is returned, so no element is added, and CloseTag ignores the end tag.
                    var table = parent as C1Table;
                    if (table != null)
                    {
                        var width = C1Length.Auto;
                        string styleString;
                        Match m;
                        // A width in the style attribute takes precedence over the width
                        // attribute.
                        if (hf.Node.Attributes.TryGetValue("style", out styleString)
                            && (m = cssWidthRegex.Match(styleString)).Success)
                            width = CssToTableLength(m.Groups[1].Value);
                        else if(hf.Node.Attributes.ContainsKey("width"))
                            width = HtmlToTableLength(hf.Node.Attributes["width"] ?? "");
                        Brush background = null;
                        object obg;
                        if (hf.Style.TryGetValue(HtmlStyleAttribute.BackgroundColor, out obg))
                        {
                            background = new SolidColorBrush((Color)obg);
                        }
                        table.Columns.Add(new C1TableColumn { Width =width, Background = background});
                    }
                    return null;
                case "colgroup":
                    return null;
                default:
                    object obv;
                    hf.Style.TryGetValue(HtmlStyleAttribute.Display, out obv);
                    // An unknown tag becomes a section if it is a div or carries display:block,
                    // and a span otherwise.
                    if (hf.Node.IsDiv || Object.Equals("block", obv))
                        return new C1Section();
                    else
                        return new C1Span();
            }
        }

        /// <summary>
        /// Parses a given <code>HtmlFragment</code> and returns a <see cref="C1TextElement"/>
        /// to represent it in the <see cref="C1Document"/>.
        /// </summary>
        /// <param name="hf">The html fragment being parsed.</param>
        /// <param name="baseUri">
        /// The base <see cref="Uri"/> that is used for resolving relative paths. 
        /// Can be null.
        /// </param>
        /// <param name="parent">The parent <see cref="C1TextElement"/>.</param>
        /// <returns>
        /// The <see cref="C1TextElement"/> that was created to represent the 
        /// given <see cref="HtmlFragment"/> or null if none was created.
        /// </returns>
        protected virtual C1TextElement CloseTag(HtmlFragment hf, Uri baseUri, C1TextElement parent)
        {
            // third-party tags were ignored when opened, so their end tags are ignored too
            if (hf.Node.Namespace == "urn:schemas-microsoft-com:office:office")
            {
                return parent;
            }
            switch (hf.Node.Name)
            {
                case "br":
                case "hr":
                case "img":
                case "col":
                case "colgroup":
                    // empty element, ignore
                    return parent;
                case "body":
                case "html":
                    // don't change container for HTML
                    return parent;
                case "ul":
                case "ol":
                    var searchList = parent;
                    // An end tag for ul or ol closes the nearest enclosing list, together with any
                    // open items inside it, and returns that list's parent. If no list is found,
                    // the code falls through to a single step up.
                    while (searchList != null)
                    {
                        // return parent of right list type
                        if (searchList is C1List)
                        {
                            return searchList.Parent;
                        }
                        searchList = searchList.Parent;
                    }
                    break;
            }

            // switch to logical parent
            if (parent.Parent != null)
            {
                parent = parent.Parent;
            }

            return parent;
        }

        /// <summary>
        /// Resolves a Uri represented as a string into a Uri object.
        /// </summary>
        /// <param name="sourceUri">A non-null string that has the original source URI.</param>
        /// <param name="baseUri">An optional base URI.</param>
        /// <returns>A Uri object that represents the given string.</returns>
        protected virtual Uri ResolveUri(string sourceUri, Uri baseUri)
        {
            try
            {
                // Leading '~' characters are stripped, so "~/img/a.png" is treated as
                // "/img/a.png".
                sourceUri = sourceUri.TrimStart('~');
                Uri src = new Uri(sourceUri, UriKind.RelativeOrAbsolute);
                if (!src.IsAbsoluteUri && baseUri != null)
                {
                    src = new Uri(baseUri, src);
                }
                return src;
            }
            catch (UriFormatException)
            {
                // A malformed URI resolves to the base URI, or to the relative root "/" when there
                // is no base.
                return baseUri ?? new Uri("/", UriKind.Relative);
            }
        }

        #region Generate HTML

        string GetHtml(C1Document doc, bool useStyleSheet)
        {
            // An empty document with no style produces "" rather than an empty html skeleton.
            if (doc.Children.Count == 0 && doc.Style.Count == 0)
            {
                return "";
            }

            var sb = new StringBuilder();
            sb.Append("<html>");

            // add the document
            if (useStyleSheet)
            {
                // create and fill style sheet
                var styleSheet = new Dictionary<string, string>();
                // The four built-in definitions are added with a null class, so GetStyleClass
                // still finds them. They then produce class="" instead of an inline style, and the
                // writer skips them because their class is empty. BuildTag compares styleDef
                // against these same constants to emit bare <p>, <a>, <b> and <i>.
                styleSheet.Add(CSS_P, null);        // <p/div style = "margin-bottom:7.5pt;"
                styleSheet.Add(CSS_BOLD, null);     // <b/span style = "font-weight:bold;"
                styleSheet.Add(CSS_ITALIC, null);   // <i/span style = "font-style:italic;"
                styleSheet.Add(CSS_HYPERLINK, null);// underlined text in hyperlink <a/span style = "color:Blue;text-decoration:underline;"
                FillStyleSheet(doc, styleSheet);

                // write style sheet
                if (styleSheet.Count > CSS_BUILTINCOUNT)
                {
                    sb.Append("\r\n<head>\r\n\t<style type=\"text/css\">");
                    foreach (string styleDef in styleSheet.Keys)
                    {
                        string styleClass = styleSheet[styleDef];
                        if (!string.IsNullOrEmpty(styleClass))
                        {
                            sb.AppendFormat(_ic, "\r\n\t\t.{0} {{ {1} }}", styleClass, styleDef);
                        }
                    }
                    sb.Append("\r\n\t</style>\r\n</head>");
                }

                // write HTML using style sheet
                AppendHtml(sb, doc, styleSheet);
            }
            else
            {
                // write HTML using style attributes
                AppendHtml(sb, doc, null);
            }

            // done
            sb.AppendLine("\r\n</html>");
            return sb.ToString();
        }
        void FillStyleSheet(C1TextElement e, Dictionary<string, string> styleSheet)
        {
            // update this element (if it needs a class)
            HtmlStyle hs = new HtmlStyle(e);
            if (hs.Count > 0)
            {
                var styleDef = hs.ToString();
                if (styleDef.Length > 0 && !styleSheet.ContainsKey(styleDef))
                {
                    // Class names count up from c0, because the four built-in entries already in
                    // the dictionary are subtracted. The first new style definition gets "c0", the
                    // second "c1", and so on.
                    var styleClass = string.Format(_ic, "c{0}", styleSheet.Count - CSS_BUILTINCOUNT);
                    styleSheet[styleDef] = styleClass;
                }
            }

            // update children
            foreach (var child in e.Children)
            {
                FillStyleSheet(child, styleSheet);
            }
        }
        void AppendHtml(StringBuilder sb, C1TextElement e, Dictionary<string, string> styleSheet)
        {
            // if this element has a style (from ancestors and/or its own properties),
            // or if it has id and/or ToolTip attributes, generate a tag for it
            var hs = new HtmlStyle(e);
            var styleDef = hs.ToString();
            // Id, name and title are collected into one attribute string. Each value is
            // HTML-encoded, because these values come from user content.
            var id = string.IsNullOrEmpty(e.Id) ? string.Empty : string.Format(" id=\"{0}\"", HttpUtility.HtmlEncode(e.Id));
            if (!string.IsNullOrEmpty(e.Name))
            {
                id += string.Format(" name=\"{0}\"", HttpUtility.HtmlEncode(e.Name));
            }
            object toolTip;
            if (e.Style.TryGetValue(C1TextElement.ToolTipProperty, out toolTip) && toolTip is string)
            {
                // Add title attribute
                id += " title=\"" + HttpUtility.HtmlEncode((string)toolTip) + "\"";
            }
            var tag = BuildTag(e, id, styleDef, styleSheet);
            sb.Append(tag);

            // <col> children must be genereated within the <table> element.
            if (e is C1Table)
            {
                // Col elements must come before the rows, so they are written right after the
                // table start tag.
                AppendTableCols(sb, (C1Table)e);
            }

            // generate child elements
            foreach (C1TextElement child in e)
            {
                // generate child elements
                AppendHtml(sb, child, styleSheet);
            }

            // close tag
            CloseTag(sb, tag);
        }

        void AppendTableCols(StringBuilder sb, C1Table table)
        {
            foreach (var col in table.Columns)
            {
                var hasWidth = col.Width != C1Length.Auto;
                var hasBackground = col.Background is SolidColorBrush;
                sb.AppendFormat("<col {0}/>", hasWidth || hasBackground? string.Format("style=\"{0}{1}\"",
                    hasWidth?"width:" + TableLengthToCss(col.Width) + ";":"" ,
                    hasBackground ? " background-color:" + ColorTranslator.ToHtml(((SolidColorBrush)col.Background).Color) + ";" : "" 
                    ): "");
            }
        }

        void SetElementId(C1TextElement element, HtmlNode node)
        {
            string id;
            if (node.Attributes.TryGetValue("id", out id))
            {
                element.Id = id;
            }
        }

        void SetElementName(C1TextElement element, HtmlNode node)
        {
            string name;
            if (node.Attributes.TryGetValue("name", out name))
            {
                element.Name = name;
            }
        }

        void SetElementToolTip(C1TextElement element, HtmlNode node)
        {
            string tooltip;
            if (node.Attributes.TryGetValue("title", out tooltip))
            {
                element.ToolTip = HttpUtility.HtmlDecode(tooltip);
            }
        }

        string GetListTag(C1List list)
        {
            switch (list.MarkerStyle)
            {
                case TextMarkerStyle.Decimal:
                case TextMarkerStyle.LowerLatin:
                case TextMarkerStyle.LowerRoman:
                case TextMarkerStyle.UpperLatin:
                case TextMarkerStyle.UpperRoman:
                    return "ol";
                default:
                    return "ul";
            }
        }

        void CloseTag(StringBuilder sb, string tag)
        {
            // sanity
            tag = tag.Trim();

            // Runs written without a span start with text, not '<', so no end tag is produced for
            // them.
            if (!tag.StartsWith("<")) return;

            // tags that are already closed need no end tag
            var frags = new HtmlParser().Parse(tag);
            // Parsing the built tag tells whether it closes itself, such as <img .../>, or whether
            // it is bare text. In both cases no end tag is appended.
            if (frags.Count(f => f.NodeType == XmlNodeType.Element) ==
                frags.Count(f => f.NodeType == XmlNodeType.EndElement))
            {
                return;
            }

            // The tag name is read from the characters after '<' up to the first character that is
            // not a letter or digit. For "<td class=...>" the result is "</td>".
            for (int i = 1; i < tag.Length; i++)
            {
                if (!char.IsLetterOrDigit(tag, i))
                {
                    var name = tag.Substring(1, i - 1);
                    switch (name)
                    {
                        case "body": 
                        case "ol":
                        case "ul":
                            sb.AppendLine();
                            break;
                    }

                    sb.AppendFormat("</{0}>", name);
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a producer's start tag.
        /// </summary>
        protected virtual string BuildTag(C1TextElement e, string attributes, string styleDef, Dictionary<string, string> styleSheet)
        {
            // build output including any style attributes that are inherited
            string styleClass = GetStyleClass(styleDef, styleSheet);
            var doc = e as C1Document;
            if (doc != null)
            {
                return string.Format(_ic, "\r\n<body{0}{1}>", styleClass, attributes);
            }

            // lists
            var list = e as C1List;
            if (list != null)
            {
                var tag = "ul";
                switch (list.MarkerStyle)
                {
                    case TextMarkerStyle.Decimal:
                    case TextMarkerStyle.LowerLatin:
                    case TextMarkerStyle.LowerRoman:
                    case TextMarkerStyle.UpperLatin:
                    case TextMarkerStyle.UpperRoman:
                        tag = "ol";
                        break;
                }
                return string.Format(_ic, "\r\n<{0}{1}{2}>", tag, attributes, styleClass);
            }
            var li = e as C1ListItem;
            if (li != null)
            {
                return string.Format(_ic, "\r\n<li{0}{1}>", attributes, styleClass);
            }

            // tables
            var table = e as C1Table;
            if (table != null)
            {
                return string.Format(_ic, "\r\n<table{0}{1}>", attributes, styleClass);
            }
            var trgroup = e as C1TableRowGroup;
            if (trgroup != null)
            {
                var htmlNode = trgroup.GetValue<HtmlNode>(HtmlNodeProperty);
                // The original thead, tbody or tfoot name is reused when the group came from HTML.
                // Groups created in code default to tbody.
                var tag = htmlNode != null && !string.IsNullOrEmpty(htmlNode.Name) ?
                    htmlNode.Name : "tbody";
                return string.Format(_ic, "\r\n<{0}{1}{2}>", tag, attributes, styleClass);
            }
            var tr = e as C1TableRow;
            if (tr != null)
            {
                return string.Format(_ic, "\r\n<tr{0}{1}>", attributes, styleClass);
            }
            var tc = e as C1TableCell;
            if (tc != null)
            {
                var rowspan = tc.RowSpan > 1 ? string.Format(_ic, " rowspan=\"{0}\"", tc.RowSpan) : string.Empty;
                var colspan = tc.ColumnSpan > 1 ? string.Format(_ic, " colspan=\"{0}\"", tc.ColumnSpan) : string.Empty;
                return string.Format(_ic, "\r\n<td{0}{1}{2}{3}>", attributes, styleClass, colspan, rowspan);
            }

            // paragraphs
            var p = e as C1Paragraph;
            if (p != null)
            {
                // <p style="...">
                if (styleDef != CSS_P)
                {
                    return string.Format(_ic, "\r\n<p{0}{1}>", attributes, styleClass);
                }
                return string.Format(_ic, "\r\n<p{0}>", attributes);
            }

            // block containers
            var bc = e as C1BlockUIContainer;
            if (bc != null)
            {
                var image = bc.Content as Image;
                if (image != null)
                {
                    return "\r\n<div>" + BuildImage(attributes, styleClass, image);
                }
            }

            var block = e as C1Block;
            if (block != null)
            {
                return string.Format(_ic, "\r\n<div{0}{1}>", attributes, styleClass);
            }

            // inline elements

            // <a href="url" target="...">
            var hlink = e as C1Hyperlink;
            if (hlink != null)
            {
                var href = hlink.NavigateUri == null || string.IsNullOrEmpty(hlink.NavigateUri.ToString()) ? 
                    string.Empty : string.Format(_ic, " href=\"{0}\"", hlink.NavigateUri.ToString().Replace("\"", "&quot;"));
                var target = string.IsNullOrEmpty(hlink.TargetName) ?
                    string.Empty : string.Format(_ic, " target=\"{0}\"", HttpUtility.HtmlEncode(hlink.TargetName));
                // The default blue underline is implied by <a>, so it is left out.
                if (styleDef == CSS_HYPERLINK)
                {
                    // exclude the un-needed style from the generated <a> tag
                    styleClass = string.Empty;
                }
                return string.Format(_ic, "<a{0}{1}{2}{3}>", attributes, styleClass, href, target);
            }

            // images
            var container = e as C1InlineUIContainer;
            if (container != null)
            {
                var image = container.Content as Image;
                if (image != null)
                {
                    return BuildImage(attributes, styleClass, image);
                }
            }

            // text
            var run = e as C1Run;
            if (run != null)
            {
                var text = EncodeText(run.Text);
                // Runs whose only style is bold or italic are written as <b> or <i>, even if they
                // carry id or title attributes.
                switch (styleDef)
                {
                    case CSS_BOLD:
                        return string.Format(_ic, "<b>{0}", text);
                    case CSS_ITALIC:
                        return string.Format(_ic, "<i>{0}", text);
                }
                // An unstyled run with no attributes is emitted as plain text without a tag.
                if (styleClass.Length == 0 && attributes.Length == 0)
                {
                    return text; // don't generate <span> element (makes it easier to edit HTML code)
                }
                return string.Format(_ic, "<span{0}{1}>{2}", attributes, styleClass, text);
            }

            // semantic styles
            var span = e as C1Span;
            if (span != null)
            {
                switch (styleDef)
                {
                    case CSS_BOLD:
                        return string.Format(_ic, "<b{0}>", attributes);
                    case CSS_ITALIC:
                        return string.Format(_ic, "<i{0}>", attributes);
                }
            }

            // default (bare container) output
            return string.Format(_ic, "<span{0}{1}>", attributes, styleClass);
        }
        static string BuildImage(string attributes, string styleClass, Image img)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("<img{0}{1}", attributes, styleClass);
            if (!double.IsNaN(img.Width))
            {
                // Image dimensions are rounded to whole numbers by the "0" format.
                sb.AppendFormat(_ic, " width=\"{0:0}\"", img.Width); // use math width if specified
            }
            if (!double.IsNaN(img.Height))
            {
                sb.AppendFormat(_ic, " height=\"{0:0}\"", img.Height); // use math height if specified
            }
            var bi = img.Source as BitmapImage;
            sb.AppendFormat(_ic, " src=\"{0}\"/>", bi != null && bi.UriSource != null ? bi.UriSource.ToString().Replace("\"", "&quot;") : null); // src = "..."
            return sb.ToString();
        }

        /// <summary>
        /// Encodes a plain text string that will be included in an HTML document.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        protected static string EncodeText(string text)
        {
            // maintain empty Inlines
            if ((text == null) || (text.Length == 0))
            {
                // An empty run is written as a single zero-width space so the element survives the
                // round trip. DecodeText maps a lone U+200B back to "", which restores the empty
                // run.
                return "&#x200b;"; // zero-width space
            }

            // &, <, >, " must be encoded
            text = HttpUtility.HtmlEncode(text);

            // normalize \r\n to \n
            text = text.Replace("\r\n", "\n");

            // encode newlines
            text = text.Replace("\n", "<br/>\r\n");

            // encode leading spaces on first line
            if (text.Length > 0 && text[0] == ' ')
            {
                text = "&nbsp;" + text.Substring(1);
            }
            // A single trailing space becomes "&nbsp;" so it is not collapsed when the HTML is
            // rendered. The leading space above is handled the same way.
            if (text.Length > 0 && text[text.Length - 1] == ' ')
            {
                text = text.Substring(0, text.Length - 1) + "&nbsp;";
            }

            // the rest is optional
            text = text.Replace("  ", "&nbsp;&nbsp;");

            // IE seems to remove blanks if it has to wrap text, make blank a nbsp
            // also, insert breaking spaces every once in a while to force wrapping...
            int j;
            // Every 80 characters, a line break is inserted before the next space, or before the
            // next "&nbsp;" if there is no plain space left. For example, in a 200-character run
            // whose first space at or after index 80 is at 85, "\r\n\t" goes in at 85, and the
            // next search starts at 165. The loop stops as soon as neither a space nor "&nbsp;" is
            // found after i.
            for (int i = 80; i < text.Length; i = j + 80)
            {
                j = text.IndexOf(' ', i);
                if (j < 0)
                {
                    j = text.IndexOf("&nbsp;", i);
                }
                if (j < 0)
                {
                    break;
                }
                text = text.Substring(0, j) + "\r\n\t" + text.Substring(j);
            }

            return text;
        }

        /// <summary>
        /// Decodes a plain text string that came out of an Html file.
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        protected static string DecodeText(string text)
        {
            // decode HTML entities
            text = HttpUtility.HtmlDecode(text);

            // single zero-width space -> empty string
            if (text.Length == 1 && text[0] == '\u200B')
            {
                return "";
            }

            // &nbsp -> white space
            return text.Replace("\u00A0", " ");
        }

        /// <summary>
        /// Gets the CSS class name for a given style definition string.
        /// </summary>
        /// <param name="styleDef">Style definition.</param>
        /// <param name="styleSheet">Current style sheet.</param>
        /// <returns>The style class name.</returns>
        protected static string GetStyleClass(string styleDef, Dictionary<string, string> styleSheet)
        {
            if (styleSheet != null && styleSheet.ContainsKey(styleDef))
            {
                var styleClass = styleSheet[styleDef];
                return string.Format(_ic, " class=\"{0}\"", styleClass);
            }
            if (!string.IsNullOrEmpty(styleDef))
            {
                return string.Format(_ic, " style=\"{0}\"", styleDef);
            }
            return string.Empty;
        }
        #endregion

        #region Table dimensions
        private string TableLengthToCss(C1Length l)
        {
            switch (l.UnitType)
            {
                case C1LengthUnitType.Percent:
                    return l.Value + "%";
                case C1LengthUnitType.Pixel:
                    return l.Value.ToString() + "px";
                default:
                    return "auto";
            }
        }

        private C1Length HtmlToTableLength(string s)
        {
            s = s.Trim();
            int val;
            // NumberStyles.None accepts digits only, so "50%" gives 50 percent, while " 50", "-5"
            // and "50.5" fall back to Auto.
            if (s.EndsWith("%") && int.TryParse(s.Substring(0,s.Length-1), NumberStyles.None, _ic, out val))
            {
                return new C1Length(val, C1LengthUnitType.Percent);
            }
            if (int.TryParse(s, NumberStyles.None, _ic, out val))
            {
                return new C1Length(val);
            }
            return C1Length.Auto;
        }

        private C1Length CssToTableLength(string s)
        {
            s = s.Trim();
            double val;
            // A CSS percentage may have a decimal point, for example "33.3%". A sign or thousands
            // separator is rejected.
            if (s.EndsWith("%") && double.TryParse(s.Substring(0, s.Length - 1), NumberStyles.AllowDecimalPoint, _ic, out val))
            {
                return new C1Length(val, C1LengthUnitType.Percent);
            }
            if (s.Equals("auto", StringComparison.InvariantCultureIgnoreCase))
            {
                return new C1Length();
            }
            // If the length cannot be parsed, the value left in val is used as it stands.
            HtmlStyle.TryParseLength(s, out val);
            return new C1Length(val);
        }
        #endregion
    }
}
