using System.Diagnostics.CodeAnalysis;

namespace FennoRa.Data
{
    /// <summary>
    /// Specifies the action to take on related rows.
    /// </summary>
    public enum Rule
    {
        /// <summary>
        /// Related rows are updated or deleted.
        /// </summary>
        Cascade = 0,
        /// <summary>
        /// No action is taken on related rows.
        /// </summary>
        None = 1,
        /// <summary>
        /// Values in related rows are set to the default value.
        /// </summary>
        SetDefault = 2,
        /// <summary>
        /// Values in related rows are set to null.
        /// </summary>
        SetNull = 3
    }

    /// <summary>
    /// Represents a reltional foreign key constraint.
    /// </summary>
    public class ForeignKeyConstraint
    {
        /// <summary>
        /// Internal so constraints are only created alongside a relation; user code can change the
        /// rules but not build a detached constraint.
        /// </summary>
        internal ForeignKeyConstraint() 
        {
            // Defaults are no action on accept or reject, and cascade for both delete and update;
            // callers relying on other behaviour must set the rules explicitly.
            AcceptRejectRule = FennoRa.Data.AcceptRejectRule.None;
            DeleteRule = Rule.Cascade;
            UpdateRule = Rule.Cascade;
        }

        /// <summary>
        /// Gets or sets the action to take when <see cref="DataSet.AcceptChanges"/> is invoked.
        /// </summary>
        public AcceptRejectRule AcceptRejectRule { get; set; }
        /// <summary>
        /// Gets or sets the action to take when a value in a row is updated and the other 
        /// row in the relation is deleted.
        /// </summary>
        public Rule DeleteRule { get; set; }
        /// <summary>
        /// Gets or sets the action to take when a value in a row is updated and the other row
        /// in the relation is also updated.
        /// </summary>
        public Rule UpdateRule { get; set; }
    }
}
