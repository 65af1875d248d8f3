using System;
using System.ComponentModel;
using System.Windows;

namespace FennoRa.Extended.PropertyGrid
{
	/// <summary>
	///     <para>This is the specified editor control for editing the specified properties.</para>
	/// </summary>
	public class StringEditor : C1TextBoxBase, ITypeMutipleEditorControl
	{
		#region Fields
		PropertyGroup _selectedGroup;
		#endregion Fields

		#region Events
		/// <summary>
		///     Occurs when the value is changed.
		/// </summary>
		public event PropertyChangedEventHandler ValueChanged;
		#endregion Events

		#region Support ITypeMutipleEditorControl Member
		/// <summary>
		///     Create a new instance of a TypeEditorControl.
		/// </summary>
		/// <returns>A new instance of a TypeEditorControl</returns>
		public ITypeEditorControl Create()
		{
			return new StringEditor();
		}


		/// <summary>
		///     Return a value that indicates whether this class will be able to handle the type specified. 
		/// </summary>
		/// <param name="Property">The Property information for which to determine support.</param>
		/// <returns>true when the editor supports the specified PropertyAttribute</returns>
		public bool Supports(PropertyAttribute Property)
		{
			// Only the exact string type is supported, so the Thickness branch in Attach runs only
			// if the group's first property type differs from the attribute that was checked.
			return Property.PropertyInfo.PropertyType == typeof(string);
		}

		string _valuePropertyName = "C1Text";
		/// <summary>
		///     Attach the editor to a <see cref="PropertyGroup"/>.
		/// </summary>
		/// <param name="group">The property group.</param>
		public void Attach(PropertyGroup group)
		{
			_selectedGroup = group;

			if (_selectedGroup.Properties[0].PropertyInfo.PropertyType == typeof(Thickness))
			{
				// Thickness values are shown and edited as text through their own converter.
				BindingHelper.BindEditor(this, _valuePropertyName, C1TextBoxBase.C1TextProperty, group, new ThicknessConverter());
			}
			else
			{
				// Other types go through a converter built for the underlying non-nullable type of
				// the first property.
				BindingHelper.BindEditor(this, _valuePropertyName, C1TextBoxBase.C1TextProperty, group, new StringValueConverter(_selectedGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType()));
			}
		}

		protected override void OnTextChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnTextChanged(e);
			// Change events come from this override, which fires for text set by the binding as
			// well as by typing.
			OnValueChanged();
		} 

		/// <summary>
		///     Attach the editor to a <see cref="PropertyAttribute"/>.
		/// </summary>
		/// <param name="property">The property object.</param>
		public void Attach(PropertyAttribute property)
		{ 
			_selectedGroup = PropertyGroupHelper.InitGroupbyPropertyAttribute(_selectedGroup, property);
			this.Attach(_selectedGroup);
		} 


		/// <summary>
		///     Detaches the editor value of handler.
		/// </summary>
		/// <param name="property">The property attribute.</param>		
		public void Detach(PropertyAttribute property)
		{ 
			// The handler removed here is never added in Attach, since change events come from
			// OnTextChanged.
			this.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(StringEditor_TextChanged); 
		}

		/// <summary>
		///    Raise the property changed event.
		/// </summary>
		protected void OnValueChanged()
		{
			if (ValueChanged != null)
			{
				ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
			}
		}

		void StringEditor_TextChanged(object sender, EventArgs e)
		{
			OnValueChanged();
		} 
		#endregion Support ITypeMutipleEditorControl Member

		#region implementation of ITypedEditorControl
		public void SetDefaultValue()
		{
			// Empty text is the default shown.
			this.C1Text = "";
		}
		#endregion implementation of ITypedEditorControl
	}
}
