internal class VersionInfo
{
	internal const string Version = "20141.391";
}

namespace FennoRa.Data
{
    using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Collections.ObjectModel;
	using System.Collections.Specialized;
	using System.Globalization;

	/// <summary>
	/// Base class for objects identified by a name
	/// </summary>
	public class NamedObject
	{
		PropertyCollection _xp;
		string _name = string.Empty;

		/// <summary>
		/// Gets or sets the name of the object
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Gets the collection of custom properties of the object
		/// </summary>
		public PropertyCollection ExtendedProperties
		{
			get
			{
				if (_xp == null)
					_xp = new PropertyCollection();
				return _xp;
			}
		}

		internal PropertyCollection GetExtendedProperties()
		{
			return _xp;
		}
	}

    /// <summary>
    /// Represents a column of a DataTable
    /// </summary>
    public class DataColumn : NamedObject, INotifyPropertyChanged
    {
		#region Member fields

		DataTable _table;
		Type _type;
		bool _readOnly, _computing, _autoIncrement, _allowDbNull;
		int _ordinal, _autoIncrementSeed, _autoIncrementStep;
		int _maxLength;
		int _autoIncrementValue;
		object _defaultValue;
		string _expression;
		string _caption;
		Expression _parsedExpression;
		MappingType _mappingType;
		internal int _errors;

		#endregion Member fields

		#region Ctors
		/// <summary>
		/// initializes DataColumn with given name, type of data and expression
		/// </summary>
		/// <param name="columnName">Column name </param>
		/// <param name="dataType">Data type to be assigned to Column </param>
		/// <param name="expression">expression need to be set</param>
		public DataColumn(string columnName, Type dataType, string expression)
		{
			this.Name = columnName;
			this.DataType = dataType;
			this.Expression = expression;
			this.AutoIncrementStep = 1;
			this._maxLength = -1;
			AllowDBNull = true;
			ColumnMapping = MappingType.Attribute;
		}

		/// <summary>
		/// initializes DataColumn with given name and type of data
		/// </summary>
		/// <param name="columnName">Column name </param>
		/// <param name="dataType">Data type to be assigned to column </param>
		public DataColumn(string columnName, Type dataType) : this(columnName, dataType, null)
		{
		}

		/// <summary>
		/// initializes DataColum with given name
		/// </summary>
		/// <param name="columnName">ColumnName </param>
		public DataColumn(string columnName) : this(columnName, null, null)
		{
		}

		/// <summary>
		/// initializes DataColumn
		/// </summary>
		public DataColumn() : this(null, null, null)
		{
		}

		#endregion Ctors
		#region Public Properties

		/// <summary>
		/// Gets or sets the type of data stored in this column
		/// </summary>	
		public Type DataType
		{
			get { return _type; }
			set 
			{ 
				_type = value;
				RaisePropertyChanged("DataType");
			}
		}

		/// <summary>
		/// Gets or sets the name of the datacolumn
		/// </summary>
		public string ColumnName  // alias to Name
		{
			get 
			{ 
				return Name; 
			}
			set 
			{ 
				Name = value;
				RaisePropertyChanged("ColumnName");
				RaisePropertyChanged("ColumnEscapedName");
			}
		}

		/// <summary>
		///  Gets the column name including escapes or special characters.
		/// </summary>
		public string ColumnEscapedName
		{
			get
			{
				if (ColumnName == null) return null;
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (char c in ColumnName)
				{
					// Builds an identifier-safe name: letters and underscores stay, a space
					// becomes an underscore, a leading digit gets an underscore prefix, and any
					// other character becomes an underscore plus four hex digits, so "Unit Price"
					// gives "Unit_Price", "2nd" gives "_2nd" and "a-b" gives "a_002db".
					if (Char.IsLetter(c) || c == '_')
						sb.Append(c);
					else if (c == ' ')
						sb.Append('_');
					else if (Char.IsDigit(c))
					{
						if (sb.Length == 0)
							sb.Append('_');
						sb.Append(c);
					}
					else
						sb.AppendFormat("_{0:x4}", (int)c);
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// Gets or sets the caption for this columns
		/// </summary>
		public string Caption
		{
			get { return _caption; }
			set 
			{ 
				_caption = value;
				RaisePropertyChanged("Caption");
			}
		}

		/// <summary>
		/// Gets the table to which this column belongs
		/// </summary>
		public DataTable Table
		{
			get { return _table; }
		}

        /// <summary>
        /// Gets or sets the expression, to be used by the DataColumn. 
        /// </summary>
		public string Expression
		{
			get { return _expression; }
			set 
			{ 
				_expression = value;
				_parsedExpression = null;
				RaisePropertyChanged("Expression");
				RaisePropertyChanged("ParsedExpression");
			}
		}

        /// <summary>
		/// Gets the position of this column in the Columns collection
        /// </summary>
		public int Ordinal
		{
			get { return _ordinal; }
		}

		/// <summary>
		/// Gets the bool indicating if this column allows changes once a row has been added to the table.
		/// </summary>
		public bool ReadOnly
		{
			// A column with a non-empty expression always reports read-only, whatever _readOnly
			// holds.
			get { return _readOnly || !string.IsNullOrEmpty(_expression); }
			set 
			{ 
				_readOnly = value;
				RaisePropertyChanged("ReadOnly");
			}
		}

        /// <summary> 
        /// Gets or sets the default column value
        /// </summary> 
		public object DefaultValue
		{
			get { return _defaultValue; }
			set 
			{ 
				if (_defaultValue != value)
				{
					// Null is always accepted; a non-null value is checked only once DataType is
					// known.
					if (value != null && DataType != null && !DataType.IsAssignableFrom(value.GetType()))
						throw new ArgumentException("Default value is incompatible with DataType.");
					_defaultValue = value;
					RaisePropertyChanged("DefaultValue");
				}
			}
		}
		/// <summary> 
		/// Gets or sets the bool indicating if null value is allowed. 
		/// </summary> 
		public bool AllowDBNull
		{
			get { return _allowDbNull; }
			set 
			{ 
				_allowDbNull = value;
				RaisePropertyChanged("AllowDBNull");
			}
		}
		/// <summary> 
		/// Gets or sets a bool indicating whether this column should automatically 
		/// increment the value of the column. 
		/// </summary>  
		public bool AutoIncrement
		{
			get { return _autoIncrement; }
			set 
			{ 
				_autoIncrement = value;
				RaisePropertyChanged("AutoIncrement");
			}
		}

		/// <summary> 
		/// Gets or sets the starting value for a column that has its AutoIncrement 
		/// property set to true. 
		/// </summary> 
		public int AutoIncrementSeed
		{
			get { return _autoIncrementSeed; }
			set
			{ 
				_autoIncrementSeed = value;
				// Raising the seed also raises the running value, so values already handed out
				// below the new seed are skipped; lowering the seed leaves the running value
				// alone.
				if (_autoIncrementValue < _autoIncrementSeed)
					_autoIncrementValue = value;
				RaisePropertyChanged("AutoIncrementSeed");
			}
		}

		internal int AutoIncrementValue
		{
			get 
			{ 
				return _autoIncrementValue; 
			}
			set 
			{ 
				_autoIncrementValue = value; 
			}
		}
		/// <summary> 
		/// Gets or sets the increment used by a DataColumn when the AutoIncrement property is set to true. 
		/// </summary> 
		public int AutoIncrementStep
		{
			get { return _autoIncrementStep; }
			set
			{ 
				// Zero would make every auto-increment value equal to the seed.
				if (value == 0)
					throw new ArgumentException("AutoIncrementStep must be a non-zero value.");
				_autoIncrementStep = value;
				RaisePropertyChanged("AutoIncrementStep");
			}
		}

		/// <summary>
		/// Gets or sets the maximum length of a text column
		/// </summary>
		[DefaultValue(-1)]
		public int MaxLength
		{
			get { return _maxLength; }
			set 
			{ 
				if (_maxLength != value)
				{
					// Any change, including back to -1, is rejected unless DataType is exactly
					// string, so DataType must be set before MaxLength.
					if (DataType != typeof(string))
						throw new ArgumentException(String.Format("MaxLength applies to string data type only. You cannot set Column '{0}' property MaxLength to be non-negative number.", ColumnName));

					var current = _maxLength;
					// The limit is applied before the scan so CheckMaxLength tests rows against
					// the new value; it is rolled back if a row is too long. The scan runs only
					// when there was no limit before or the limit shrinks, since growing a limit
					// cannot make a stored string too long.
					_maxLength = Math.Max(value, -1);
					if ((current < 0 || value < current) && Table != null && Table.EnforceConstraints && !CheckMaxLength())
					{
						_maxLength = current;
						throw new ArgumentException(String.Format("Cannot set Column '{0}' property MaxLength to '{1}'. There is at least one string in the table longer than the new limit.", ColumnName, value.ToString(CultureInfo.InvariantCulture)));
					}

					// Stores the requested value as given; the clamp to -1 above only affects the
					// temporary value used by the scan.
					_maxLength = value;
					RaisePropertyChanged("MaxLength");
				}
			}
		}

		/// <summary>
		/// The column mapping type (Attribute, Element)
		/// </summary>
		public MappingType ColumnMapping
		{
			get
			{
				// Untyped object columns are written as elements while the stored mapping is still
				// Attribute; an explicit Element or other mapping is returned as set.
				if (DataType == typeof(object) && _mappingType == MappingType.Attribute)
					return MappingType.Element;
				return _mappingType;
			}
			set
			{
				_mappingType = value;
				RaisePropertyChanged("ColumnMapping");
			}
		}

		#endregion Public Properties
		#region Internal Methods

		internal void SetTable(DataTable value)
		{
			_table = value;
			// The cached parse depends on the owning table's expression engine, so it is dropped
			// whenever the table changes and reparsed on next use.
			_parsedExpression = null;
		}

		internal void SetOrdinal(int value)
		{
			_ordinal = value;
		}

		internal object Compute(DataRow row)
		{
			object res = null;
			// The flag is set while this column is being evaluated; reaching here again during the
			// same evaluation means the expression leads back to this column, which would
			// otherwise recurse without end.
			if (_computing)
				throw new ArgumentException("Can't evaluate column: Circular reference detected.");

			try
			{
				_computing = true;
				res = Table.ExpressionEngine.Evaluate(ParsedExpression, row);
				_computing = false;
			}
			finally
			{
				// Clears the flag even when evaluation throws, so a failed evaluation does not
				// leave the column looking circular forever.
				_computing = false;
			}
			return res;
		}

		internal Expression ParsedExpression
		{
			get 
			{ 
				// Parsing is deferred until the column has a table, because the engine belongs to
				// the table; without one this returns null.
				if (_parsedExpression == null && Table != null)
					_parsedExpression = Table.ExpressionEngine.ParseExpression(Expression);
				return _parsedExpression;
			}
		}

		internal bool CheckMaxLength()
		{
			// Returns true when there is no limit, no table or no rows; otherwise false as soon as
			// one non-empty value exceeds the limit.
			if (0 <= _maxLength && _table != null && 0 < _table.Rows.Count)
			{
				foreach (DataRow dr in _table.Rows)
				{
					// Casts each stored value to string, so this is only meaningful for string
					// columns.
					var s = (string)dr[this];
					if (!string.IsNullOrEmpty(s) && _maxLength < s.Length)
						return false;
				}
			}
			return true;
		}

		internal bool IsMaxLengthViolated() 
		{
			if (_maxLength < 0)
				return false;

			var maxLengthViolation = false;
			foreach (var row in _table.Rows)
			{
				var val = (string)row[this];
				if (!string.IsNullOrEmpty(val) && val.Length > _maxLength)
					maxLengthViolation = true;
			}

			return maxLengthViolation;
		}
		internal void CheckMaxLength(DataRow dr)
		{
			if (_maxLength >= 0)
			{
				var str = (string)dr[this];
				if (!string.IsNullOrEmpty(str) && _maxLength < str.Length)
					throw new ArgumentException(String.Format("Cannot set column '{0}'. The value violates the MaxLength limit of this column.", ColumnName));
			}
		}
		#endregion Internal Methods

		#region INotifyPropertyChanged
		/// <summary>Occurs when a property value changes.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises the PropertyChanged event.
		/// </summary>
		/// <param name="propertyName">Property that changed.</param>
		protected void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
    }
    /// <summary>
    /// Base class template for update-able collections
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class UpdatableCollection<T> : ObservableCollection<T>
    {
        #region Fields
        private byte _lockUpdate = 0;
        #endregion

        #region Methods

        /// <summary>
        /// Begins collection update
        /// </summary>
        public virtual void BeginUpdate()
        {
            // The nesting depth is a byte, so calls past 255 are ignored and the matching
            // EndUpdate calls will then close the batch early.
            if (_lockUpdate < 255)
            {
                _lockUpdate++;
            }
        }
        /// <summary>
        /// Ends collection update
        /// </summary>
        public virtual void EndUpdate()
        {
            if (_lockUpdate > 0)
            {
                _lockUpdate--;
                // Individual changes are suppressed while updating, so a single Reset is raised
                // when the outermost EndUpdate is reached.
                if (_lockUpdate == 0)
                {
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                }
            }
        }


        #endregion

		#region Properties

		/// <summary>
		///  Gets a value indicating whether the collection is updating  
		/// </summary>
		public bool Updating
		{
			get { return (_lockUpdate > 0); }
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Raises event OnCollectionChanged which is raised when the collection is updated.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!Updating)
            {
                base.OnCollectionChanged(e);
            }
        }

		#endregion
	}

    /// <summary>
	///  Defines a base class template for named object collection
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class NamedObjectCollection<T> : UpdatableCollection<T> where T : NamedObject, new()
    {
		#region Methods
		/// <summary>
		/// creates instance for DataColumn , gives it a given name  and adds it in the collection
		/// </summary>
		/// <param name="name"></param>
		/// <returns>The key of created item</returns>
		public T Add(string name)
		{
			T t = new T();
			t.Name = name;
			Add(t);
			return t;
		}

		/// <summary>
		/// Returns a value indicating whether the collection contains an item with a given name.
		/// </summary>
		public bool Contains(string name)
		{
			return IndexOf(name) > -1;
		}

		/// <summary>
		/// Gets the index at which an item with a given Name is located.
		/// </summary>
		/// <param name="name">An item name.</param>
		/// <returns>The index at which the item with the given key is located, or -1 if 
		/// no such item is found.</returns>
		public virtual int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
			{
                // Names match case-insensitively, so two items differing only in case resolve to
                // the first one.
                if (string.Compare(name, this[i].Name, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Gets or sets an item in the collection by its Name.
		/// </summary>
		/// <param name="name">Name of the item to get or set.</param>
		/// <returns>The item with the given Name, or null if no such item is found.</returns>
		public T this[string name]
		{
			get
			{
				int i = IndexOf(name);
				return i > -1 ? this[i] : default(T);
			}
			set
			{
				int i = IndexOf(name);
				// When no item has the name, the index is -1 and the base indexer throws.
				this[i] = value;
			}
		}
		#endregion
	}

    /// <summary>
    /// Defines a collection of <see cref="DataColumn"/> objects.
    /// </summary>
    public class DataColumnList : NamedObjectCollection<DataColumn>
    {
		#region Member Fields

		DataTable _dataTable;

		#endregion

		#region Constructors
		internal DataColumnList(DataTable dataTable)
		{
			_dataTable = dataTable;
		}

		#endregion

		#region Methods

		/// <summary>
		/// initializes a new instance of DataColum with default values and  adds this to the collection
		/// </summary>
		/// <returns></returns>
		public DataColumn Add()
		{
			DataColumn column = new DataColumn();
			Add(column);
			return column;
		}

		/// <summary>
		/// initializes a new instance of DataColum with the specified name and  type of data and adds it in the collection
		/// </summary>
		/// <param name="columnName">Name of the Column </param>
		/// <param name="dataType">Data type to be assigned to Column</param>
		/// <returns></returns>
		public DataColumn Add(string columnName, Type dataType)
		{
			DataColumn column = new DataColumn(columnName, dataType);
			this.Add(column);
			return column;
		}

		/// <summary>
		/// initializes a new instance of DataColum with the specified name, type of data and  expression and  adds it in the collection
		/// </summary>
		/// <param name="columnName">Name of the Column </param>
		/// <param name="dataType">Data type to be assigned to Column</param>
		/// <param name="expression">Expression to be set to Column</param>
		/// <returns></returns>
		public DataColumn Add(string columnName, Type dataType, string expression)
		{
			DataColumn column = new DataColumn(columnName, dataType, expression);
			this.Add(column);
			return column;
		}
		
		/// <summary>
		/// finds the index of given column name
		/// </summary>
		/// <param name="name">name of the column whose index is to find</param>
		/// <returns></returns>
		public override int IndexOf(string name)
		{
			for (int i = 0; i < Count; i++)
			{
				if (string.Compare(name, this[i].Name, StringComparison.InvariantCultureIgnoreCase) == 0)
				{
					return i;
				}
			}
            // Exact names are tried across all columns first, so an escaped name is matched only
            // when no column has that name as written.
            for (int i = 0; i < Count; i++)
            {
                if (string.Compare(name, this[i].ColumnEscapedName, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    return i;
                }
            }
			return -1;
		}

		/// <summary>
		/// handles assigning table and ordinal on add or clearing on remove
		/// 	called in event OnCollectionChanged
		/// </summary>
		/// <param name="e">An object of NotifyCollectionChangedEventArgs which contains event date</param>
		protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// Only the first added or removed item is handled; the collection raises one
					// item per Add or Remove.
					DataColumn c = e.NewItems[0] as DataColumn;
					c.SetTable(_dataTable);
					break;
				case NotifyCollectionChangedAction.Remove:
					DataColumn cr = e.OldItems[0] as DataColumn;
					// _errors is non-zero only when some row holds an error for this column, so
					// the row scan is skipped otherwise.
					if (cr._errors > 0)
					{
						for (int i = 0; i < _dataTable.Rows.Count; i++)
							_dataTable.Rows[i].ClearError(cr);
					}
					cr.SetTable(null);
					cr.SetOrdinal(-1);
					break;
			}

			// Ordinals are renumbered after every change so each column's Ordinal matches its
			// current index.
			for (int i = 0; i < this.Count; i++)
			{
				this[i].SetOrdinal(i);
			}

			base.OnCollectionChanged(e);
		}


		/// <summary>
		/// Removes all items from the DataColumnCollection.
		/// </summary>
		public void Clear()
		{
			// Detaches the columns before the base clear, because the Reset raised by Clear
			// carries no items for OnCollectionChanged to detach.
			foreach (DataColumn column in this)
			{
				column.SetTable(null);
				column.SetOrdinal(-1);
			}

			base.Clear();
		}
		#endregion
    }

    /// <summary>
    /// Represents a row of data in the DataTable.
    /// </summary>
    public class DataRow : INotifyPropertyChanged
    {
        #region Internal Ctor
        protected internal DataRow(DataRowBuilder builder)
        {
			SetTable(builder._table);
		}
		#endregion

		#region Member Fields

		Dictionary<DataColumn, object> _items = new Dictionary<DataColumn, object>();
		DataTable _table;
		DataRowState _state;
		DataError _error;

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets the DataTable for which this row has a schema.
		/// </summary>
		public DataTable Table
		{
			get { return _table; }
		}

		/// <summary>
		/// Gets one of the DataRowState values.
		/// </summary>
		public DataRowState RowState
		{
			get { return _state; }
		}

		/// <summary>
		/// Gets or sets the data with the specified column index.
		/// </summary>
		public object this[int index]
		{
			get
			{
				return GetValue(Table.Columns[index]);
			}
			set
			{
				SetValue(Table.Columns[index], value);
			}
		}

		/// <summary>
		/// Gets or sets the data stored in the column specified by name.
		/// </summary>
		public object this[string columnName]
		{
			get
			{
				return GetValue(Table.Columns[columnName]);
			}
			set
			{
				SetValue(Table.Columns[columnName], value);
			}
		}

		/// <summary>
		/// Gets or sets the data stored in the specified DataColumn.
		/// </summary>
		public object this[DataColumn column]
		{
			get
			{
				return GetValue(column);
			}
			set
			{
				SetValue(column, value);
			}
		}

		/// <summary>
		/// Gets or sets all of the values for this row through an array.
		/// </summary>
		public object[] ItemArray 
		{
			get
			{
				var items = new List<object>();
				foreach (DataColumn col in Table.Columns)
				{
					items.Add(GetValue(col));
				}
				return items.ToArray();
			}
			set
			{
				// Old values are dropped first, so columns beyond the array's length end up null;
				// extra array values are ignored.
				_items.Clear();
				for (var i = 0; i < Math.Min(value.Length, Table.Columns.Count); i++)
				{
					var col = Table.Columns[i];
					SetValue(col, value[i]);
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Deletes the specified DataRow.
		/// </summary>
		public void Delete()
		{
			Table.Rows.Remove(this);
		}

		/// <summary>
		/// Gets the child rows of this DataRow using the specified DataRelation.
		/// </summary>
		public DataRow[] GetChildRows(DataRelation relation)
		{
			if (Table != relation.ParentTable)
			{
				string msg = string.Format("Relation's parent table is {0}, row belongs to table {1}", relation.ParentTable.Name, Table.Name);
				throw new ArgumentException(msg);
			}

			// Children are matched by Equals on the key values, so a null parent key matches every
			// child whose key is null.
			var parentValue = this[relation.ParentColumn];
			var ret = new List<DataRow>();
			foreach (DataRow r in relation.ChildTable.Rows)
			{
				var childValue = r[relation.ChildColumn];
				if (object.Equals(parentValue, childValue))
					ret.Add(r);
			}

			return ret.ToArray();
		}

		/// <summary>
		/// Gets the child rows of this DataRow using the specified relation name.
		/// </summary>
		public DataRow[] GetChildRows(string relationName)
		{
			return GetChildRows(Table.DataSet.Relations[relationName]);
		}

		/// <summary>
		/// Gets the parent row of this DataRow using the specified DataRelation.
		/// </summary>
		public DataRow GetParentRow(DataRelation relation)
		{
			if (Table != relation.ChildTable)
			{
				string msg = string.Format("Relation's child table is {0}, row belongs to table {1}", relation.ChildTable.Name, Table.Name);
				throw new ArgumentException(msg);
			}

			var val = this[relation.ChildColumn];
			// Looks up by the parent table's primary key, so this throws if that table has none,
			// whatever ParentColumn is.
			return relation.ParentTable.Rows.Find(val);
		}

		/// <summary>
		/// Gets the parent row of this DataRow using the specified relation name.
		/// </summary>
		public DataRow GetParentRow(string relationName)
		{
			return GetParentRow(Table.DataSet.Relations[relationName]);
		}

		/// <summary>
		/// Returns view of row. By default, DataRowView contains only visible columns.
		/// This could be changed by setting Visibility to true for required columns.
		/// </summary>
		public object GetRowView()
		{
			return _table.GetRowView(this);
		}

		/// <summary>
		/// Returns view of row. By default, DataRowView contains only visible columns.
		/// This could be changed by setting Visibility to true for required columns.
		/// </summary>
		public object GetRowView(params string[] columnNames)
		{
			return _table.GetRowView(this, columnNames);
		}

		/// <summary>
		/// Commits all changes made to this row since last AcceptChanges
		/// </summary>
		public void AcceptChanges()
		{
			_table.AcceptChanges(this);
		}

		#region Public Properties for Row Errors

		/// <summary>
		/// Gets a value indicating whether the row has errors.
		/// </summary>
		public bool HasErrors
		{
			get
			{
				return _error != null && _error.HasErrors;
			}
		}

		/// <summary>
		/// Gets or sets the custom error description for a row
		/// </summary>
		public string RowError
		{
			get
			{
				if (_error != null)
				{
					return _error.Text;
				}
				return string.Empty;
			}
			set
			{
				// With no error object yet, an empty value creates nothing but still raises the
				// change notification.
				if (_error == null)
				{
					if (!string.IsNullOrEmpty(value))
						_error = new DataError(value);
					OnRowErrorChanged(null);
					return;
				}
				if (_error.Text != value)
				{
					_error.Text = value;
					OnRowErrorChanged(null);
				}
			}
		}

		/// <summary>
		/// Clears the errors for the row.
		/// </summary>
		public void ClearErrors()
		{
			if (_error != null)
			{
				_error.Clear();
				OnRowErrorChanged(null);
			}
		}

		/// <summary>
		/// Gets the error description for a column specified by a DataColumn.
		/// </summary>
		public string GetColumnError(DataColumn column)
		{
			CheckColumn(column);

			// Creates the error holder lazily so later SetColumnError calls can reuse it.
			if (_error == null)
				_error = new DataError();
			return _error.GetColumnError(column);
		}

		/// <summary>
		/// Gets the error description for a column specified by index.
		/// </summary>
		public string GetColumnError(int columnIndex)
		{
			var column = Table.Columns[columnIndex];
			return GetColumnError(column);
		}

		/// <summary>
		/// Gets the error description for a column specified by name.
		/// </summary>
		public string GetColumnError(string columnName)
		{
			var column = Table.Columns[columnName];
			return GetColumnError(column);
		}

		/// <summary>
		/// Gets an array of columns that have errors.
		/// </summary>
		public DataColumn[] GetColumnsInError()
		{
			if (_error == null)
				return new DataColumn[0];
			return _error.GetColumnsInError();
		}

		/// <summary>
		/// Sets the error description for a column specified by a DataColumn.
		/// </summary>
		public void SetColumnError(DataColumn column, string error)
		{
			CheckColumn(column);
			if (_error == null)
				_error = new DataError();
			// Compares with the current text so no notification is raised when the error is
			// unchanged.
			if (GetColumnError(column) != error)
			{
				_error.SetColumnError(column, error);
				OnRowErrorChanged(column.Name);
			}
		}

		/// <summary>
		/// Sets the error description for a column specified by a zero-based column index.
		/// </summary>
		public void SetColumnError(int columnIndex, string error)
		{
			var col = Table.Columns[columnIndex];
			if (col == null)
				throw new ArgumentException("Column does not belong to the table.");
			SetColumnError(col, error);
		}
		/// <summary>
		/// Sets the error description for a column specified by a columName.
		/// </summary>
		public void SetColumnError(string columnName, string error)
		{
			var col = Table.Columns[columnName];
			SetColumnError(col, error);
		}

		internal void ClearError(DataColumn column)
		{
			if (_error != null)
			{
				_error.Clear(column);
				OnRowErrorChanged(column.Name);
			}
		}

		#endregion

		#endregion Public Methods

		#region Internal Methods
		internal void SetTable(DataTable value)
		{
			this._table = value;
		}
		internal void SetRowState(DataRowState state)
		{
			if (state != _state)
			{
				_state = state;
				// Any state other than Unchanged marks the table as having changes; returning to
				// Unchanged does not clear that flag.
				if (_table != null && state != DataRowState.Unchanged)
					_table.HasChanges = true;
			}
		}

		internal void SetValue(DataColumn col, object value)
		{
			// Read-only columns may still be filled while the row is detached, which is how a new
			// row gets its values before being added.
			if (col.ReadOnly && RowState != DataRowState.Detached)
				throw new InvalidOperationException("Can't set value: Column is read-only.");

			if (!string.IsNullOrEmpty(col.Expression))
				throw new InvalidOperationException("Can't set value: Column is calculated.");

            // raise ColumnChanging event if interested
            DataColumnChangeEventArgs args = null;
            // Event args are built only when the table asks for column change events, avoiding the
            // allocation otherwise.
            if (_table.NeedColumnChangeEvents)
            {
                args = new DataColumnChangeEventArgs(this, col, value);
                _table.OnColumnChanging(args);
            }
            
            // get/set value
            object old = null;
            _items.TryGetValue(col, out old);
			if (!object.Equals(value, old))
			{
				// infer type from first value
				if (col.DataType == null && value != null)
					col.DataType = value.GetType();

				// convert value if needed
				if (value != null && value.GetType() != col.DataType && value is IConvertible)
					value = Convert.ChangeType(value, col.DataType, CultureInfo.CurrentCulture);

				// check the MaxLength for non-null strings
				// The check here is only on the type because any DataType other than string will have MaxLength -1
				if (Table.EnforceConstraints && col.DataType == typeof(string) && col.MaxLength >= 0 && value is string && (value as string).Length > col.MaxLength)
					throw new ArgumentException(string.Format("You cannot set value '{0}' because it exceeds the MaxLength allowed for the column '{1}'.", value, col.Name));

				// set and raise events
				if (!object.Equals(value, old))
				{
					_items[col] = value;
					// Added rows stay Added; only Unchanged rows become Modified.
					if (RowState == DataRowState.Unchanged)
						SetRowState(DataRowState.Modified);
					OnPropertyChanged(col);

					// propagate value change
					foreach (DataColumn dc in Table.Columns)
					{
						// Dependency is found by a case-insensitive substring search on the name,
						// so a column whose expression merely contains this name as part of a
						// longer word is also notified.
						var expression = dc.Expression;
						if (!string.IsNullOrEmpty(expression) &&
							expression.IndexOf(col.Name, StringComparison.OrdinalIgnoreCase) > -1)
							OnPropertyChanged(dc);
					}

					// raise ColumnChanged event
					if (args != null)
					{
						_table.OnColumnChanged(args);
					}
				}
			}
		}

		internal object GetValue(DataColumn col)
		{
			// careful with calculated columns: the expression may reference
			// the same row...
			object val = null;
			// Contains(DataColumn) compares by reference, unlike the name lookup.
			if (!Table.Columns.Contains(col))
				throw new ArgumentException("Column does not belong to the table.");

			// handle calculated columns
			if (!string.IsNullOrEmpty(col.Expression))
			{
				val = col.Compute(this);
				// Computed results are converted to the column type the same way as stored values.
				if (val != null && val.GetType() != col.DataType && val is IConvertible)
					val = Convert.ChangeType(val, col.DataType, CultureInfo.CurrentCulture);
				return val;
			}

			// not a calculated column, return value
			_items.TryGetValue(col, out val);

			return val;
		}
		#endregion Internal Methods

		#region Row Errors
		#region Member Fields
		/// <summary>Occurs when a property value changes.</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion Member Fields

		internal event PropertyChangedEventHandler RowErrorChanged;

		#region Private Methods
		/// <summary>
		/// Raises the <see cref="INotifyPropertyChanged.PropertyChanged"/> event.
		/// </summary>
		/// <param name="e">Arguments naming the property that changed.</param>
		protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, e);
		}

		private void OnPropertyChanged(DataColumn column)
		{
			OnPropertyChanged(new PropertyChangedEventArgs(column.Name));
			// Binding may use either form of the name, so both are raised when they differ.
			if (column.Name != column.ColumnEscapedName)
				OnPropertyChanged(new PropertyChangedEventArgs(column.ColumnEscapedName));
		}

		private void OnRowErrorChanged(string propertyName)
	    {
		  if (RowErrorChanged != null)
				RowErrorChanged(this, new PropertyChangedEventArgs(propertyName)); 
		}

		private void CheckColumn(DataColumn column)
		{
			if (column == null)
				throw new ArgumentException("column can't be null.");

			if (column.Table != _table)
				throw new ArgumentException("Column does not belong to the table.");
		}
		#endregion Private Methods
		#endregion Row Errors 
  }
	/// <summary>
	/// Returns DataRow builder.
	/// </summary>
	public class DataRowBuilder
	{
		internal readonly DataTable _table;
		internal DataRowBuilder(DataTable table)
		{
			_table = table;
		}

	}
    /// <summary>
    ///  Represents a collection of rows in a DataTable.
    /// </summary>
    public class DataRowCollection : UpdatableCollection<DataRow>
    {
        #region Fields
        List<DataRow> _deleted = new List<DataRow>();
        DataTable _table;
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of DataRowCollection.
        /// </summary>
        /// <param name="dataTable"></param>
        internal DataRowCollection(DataTable dataTable)
		{
			_table = dataTable;
		}

        #endregion Ctor

        #region Methods

		/// <summary>
		/// Gets the row specified by the primary key value.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public DataRow Find(object key)
		{
			var pk = _table.PrimaryKey;
			if (pk == null)
				throw new InvalidOperationException("Table doesn't have a PrimaryKey column set.");

			foreach (var row in this)
			{
				if (object.Equals(key, row[pk]))
					return row;
			}

			return null;
		}
		/// <summary>
		/// Adds a new row to the end of the collection.
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public DataRow Add(params object[] values)
		{
			// support Add(DataRow)
			if (values.Length == 1 && values[0] is DataRow)
			{
				base.Add((DataRow)values[0]);
				return (DataRow)values[0];
			}

			var row = _table.NewRow();
			// Surplus values are ignored and missing ones leave the columns unset.
			int n = Math.Min(values.Length, _table.Columns.Count);
			for (int i = 0; i < n; i++)
			{
				row[i] = values[i];
			}

			base.Add(row);
			return row;
		}

		/// <summary>
		/// checks conditions for inserting new item on given index
		/// </summary>
		/// <param name="index">inoput index on which new item is to insert</param>
		/// <param name="item">item which is to insert</param>
		protected override void InsertItem(int index, DataRow item)
		{
			if (item.Table != _table)
				throw new ArgumentException("This row does not belong to the table.");

			// A row can be inserted only while detached, so the same row cannot be in the
			// collection twice.
			if (item.RowState != DataRowState.Detached)
				throw new ArgumentException("This row already belongs to the table.");

			// check constraints
			if (_table.EnforceConstraints)
			{
				// see AcceptChanges for complete unique value testing including deleted items...
				if (_table.PrimaryKey != null)
				{
					object key = item[_table.PrimaryKey];
					// Only rows currently in the collection are searched; deleted rows are not
					// checked here.
					if (Find(key) != null)
					{
						string msg = string.Format("Column '{0}' is constrained to be unique. Value '{1}' is already present.", _table.PrimaryKey.Name, key);
						throw new ArgumentException(msg);
					}
				}
				foreach (DataColumn col in _table.Columns)
				{
					// Reads through the indexer, so computed columns are evaluated for this check.
					if (!col.AllowDBNull && item[col] == null)
					{
						string msg = string.Format("Column '{0}' does not allow null values.", col.Name);
						throw new ArgumentException(msg);
					}
					if (col.MaxLength >= 0)
						col.CheckMaxLength(item);
				}
			}

			// check if adding deleted row, else add it
			var i = _deleted.IndexOf(item);
			// Re-adding a deleted row takes it out of the deleted list so it is not reported as
			// both added and deleted.
			if (i > -1)
			{
				_deleted.RemoveAt(i);
			}

			item.SetTable(_table);
			item.SetRowState(DataRowState.Added);
			base.InsertItem(index, item);
		}

		/// <summary>
		/// checks conditions for removing an item from given index
		/// </summary>
		/// <param name="index"></param>
		protected override void RemoveItem(int index)
		{
			// check
			var row = this[index];
			if (row.Table != _table || row.RowState == DataRowState.Detached)
				throw new ArgumentException("Row does not belong to this table.");
			// remove
			// see AcceptChanges
			row.SetRowState(DataRowState.Detached);
			_deleted.Add(row);

			// delete child rows (clears row state for deleted rows)
			foreach (var rel in _table.ChildRelations)
			{
				if (rel.ChildKeyConstraint.DeleteRule == Rule.Cascade)
				{
					// Cascade deletes recurse through each child's own Delete and so through its
					// own child relations.
					foreach (var child in row.GetChildRows(rel))
					{
						child.Delete();
					}
				}
			}
			// Base removal runs last; the row's position is looked up again because cascade
			// removals in the same collection may have shifted it.
			base.RemoveItem(IndexOf(row));
		}

		/// <summary>
		/// Clears the collection of any rows.
		/// </summary>
		public void Clear()
		{
			// clear row state
			foreach (var row in this)
			{
				// Rows left after a clear are detached so they can be added again.
				row.SetRowState(DataRowState.Detached);
			}

			// clear list of deleted rows
			_deleted.Clear();

			// let base.Clear fire event
			base.Clear();
		}
		#endregion Methods

		#region Properties
		internal List<DataRow> DeletedRows
		{
			get
			{
				return _deleted;
			}
		} // internal List<DataRow> DeletedRows
		#endregion Properties
		}
}
