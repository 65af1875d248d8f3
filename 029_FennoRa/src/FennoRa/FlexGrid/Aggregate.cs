using System;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.FlexGrid
{
    /// <summary>
    /// Defines an aggregate function to evaluate subtotals.
    /// </summary>
    public enum Aggregate
    {
        /// <summary>
        /// Unknown aggregate, should not be used.
        /// </summary>
        None,
        /// <summary>
        /// Evaluates the sum of the values.
        /// </summary>
        Sum,
        /// <summary>
        /// Counts the number of values.
        /// </summary>
        Count,
        /// <summary>
        /// The average of the valid values.
        /// </summary>
        Average,
        /// <summary>
        /// Evaluates the maximum value.
        /// </summary>
        Maximum,
        /// <summary>
        /// Evaluates the minimum value.
        /// </summary>
        Minimum,
        /// <summary>
        /// Evaluates the range of the values (maximum-minimum).
        /// </summary>
        Range,
        /// <summary>
        /// Calculates the standard deviation of a sample.
        /// </summary>
        Std,
        /// <summary>
        /// Calculates the variance of a sample.
        /// </summary>
        Var,
        /// <summary>
        /// Calculates the standard deviation of a population.
        /// </summary>
        StdPop,
        /// <summary>
        /// Calculates the variance of a population.
        /// </summary>
        VarPop,
        /// <summary>
        /// User-defined aggregate (need to implement <see cref="C1FlexGrid.GetAggregateValue"/> event handler).
        /// </summary>
        Custom,
    }
}
