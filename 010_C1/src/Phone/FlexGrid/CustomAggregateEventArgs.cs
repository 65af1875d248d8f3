using C1.Phone.FlexGrid.Primitives;
namespace C1.Phone.FlexGrid
{
    /// <summary>
    /// Provides the parameters of the C1FlexGridBase.CustomAggregate event.
    /// </summary>
    public class CustomAggregateEventArgs : CellRangeEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CustomAggregateEventArgs"/> class. 
        /// </summary>
        /// <param name="panel">Owning panel.</param>
        /// <param name="rng">Cell range.</param>
        public CustomAggregateEventArgs(GridPanel panel, CellRange rng) : base(panel, rng)
        {
        }
        /// <summary>
        /// Gets or sets calculation result.
        /// </summary>
        public decimal Result { get; set; }
    }
}
