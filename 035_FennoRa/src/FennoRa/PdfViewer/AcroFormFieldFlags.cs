namespace FennoRa.PdfViewer
{
    /// <summary>
    /// Bit positions (1-based, as the PDF reference numbers them) of a form field's /Ff flags, for
    /// <see cref="AnnotationHelper.ParseFfCore"/>.
    /// </summary>
    internal enum AcroFormFieldFlags
    {
        ReadOnly = 1,
        PasswordBox = 14,
        RadioButton = 16,
        PushButton = 17,
        Combo = 18
    }
}
