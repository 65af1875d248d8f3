using System.Diagnostics.CodeAnalysis;

namespace FennoRa.Data
{
    /// <summary>
    /// Represents a relationship between two <see cref="DataTable"/> objects.
    /// </summary>
    public class DataRelation : NamedObject
    {
#region Private fields
        DataColumn _parentColumn;
        DataColumn _childColumn;
        /// <summary>
        /// Every relation owns its own constraint instance, created eagerly so ChildKeyConstraint
        /// is never null.
        /// </summary>
        ForeignKeyConstraint _constraint = new ForeignKeyConstraint();
#endregion Private fields

#region ** Ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="DataRelation"/> class.
        /// </summary>
        public DataRelation()
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataRelation"/> class given a name and
        /// parent and child columns.
        /// </summary>
        /// <param name="name">Name of the relation.</param>
        /// <param name="parentColumn">Parent <see cref="DataColumn"/>.</param>
        /// <param name="childColumn">Child <see cref="DataColumn"/>.</param>
        public DataRelation(string name, DataColumn parentColumn, DataColumn childColumn)
        {
            // Name is stored through the base class, so RelationName and Name always read the same
            // value.
            Name = name;
            _parentColumn = parentColumn;
            _childColumn = childColumn;
        }
#endregion ** Ctor

#region ** IDataRelation
        /// <summary>
        /// Gets the name of this DataRelation.
        /// </summary>
        public string RelationName
        {
            get { return Name; }
            set {  Name = value; }
        }
        /// <summary>
        /// Gets the DataSet to which the relations belong.
        /// </summary>
        public DataSet DataSet
        {
            // Resolves through the parent column's table, so a relation built with the
            // parameterless constructor has no parent column and this throws instead of returning
            // null.
            get { return _parentColumn.Table.DataSet; }
        } 
        /// <summary>
        /// Gets the parent columns of the relation.
        /// </summary>
        public DataColumn ParentColumn 
        {
            get { return _parentColumn; }
        }
        /// <summary>
        /// Gets the child column of the relation.
        /// </summary>
        public DataColumn ChildColumn
        {
            get { return _childColumn; }
        }
        /// <summary>
        /// Gets the parent table of the relation.
        /// </summary>
        public DataTable ParentTable
        {
            get
            {
                // A relation created without columns yields null here rather than throwing, unlike
                // DataSet.
                if (_parentColumn == null)
                {
                    return null;
                }
                return _parentColumn.Table;
            }
        }
        /// <summary>
        /// Gets the child table of the relation.
        /// </summary>
        public DataTable ChildTable
        {
            get
            {
                // Same rule as ParentTable: no child column means no child table.
                if (_childColumn == null)
                {
                    return null;
                }
                return _childColumn.Table;
            }
        }
        /// <summary>
        /// Gets a <see cref="ForeignKeyConstraint"/> for the relation.
        /// </summary>
        public ForeignKeyConstraint ChildKeyConstraint
        {
            get { return _constraint; }
        }
#endregion ** IDataRelation
    }
}
