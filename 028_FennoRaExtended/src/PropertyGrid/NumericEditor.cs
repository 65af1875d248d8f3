using System;
using System.ComponentModel;

namespace FennoRa.Extended.PropertyGrid
{
	/// <summary>
	///     This is the specified editor control for editing the specified properties.
	/// </summary>
	public class NumericEditor : C1NumericBox, ITypeMutipleEditorControl
	{
		#region Fields
		PropertyGroup _selectedGroup;
		string _valuePropertyName = "Value";
		#endregion Fields

		#region Events
		/// <summary>
		///     Occurs when the value is changed.
		/// </summary>
		public event PropertyChangedEventHandler ValueChanged;
		#endregion Events

		#region Support ITypeMutipleEditorControl 

		public ITypeEditorControl Create()
		{
			return new NumericEditor();
		}

		/// <summary>
		///     Return a value that indicates whether this class will be able to handle the type specified. 
		/// </summary>
		/// <param name="Property">The Property information for which to determine support </param>
		/// <returns>true when the editor supports the specified PropertyAttribute</returns>
		public bool Supports(PropertyAttribute Property)
		{
			// Nullable numeric types are supported too; the check is made on the underlying type.
			return Property.PropertyInfo.PropertyType.GetNonNullableType().IsNumeric();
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
		///     Attach the editor to a <see cref="PropertyGroup"/>.
		/// </summary>
		/// <param name="group">The property group.</param>
		public void Attach(PropertyGroup group)
		{
			_selectedGroup = group;
			// Limits and format are set before binding, so the first bound value is already
			// clamped and shown in the right format.
			SetFormat();
			BindingHelper.BindEditor(this, _valuePropertyName, C1NumericBox.ValueProperty, this._selectedGroup, new NumericValueConverter());
			// Hooks the base control's event; this class's own ValueChanged hides that one.
			base.ValueChanged += new EventHandler<PropertyChangedEventArgs<double>>(NumericEditor_ValueChanged);
		}


		/// <summary>
		///     Detaches the editor value of handler.
		/// </summary>
		/// <param name="property">The property attribute.</param>		
		public void Detach(PropertyAttribute property)
		{ 
			base.ValueChanged -= new EventHandler<PropertyChangedEventArgs<double>>(NumericEditor_ValueChanged);
		}

		void NumericEditor_ValueChanged(object sender, EventArgs e)
		{
			OnValueChanged();
		}


		void SetFormat()
		{
			if (!double.IsNaN(_selectedGroup.MinimumValue))
			{
				// A NaN limit on the group means no limit, and the control keeps its own.
				this.Minimum = this._selectedGroup.MinimumValue;
			}

			if (_selectedGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType().IsNumericIntegralUnsigned())
			{
				// Unsigned integer types override any group minimum with 0, even a positive one.
				this.Minimum = 0;
			}

			if (!double.IsNaN(_selectedGroup.MaximumValue))
			{
				this.Maximum = this._selectedGroup.MaximumValue;
			}

			var enableFormat = false;


			//If the user set format, it would be used in property grid.
			if (!string.IsNullOrEmpty(this._selectedGroup.Format))
			{
				try
				{
					// A format the control rejects throws and is ignored, and the default for the
					// type is used instead.
					this.Format = this._selectedGroup.Format;
					enableFormat = true;
				}
				catch { /*invalid input format*/ }
			}


			if (!enableFormat)
			{
				if (_selectedGroup.Properties[0].PropertyInfo.PropertyType.GetNonNullableType().IsNumericNonIntegral())
				{
					// Non-integral types show two decimals, for example 3.14159 as "3.14";
					// integral types show none.
					this.Format = "F2";
				}
				else
				{
					this.Format = "F0";
				}
			}

		}


		/// <summary>
		///     Raise the property changed event.
		/// </summary>
		protected void OnValueChanged()
		{
			if (ValueChanged != null)
			{
				ValueChanged(this, new PropertyChangedEventArgs(_selectedGroup.MemberName));
			}
		} 
		#endregion Support ITypeMutipleEditorControl

		#region implementation of ITypedEditorControl
		public void SetDefaultValue()
		{
			// The default shows 0, not an empty box.
			this.Value = 0;
		}
		#endregion implementation of ITypedEditorControl
	}
}
