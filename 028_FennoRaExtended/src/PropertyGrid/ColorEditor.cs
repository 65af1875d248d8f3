using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace FennoRa.Extended.PropertyGrid
{
	public class ColorEditor : C1ColorPicker,ITypeMutipleEditorControl
	{
		private string _valuePropertyName = "SelectedColor";
		private PropertyGroup _selectedGroup;
		public event PropertyChangedEventHandler ValueChanged;

		/// <summary>
		/// Create a new instance of the editor
		/// </summary>
		/// <returns>ITypeEditorControl</returns>
		public virtual ITypeEditorControl Create()
		{
			return new ColorEditor();
		}

		/// <summary>
		/// Whether the editor supports the specified property
		/// </summary>
		/// <returns>boolean</returns>
		public virtual bool Supports(PropertyAttribute Property)
		{
			var type = Property.PropertyInfo.PropertyType.GetNonNullableType();
			return type == typeof(Color);
		}

		/// <summary>
		/// Attach to a property and view it
		/// </summary>
		public virtual void Attach(PropertyAttribute property)
		{
			// Wraps a single property into a group, so both Attach overloads end up in the same
			// path.
			_selectedGroup = PropertyGroupHelper.InitGroupbyPropertyAttribute(_selectedGroup, property);
			Attach(_selectedGroup);
		}

		public virtual void Attach(PropertyGroup group)
		{
			_selectedGroup = group;
			// Has to run before the binding, so the editor picks up values already written from
			// the default.
			SetDefaultValue();
			BindingHelper.BindEditor(this, _valuePropertyName, SelectedColorProperty, group, null);
			// Each Attach adds one more handler, and Detach removes one of them.
			this.SelectedColorChanged += new EventHandler<PropertyChangedEventArgs<Color>>(ColorEditor_SelectedColorChanged);
		}

		public virtual void Detach(PropertyAttribute property)
		{
			this.SelectedColorChanged -= new EventHandler<PropertyChangedEventArgs<Color>>(ColorEditor_SelectedColorChanged);
		}
		void ColorEditor_SelectedColorChanged(object sender, PropertyChangedEventArgs<Color> e)
		{
			this.OnValueChanged();
		}
		void ITypeMutipleEditorControl.SetDefaultValue()
		{
			this.SelectedColor = Colors.Transparent;
		}
		private void SetDefaultValue()
		{
			// Writes the group's default colour into every writable member property that holds no
			// value yet. Members that throw on write are skipped, so one bad target does not stop
			// the rest.
			if (_selectedGroup.Properties.Count > 0 && _selectedGroup.DefaultValue != null)
			{
				var color = WebColor.ToColor(_selectedGroup.DefaultValue.ToString());
				for (int i = 0; i < _selectedGroup.Properties.Count; i++)
				{
					var info = _selectedGroup.Properties[i].PropertyInfo;
					try
					{
						if (info.CanWrite && (!info.CanRead || info.GetValue(_selectedGroup.Properties[i].SelectedObject, null) == null))
						{
							info.SetValue(_selectedGroup.Properties[i].SelectedObject, color, null);
						}
					}
					catch
					{
						continue;
					}
				}
				this.OnValueChanged();
			}
		}
		protected void OnValueChanged()
		{
			if (this.ValueChanged != null)
			{
				// The event names the group's member, not SelectedColor, so listeners can tell
				// which property changed.
				this.ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
			}
		}
	}
}
