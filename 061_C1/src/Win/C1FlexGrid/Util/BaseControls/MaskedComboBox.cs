using System;
using System.Windows.Forms;


namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	/// <summary>
	/// Provides all the required code for a masked ComboBox.
	/// </summary>
	public abstract class MaskedComboBox : System.Windows.Forms.ComboBox
	{
		/// <summary>
		/// Gets or sets the edit mask, describing which chars are acceptable in each
		/// position of the textbox's value.
		/// </summary>
		public string Mask
		{
			// The mask is discarded, so typed characters are not restricted by it.
			set {;}
		}
		
		/// <summary>
		/// Gets the content that would be parsed out of the text box with applied mask.
		/// </summary>
		public string Content
		{
			// Returns null even when text has been typed, so callers must handle null.
			get {return null;}
		}

		/// <summary>
		/// Gets or sets the char which is displayed for chars needed (but not supplied).
		/// </summary>
		public char PlaceHolder
		{
			// The placeholder char is not kept, so the display never shows it.
			set {;}
		}

		/// <summary>
		/// Called when a key is pressed.
		/// </summary>
		/// <param name="e">A KeyPressEventArgs that contains the event data. </param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
		}

		/// <summary>
		/// Called when a key goes down.
		/// </summary>
		/// <param name="e">The event args.</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
		}

		/// <summary>
		/// Called when the TextChanged event occurs.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data. </param>
		protected override void OnTextChanged(EventArgs e)
		{
		}

	}
}
