using System;
using C1.Phone;
using C1.Util;

namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Specifies aggregate functions that can be used in Group Rows.
    /// </summary>
    public enum Aggregate
    {
        /// <summary>
        /// No aggregate function.
        /// </summary>
        None,
        /// <summary>
        /// Sum of the non-null values.
        /// </summary>
        Sum,
        /// <summary>
        /// Number of non-null values.
        /// </summary>
        Count,
        /// <summary>
        /// Average of the non-null values.
        /// </summary>
        Average,
        /// <summary>
        /// Maximum value.
        /// </summary>
        Maximum,
        /// <summary>
        /// Minimum value.
        /// </summary>
        Minimum,
        /// <summary>
        /// Range of the values (maximum - minimum).
        /// </summary>
        Range,
        /// <summary>
        /// Sample standard deviation.
        /// </summary>
        Std,
        /// <summary>
        /// Sample variance (square of standard deviation).
        /// </summary>
        Var,
        /// <summary>
        /// Population standard deviation.
        /// </summary>
        StdPop,
        /// <summary>
        /// Population variance (square of standard deviation).
        /// </summary>
        VarPop,
        /// <summary>
        /// Custom aggregate function, to be implemented in code.
        /// </summary>
        Custom
    }
}
