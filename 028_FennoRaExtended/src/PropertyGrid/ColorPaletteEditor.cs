using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.ComponentModel;

namespace FennoRa.Extended.PropertyGrid
{
	/// <summary>
	///     This is the specified editor control for editing the specified properties.
	/// </summary>
	public class ColorPaletteEditor : C1ComboBox, ITypeMutipleEditorControl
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
		public ColorPaletteEditor()
			: base()
		{
			this.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
		}
		#endregion Constructor

		#region Support ITypeMutipleEditorControl 
		/// <summary>
		///     Create a new instance of a TypeEditorControl.
		/// </summary>
		/// <returns>A new instance of a TypeEditorControl</returns>
		public ITypeEditorControl Create()
		{
			return new ColorPaletteEditor();
		}


		/// <summary>
		///     Return a value that indicates whether this class will be able to handle the type specified. 
		/// </summary>
		/// <param name="Property">The Property information for which to determine support.</param>
		/// <returns>true when the editor supports the specified PropertyAttribute</returns>
		public bool Supports(PropertyAttribute Property)
		{
			return Property.PropertyInfo.PropertyType == typeof(ColorPalette);
		}

		/// <summary>
		///     Attach the editor to a <see cref="PropertyAttribute"/>.
		/// </summary>
		/// <param name="property">The property object.</param>
		public void Attach(PropertyAttribute property)
		{
			// The group is passed in so a group from an earlier attach can be reused or extended
			// rather than rebuilt from nothing.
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
			// Items must be filled before binding, because the converter looks up the bound
			// palette among Items and finds nothing in an empty list.
			LoadValues();
			// The converter is built here and reads the group's first property, so _selectedGroup
			// must be set before this line.
			BindingHelper.BindEditor(this, _valuePropertyName, C1ComboBox.SelectedItemProperty, group, new ColorPaletteConverter(this));
			// A fresh handler is added on every attach; only Detach removes it, so attaching twice
			// without a detach raises ValueChanged twice per edit.
			SelectedItemChanged += new EventHandler<PropertyChangedEventArgs<object>>(OnSelectionChanged);
		}


		/// <summary>
		///     Detaches the editor value of handler.
		/// </summary>
		/// <param name="property">The property attribute.</param>		
		public void Detach(PropertyAttribute property)
		{
			SelectedItemChanged -= new EventHandler<PropertyChangedEventArgs<object>>(OnSelectionChanged);
		}

		private void LoadValues()
		{
			DisplayMemberPath = "ThemeName";
			// Clearing first keeps a repeated attach from listing every theme twice.
			Items.Clear();

			// One palette is listed for each Office2007ColorTheme value, in enum order.
			foreach (var item in typeof(Office2007ColorTheme).GetEnumValues<Office2007ColorTheme>())
			{
				var paletteId = ColorPalette.GetColorPalette(item);
				Items.Add(paletteId);
			}
		}

		void OnSelectionChanged(object sender, EventArgs e)
		{
			OnValueChanged();
		}

		protected void OnValueChanged()
		{
			if (ValueChanged != null)
			{
				// The event names the group's member, not the editor's own SelectedItem property.
				ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
			}
		}

		#endregion Support ITypeMutipleEditorControl 

		/// <summary>
		///      Find a color palette id object with the specified name.
		/// </summary>
		/// <param name="paletteName">The palette name.</param>
		/// <returns>The ColorPalette object with the specified name or null if none is found.</returns>
		internal ColorPalette FindPalette(string paletteName)
		{
			if (string.IsNullOrEmpty(paletteName))
				return null;
 
			// Palette names are compared case-sensitively, and the first match wins if two
			// palettes share a name.
			return (ColorPalette)Items.Cast<object>().FirstOrDefault(p => ((ColorPalette)p).ThemeName.Equals(paletteName));
		}

		#region implementation of ITypedEditorControl
		public void SetDefaultValue()
		{
			// An index of -1 clears the selection, which is how mixed values across several
			// selected objects show as empty.
			this.SelectedIndex = -1;
		}
		#endregion implementation of ITypedEditorControl
	}
}
