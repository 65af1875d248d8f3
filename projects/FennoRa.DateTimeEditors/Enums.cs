namespace FennoRa.DateTimeEditors
{
    /// <summary>
    /// Specifies how a <see cref="C1TimeEditor"/> shows its value.
    /// </summary>
    public enum C1TimeEditorFormat
    {
        /// <summary>The culture's short time pattern.</summary>
        ShortTime,
        /// <summary>The culture's long time pattern.</summary>
        LongTime,
        /// <summary>A time span ([-][d.]hh:mm:ss).</summary>
        TimeSpan,
        /// <summary>The pattern in CustomFormat.</summary>
        Custom
    }

    /// <summary>
    /// Specifies how a date is shown.
    /// </summary>
    public enum C1DatePickerFormat
    {
        /// <summary>The culture's short date pattern.</summary>
        Short,
        /// <summary>The culture's long date pattern.</summary>
        Long,
        /// <summary>The pattern in CustomFormat.</summary>
        Custom
    }

    /// <summary>
    /// Specifies which parts of a <see cref="C1DateTimePicker"/> are edited.
    /// </summary>
    public enum C1DateTimePickerEditMode
    {
        /// <summary>The date only.</summary>
        Date,
        /// <summary>The time only.</summary>
        Time,
        /// <summary>The date and the time.</summary>
        DateTime,
        /// <summary>The date and the time (the name the data grid's filters use).</summary>
        DateAndTime = DateTime
    }
}
