using System.Diagnostics.CodeAnalysis;
using System.Windows.Browser;

namespace FennoRa.Data
{
    /// <summary>
    /// Specifies the action to take when <see cref="DataSet.AcceptChanges"/> updates a <see cref="DataRow"/>.
    /// </summary>
    /// <remarks>
    /// <para>For most cases, it is preferred that the default parameter value <see cref="None" />
    /// be used.</para>
    /// </remarks>
    public enum AcceptRejectRule
    {
        /// <summary>
        /// Install constraints on changes to this <see cref="DataSet"/>.
        /// </summary>
        /// <remarks>Unable to update if new values will cause row to be deleted.</remarks>
        Cascade, 
        /// <summary>
        /// Set the current version to None. This is the default value.
        /// </summary>
        None
    }
} 
