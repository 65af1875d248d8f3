using System;
using System.ComponentModel;
using C1.Win.C1Gauge;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Common-item-collection-editor.
    /// </summary>
    public class CommonItemCollectionEditor : BaseCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonItemCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonItem"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonItemCollectionEditor(Type type): base(type)
        {
        }
        /// <summary>
        /// A named item is shown as "[Name]: Type"; an unnamed one shows only the type.
        /// </summary>
        protected override string GetDisplayText(object value)
        {
            if (value != null)
            {
                string name = value.GetType().ToString();
                // Skips the last dot plus 6 characters, which trims a type-name prefix. A name
                // with fewer than 6 characters after the last dot would throw.
                name = name.Substring(name.LastIndexOf('.') + 7);
                PropertyDescriptor pd = TypeDescriptor.GetProperties(value).Find("Name", false);
                if (pd != null)
                {
                    string valueName = (string)pd.GetValue(value);
                    if (!string.IsNullOrEmpty(valueName))
                    {
                        name = String.Format("[{0}]: {1}", valueName, name);
                    }
                }
                return name;
            }
            return base.GetDisplayText(value);
        }
    }

    /// <summary>
    /// Common-border-collection-editor.
    /// </summary>
    public class CommonBorderCollectionEditor : CommonItemCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonBorderCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonBorder"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonBorderCollectionEditor(Type type): base(type)
        {
        }
        /// <summary>
        /// Each subclass restricts new items to its one Common* type and inherits the "[Name]:
        /// Type" display format.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(CommonBorder) };
        }
    }

    /// <summary>
    /// Common-filling-collection-editor.
    /// </summary>
    public class CommonFillingCollectionEditor : CommonItemCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonFillingCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonFilling"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonFillingCollectionEditor(Type type): base(type)
        {
        }

        /// <summary>
        /// Only CommonFilling items can be added.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(CommonFilling) };
        }
    }

    /// <summary>
    /// Common-font-collection-editor.
    /// </summary>
    public class CommonFontCollectionEditor : CommonItemCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonFontCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonFont"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonFontCollectionEditor(Type type): base(type)
        {
        }

        /// <summary>
        /// Only CommonFont items can be added.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(CommonFont) };
        }
    }

    /// <summary>
    /// Common-gradient-collection-editor.
    /// </summary>
    public class CommonGradientCollectionEditor : CommonItemCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonGradientCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonGradient"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonGradientCollectionEditor(Type type): base(type)
        {
        }

        /// <summary>
        /// Only CommonGradient items can be added.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(CommonGradient) };
        }
    }

    /// <summary>
    /// Common-image-collection-editor.
    /// </summary>
    public class CommonImageCollectionEditor : CommonItemCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonImageCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonImage"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonImageCollectionEditor(Type type): base(type)
        {
        }

        /// <summary>
        /// Only CommonImage items can be added.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(CommonImage) };
        }
    }

    /// <summary>
    /// Common-shadow-collection-editor.
    /// </summary>
    public class CommonShadowCollectionEditor : CommonItemCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonShadowCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonShadow"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonShadowCollectionEditor(Type type): base(type)
        {
        }

        /// <summary>
        /// Only CommonShadow items can be added.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(CommonShadow) };
        }
    }

    /// <summary>
    /// Common-shape-collection-editor.
    /// </summary>
    public class CommonShapeCollectionEditor : CommonItemCollectionEditor
    {
        /// <summary>
        /// Create a new instance of the <see cref="CommonShapeCollectionEditor"/> class.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the <see cref="CommonShape"/> type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public CommonShapeCollectionEditor(Type type): base(type)
        {
        }

        /// <summary>
        /// Only CommonShape items can be added.
        /// </summary>
        protected override Type[] CreateNewItemTypes()
        {
            return new Type[] { typeof(CommonShape) };
        }
    }


    public class CommonColorMapCollectionEditor : CommonItemCollectionEditor
    {        
        public CommonColorMapCollectionEditor(Type type): base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // Only CommonColorMap items can be added.
            return new Type[] { typeof(CommonColorMap) };
        }
    }
    public class CommonImageMapCollectionEditor : CommonItemCollectionEditor
    {
        public CommonImageMapCollectionEditor(Type type): base(type)
        {
        }

        protected override Type[] CreateNewItemTypes()
        {
            // Only CommonImageMap items can be added.
            return new Type[] { typeof(CommonImageMap) };
        }
    }
}
