using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Linq;

namespace FennoRa.Extended.PropertyGrid
{
    /// <summary>
    /// Represent a editor for Boolean/Nullable value.
    /// </summary>
    public class BoolEditor : CheckBox, ITypeMutipleEditorControl
    {

        /// <summary>
        /// Occurs when the value of the editor has been changed.
        /// </summary>
        public event PropertyChangedEventHandler ValueChanged;

        /// <summary>
        /// Initializes a new instance of the <see cref="BoolEditor"/> class.
        /// </summary>
        public BoolEditor()
            : base()
        {
        }


        #region PropertyGrid EditorBinding
        PropertyGroup _selectedGroup;
        string _valuePropertyName = "IsChecked";

        /// <summary>
        /// Create an instance of BoolEditor.
        /// </summary>
        /// <returns>An instance of the type editor.</returns>
        public virtual ITypeEditorControl Create()
        {
            return new BoolEditor();
        }
               

        /// <summary>
        /// Query if this editor supports editing the property specified by a <see cref="PropertyAttribute"/>.
        /// </summary>
        /// <param name="Property">Pointer to the <see cref="PropertyAttribute"/>.</param>
        /// <returns>True if this editor supports editing of the specified property.</returns>
        public virtual bool Supports(PropertyAttribute Property)
        {
            Type type = Property.PropertyInfo.PropertyType;
            return type.GetNonNullableType() == typeof(Boolean);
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
            // Three-state mode is used only when every property in the group is nullable; if any
            // one is plain bool, null cannot be picked.
            this.IsThreeState = group.Properties.All(x=>x.PropertyInfo.PropertyType.IsNullableType());

            // Binding happens before the handlers are added, so the value set when binding does
            // not raise ValueChanged.
            BindingHelper.BindEditor(this, _valuePropertyName, IsCheckedProperty, group, null);

            // Checked and Unchecked share one handler, but a change to the indeterminate state
            // raises neither, so ValueChanged is not raised for null.
            this.Checked += new RoutedEventHandler(BoolEditor_Unchecked);
            this.Unchecked += new RoutedEventHandler(BoolEditor_Unchecked);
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
            // Removing a new delegate works because delegates to the same method on the same
            // target compare equal; the binding itself is left in place.
            this.Checked -= new RoutedEventHandler(BoolEditor_Unchecked);
            this.Unchecked -= new RoutedEventHandler(BoolEditor_Unchecked);
        }

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        protected void OnValueChanged()
        {
            if (this.ValueChanged != null)
            {
                // Dereferences _selectedGroup, so raising this before Attach throws
                // NullReferenceException.
                this.ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
            }
        }

        private void BoolEditor_Unchecked(object sender, EventArgs e)
        {
            this.OnValueChanged();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return this.GetType().ToString();
        }

        /// <summary>
        /// Sets the default value of the editor.
        /// </summary>
        public void SetDefaultValue()
        {
            // Sets false rather than null even in three-state mode.
            this.IsChecked = false;
        }
        #endregion
    }
}
