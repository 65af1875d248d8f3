using nu.validator.htmlparser.impl;

namespace nu.validator.htmlparser.common
{
    /// <summary>
    /// Receives what a <see cref="Tokenizer"/> reads; <see cref="TreeBuilder"/> implements it.
    /// The parsing itself is handed to AngleSharp's HTML5 parser, so the tokenizer passes on the
    /// parsed document rather than single tokens.
    /// </summary>
    internal interface TokenHandler
    {
        void startTokenization(Tokenizer self);

        void document(AngleSharp.Dom.IDocument document);

        void endTokenization();
    }
}
