using System;
using System.Reflection;
using System.ComponentModel;


namespace FennoRa.Extended.PropertyGrid
{
	/// <summary>
	///     <para>An enum is a distinct type that consists of a set of named constant.  </para>
	///     <para>For example, a FontWeights enum might consist of the constants Thin, Normal, and Heavy, 
	///     each of which correponds to an integer value. 
	///     The users specifies a member of the set by choosing one of these value from a ComboBox and 
	///     the EnumEditor will automatically create and bind the ComboBox and its options.</para>
	/// </summary>
	public class EnumEditor : C1ComboBox, ITypeMutipleEditorControl
	{
		#region Fields
		internal PropertyGroup _selectedGroup;
		string _valuePropertyName = "SelectedItem";
		#endregion Fields

		#region Events
		/// <summary>
		///     Occurs when the value is changed.
		/// </summary>
		public event PropertyChangedEventHandler ValueChanged;
		#endregion Events

		#region Constructor
		/// <summary>
		///     Default constructor.
		/// </summary>
		public EnumEditor()
			: base()
		{
			this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
		} 
		#endregion Constructor

		#region Support ITypeMutipleEditorControl Member
		/// <summary>
		///     Create a new instance of a TypeEditorControl.
		/// </summary>
		/// <returns>A new instance of a TypeEditorControl</returns>
		public ITypeEditorControl Create()
		{
			return new EnumEditor();
		}

		/// <summary>
		///     <para>Return a value that indicates whether this class will be able to handle the type specified.</para>
		/// </summary>
		/// <param name="Property">The Property information for which to determine support.</param>
		/// <returns>true when the editor supports the specified PropertyAttribute</returns>
		public bool Supports(PropertyAttribute Property)
		{
			return Property.PropertyInfo.PropertyType.GetNonNullableType().IsEnum;
		}

		/// <summary>
		///     Attach the editor to a <see cref="PropertyAttribute"/>.
		/// </summary>
		/// <param name="property">The property object.</param>
		public void Attach(PropertyAttribute property)
		{
			_selectedGroup = PropertyGroupHelper.InitGroupbyPropertyAttribute(_selectedGroup, property);

			// The attach by group fills the items, binds and hooks the selection event.
			this.Attach(_selectedGroup);
		}


		/// <summary>
		///     Attach the editor to a <see cref="PropertyGroup"/>.
		/// </summary>
		/// <param name="group">The property group.</param>
		public void Attach(PropertyGroup group)
		{
			_selectedGroup = group;
			// Items must be filled before binding; the converter finds a value only among the
			// loaded items.
			LoadValues();
			BindingHelper.BindEditor(this, _valuePropertyName, C1ComboBox.SelectedItemProperty, group, new EnumValueConverter(this));
			// A fresh handler is added on every attach; only Detach removes it.
			SelectedItemChanged += new EventHandler<PropertyChangedEventArgs<object>>(OnSelectionChanged);
		}


		/// <summary>
		///     Detaches the editor value of handler.
		/// </summary>
		/// <param name="property">The property attribute.</param>		
		public void Detach(PropertyAttribute property)
		{
			SelectedItemChanged -= new EventHandler<PropertyChangedEventArgs<object>>(OnSelectionChanged);
            // Unlike the palette editor, items are cleared here rather than in LoadValues, so
            // attaching again without a detach lists every name twice.
            Items.Clear();
		}

		void OnSelectionChanged(object sender, EventArgs e)
		{
			OnValueChanged();
		}

		void LoadValues()
		{
			if (_selectedGroup.Properties[0].PropertyInfo.PropertyType.IsNullableType())
			{
				// A single space is the entry for null on nullable enums; the converter fails to
				// parse it and hands null back.
				Items.Add(" ");
			}

			// Only the first property's type is read, so every property in the group is expected
			// to have the same enum type.
			foreach (var field in _selectedGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType().GetFields())
			{
				// Skips the compiler-made instance field that holds an enum's value, which is
				// marked special-name, leaving one entry per named constant.
				if (!field.IsSpecialName)
				{
					Items.Add(field.Name);
				}
			}
		}

		protected void OnValueChanged()
		{
			if (ValueChanged != null)
			{
				ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
			}
		} 
		#endregion Support ITypeMutipleEditorControl Member

		#region implementation of ITypedEditorControl
		public void SetDefaultValue()
		{
			// An index of -1 clears the selection, as for mixed values.
			this.SelectedIndex = -1;
		}
		#endregion implementation of ITypedEditorControl
	}
}
