/*
 * Holds one line of a multi-line text filter: a text value and an operator, either of which raises
 * PropertyChanged when set. The multi-line text filter subscribes to that event when it creates a
 * line, refreshes its filter on each notification, and turns Operation and Value into a text
 * filter entry. It unsubscribes when the line is released. Operations supplies the five operators
 * a line can offer, each with a localized label.
 */
namespace FennoRa.DataGrid.Filters
{
    using System;
    using System.Collections.Generic;
    using FennoRa.DataGrid.Resources;
    using System.ComponentModel;

    ///<summary>
    /// Represents a single line in multi-line text filter.
    ///</summary>
    public class DataGridMultiLineTextItem : DataGridMultiLineItem
    {
        /// <summary>Initializes a new instance of the DataGridMultiLineTextItem class.</summary>
        public DataGridMultiLineTextItem()
        {
            // Keys the default style by this exact type so the item uses its own template rather
            // than the base item's.
            this.DefaultStyleKey = typeof(DataGridMultiLineTextItem);
        }

        /// <summary>
        /// Filter value to apply.
        /// </summary>
        public string Value
        {
            get { return _value; }
            set
            {
                // Unlike Operation, this setter notifies even when the same text is assigned
                // again, so every assignment triggers a filter update.
                _value = value;
                this.RaisePropertyChanged("Value");
            }
        }
        
        /// <summary>
        /// Starts as an empty string, so a line created without restore data gives an empty filter
        /// value rather than null.
        /// </summary>
        private string _value = "";

        /// <summary>
        /// Filter operator to apply.
        /// </summary>
        public DataGridFilterOperation Operation
        {
            get
            {
                return this._operation;
            }
            set
            {
                // Skips the notification when the operator is unchanged, which avoids a redundant
                // filter update.
                if (this._operation != value)
                {
                    this._operation = value;
                    this.RaisePropertyChanged("Operation");
                }
            }
        }
        
        /// <summary>
        /// Holds the enum's default value until it is set by restoration or by the user.
        /// </summary>
        private DataGridFilterOperation _operation;

        /// <summary>
        /// Gets available filter operators.
        /// </summary>
        public List<DataGridTextFilterEntry> Operations
        {
            get
            {
                // A new list is built on every read, so each caller gets a separate instance; the
                // order of the adds below is the order in which the five operators are listed.
                var operations = new List<DataGridTextFilterEntry>();

                operations.Add(new DataGridTextFilterEntry() { Operation = DataGridFilterOperation.Contains, Label = FennoRa_DataGrid.TextFilter_Contains });
                operations.Add(new DataGridTextFilterEntry() { Operation = DataGridFilterOperation.StartsWith, Label = FennoRa_DataGrid.TextFilter_StartsWith });
                operations.Add(new DataGridTextFilterEntry() { Operation = DataGridFilterOperation.EndsWith, Label = FennoRa_DataGrid.TextFilter_EndsWith });
                operations.Add(new DataGridTextFilterEntry() { Operation = DataGridFilterOperation.Equals, Label = FennoRa_DataGrid.TextFilter_Equals });
                operations.Add(new DataGridTextFilterEntry() { Operation = DataGridFilterOperation.NotEquals, Label = FennoRa_DataGrid.TextFilter_NotEquals });
                
                return operations;
            }
        }

        #region INotifyPropertyChanged members

        /// <summary>
        /// Property changed notification method.
        /// </summary>
        /// <param name="propertyName">Changed property name.</param>
        protected void RaisePropertyChanged(string propertyName)
        {
            // The event is null when nothing has subscribed, so checking first avoids a null
            // reference when a property is set before the filter subscribes.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        ///<summary>
        /// Occurs when a property value changes.
        ///</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion INotifyPropertyChanged members
    }
}
