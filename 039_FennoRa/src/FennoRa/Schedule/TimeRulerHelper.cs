/*
 * Turns the start time of a VisualInterval into the hour and minute strings that a time ruler cell
 * shows. Setting Interval runs Update. Update picks a time format from the scheduler's TimeFormat
 * or the element's culture, then writes Minutes, IsZeroMinute and Hours as dependency properties
 * that templates can bind to. The element is collapsed and ignores hit testing, so it acts only as
 * a data source inside a visual tree.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using C1.C1Schedule;
using C1.Util.Localization;
using FennoRa.Data;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Resources;

namespace FennoRa.Schedule
{
    /// <summary>
    /// Provides time ruler (hours and minutes) helper properties.
    /// </summary>
    public class TimeRulerHelper : FrameworkElement
    {
        /// <summary>
        /// Represents the Interval dependency property.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty = DependencyProperty.Register(
            "Interval", typeof(VisualInterval), typeof(TimeRulerHelper), new PropertyMetadata(null, OnIntervalChanged));
        /// <summary>
        /// Represents the Hours dependency property.
        /// </summary>
        public static readonly DependencyProperty HoursProperty = DependencyProperty.Register(
            "Hours", typeof(string), typeof(TimeRulerHelper), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Represents the IsZeroMinute dependency property.
        /// </summary>
        public static readonly DependencyProperty IsZeroMinuteProperty = DependencyProperty.Register(
            "IsZeroMinute", typeof(bool), typeof(TimeRulerHelper), new PropertyMetadata(false));
        /// <summary>
        /// Represents the Minutes dependency property.
        /// </summary>
        public static readonly DependencyProperty MinutesProperty = DependencyProperty.Register(
            "Minutes", typeof(string), typeof(TimeRulerHelper), new PropertyMetadata(string.Empty));

#region fields

#endregion

#region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeRulerHelper"/> class.
        /// </summary>
        public TimeRulerHelper()
        {
            // It takes no layout space and is never drawn; only its dependency property values are
            // used.
            Visibility = Visibility.Collapsed;
            IsHitTestVisible = false;
        }
#endregion

#region object model

        /// <summary>
        /// Gets or sets the <see cref="VisualInterval"/> object.
        /// </summary>
        public VisualInterval Interval
        {
            get { return (VisualInterval)GetValue(IntervalProperty); }
            set { SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Every change of Interval recomputes all three outputs; a null new value makes Update
        /// return early, so the previous strings stay in place.
        /// </summary>
        private static void OnIntervalChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeRulerHelper)d).Update();
        }
        
        /// <summary>
        ///  Gets the <see cref="System.DateTime.Hour"/> as the <see cref="string"/>.
        /// </summary>
        public string Hours
        {
            get { return (string)GetValue(HoursProperty); }
            // The setter is private; Update writes the backing property through SetValue directly.
            private set { SetValue(HoursProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="System.DateTime.Minute"/> as the <see cref="string"/>.
        /// </summary>
        public string Minutes
        {
            get { return (string)GetValue(MinutesProperty); }
            private set { SetValue(MinutesProperty, value); }
        }

        /// <summary>
        /// Gets a value indicated whether the current minute is zero.
        /// </summary>
        public bool IsZeroMinute
        {
            get { return (bool)GetValue(IsZeroMinuteProperty); }
            private set { SetValue(IsZeroMinuteProperty, value); }
        }

        private void Update()
        {
            VisualInterval visualInterval = Interval;
            if (visualInterval == null)
                return;
            // Only the start time of the interval matters; its length plays no part in the labels.
            DateTime date = visualInterval.StartTime;
            string timeFormat;
            C1Scheduler scheduler = visualInterval.Scheduler;

            // The format info is read from this element's context, so the AM/PM designators below
            // follow the element's culture.
            DateTimeFormatInfo nfo = DateTimeUtils.GetCurrentDateTimeFormat(
                this);
            // A non-empty scheduler TimeFormat takes priority over the culture's short time
            // pattern.
            if (scheduler != null && !string.IsNullOrEmpty(scheduler.TimeFormat)) 
            {
                timeFormat = scheduler.TimeFormat; 
            }
            else 
            {
                timeFormat = nfo.ShortTimePattern;
            }
                
            // On the hour, Minutes is "00". If the pattern ends with "tt", midnight and noon show
            // the lowercase AM or PM designator instead. For example, 12:00 with "h:mm tt" and
            // designator "PM" gives "pm".
            if (date.Minute == 0)
            {
                SetValue(IsZeroMinuteProperty, true);
                SetValue(MinutesProperty, "00");
                if (timeFormat.EndsWith("tt"))
                {
                    if (date.Hour == 0 && !string.IsNullOrEmpty(nfo.AMDesignator))
                        SetValue(MinutesProperty, nfo.AMDesignator.ToLower());
                    if (date.Hour == 12 && !string.IsNullOrEmpty(nfo.PMDesignator))
                        SetValue(MinutesProperty, nfo.PMDesignator.ToLower());
                }
            }
            else
            {
                SetValue(IsZeroMinuteProperty, false);
                // Other minutes are zero-padded to two digits, so 9:05 gives "05".
                SetValue(MinutesProperty, date.Minute.ToString("D2"));
            }
            // The hour pattern is the span from the first to the last 'h' or 'H', matched without
            // regard to case. "h:mm tt" yields "h" and "HH:mm" yields "HH". If the pattern
            // contains no 'h', the default "hh" is used.
            string s = "hh";
            int startIndex = timeFormat.IndexOf("h", 0, StringComparison.InvariantCultureIgnoreCase);
            int endIndex = timeFormat.LastIndexOf("h", timeFormat.Length - 1, 
                StringComparison.InvariantCultureIgnoreCase);
            if (startIndex >= 0)
                s = timeFormat.Substring(startIndex, endIndex - startIndex + 1);
            // DateTime.ToString treats a one-character string as a standard format specifier. The
            // "%" prefix makes "h" a custom hour format, for example "%h" gives "9" at 9:00.
            if (s.Length == 1)
                s = "%" + s;
            SetValue(HoursProperty, date.ToString(s));
        }
        #endregion
    }
}
