using System;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Pointer-collection-editor.
    /// </summary>
    public class PointerCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="PointerCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="C1GaugePointer"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public PointerCollectionEditor(Type type)
            : base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // Only C1GaugePointer items can be added.
            return new Type[] { typeof(C1GaugePointer) };
        }
    }
}
