using System;
using System.Linq;
using System.Windows;
using System.Reflection;

using System.Windows.Data;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace FennoRa.Extended
{
    /// <summary>
    /// Specifies the general display attributes of a property. 
    /// </summary>
    /// <remarks>
    /// If the <see cref="PropertyAttribute"/> class has been constructed with only <see cref="MemberName"/>
    /// attributes will be loaded when <see cref="PropertyInfo"/> and <see cref="SelectedObject"/> are provided.
    /// </remarks>
    public class PropertyAttribute : MemberAttribute
    {
        /// <summary>
        /// Let the <see cref="C1PropertyGrid"/> know what index should the property show up in the property grid.
        /// </summary> 
        public int DisplayIndex { get; set; }

        /// <summary>
        /// Let the <see cref="C1PropertyGrid"/> control restrict the range of the numeric properties.
        /// </summary>
        public double MinimumValue { get; set; }
        /// <summary>
        /// Let the <see cref="C1PropertyGrid"/> control restrict the range of the numeric properties.
        /// </summary>
        public double MaximumValue { get; set; }
        /// <summary>
        /// Specifies the default value for a property.
        /// </summary>
        public object DefaultValue { get; set; }
        /// <summary>
        /// Allows to specify a custom <see cref="FennoRa.Extended.ITypeEditorControl"/> for this property.
        /// </summary>
        public ITypeEditorControl Editor { get; set; }

        /// <summary>
        /// Use the <see cref="System.Windows.Data.Binding"/> to implement the 
        /// data binding with the custom type editor or the property grid.
        /// </summary>
        /// <remarks>
        /// Two-Way:X2P Need to implement the event for the dependency property of the editor control to 
        ///          register the binding data changed event.
        /// OneTime:X2P converter needs to return the null value to clear the binding. 
        /// OneWay:P2X Don't need to implement any event for the dependency property of the editor control.
        ///         
        /// P2X:When the dependency properue of the editor control has changed, property grid will give back the value
        /// That means the value used in the editor control will be assign to the property.
        /// 
        /// X2P:When the property bonding value has changed, will pass the value to the editor control.
        /// </remarks>
        public System.Windows.Data.Binding PropertyBinding { get; set; }

        /// <summary>
        /// Specifies the display format string for values of the data field.
        /// </summary>
        public string Format { get; set; }

        /// <summary>
        /// Specifies the description of the property.
        /// </summary>      
        public string Description { get; set; }

        /// <summary>
        /// Indicates whether this property should be displayed as read-only.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Gets the System.Reflection.PropertyInfo object responsible for this attribute.
        /// </summary>
        public PropertyInfo PropertyInfo
        {
            get
            {
                // Recomputed on every read, so changing SelectedObject or MemberName changes the
                // result. It is null until both are set.
                if (SelectedObject != null)
                    return GetPropertyInfo(C1PropertyGrid.GetObjectType(SelectedObject), MemberName);
                return null;               
            }
        }

        /// <summary>
        /// Resolves a dotted path one segment at a time from declared property types, so
        /// "Font.Size" on the target looks up Font and then Size on Font's type. An empty path or a
        /// missing segment yields null rather than throwing.
        /// </summary>
        private PropertyInfo GetPropertyInfo(Type target, string path)
        {
            if (target == null || string.IsNullOrEmpty(path))
                return null;
            if (path.Contains("."))
            {
                string property = path.Substring(0, path.IndexOf('.'));
                PropertyInfo info = target.GetProperty(property);
                if (info == null)
                    return null;
                return GetPropertyInfo(info.PropertyType, path.Substring(path.IndexOf('.') + 1));
            }
            return target.GetProperty(path);
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyAttribute"/> class.
        /// </summary>
        public PropertyAttribute()
        {
            // NaN means no bound. Grouping compares minimum and maximum only when they are not
            // NaN.
            MinimumValue = double.NaN;
            MaximumValue = double.NaN;
            // Properties are shown by default. A Browsable attribute read in SetAttributes can
            // still turn this off.
            Browsable = true;
        }

        /// <summary>
        /// With a null info this leaves only the defaults, with no SelectedObject or MemberName
        /// set.
        /// </summary>
        internal PropertyAttribute(object selectedObject, PropertyInfo info)
            : this()
        {
            if (info != null)
            {
                SelectedObject = selectedObject;
                MemberName = info.Name;
                // Must run after SelectedObject and MemberName are assigned, because every
                // GetAttribute call resolves PropertyInfo from them.
                SetAttributes();
            }

        }
        /// <summary>
        /// Overwrites every field with the other attribute's values, including nulls and NaN,
        /// rather than filling only the unset ones.
        /// </summary>
        internal override void Merge(MemberAttribute attribute)
        {
            base.Merge(attribute);
            var pattr = attribute as PropertyAttribute;
            if (pattr != null)
            {
                MinimumValue = pattr.MinimumValue;
                MaximumValue = pattr.MaximumValue;
                DefaultValue = pattr.DefaultValue;
                DisplayIndex = pattr.DisplayIndex;
                Editor = pattr.Editor;
                PropertyBinding = pattr.PropertyBinding;
                Format = pattr.Format;
                Description = pattr.Description;
                ReadOnly = pattr.ReadOnly;
            }
        }

        /// <summary>
        /// Each GetAttribute call reflects again over the property; only the first matching
        /// attribute of a type is used.
        /// </summary>
        private void SetAttributes()
        {
            if (PropertyInfo == null)
                return;
            if (GetAttribute<DisplayAttribute>() != null
                && GetAttribute<DisplayAttribute>().GetName() != null)
            {
                DisplayName = GetAttribute<DisplayAttribute>().GetName();
            }

            if (GetAttribute<DisplayAttribute>() != null)
            {
                int? index = GetAttribute<DisplayAttribute>().GetOrder();
                // A Display attribute without an Order gives -1 rather than leaving the default 0.
                DisplayIndex =index == null ? -1: (int)index;
            }

            if (GetAttribute<DisplayFormatAttribute>() != null)
            {
                Format = GetAttribute<DisplayFormatAttribute>().DataFormatString;

            }

            if (GetAttribute<DisplayAttribute>() != null)
            {
                Description = GetAttribute<DisplayAttribute>().GetDescription();
            }

            if (GetAttribute<DefaultValueAttribute>() != null)
            {
                DefaultValue = GetAttribute<DefaultValueAttribute>().Value;
            }

            if (GetAttribute<EditorAttribute>() != null)
            {
                var editor =  GetAttribute<EditorAttribute>().EditorInstance;
				if(editor != null)
					Editor = editor;
            }
            if (GetAttribute<MaximumValueAttribute>() != null)
            {
                MaximumValue = GetAttribute<MaximumValueAttribute>().MaximumValue;
            }

            if (GetAttribute<MinimumValueAttribute>() != null)
            {
                MinimumValue = GetAttribute<MinimumValueAttribute>().MinimumValue;
            }
            // The unqualified BrowsableAttribute may bind to a different type than
            // System.ComponentModel's, so both are checked and the first one found wins.
            if (GetAttribute<BrowsableAttribute>() != null)
            {
                Browsable = GetAttribute<BrowsableAttribute>().Browsable;
            }
            else if (GetAttribute<System.ComponentModel.BrowsableAttribute>() != null)
            {
                Browsable = GetAttribute<System.ComponentModel.BrowsableAttribute>().Browsable;
            }

            if (GetAttribute<CategoryAttribute>() != null)
            {
                Category = GetAttribute<CategoryAttribute>().Category;
            }

            if (GetAttribute<PropertyBindingAttribute>() != null)
            {
                PropertyBinding = GetAttribute<PropertyBindingAttribute>().PropertyBinding;
            }
            if (GetAttribute<ReadOnlyAttribute>() != null)
            {
                ReadOnly = GetAttribute<ReadOnlyAttribute>().IsReadOnly;
            }
        }

        private T GetAttribute<T>()
        {
            if (PropertyInfo != null)
            {
                object[] attrs = PropertyInfo.GetCustomAttributes(typeof(T), true);
                // Inherited attributes are included (true). With several matches, only the first
                // returned is used.
                return attrs.Length > 0 ? (T)attrs[0]: default(T);
            }
            return default(T);
        }
    }
}
