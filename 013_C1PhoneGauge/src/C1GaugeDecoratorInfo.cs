namespace C1.Phone.Gauge
{
    /// <summary>
    /// Contains information about a decorator of a gauge (the base of <see cref="C1GaugeMarkInfo"/>
    /// and <see cref="C1GaugeRangeInfo"/>).
    /// </summary>
    public class C1GaugeDecoratorInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1GaugeDecoratorInfo"/> class.
        /// </summary>
        /// <param name="decorator">The decorator that is a base for the information.</param>
        public C1GaugeDecoratorInfo(C1GaugeDecorator decorator)
        {
            Decorator = decorator;
        }

        /// <summary>
        /// Gets the decorator linked with the information.
        /// </summary>
        public C1GaugeDecorator Decorator { get; protected set; }
    }
}
