using System;
#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Specifies the edit mode of the <see cref="C1.Phone.C1DateTimePicker"/>.
    /// </summary>
    public enum C1DateTimePickerEditMode
    {
        /// <summary>
        /// Lets user edit the Date value only.
        /// </summary>
        Date,
        /// <summary>
        /// Lets user edit the Time value only.
        /// </summary>
        Time,
        /// <summary>
        /// Lets user edit both date and time values.
        /// </summary>
        DateTime,

        /// <summary>
        /// The name that the date filters give to editing the date and the time.
        /// </summary>
        DateAndTime = DateTime,
    };
}
