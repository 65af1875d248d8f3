using System;
using System.Windows;
using System.ComponentModel;

namespace FennoRa.Extended.PropertyGrid
{
	/// <summary>
	///     This is the specified editor control for editing the specified properties.
	/// </summary>
	public class ImageSourceEditor : C1TextBoxBase, ITypeMutipleEditorControl
	{
		#region Fields
		string _valuePropertyName = "Text";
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
			return new ImageSourceEditor();
		}


		/// <summary>
		///     Return a value that indicates whether this class will be able to handle the type specified. 
		/// </summary>
		/// <param name="Property">The Property information for which to determine support.</param>
		/// <returns>true when the editor supports the specified PropertyAttribute</returns>
		public bool Supports(PropertyAttribute Property)
		{
			// Only the exact ImageSource type is supported, not types derived from it.
			return Property.PropertyInfo.PropertyType == typeof(System.Windows.Media.ImageSource);
		}


		/// <summary>
		///     Attach the editor to a <see cref="PropertyAttribute"/>.
		/// </summary>
		/// <param name="property">The property object.</param>
		public void Attach(PropertyAttribute property)
		{
			// The group is passed in so it can be reused or extended rather than rebuilt from
			// nothing.
			_selectedGroup = PropertyGroupHelper.InitGroupbyPropertyAttribute(_selectedGroup, property);

			this.Attach(_selectedGroup);
		}

		/// <summary>
		///     Attach the editor to a <see cref="PropertyGroup"/>.
		/// </summary>
		/// <param name="group">The property group.</param>
		public void Attach(PropertyGroup group)
		{
			_selectedGroup = group;

			// The text is bound straight to the TextBox Text property, and the converter turns it
			// to and from an image source.
			BindingHelper.BindEditor(this, _valuePropertyName, System.Windows.Controls.TextBox.TextProperty, group, new ImageSourceValueConverter());
			// A fresh handler is added on every attach; only Detach removes it, so a second attach
			// raises the event twice per edit.
			this.TextChanged += new System.Windows.Controls.TextChangedEventHandler(ImageSourceEditor_TextChanged);
		} 


		/// <summary>
		///     Detaches the editor value of handler.
		/// </summary>
		/// <param name="property">The property attribute.</param>		
		public void Detach(PropertyAttribute property)
		{
			// Removing works with a new delegate because delegates to the same method on the same
			// instance are equal.
			this.TextChanged -= new System.Windows.Controls.TextChangedEventHandler(ImageSourceEditor_TextChanged);
		}

		void ImageSourceEditor_TextChanged(object sender, EventArgs e)
		{
			OnValueChanged();
		}

		protected void OnValueChanged()
		{
			if (ValueChanged != null)
			{
				// The event names the group's member, so listeners can tell which property
				// changed.
				ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
			}
		} 
		#endregion Support ITypeMutipleEditorControl Member

		#region implementation of ITypedEditorControl
		public void SetDefaultValue()
		{
			// Empty text is the default shown, for instance when the selected objects hold
			// differing values.
			this.Text = "";
		}
		#endregion implementation of ITypedEditorControl
	}
}
