/*
 * One line of the numeric multi-line filter, holding a double Value and a comparison operation.
 * Both raise PropertyChanged, which the numeric filter listens to in order to refilter. Operations
 * supplies the six comparisons a line can choose from.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace FennoRa.DataGrid.Filters
{
    public class DataGridMultiLineNumericItem : DataGridMultiLineItem
    {
        /// <summary>
        /// Starts at 0.0 until the filter copies a value in.
        /// </summary>
        private double _value;

        public DataGridMultiLineNumericItem()
        {
            // Runs after the base constructor, replacing its key so the theme style for this type
            // applies.
            this.DefaultStyleKey = typeof(DataGridMultiLineNumericItem);
        }

        #region  INotifyPropertyChanged
        /// <summary>
        /// The attribute targets the event's backing delegate field, so attached handlers are not
        /// serialized.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // Does nothing while no handler is attached.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    
        }
        #endregion
        
        /// <summary>
        /// Numeric value of FilterItem always double
        /// </summary>
        public double Value
        {
            get { return _value; }
            set
            {
                // Unlike Operation there is no equality check, so setting 5.0 over 5.0 still
                // raises Value and makes the numeric filter run UpdateFilter.
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        /// <summary>
        /// Every line starts as Equals; CreateNewItem overwrites it when an existing filter info is
        /// given.
        /// </summary>
        private DataGridFilterOperation _operation = DataGridFilterOperation.Equals;

        public DataGridFilterOperation Operation
        {
            get { return _operation; }
            set
            {
                // Raises only on a real change, so reselecting the same comparison does not
                // refilter.
                if (_operation != value)
                {
                    _operation = value;
                    RaisePropertyChanged("Operation");
                }
            }
        }

        /// <summary>
        /// A new six-entry list on every read, ordered Equals, More, MoreOrEquals, Less,
        /// LessOrEquals, NotEquals, with localized text from resources.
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
