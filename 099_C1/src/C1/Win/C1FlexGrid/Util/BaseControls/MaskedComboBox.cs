namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	using System;
	using System.Windows.Forms;

	// a MaskedEdit that behaves like a comboControl
	// closesly emulates the Text* properties of MaskedEdit for ComboControl
	public abstract class MaskedComboBox : ComboBox
	{
		// construction
		public MaskedComboBox()
		{
			// The mask needs this control, so it is created before any Mask, PlaceHolder or Text
			// access.
			_mask = new InputMask(this);
		}

		// some public properties
		public string Mask
		{
			get {return _mask.Mask;}
			set
			{
				_mask.Mask = value;
				// Raising TextChanged lets the display pick up the new mask at once.
				OnTextChanged(null);
			}
		}
		public string Content
		{
			get {return _mask.GetContent();}
		}

		// get content if valid, current value if not
		public string GetValidContent()
		{
			// GetValidContent returns null when the masked input is not valid; in that case the
			// raw Text is returned instead.
			string content = _mask.GetValidContent();
			if (content != null)
				return content;
			return Text;
		}

		// return whether the content is valid
		public bool IsValid()
		{
			return (_mask.GetValidContent() != null);
		}

		// character that masks missing input
		public Char PlaceHolder
		{
			get {return _mask.PlaceHolder;}
			set
			{
				_mask.PlaceHolder = value;
				OnTextChanged(null);
			}
		}

		// return text position for a given index in Text property
		public int EditPosition(int index)
		{
			return _mask.EditPosition(index);
		}

		// emulating COMBO behavior
		// must be derived in combobox classes since containers like
		// C1FlexGrid can't tell the difference between combo and list
		// IsCombo emulates that behavior without
		// forcing users to derive from this class.
		protected virtual bool IsCombo()
		{
			// An editable combo (DropDown) goes through the mask handlers; a fixed list
			// (DropDownList) takes no typed text, so its keys go straight to the base ComboBox.
			return DropDownStyle != ComboBoxStyle.DropDownList;
		}

		// overrides to use masked edit implementation
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Base handling runs only when the mask reports the key as handled, or when IsCombo is
			// false.
			bool handled = (!IsCombo() || _mask.OnKeyPress(e));
			if (handled)
				base.OnKeyPress(e);
		}
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}
		protected override void OnTextChanged(EventArgs e)
		{
			bool handled = (!IsCombo() || _mask.OnTextChanged(e));
			if (handled)
				base.OnTextChanged(e);
		}
		protected bool IsUpdating()
		{
			return _mask.IsUpdating();
		}
		
		InputMask				_mask;			// mask support tool
	}
}
