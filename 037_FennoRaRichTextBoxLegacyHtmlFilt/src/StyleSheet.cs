using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

namespace FennoRa.RichTextBox.LegacyHtmlFilter
{
    internal class StyleSheet : Dictionary<string, HtmlStyle>
    {
        /// <summary>
        /// The comparer must be in place before the default sheet is parsed, so "H1" and "h1" share
        /// one key.
        /// </summary>
        public StyleSheet()
            : base(StringComparer.OrdinalIgnoreCase)
        {
            ParseSheet(_defaultSheet);
        }

        public HtmlStyle GetStyle(string name)
        {
            HtmlStyle result = null;
            // An unknown name yields null instead of a KeyNotFoundException.
            if (!this.TryGetValue(name, out result))
                return null;
            return result;
        }

        public void ParseSheet(string styleSheet)
        {
            this.ParseSheetInternal(styleSheet);
        }

        private void ParseSheetInternal(string styleSheet)
        {
            if (string.IsNullOrEmpty(styleSheet))
                return;
            // Comments are stripped first so that braces or commas inside them cannot split
            // blocks.
            styleSheet = StyleSheet._rxComments.Replace(styleSheet, string.Empty);
            int position = 0;
            while (position < styleSheet.Length)
            {
                int openBrace = styleSheet.IndexOf('{', position);
                // With no further '{', any trailing text is ignored and parsing ends.
                if (openBrace < 0)
                    return;
                // For example, "H3,BIG \t\t   { font-size:14pt; }" gives the selectors "h3" and
                // "big".
                string[] selectors = styleSheet.Substring(position, openBrace - position).Split(',');
                for (int i = 0; i < selectors.Length; ++i)
                    selectors[i] = selectors[i].Trim().ToLower();
                position = openBrace + 1;
                int closeBrace = styleSheet.IndexOf('}', position);
                // A block with no closing '}' is dropped along with everything after it.
                if (closeBrace < 0)
                    return;
                string style = styleSheet.Substring(position, closeBrace - position);
                HtmlStyle source = new HtmlStyle(style);
                foreach (string key in selectors)
                {
                    HtmlStyle target;
                    if (!this.TryGetValue(key, out target))
                    {
                        target = new HtmlStyle();
                        this[key] = target;
                    }
                    // The target is merged rather than replaced, so a selector named in several
                    // blocks, such as H1 in the first and second default blocks, keeps one entry
                    // that each block merges into.
                    target.MergeWith(source);
                }
                position = closeBrace + 1;
            }
        }

        /// <summary>
        /// The blocks are applied in order, so a later block naming the same selector, as LISTING
        /// after PRE,XMP,LISTING, merges on top of the earlier one.
        /// </summary>
        private const string _defaultSheet = "H1,H2,H3,H4,H5,H6 { font-weight:bold; }" + "H1 \t\t       { font-size:24pt; }" + "H2                { font-size:18pt; }" + "H3,BIG \t\t   { font-size:14pt; }" + "H4 \t\t       { font-size:12pt; }" + "H5\t\t           { font-size:10pt; }" + "H6,SMALL\t\t   { font-size:8pt; }" + "PRE,XMP,LISTING   { font-family:Courier New;font-size:10pt;white-space:pre; }" + "CODE,TT,KBD,SAMP  { font-family:Courier New;font-size:10pt; }" + "LISTING           { font-size:8pt; }" + "CENTER            { text-align:center; }" + "BLOCKQUOTE        { margin-left:30pt;margin-right:20pt;margin-bottom:10pt; }" + "OL,UL,DIR,MENU    { margin-left:30pt;margin-bottom:10pt; }" + "A                 { color:blue;text-decoration:underline; }" + "DL                { margin-left:0pt; }" + "DT                { margin-left:0pt;margin-bottom:0pt; }" + "DD                { margin-left:30pt;margin-bottom:0pt; }" + "B,STRONG          { font-weight:bold; }" + "I,EM,DFN          { font-style:italic; }" + "ADDRESS,CITE,VAR  { font-style:italic; }" + "U,INS             { text-decoration:underline; }" + "S,STRIKE,DEL      { text-decoration:line-through; }" + "SUP               { vertical-align:super;font-size:smaller; }" + "SUB               { vertical-align:sub;font-size:smaller; }";
        private static Regex _rxComments = new Regex("/\\*[^*]*\\*/");
    }
}
