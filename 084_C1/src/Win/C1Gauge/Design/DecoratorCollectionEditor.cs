using System;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Decorator-collection-editor.
    /// </summary>
    public class DecoratorCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="DecoratorCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugeDecorator"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public DecoratorCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // The Add button offers a choice among these five decorator types, in this order.
            return new Type[] { typeof(C1GaugeMarks),
				                typeof(C1GaugeLabels),
				                typeof(C1GaugeSingleMark),
				                typeof(C1GaugeSingleLabel),
				                typeof(C1GaugeRange)};
        }
    }
}
