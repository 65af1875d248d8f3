namespace FennoRa.Data
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// Represents one table of in-memory data.
    /// </summary>
    public class DataTable : NamedObject
    {
        private DataSet _dataSet;
        private DataColumnList _columns;
        private DataRowCollection _rows;
        private DataTableExpressionEngine _xEngine;
        private bool _enforceConstraints = true;
        private DataRelationCollection _parentRelations;
        private DataRelationCollection _childRelations;
        private DataColumn _pk;
        private DataView _defaultView;
        private bool _hasChanges;
        private bool _caseSensitive;
        private bool _caseSensitiveUserSet;
        private CultureInfo _culture;
        private bool _cultureUserSet;
        private CompareInfo _compareInfo;
        /// <summary>
        /// Generated row types keyed by their column-name list. The cache is emptied on every
        /// column collection change, because those types fix ordinals.
        /// </summary>
        private Dictionary<string, AnonymousType> _anonymousTypes = new Dictionary<string, AnonymousType>();

        /// <summary>
        /// Initializes a new instance of the DataTable class with the specified name.
        /// </summary>
        /// <param name="tableName">DataTable name.</param>
        public DataTable(string tableName)
        {
            _enforceConstraints = true;
            _culture = CultureInfo.CurrentCulture;
            _columns = new DataColumnList(this);
            _rows = new DataRowCollection(this);
            _xEngine = new DataTableExpressionEngine( this );
            Name = tableName;
            // Subscribed after the columns exist, so later column changes invalidate the generated
            // types.
            _columns.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_columns_CollectionChanged);
        }

        /// <summary>
        /// Initializes a new instance of the DataTable class.
        /// </summary>
        public DataTable()
            : this(null)
        {
        }

        #region properties

        /// <summary>
        /// Gets or sets the name of the DataTable.
        /// </summary>
        /// <remarks>
        /// This property is equivalent to <see cref="Name"/> property of <see cref="NamedObject"/> class.
        /// </remarks>
        public string TableName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        /// <summary>
        /// Gets the collection of columns that belong to this table.
        /// </summary>
        public DataColumnList Columns
        {
            get
            {
                return _columns;
            }
        }

        /// <summary>
        /// Gets the collection of rows that belong to this table.
        /// </summary>
        public DataRowCollection Rows
        {
            get
            {
                return _rows;
            }
        }

        /// <summary>
        /// Gets the DataSet that this table belongs to.
        /// </summary>
        public DataSet DataSet
        {
            get
            {
                return _dataSet;
            }
        }

        /// <summary>
        /// Gets or sets the primary key column for the table.
        /// </summary>
        public DataColumn PrimaryKey
        {
            get
            {
                return _pk;
            }
            set
            {
                _pk = value;
            }
        }

        /// <summary>
        /// Gets a customized view of the table that has all the features of <see cref="DataView"/>
        /// class.
        /// </summary>
        public DataView DefaultView
        {
            get
            {
                // Created on first access; the same instance is returned afterwards.
                if (null == _defaultView)
                {
                    _defaultView = new DataView(this);
                }
                return _defaultView;
            }
        }

        /// <summary>
        /// Gets a System.Boolean indicating if there are any errors in the Rows collection.
        /// </summary>
        [Browsable(false)]
        public bool HasErrors
        {
            get
            {
                for (int i = 0; i < Rows.Count; i++)
                {
                    if (Rows[i].HasErrors)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Gets or sets a System.Globalization.CultureInfo that contains information about the user’s local system.
        /// </summary>
        public CultureInfo Locale
        {
            get
            {
                return _culture;
            }
            set
            {
                bool userSet = true;
                // A null value reverts to the DataSet's locale (or keeps the current one) and
                // leaves the locale marked as not user-set.
                if ((value == null))
                {
                    userSet = false;
                    value = (_dataSet != null) ? _dataSet.Locale : _culture;
                }
                // An equal culture skips all validation, but the user-set flag is still updated at
                // the end.
                if ((value != _culture) && !_culture.Equals(value))
                {
                    bool oldLocaleSuccess = false;
                    bool restoreConstraint = false;
                    CultureInfo oldLocale = _culture;
                    bool oldLocaleSet = _cultureUserSet;
                    try
                    {
                        _cultureUserSet = true;
                        // With resetIndexes false, the culture and cached CompareInfo are replaced
                        // without any constraint check. This lets the DataSet validate against the
                        // new culture.
                        SetLocaleValue(value, true, false); // always set - even if it is like the same
                        // A table outside a DataSet proceeds straight to the constraint check.
                        if ((this.DataSet == null) || this.DataSet.ValidateLocaleConstraint())
                        {
                            oldLocaleSuccess = false;
                            // With resetIndexes true, EnableConstraints runs when constraints are
                            // enforced, and it may throw.
                            SetLocaleValue(value, true, true); // always set - even if it is like the same
                            oldLocaleSuccess = true;
                        }
                    }
                    catch
                    {
                        // Marks that the failure came as an exception. The finally block then
                        // restores the old culture and lets this exception propagate.
                        restoreConstraint = true; // EnableConstraints() raised exception - user changed data
                        throw;
                    }
                    finally
                    {
                        // Still false if the DataSet refused the change or an exception occurred.
                        // Either way, the old culture is restored.
                        if (!oldLocaleSuccess)
                        { // if we succeded earlier we failed enabling constraints
                            try
                            {
                                SetLocaleValue(oldLocale, true, true);
                            }
                            catch (Exception e)
                            {
                                // Exceptions that the DataSet classifies as not catchable
                                // propagate. Others raised while restoring are dropped, so the
                                // original failure is the one reported.
                                if (!DataSet.IsCatchableExceptionType(e))
                                {
                                    throw;
                                }
                                // ignore the new exception
                            }
                            _cultureUserSet = oldLocaleSet;
                            if (!restoreConstraint)
                            {
                                // A refusal without an exception is reported as
                                // CannotChangeCaseLocale.
                                throw DataSet.CannotChangeCaseLocale();
                            }
                        }
                    }
                    // Reached only on success. It sets the culture once more and runs the
                    // constraint check again when enforcing.
                    SetLocaleValue(value, true, true);//always set - even if it is like the same
                }
                // Assigned last, so a null value ends with the flag false even after a change.
                _cultureUserSet = userSet;
            }
        }

        /// <summary>
        /// Gets or sets a System.Boolean indicating if comparing strings within the table is case sensitive.
        /// </summary>
        public bool CaseSensitive
        {
            get
            {
                return _caseSensitive;
            }
            set
            {
                // An unchanged value skips validation but is still recorded as user-set below.
                if (_caseSensitive != value)
                {
                    bool oldCaseSensitive = _caseSensitive;
                    bool oldCaseSensitiveUserSet = _caseSensitiveUserSet;
                    _caseSensitive = value;
                    _caseSensitiveUserSet = true;
                    // The new value is set before validating so the DataSet checks against it.
                    // Both fields are rolled back if it refuses.
                    if ((DataSet != null) && !DataSet.ValidateCaseConstraint())
                    {
                        _caseSensitive = oldCaseSensitive;
                        _caseSensitiveUserSet = oldCaseSensitiveUserSet;
                        throw DataSet.CannotChangeCaseLocale();
                    }
                    // If EnableConstraints throws here, the new value and user-set flag stay in
                    // place.
                    SetCaseSensitiveValue(value, true, true);	/* set even if the value is the same */
                }
                _caseSensitiveUserSet = true;
            }
        }

        /// <summary>
        /// Gets the collection of child relations for this table.
        /// </summary>
        public DataRelationCollection ChildRelations
        {
            get
            {
                // Built once from DataSet.Relations and cached. Relations added to the DataSet
                // afterwards appear only if the internal setter replaces this collection.
                if (null == _childRelations)
                {
                    _childRelations = new DataRelationCollection();
                    if (DataSet != null)
                    {
                        foreach (DataRelation rel in DataSet.Relations)
                        {
                            if (rel.ParentTable == this)
                            {
                                _childRelations.Add(rel);
                            }
                        }
                    }
                }
                return _childRelations;
            }
            internal set
            {
                _childRelations = value;
            }
        }

        /// <summary>
        /// Gets the collection of parent relations for this table.
        /// </summary>
        public DataRelationCollection ParentRelations
        {
            get
            {
                // Same lazy build as ChildRelations, selecting relations whose child is this
                // table.
                if (null == _parentRelations)
                {
                    _parentRelations = new DataRelationCollection();
                    if (DataSet != null)
                    {
                        foreach (DataRelation rel in DataSet.Relations)
                        {
                            if (rel.ChildTable == this)
                            {
                                _parentRelations.Add(rel);
                            }
                        }
                    }
                }
                return _parentRelations;
            }
            internal set
            {
                _parentRelations = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether constraints rules are followed when attempting any update operation.
        /// </summary>
        public bool EnforceConstraints
        {
            get
            {
                // Inside a DataSet the DataSet's setting wins, and the setter below has no effect.
                if (_dataSet != null)
                    return _dataSet.EnforceConstraints;
                return _enforceConstraints;
            }
            set
            {
                if (this._dataSet == null)
                {
                    if (this._enforceConstraints != value)
                    {
                        // Existing rows are checked before the flag is turned on. If they violate
                        // a constraint, EnableConstraints throws and the flag stays false.
                        if (value)
                        {
                            EnableConstraints();
                        }
                        this._enforceConstraints = value;
                    }
                }
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Creates and returns a new DataRow object.
        /// </summary>
        /// <returns>DataRow</returns>
        public virtual DataRow NewRow()
        {
            // Consumes the next auto-increment value of each auto-increment column.
            return NewRow(true);
        }

        /// <summary>
        /// Commits all the changes made to this table since the last time AcceptChanges was called.
        /// </summary>
        public void AcceptChanges()
        {
            // Every row becomes Unchanged, and deleted rows are discarded for good.
            foreach (DataRow row in Rows)
            {
                row.SetRowState(DataRowState.Unchanged);
            }
            Rows.DeletedRows.Clear();
            _hasChanges = false;
        }

        /// <summary>
        /// Gets a copy of the DataTable that contains all changes made to it since it was loaded or AcceptChanges was called.
        /// </summary>
        /// <returns>DataTable</returns>
        /// <remarks>
        /// If there have been no changes to the DataTable, or if no rows match the filter criterion, 
        /// this method returns null.
        /// </remarks>
        public DataTable GetChanges(DataRowState state)
        {
            // Returns early only when nothing changed and Unchanged rows were not requested.
            if (!_hasChanges && ((DataRowState.Unchanged) != (state & DataRowState.Unchanged)))
            {
                return null;
            }

            DataTable dtChanged = new DataTable(Name);
            // The copy gets its own columns with this table's settings and auto-increment counters,
            // so column edits on the copy leave this table alone.
            foreach (DataColumn column in Columns)
            {
                DataColumn copy = dtChanged.Columns.Add(column.ColumnName, column.DataType, column.Expression);
                copy.Caption = column.Caption;
                copy.ReadOnly = column.ReadOnly;
                copy.DefaultValue = column.DefaultValue;
                copy.AllowDBNull = column.AllowDBNull;
                copy.AutoIncrement = column.AutoIncrement;
                copy.AutoIncrementSeed = column.AutoIncrementSeed;
                copy.AutoIncrementStep = column.AutoIncrementStep;
                copy.AutoIncrementValue = column.AutoIncrementValue;
                copy.MaxLength = column.MaxLength;
                copy.ColumnMapping = column.ColumnMapping;
            }
            dtChanged.PrimaryKey = PrimaryKey == null ? null : dtChanged.Columns[PrimaryKey.Ordinal];

            foreach (DataRow row in Rows)
            {
                // Bit test against the requested flags; for example, Added | Modified selects rows
                // in either state.
                if ((state & row.RowState) != 0)
                {
                    dtChanged.AddRowClone(row);
                }
            }

            // Deleted rows live apart in Rows.DeletedRows. They are cloned from there and only
            // then marked Deleted.
            if ((state & DataRowState.Deleted) != 0)
            {
                foreach (DataRow row in Rows.DeletedRows)
                {
                    DataRow clone = dtChanged.AddRowClone(row);
                    clone.SetRowState(DataRowState.Deleted);
                }
            }

            // An empty result is returned as null, not as an empty table.
            if (dtChanged.Rows.Count <= 0)
            {
                return null;
            }
            return dtChanged;
        }

        /// <summary>
        /// Gets a copy of the DataTable that contains all changes made to it since it was loaded or AcceptChanges was called.
        /// </summary>
        /// <returns>DataTable</returns>
        /// <remarks>
        /// If there have been no changes to the DataTable, or if no rows match the filter criterion, 
        /// this method returns null.
        /// </remarks>
        public DataTable GetChanges()
        {
            return GetChanges(DataRowState.Modified | DataRowState.Added | DataRowState.Deleted);
        }

        /// <summary>
        /// Computes the given expression on the current rows that pass the filter criteria.
        /// </summary>
        /// <param name="expression">The expression to compute.</param>
        /// <param name="row">The row related to specified expression.</param>
        /// <returns>object</returns>
        public object Compute(string expression, DataRow row)
        {
            // The row may be null, which is how Compute(string) calls this.
            return _xEngine.Evaluate(expression, row);
        }

        /// <summary>
        /// Computes the given expression on the current rows that pass the filter criteria.
        /// </summary>
        /// <param name="expression">The expression to compute.</param>
        /// <returns>object</returns>
        public object Compute(string expression)
        {
            return Compute(expression, null);
        }

        /// <summary>
        /// Gets an array of all DataRow objects that match the filter criteria.
        /// </summary>
        /// <param name="filterExpression">The criteria to use to filter the rows.</param>
        /// <returns>Filterd rows.</returns>
        public DataRow[] Select(string filterExpression)
        {
            // Parsed once and reused for every row. A null or empty filter selects all rows.
            Expression expr = string.IsNullOrEmpty(filterExpression)
                ? null : _xEngine.ParseExpression(filterExpression);
            List<DataRow> list = new List<DataRow>();
            foreach (DataRow row in Rows)
            {
                // Only a result equal to boolean true selects a row; null or non-boolean results
                // exclude it.
                if ((expr == null) || object.Equals(_xEngine.Evaluate(expr, row), true))
                {
                    list.Add(row);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Gets an array of all DataRow objects.
        /// </summary>
        /// <returns>DataRow[]</returns>
        public DataRow[] Select()
        {
            return Select(null);
        }

        /// <summary>
        /// Begins a DataTable load operation.
        /// </summary>
        public void BeginLoadData()
        {
            // Must be paired with EndLoadData, which ends the row and column updates in the same
            // order.
            Rows.BeginUpdate();
            Columns.BeginUpdate();
        }

        /// <summary>
        /// Ends a DataTable load operation.
        /// </summary>
        public void EndLoadData()
        {
            Rows.EndUpdate();
            Columns.EndUpdate();
        }

        /// <summary>
        /// Gets an array of DataRow objects that contain errors.
        /// </summary>
        /// <returns>DataRow[]</returns>
        public DataRow[] GetErrors()
        {
            List<DataRow> ar = new List<DataRow>();
            for (int i = 0; i < Rows.Count; i++)
            {
                DataRow row = Rows[i];
                if (row.HasErrors)
                {
                    ar.Add(row);
                }
            }
            DataRow[] rgResult = new DataRow[ar.Count];
            ar.CopyTo(rgResult);
            return rgResult;
        }

        #endregion

        #region Methods that C1 DataTable must have

        /// <summary>
        /// Factory method for generating new DataRow.
        /// </summary>
        /// <param name="builder">DataRowBuilder instance.</param>
        /// <returns>DataRow</returns>
        protected virtual DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new DataRow(builder);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// With increment false, no counter value is assigned. The counter is only raised to the
        /// row's current value plus the step. For example, value 5, step 1 and counter 3 give a
        /// counter of 6.
        /// </summary>
        internal DataRow NewRow(bool increment)
        {
            DataRow row = NewRowFromBuilder(new DataRowBuilder(this));
            row.SetTable(this);
            row.SetRowState(DataRowState.Detached);
            foreach (DataColumn col in Columns)
            {
                // Defaults are applied first, so with increment true the counter value overwrites
                // a column's default.
                if (col.DefaultValue != null)
                {
                    row[col] = col.DefaultValue;
                }
                if (col.AutoIncrement)
                {
                    if (increment)
                    {
                        // The row takes the current counter, then it advances. For example,
                        // counter 1 and step 2 give the row 1 and leave the counter at 3.
                        row[col] = col.AutoIncrementValue;
                        col.AutoIncrementValue += col.AutoIncrementStep;
                    }
                    else
                    {
                        object obj = row[col];
                        // A null value counts as zero. A non-int value throws
                        // InvalidCastException.
                        int i = obj == null ? col.AutoIncrementStep : (int)obj + col.AutoIncrementStep;
                        if (i > col.AutoIncrementValue)
                        {
                            col.AutoIncrementValue = i;
                        }
                    }
                }
            }
            return row;
        }

        internal bool HasChanges
        {
            get
            {
                return _hasChanges;
            }
            set
            {
                _hasChanges = value;
            }
        }

        /// <summary>
        /// Accepts one row and then recomputes the table's change flag from scratch.
        /// </summary>
        internal void AcceptChanges(DataRow row)
        {
            if (row.RowState == DataRowState.Unchanged)
            {
                return;
            }

            var deletedRows = Rows.DeletedRows;
            if (deletedRows.Contains(row))
            {
                deletedRows.Remove(row);
            }

            row.SetRowState(DataRowState.Unchanged);

            // Any remaining deleted row counts as a change; otherwise the first Added or Modified
            // row does.
            bool hasChanges = deletedRows.Count > 0;
            if (!hasChanges)
            {
                foreach (DataRow r in Rows)
                {
                    if ((r.RowState == DataRowState.Added) || (r.RowState == DataRowState.Modified))
                    {
                        hasChanges = true;
                        break;
                    }
                }
            }
            _hasChanges = hasChanges;
        }

        internal void SetDataSet(DataSet value)
        {
            _dataSet = value;
        }

        internal DataTableExpressionEngine ExpressionEngine
        {
            get
            {
                return _xEngine;
            }
        }

        internal object GetRowView(DataRow dr)
        {
            return GetRowView(dr, null);
        }

        internal DataRowView GetRowView(DataRow dr, params string[] columnNames)
        {
            AnonymousType type = GetAnonymousType(columnNames);
            return type.CreateRowView(dr);
        }

        internal AnonymousType GetAnonymousType(params string[] columnNames)
        {
            // Names are joined in order, so the same columns in another order get a separate
            // generated type. Null means all columns.
            string key = columnNames == null ? string.Empty : string.Join("\r", columnNames);
            AnonymousType type;
            if (!_anonymousTypes.TryGetValue(key, out type))
            {
                type = ClassFactory.CreateAnonymousType(this, columnNames);
                _anonymousTypes[key] = type;
            }
            return type;
        }
 
        internal bool ShouldSerializeLocale()
        {
            return _cultureUserSet;
        }

        internal bool SetLocaleValue(CultureInfo culture, bool userSet, bool resetIndexes)
        {
            // A call with neither flag never overrides a user-set culture and skips an equal one.
            if (!userSet && !resetIndexes)
            {
                if ((_cultureUserSet || _culture.Equals(culture)))
                {
                    return false;
                }
            }
            _culture = culture;
            // Cleared together with the culture so the CompareInfo property rebuilds it from the
            // new locale.
            _compareInfo = null; //recreate lazily
            // Tests the table's own field, not the DataSet's EnforceConstraints setting.
            if ((resetIndexes) && (_enforceConstraints))
            {
                EnableConstraints();
            }
            return true;
        }

        internal bool ShouldSerializeCaseSensitive()
        {
            return _caseSensitiveUserSet;
        }

        internal bool SetCaseSensitiveValue(bool isCaseSensitive, bool userSet, bool resetIndexes)
        {
            if (!userSet)
            {
                if ((_caseSensitiveUserSet || (_caseSensitive == isCaseSensitive)))
                {
                    return false;
                }
            }
            _caseSensitive = isCaseSensitive;
            if ((resetIndexes) && (_enforceConstraints))
            {
                EnableConstraints();
            }
            return true;
        }

        internal void EnableConstraints()
        {
            // All checks run, and the first violation found is reported as one ArgumentException.
            bool constraintViolation = false;
            if (_pk != null)
            {
                Type type = typeof(IndexList<>);
                Type[] typeArguments = new Type[] { _pk.DataType };
                // Built through reflection because the key type is known only as a runtime Type.
                // InsertItem returns false on a duplicate key.
                IIndexList pkCounter = Activator.CreateInstance(type.MakeGenericType(typeArguments)) as IIndexList;
                foreach (DataRow row in Rows)
                {
                    if (!pkCounter.InsertItem(row[_pk]))
                    {
                        constraintViolation = true;
                        break;
                    }
                }
            }

            foreach (DataColumn col in Columns )
            {
                if (!col.AllowDBNull )
                {
                    foreach (DataRow row in Rows )
                    {
                        // The break leaves only this column's row scan. The remaining columns are
                        // still checked.
                        if (row[col] == null)
                        {
                            constraintViolation = true;
                            break;
                        }
                    }
                }
                // A negative MaxLength means no length limit.
                if (col.MaxLength >= 0)
                {
                    if (col.IsMaxLengthViolated()) 
                    {
                        constraintViolation = true;
                    }
                }
            }

            if (constraintViolation)
            {
                // Turned off before throwing, so the table stops enforcing. Inside a DataSet this
                // assignment has no effect.
                EnforceConstraints = false;
                throw new ArgumentException("Failed to enable constraints. One or more rows contain values violating non-null, unique, or foreign-key constraints.");
            }
        }
        
        private DataRow AddRowClone(DataRow dr) 
        {
            // Uses NewRow(false) so cloning does not consume auto-increment values.
            DataRow row = NewRow(false);
            object[] array = dr.ItemArray;
            for (int i = 0; i < array.Length; i++) 
            {
                try
                {
                    // A value the column rejects is skipped, and that cell keeps its default.
                    row[i] = array[i];
                }
                catch // the value maybe not accepted by new column type
                {
                }
            }
            Rows.Add(row);
            // The state is copied after adding, so the clone ends up with the source row's state.
            row.SetRowState(dr.RowState);
            return row;
        }

        private void _columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Generated types fix property names and ordinals, so all of them are discarded.
            _anonymousTypes.Clear();
        }

        private CompareInfo CompareInfo
        {
            get
            {
                if (null == _compareInfo)
                {
                    _compareInfo = Locale.CompareInfo;
                }
                return _compareInfo;
            }
        }

        #endregion

        #region ColumnChanged/Changing events

        /// <summary>
        /// Occurs when a DataColumn value is changing.
        /// </summary>
        public event DataColumnChangeEventHandler ColumnChanging
        {
            add
            {
                _onColumnChangingDelegate += value;
            }
            remove
            {
                _onColumnChangingDelegate -= value;
            }
        }

        /// <summary>
        /// Occurs after a DataColumn value has been changed.
        /// </summary>
        public event DataColumnChangeEventHandler ColumnChanged
        {
            add
            {
                _onColumnChangedDelegate += value;
            }
            remove
            {
                _onColumnChangedDelegate -= value;
            }
        }

        /// <summary>
        /// Raises the ColumnChanging event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected internal virtual void OnColumnChanging(DataColumnChangeEventArgs e)
        {
            if (_onColumnChangingDelegate != null)
            {
                _onColumnChangingDelegate(this, e);
            }
        }

        /// <summary>
        /// Raises the ColumnChanged event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected internal virtual void OnColumnChanged(DataColumnChangeEventArgs e)
        {
            if (_onColumnChangedDelegate != null)
            {
                _onColumnChangedDelegate(this, e);
            }
        }

        internal bool NeedColumnChangeEvents
        {
            get
            {
                // Lets callers skip building change event arguments when no handler is attached.
                return (_onColumnChangingDelegate != null || null != _onColumnChangedDelegate);
            }
        }
        // avoiding the component model delegate list for these events
        // for performance when hooking down events (which is very often)
        private DataColumnChangeEventHandler _onColumnChangedDelegate;
        private DataColumnChangeEventHandler _onColumnChangingDelegate;

        #endregion
    }
}
