namespace FennoRa.Data
{
    using System;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// Manages the view state of a <see cref="DataRow"/>.
    /// </summary>
    public class DataRowView : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private DataRow _dr;

        /// <summary>
        /// Initializes a new instance of the DataRowView class for the specified <see cref="DataRow"/>.
        /// </summary>
        /// <param name="dr">The row to wrap.</param>
        public DataRowView(DataRow dr)
        {
            _dr = dr;
            // Each subscription stores a delegate to this view in the row, so the row keeps the
            // view alive for as long as the row itself is reachable.
            _dr.PropertyChanged += new PropertyChangedEventHandler(dr_PropertyChanged);
            _dr.RowErrorChanged += new PropertyChangedEventHandler(dr_RowErrorChanged);
        }

        /// <summary>
        /// Initializes a new instance of the DataRowView class with a new row
        /// of the table the generated row type was created for.
        /// </summary>
        public DataRowView()
        {
            // This runs only through generated subclasses, which declare the public static _weakDT
            // field. On a plain DataRowView the field is absent and the constructor throws.
            FieldInfo field = GetType().GetField("_weakDT");
            if (field != null)
            {
                WeakReference weakTable = field.GetValue(null) as WeakReference;
                if (weakTable != null)
                {
                    // Target is null once the table has been collected. In that case no row is
                    // created and the check below throws.
                    DataTable table = weakTable.Target as DataTable;
                    if (table != null)
                    {
                        // Creates a new row of that table, which is not added to its Rows
                        // collection here.
                        _dr = table.NewRow();
                        _dr.PropertyChanged += new PropertyChangedEventHandler(dr_PropertyChanged);
                        _dr.RowErrorChanged += new PropertyChangedEventHandler(dr_RowErrorChanged);
                    }
                }
            }
            // Reached with no row whenever any link in the chain is missing: the field, the weak
            // reference or the live table.
            if (_dr == null)
            {
                throw new Exception("Cannot get a reference to the parent table.");
            }
        }

        /// <summary>
        /// Returns the related <see cref="DataRow"/>.
        /// </summary>
        /// <returns>DataRow</returns>
        public DataRow GetRow()
        {
            return _dr;
        }

        /// <summary>
        /// Gets the value of a specific column in the row in the form of the anonymous type wrapper.
        /// </summary>
        /// <param name="columnName">Indicates the column from which to get the data.</param>
        /// <returns>object</returns>
        public object GetData(string columnName)
        {
            return _dr[columnName];
        }

        /// <summary>
        /// Gets the value of a specific column in the row in the form of the anonymous type wrapper.
        /// </summary>
        /// <param name="columnIndex">Indicates the column from which to get the data.</param>
        /// <returns>object</returns>
        public object GetData(int columnIndex)
        {
            return _dr[columnIndex];
        }

        /// <summary>
        /// Sets the value of a specific column in the row in the form of the anonymous type wrapper.
        /// This method has a similar effect as setting individual property on the object.
        /// </summary>
        /// <param name="columnName">Indicates the column from which to set the data.</param>
        /// <param name="value">Indicates the data to be set.</param>
        public void SetData(string columnName, object value)
        {
            _dr[columnName] = value;
        }

        /// <summary>
        /// Sets the value of a specific column in the row in the form of the anonymous type wrapper.
        /// This method has a similar effect as setting individual property on the object.
        /// </summary>
        /// <param name="columnIndex">Indicates the column from which to set the data.</param>
        /// <param name="value">Indicates the data to be set.</param>
        public void SetData(int columnIndex, object value)
        {
            _dr[columnIndex] = value;
        }

        /// <summary>
        /// Occurs when a property changes in the related <see cref="DataRow" />.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>hashCode</returns>
        public override int GetHashCode()
        {
            // Hashes the wrapped row, so the hash stays consistent with Equals.
            return GetRow().GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object"/> to compare with the current <see cref="System.Object"/>. </param>
        /// <returns>bool</returns>
        public override bool Equals(object obj)
        {
            DataRowView drv = obj as DataRowView;
            // Views are equal when they wrap the same row instance, even if their generated types
            // differ.
            return drv != null && drv.GetRow() == GetRow();
        }

        private void dr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                // Forwards the row's event arguments unchanged, with this view as the sender.
                PropertyChanged(this, e);
            }
        }

        #region INotifyDataErrorInfo Members

        private void dr_RowErrorChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ErrorsChanged != null)
            {
                // Only the property name is carried over. A null or empty name denotes a row-level
                // error, matching GetErrors.
                ErrorsChanged(this, new DataErrorsChangedEventArgs(e.PropertyName));
            }
        }

        /// <summary>
        /// Occurs when the validation errors generated by <see cref="SetColumnError(DataColumn, string)"/> or
        /// <see cref="SetColumnError(string, string)"/> methods have changed for a property.
        /// </summary>
        public event System.EventHandler<System.ComponentModel.DataErrorsChangedEventArgs> ErrorsChanged;

        bool System.ComponentModel.INotifyDataErrorInfo.HasErrors
        {
            get { return _dr.HasErrors; }
        }

        /// <summary>
        /// Gets the current validation errors for a specified property.
        /// The property value may be null to indicate that validation errors for the object as a whole are returned.
        /// </summary>
        /// <param name="propertyName">Indicates the property to get errors.</param>
        /// <returns>IEnumerable</returns>
        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // A null or empty name selects the row error; any other name selects that column's
            // error.
            string error = string.IsNullOrEmpty(propertyName) ? _dr.RowError : _dr.GetColumnError(propertyName);
            // Yields at most one message, and null rather than an empty sequence when there is no
            // error.
            return !string.IsNullOrEmpty(error) ? new string[] { error } : null;
        }

        #endregion
    }
}
