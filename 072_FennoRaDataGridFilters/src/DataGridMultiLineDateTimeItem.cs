/*
 * One line of a multi-line date/time filter. It keeps a DateTime value and a comparison operation
 * in plain fields, and each raises PropertyChanged when it actually changes. It also exposes
 * dependency properties for date format, time format, edit mode and first day of week, which a
 * template's pickers can bind to. Operations supplies the six comparisons a user can pick for the
 * line.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;
using FennoRa.DateTimeEditors;

namespace FennoRa.DataGrid.Filters
{
    public class DataGridMultiLineDateTimeItem : DataGridMultiLineItem
    {
        /// <summary>
        /// Backing field for Value; the constructor sets it to DateTime.Today, which is the current
        /// date with a time part of 00:00:00.
        /// </summary>
        private DateTime _value;


        public DataGridMultiLineDateTimeItem()
        {
            // Because Operation starts at Equals, a fresh line compares against today at midnight
            // until the user changes something.
            this._value = DateTime.Today;

            // The base constructor runs first and sets the key to DataGridMultiLineItem, so this
            // assignment wins and the theme style keyed by this type is used.
            this.DefaultStyleKey = typeof(DataGridMultiLineDateTimeItem);
        }

        #region  INotifyPropertyChanged
       
        /// <summary>
        /// The attribute targets the event's backing delegate field, so subscribed handlers are
        /// left out of serialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing while no handler is
        /// attached.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }
        #endregion


        public DateTime Value
        {
            get { return _value; }
            set
            {
                // DateTime equality compares ticks, so assigning the same instant raises nothing.
                // A value that differs only by one second still counts as a change.
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Every new line starts with Equals; the setter below raises only when a different
        /// operation is assigned.
        /// </summary>
        private DataGridFilterOperation _operation = DataGridFilterOperation.Equals;

        public DataGridFilterOperation Operation
        {
            get { return _operation; }
            set
            {
                if (_operation != value)
                {
                    _operation = value;
                    RaisePropertyChanged("Operation");
                }
            }
        }



        /// <summary>
        /// These are dependency properties, so styles and bindings can set them; the wrapper below
        /// is bypassed when they do, so logic belongs in metadata callbacks rather than in its
        /// setter. Default is DatePickerFormat.Short.
        /// </summary>
        public static readonly DependencyProperty DateFormatProperty =
            DependencyProperty.Register("DateFormat", typeof(DatePickerFormat), typeof(DataGridMultiLineDateTimeItem), new PropertyMetadata(DatePickerFormat.Short));
        
        /// <summary>
        /// Date format for DatePicker (default Short)
        /// </summary>
        public DatePickerFormat DateFormat
        {
            get { return (DatePickerFormat)GetValue(DateFormatProperty); }
            set { SetValue(DateFormatProperty, value); }
        }

        /// <summary>
        /// The default is default(...) of the time editor format enum, meaning its zero-valued
        /// member.
        /// </summary>
        public static readonly DependencyProperty TimeFormatProperty =
            DependencyProperty.Register("TimeFormat", typeof(C1TimeEditorFormat), typeof(DataGridMultiLineDateTimeItem), new PropertyMetadata(default(C1TimeEditorFormat)));

        /// <summary>
        /// Format for TimePicker (default Short)
        /// </summary>
        public C1TimeEditorFormat TimeFormat
        {
            get { return (C1TimeEditorFormat)GetValue(TimeFormatProperty); }
            set { SetValue(TimeFormatProperty, value); }
        }

        /// <summary>
        /// Default is DateAndTime, so both the date and time parts are editable unless a style
        /// changes it.
        /// </summary>
        public static readonly DependencyProperty EditModeProperty =
            DependencyProperty.Register("EditMode", typeof(C1DateTimePickerEditMode), typeof(DataGridMultiLineDateTimeItem), new PropertyMetadata(C1DateTimePickerEditMode.DateAndTime));

        /// <summary>
        /// Edit mode for Multiline DateTimePicker (date, time, datetime) default DateAndTime
        /// </summary>
        public C1DateTimePickerEditMode EditMode
        {
            get { return (C1DateTimePickerEditMode)GetValue(EditModeProperty); }
            set { SetValue(EditModeProperty, value); }
        }

        /// <summary>
        /// Default first day of week is Sunday.
        /// </summary>
        public static readonly DependencyProperty FirstDayOfWeekProperty =
            DependencyProperty.Register("FirstDayOfWeek", typeof(DayOfWeek), typeof(DataGridMultiLineDateTimeItem), new PropertyMetadata(DayOfWeek.Sunday));

        /// <summary>
        /// First Day of week for DatePicker (defailt Sunday)
        /// </summary>
        public DayOfWeek FirstDayOfWeek
        {
            get { return (DayOfWeek)GetValue(FirstDayOfWeekProperty); }
            set { SetValue(FirstDayOfWeekProperty, value); }
        }

        /// <summary>
        /// Builds a new list on every read, in this order: Equals, More, MoreOrEquals, Less,
        /// LessOrEquals, NotEquals. Display text comes from localized resources, and each read
        /// returns a separate instance.
        /// </summary>
        public List<NumericComparator> Operations
        {
            get
            {
                List<NumericComparator> list = new List<NumericComparator>();
                list.Add(new NumericComparator(DataGridFilterOperation.Equals, FennoRa.DataGrid.Resources.FennoRa_DataGrid.NumericFilter_Equals));
                list.Add(new NumericComparator(DataGridFilterOperation.More, FennoRa.DataGrid.Resources.FennoRa_DataGrid.NumericFilter_Greater));
                list.Add(new NumericComparator(DataGridFilterOperation.MoreOrEquals, FennoRa.DataGrid.Resources.FennoRa_DataGrid.NumericFilter_GraterOrEquals));
                list.Add(new NumericComparator(DataGridFilterOperation.Less, FennoRa.DataGrid.Resources.FennoRa_DataGrid.NumericFilter_Less));
                list.Add(new NumericComparator(DataGridFilterOperation.LessOrEquals, FennoRa.DataGrid.Resources.FennoRa_DataGrid.NumericFilter_LessOrEquals));
                list.Add(new NumericComparator(DataGridFilterOperation.NotEquals, FennoRa.DataGrid.Resources.FennoRa_DataGrid.NumericFilter_NotEquals));
                return list;
            }
        }
    }
}
