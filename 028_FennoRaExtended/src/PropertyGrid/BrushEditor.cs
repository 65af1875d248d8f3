using System;
using System.ComponentModel;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Represent a editor for Brush type.
    /// </summary>
    public class BrushEditor : C1ColorPicker, ITypeMutipleEditorControl
    {
           /// <summary>
        /// Occurs when the value of the editor has been changed.
        /// </summary>
        public event PropertyChangedEventHandler ValueChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrushEditor"/> class.
        /// </summary>
        public BrushEditor()
            : base()
        {
         
        }

        #region PropertyGrid EditorBinding
        PropertyGroup _selectedGroup;
        string _valuePropertyName = "SelectedBrush";

        /// <summary>
        /// Create an instance of BrushEditor.
        /// </summary>
        /// <returns>An instance of the type editor.</returns>
        public virtual ITypeEditorControl Create()
        {
            return new BrushEditor();
        }

        /// <summary>
        ///Query if this editor supports editing the property specified by a <see cref="PropertyAttribute"/>.
        /// </summary>
        /// <param name="Property">Pointer to the <see cref="PropertyAttribute"/>.</param>
        /// <returns>True if this editor supports editing of the specified property.</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            // An exact type match, so properties declared as a subclass such as SolidColorBrush
            // are not supported.
            return Property.PropertyInfo.PropertyType == typeof(System.Windows.Media.Brush);
        }

        /// <summary>
        /// Attach the editor to the specified property.
        /// </summary>
        /// <param name="property">Pointer to the <see cref="PropertyAttribute"/>.</param>
        /// <remarks>The <see cref="Detach"/> method must be called after 
        /// attaching to an object, prior to attaching to another object.
        /// </remarks>
        public virtual void Attach(PropertyAttribute property)
        {
            _selectedGroup = PropertyGroupHelper.InitGroupbyPropertyAttribute(_selectedGroup, property);
            this.Attach(this._selectedGroup);
        }

        /// <summary>
        /// Attach the editor to the specified property group.
        /// </summary>
        /// <param name="group">The group of properties to edit.</param>
        public void Attach(PropertyGroup group)
        {
            this._selectedGroup = group;

            // The binding targets SelectedBrush, but change notification comes from
            // SelectedColorChanged.
            BindingHelper.BindEditor(this, _valuePropertyName, C1ColorPicker.SelectedBrushProperty, group, null);

            this.SelectedColorChanged += new EventHandler<PropertyChangedEventArgs<System.Windows.Media.Color>>(BrushEditor_SelectedColorChanged);
        }

        /// <summary>
        /// Detach the editor.
        /// </summary>
        /// <param name="property">Pointer to the <see cref="PropertyAttribute"/>.</param>
        /// <remarks>The editor should cleanup all resources, unregister events
        /// and detach from all objects to which which it was previously attached
        /// via <see cref="ITypeEditorControl.Attach"/>.  
        /// </remarks>
        public virtual void Detach(PropertyAttribute property)
        {
            // Unsubscribes the handler but leaves the SelectedBrush binding attached.
            this.SelectedColorChanged -= new EventHandler<PropertyChangedEventArgs<System.Windows.Media.Color>>(BrushEditor_SelectedColorChanged);
        }

        private void BrushEditor_SelectedColorChanged(object sender, PropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            this.OnValueChanged();
        }

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        protected void OnValueChanged()
        {
            if (this.ValueChanged != null)
            {
                this.ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
            }
        }
        
        /// <summary>
        /// Sets the default value of the editor.
        /// </summary>
        public void SetDefaultValue()
        {
            // Sets the default through SelectedColor, so it raises SelectedColorChanged and
            // ValueChanged whenever the editor is attached.
            this.SelectedColor = System.Windows.Media.Colors.Transparent;
        }
        #endregion
    }
}
