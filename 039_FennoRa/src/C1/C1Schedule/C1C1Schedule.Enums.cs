using System;
using System.ComponentModel;

namespace C1.C1Schedule
{
    /// <summary>
    /// Specifies possible actions for reminder event.
    /// </summary>
    public enum ActionTypeEnum
    {
        /// <summary>
        /// An executable file is launched.
        /// </summary>
        ExecuteApplication,
        /// <remarks>
        /// According to the MSDN a Web site is opened.
        /// The Action property value specifies the Web site URL.
        /// However the action is never performed.
        /// </remarks>
        NavigateToUrl
    }

    /// <summary>
    /// Represents the method that handles adding of a new item.
    /// </summary>
    public delegate void AddingNewEventHandler(object sender, AddingNewEventArgs e);

    /// <summary>
    /// Specifies C1Schedule supported brush styles.
    /// </summary>
    public enum C1BrushStyleEnum
    {
        /// <summary>
        /// No pattern is repainted.
        /// </summary>
        Transparent = 0,

        /// <summary>
        /// The background ie filled by the specified color only.
        /// </summary>
        Solid = 1,

        /// <summary>
        /// The background is filled by the specified color and double oblique lines
        /// from right-top to left-bottom.
        /// </summary>
        BackwardDiagonal = 2,

        /// <summary>
        /// The background is filled by the specified color and double oblique lines
        /// from left-top to right-bottom.
        /// </summary>
        ForwardDiagonal = 5,

        /// <summary>
        /// The background is filled by the specified color and double horizontal lines.
        /// </summary>
        Horizontal = 6,

        /// <summary>
        /// The background is filled by the specified color and double vertical lines.
        /// </summary>
        Vertical = 7
    }

    /// <summary>
    /// Represents the method that handles a cancelable appointment event.
    /// </summary>
    public delegate void CancelAppointmentEventHandler(object sender, CancelAppointmentEventArgs e);

    /// <summary>
    /// Represents the method that handles a cancelable reminder event.
    /// </summary>
    public delegate void CancelReminderEventHandler(object sender, CancelReminderEventArgs e);

    /// <summary>
    /// Represents the method that handles synchronization of a data source item.
    /// </summary>
    public delegate void DataSourceItemSynchronizedEventHandler(object sender, ItemSynchronizedEventArgs e);

    /// <summary>
    /// Specifies the file formats used for import and export.
    /// </summary>
    public enum FileFormatEnum
    {
        /// <summary>
        /// XML format.
        /// </summary>
        XML,
        /// <summary>
        /// iCal format.
        /// </summary>
        iCal
    }

    /// <summary>
    /// Allows coordinating the initialization of a component and notifies when it is initialized.
    /// </summary>
    public interface ISupportInitializeNotification : ISupportInitialize
    {
        /// <summary>
        /// Occurs when initialization of the component is completed.
        /// </summary>
        event EventHandler Initialized;

        /// <summary>
        /// Gets a value indicating whether the component is initialized.
        /// </summary>
        bool IsInitialized { get; }
    }

    /// <summary>
    /// Specifies the importance level.
    /// </summary>
    public enum ImportanceEnum
    {
        /// <summary>
        /// Low importance.
        /// </summary>
        Low,
        /// <summary>
        /// Normal importance.
        /// </summary>
        Normal,
        /// <summary>
        /// High importance.
        /// </summary>
        High
    }

    /// <summary>
    /// Represents the method that handles list changes.
    /// </summary>
    public delegate void ListChangedEventHandler(object sender, ListChangedEventArgs e);

    /// <summary>
    /// Specifies the recurrence state of an appointment.
    /// </summary>
    public enum RecurrenceStateEnum
    {
        /// <summary>
        /// The appointment is not recurring.
        /// </summary>
        NotRecurring,
        /// <summary>
        /// The appointment is the master of a recurrence.
        /// </summary>
        Master,
        /// <summary>
        /// The appointment is an occurrence of a recurrence.
        /// </summary>
        Occurrence,
        /// <summary>
        /// The appointment is an exception of a recurrence.
        /// </summary>
        Exception,
        /// <summary>
        /// The appointment is a removed occurrence.
        /// </summary>
        Removed
    }

    /// <summary>
    /// Specifies the recurrence pattern type.
    /// </summary>
    public enum RecurrenceTypeEnum
    {
        /// <summary>
        /// Recurs daily.
        /// </summary>
        Daily,
        /// <summary>
        /// Recurs on work days.
        /// </summary>
        Workdays,
        /// <summary>
        /// Recurs monthly.
        /// </summary>
        Monthly,
        /// <summary>
        /// Recurs on the nth day of a month.
        /// </summary>
        MonthlyNth,
        /// <summary>
        /// Recurs weekly.
        /// </summary>
        Weekly,
        /// <summary>
        /// Recurs yearly.
        /// </summary>
        Yearly,
        /// <summary>
        /// Recurs on the nth day of a year.
        /// </summary>
        YearlyNth
    }

    /// <summary>
    /// Specifies the sensitivity level.
    /// </summary>
    public enum SensitivityEnum
    {
        /// <summary>
        /// Confidential.
        /// </summary>
        Confidential,
        /// <summary>
        /// Normal.
        /// </summary>
        Normal,
        /// <summary>
        /// Personal.
        /// </summary>
        Personal,
        /// <summary>
        /// Private.
        /// </summary>
        Private
    }

    /// <summary>
    /// Specifies the status type.
    /// </summary>
    public enum StatusTypeEnum
    {
        /// <summary>
        /// Free.
        /// </summary>
        Free = 1,
        /// <summary>
        /// Tentative.
        /// </summary>
        Tentative = 2,
        /// <summary>
        /// Busy.
        /// </summary>
        Busy = 3,
        /// <summary>
        /// Out of office.
        /// </summary>
        OutOfOffice = 4,
        /// <summary>
        /// Custom status.
        /// </summary>
        Custom = 5
    }

    /// <summary>
    /// Enumerates possible synchronization actions, that take place during synchronization.
    /// Intended for internal use.
    /// </summary>
    public enum SynchronizationActionEnum
    {
        /// <summary>
        /// The data source item added or externally modified object
        /// (in this case it has to be added to the C1Schedule.
        /// </summary>
        Added,
        /// <summary>
        /// Data source item deleted or externally modified object
        /// (in this case it has to be deleted from the schedule).
        /// </summary>
        Deleted,
        /// <summary>
        /// IsModified property for underlying data object equals True.
        /// The C1Schedule object has to be updated.
        /// </summary>
        Changed
    }

    /// <summary>
        /// <para>Defines possible time scales.</para> 
        /// </summary>
    public enum TimeScaleEnum
    {
        /// <summary>
        /// The five min time scale value. 
        /// </summary>
        FiveMinutes = 5,
        /// <summary>
        /// The six min time scale value. 
        /// </summary>
        SixMinutes = 6,
        /// <summary>
        /// The ten min time scale value. 
        /// </summary>
        TenMinutes = 10,
        /// <summary>
        /// The fifteen min time scale value. 
        /// </summary>
        FifteenMinutes = 15,
        /// <summary>
        /// The twenty min time scale value. 
        /// </summary>
        TwentyMinutes = 20,
        /// <summary>
        /// The thirty min time scale value. 
        /// </summary>
        ThirtyMinutes = 30,
        /// <summary>
        /// The one hour time scale value. 
        /// </summary>
        OneHour = 60,
        /// <summary>
        /// The two hours time scale value. 
        /// </summary>
        TwoHours = 120
    }

    /// <summary>
    /// Specifies the week of a month.
    /// </summary>
    public enum WeekOfMonthEnum
    {
        /// <summary>
        /// The first week.
        /// </summary>
        First = 1,
        /// <summary>
        /// The second week.
        /// </summary>
        Second = 2,
        /// <summary>
        /// The third week.
        /// </summary>
        Third = 3,
        /// <summary>
        /// The fourth week.
        /// </summary>
        Fourth = 4,
        /// <summary>
        /// The last week.
        /// </summary>
        Last = 5
    }

}
