namespace FennoRa.Data
{
    /// <summary>
    /// Represents the collection of relationships for this <see cref="DataTable"/>.
    /// </summary>
    public class DataRelationCollection : NamedObjectCollection<DataRelation>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataRelationCollection"/> class.
        /// </summary>
        public DataRelationCollection()
        { 
        }
    }
}
