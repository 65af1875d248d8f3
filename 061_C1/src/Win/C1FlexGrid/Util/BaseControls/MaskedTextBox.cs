using System;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid.Util.BaseControls
{
	/// <summary>
	/// Provides all the required code for a masked TextBox.
	/// </summary>
	public abstract class MaskedTextBox : TextBox
	{
		/// <summary>
		/// Gets or sets the edit mask, describing which chars are acceptable in each
		/// position of the textbox's value.
		/// </summary>
		public string Mask
		{
			// Write-only; the mask is not stored, so it does not restrict what the user types.
			set {;}
		}
		
		/// <summary>
		/// Gets the content that would be parsed out of the text box with applied mask.
		/// </summary>
		public string Content
		{
			// Always null, never an empty string, so callers comparing with "" must check for null
			// first.
			get {return null;}
		}

		/// <summary>
		/// Gets or sets the char which is displayed for chars needed (but not supplied).
		/// </summary>
		public char PlaceHolder
		{
			// A char cannot be null, and the value is discarded anyway.
			set {;}
		}

		/// <summary>
		/// Called when a key is pressed.
		/// </summary>
		/// <param name="e">A KeyPressEventArgs that contains the event data. </param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
		}

		/// <summary>
		/// Called when the TextChanged event occurs.
		/// </summary>
		/// <param name="e">An EventArgs that contains the event data. </param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
		}
	}
}
