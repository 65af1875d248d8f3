namespace nu.validator.htmlparser.impl
{
    /// <summary>
    /// A position in the parsed input, as <see cref="ParseException"/> reports it.
    /// </summary>
    internal interface Locator
    {
        string getPublicId();

        string getSystemId();

        int getLineNumber();

        int getColumnNumber();
    }
}
