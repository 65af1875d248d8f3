using System;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Shape-collection-editor.
    /// </summary>
    public class ShapeCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="ShapeCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugeBase"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public ShapeCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // The Add button offers a choice among these six shape types.
            return new Type[] { typeof(C1GaugeCaption),
				                typeof(C1GaugeEllipse),
				                typeof(C1GaugeImage),
				                typeof(C1GaugeRectangle),
				                typeof(C1GaugeSector),
				                typeof(C1GaugeSegment)};
        }
    }
}
