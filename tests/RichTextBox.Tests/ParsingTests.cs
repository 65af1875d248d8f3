/*
 * Tests the document library's parsers: HtmlDocumentBuilder turns HTML into an element tree that
 * prints back as HTML, CssTokenizer splits CSS into typed tokens, and RtfParser hands out RTF
 * tokens one call at a time, with CodePage mapping single bytes to characters. Tokens.Names,
 * brought in by the static using, turns a run of token kinds into one string, so both sides of a
 * sequence assert compare as text.
 */
using System.Linq;
using FennoRa.RichTextBox.Documents;
using Xunit;
using static RichTextBox.Tests.Tokens;

namespace RichTextBox.Tests
{
    internal static class Tokens
    {
        // token kinds as one string, so that a failure shows where the sequences part
        internal static string Names<T>(params T[] kinds)
        {
            // string.Join takes the array as IEnumerable<T>, so enum values print by name, as in
            // "GroupStart Keyword"
            return string.Join(" ", kinds);
        }
    }

    public class HtmlParserTests
    {
        // the first stage of HtmlFilter.ConvertToDocument: HTML into the filter's HTML tree, which
        // prints back as HTML
        [Fact]
        public void ParsesHtmlIntoTreeAndBack()
        {
            // the fragment gets a whole document, with body as the root's last child; &amp; reads
            // as "&" in the text node and is written back as &amp;
            var document = HtmlDocumentBuilder.Parse("<p class=\"x\">One &amp; <b>two</b></p><p>three</p>");

            var body = (C1HtmlElement)document.Root.Children.Last();
            Assert.Equal("body", body.Name);
            var paragraphs = body.Children.OfType<C1HtmlElement>().ToList();
            Assert.Equal(new[] { "p", "p" }, paragraphs.Select(p => p.Name));
            Assert.Equal("x", paragraphs[0].Attributes["class"]);
            Assert.Equal("One & ", ((C1HtmlText)paragraphs[0].Children.First()).Text);
            Assert.Equal("<p class=\"x\">One &amp; <b>two</b></p>", paragraphs[0].ToString());
        }

        // the HTML5 tree construction: implied end tags, implied table body, void elements
        [Fact]
        public void RepairsUnclosedAndImpliedElements()
        {
            // the second <li> closes the first, a <tbody> is put around the row, and <br> prints
            // self-closed
            var document = HtmlDocumentBuilder.Parse("<ul><li>a<li>b</ul><table><tr><td>c</table>line<br>next");

            var body = document.Root.Children.OfType<C1HtmlElement>().Single(e => e.Name == "body");
            Assert.Equal("<ul><li>a</li><li>b</li></ul>", body.Children.First().ToString());
            Assert.Equal("<table><tbody><tr><td>c</td></tr></tbody></table>", body.Children.ElementAt(1).ToString());
            Assert.Equal("line<br/>next", string.Concat(body.Children.Skip(2)));
        }
    }

    public class CssTokenizerTests
    {
        [Fact]
        public void TokenizesRules()
        {
            // true drops the trailing comment, so the list ends with S then Eof; 12.5px gives a
            // Number then an Ident, and the quoted url with a space inside is one Uri token
            var tokens = CssTokenizer.Tokenize("p.note>a { color: #ff8000; width: 12.5px; background: url('a b.png') } /* c */", true);

            Assert.Equal(Names(
                CssToken.Ident, CssToken.Char, CssToken.Ident, CssToken.Char, CssToken.Ident, CssToken.S, CssToken.Char, CssToken.S,
                CssToken.Ident, CssToken.Char, CssToken.S, CssToken.Hash, CssToken.Char, CssToken.S,
                CssToken.Ident, CssToken.Char, CssToken.S, CssToken.Number, CssToken.Ident, CssToken.Char, CssToken.S,
                CssToken.Ident, CssToken.Char, CssToken.S, CssToken.Uri, CssToken.S, CssToken.Char, CssToken.S, CssToken.Eof),
                Names(tokens.Select(t => t.Token).ToArray()));
            // index 11 is the Hash after "color", ":" and a space; 17 is the Number after "width",
            // ":" and a space
            Assert.Equal("#ff8000", tokens[11].Value);
            Assert.Equal("12.5", tokens[17].Value);
        }

        // strings lose their quotes and their escapes are decoded; a comment is a token unless
        // comments are ignored
        [Fact]
        public void DecodesStringsAndKeepsComments()
        {
            // the source text is '\41 B\"': the hex escape 41 is A, the space ends that escape,
            // and \" is a plain quote
            var tokens = CssTokenizer.Tokenize("'\\41 B\\\"' /*x*/");

            Assert.Equal(CssToken.String, tokens[0].Token);
            Assert.Equal("AB\"", tokens[0].Value);
            // without the flag the comment stays, after the String at 0 and the space at 1
            Assert.Equal(CssToken.Comment, tokens[2].Token);
            Assert.Equal(CssToken.Eof, tokens.Last().Token);
        }
    }

    public class RtfParserTests
    {
        [Fact]
        public void TokenizesGroupsKeywordsAndText()
        {
            // eleven tokens: the space after \ansicpg1252 ends the keyword and is not text, \'e9
            // is one Control token with its byte as parameter, and the CR LF before the last brace
            // yields nothing
            var parser = new RtfParser("{\\rtf1\\ansi\\ansicpg1252 {\\b bold}\\'e9\\par\r\n}");

            var tokens = Enumerable.Range(0, 11).Select(i => parser.GetToken()).ToList();

            Assert.Equal(Names(
                RtfTokenType.GroupStart, RtfTokenType.Keyword, RtfTokenType.Keyword, RtfTokenType.Keyword, RtfTokenType.GroupStart,
                RtfTokenType.Keyword, RtfTokenType.Text, RtfTokenType.GroupEnd, RtfTokenType.Control, RtfTokenType.Keyword, RtfTokenType.GroupEnd),
                Names(tokens.Select(t => t.Type).ToArray()));
            Assert.Equal("ansicpg", tokens[3].Value);
            Assert.True(tokens[3].HasParameter);
            Assert.Equal(1252, tokens[3].Parameter);
            Assert.Equal("bold", tokens[6].Value);
            Assert.Equal(0xE9, tokens[8].Parameter);
            // Level is back to 0 once both groups are closed
            Assert.Equal(0, parser.Level);
            Assert.Equal(RtfTokenType.Eof, parser.GetToken().Type);
        }

        // the space after \u233 ends the keyword and "e" is its fallback; a control symbol such as
        // \~ or \- is one token, not also the start of the text after it
        [Fact]
        public void SkipsUnicodeFallbackAndControlSymbols()
        {
            // expected: Keyword with 233, Control for \~, Text x, Control for \-, Text y; the
            // fallback e gives no token
            var parser = new RtfParser("\\u233 e\\~x\\-y");

            var tokens = Enumerable.Range(0, 5).Select(i => parser.GetToken()).ToList();

            Assert.Equal(Names(RtfTokenType.Keyword, RtfTokenType.Control, RtfTokenType.Text, RtfTokenType.Control, RtfTokenType.Text),
                Names(tokens.Select(t => t.Type).ToArray()));
            Assert.Equal(233, tokens[0].Parameter);
            Assert.Equal("x", tokens[2].Value);
            Assert.Equal("y", tokens[4].Value);
            Assert.Equal(RtfTokenType.Eof, parser.GetToken().Type);
        }

        // \'hh bytes above 0x7F are read through the document's \ansicpg code page
        [Fact]
        public void MapsSingleByteCodePages()
        {
            // a page is found by its number as a string and indexed by byte; 932, a double-byte
            // page, and "x", no number, both give null
            Assert.Equal('é', CodePage.GetCodePage("1252")[0xE9]);
            Assert.Equal('€', CodePage.GetCodePage("1252")[0x80]);
            Assert.Equal('ж', CodePage.GetCodePage("1251")[0xE6]);
            Assert.Null(CodePage.GetCodePage("932"));
            Assert.Null(CodePage.GetCodePage("x"));
        }
    }
}
