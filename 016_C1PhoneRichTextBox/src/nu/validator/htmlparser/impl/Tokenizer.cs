using System.Text;
using AngleSharp.Html.Parser;
using nu.validator.htmlparser.common;

namespace nu.validator.htmlparser.impl
{
    /// <summary>
    /// Reads the input in buffers and, at the end of the input, parses it with AngleSharp's HTML5
    /// parser (tokenization and tree construction as the HTML5 specification sets them out) and
    /// hands the document to the token handler.
    /// </summary>
    internal class Tokenizer : Locator
    {
        private readonly TokenHandler tokenHandler;
        private readonly StringBuilder input = new StringBuilder();
        private int line = 1;
        private int column = 1;

        public Tokenizer(TokenHandler tokenHandler)
        {
            this.tokenHandler = tokenHandler;
        }

        public void start()
        {
            input.Length = 0;
            line = column = 1;
            tokenHandler.startTokenization(this);
        }

        /// <summary>
        /// Takes the whole buffer; returns whether it ended with a carriage return, so that the
        /// caller skips a line feed that starts the next buffer (CR LF is one line break).
        /// </summary>
        public bool tokenizeBuffer(UTF16Buffer buffer)
        {
            var buf = buffer.getBuffer();
            var lastCR = false;
            for (var i = buffer.getStart(); i < buffer.getEnd(); i++)
            {
                var c = buf[i];
                if (c == '\r' || c == '\n' && !lastCR)
                {
                    line++;
                    column = 1;
                }
                else if (c != '\n')
                {
                    column++;
                }
                lastCR = c == '\r';
                input.Append(c);
            }
            buffer.setStart(buffer.getEnd());
            return lastCR;
        }

        public void eof()
        {
            var document = new HtmlParser().ParseDocument(input.ToString());
            tokenHandler.document(document);
        }

        public void end()
        {
            tokenHandler.endTokenization();
        }

        public string getPublicId()
        {
            return null;
        }

        public string getSystemId()
        {
            return null;
        }

        public int getLineNumber()
        {
            return line;
        }

        public int getColumnNumber()
        {
            return column;
        }
    }
}
