using System;
using System.Diagnostics.CodeAnalysis;

namespace FennoRa.Data
{
    /// <summary>
    /// Identifies the state of a <see cref="DataRow"/>in relation to it's parent <see cref="DataRowCollection"/>.
    /// </summary>
    [Flags]
    public enum DataRowState : byte
    {
        /// <summary>
        /// Indicates the row is detached from it's parent collection.
        /// </summary>
        Detached = 1, 
        /// <summary>
        /// Indicates the row was added to it's parent collection.
        /// </summary>
        Added = 4, 
        /// <summary>
        /// Indicates the row was deleted from it's parent collection.
        /// </summary>
        Deleted = 8, 
        /// <summary>
        /// Indicates the row has been modified and it's parent collection has not yet been updated.
        /// </summary>
        Modified = 16, 
        /// <summary>
        /// Indicates the row has not been changed since it was added to it's parent collection,
        /// the last time <see cref="DataSet.AcceptChanges"/> was called, or <see cref="DataSet.Load"/>
        /// updated an existing row in the <see cref="DataSet"/>.
        /// </summary>
        Unchanged = 2
    } 
}
