namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies the file format of <b>C1FlexGrid</b> control files.
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        /// Comma-separated value file (CSV).
        /// </summary>
        Csv = 0,

        /// <summary>
        /// Text file.
        /// Similar to CSV except generates comma-separated lines, where fields are not encapsulated by quotation marks.
        /// </summary>
        Text = 1,

        /// <summary>
        /// Html file.
        /// </summary>
        Html = 2,
    }
}
