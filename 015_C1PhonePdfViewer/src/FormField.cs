using System.Collections.Generic;
using System.Windows.Controls;

namespace C1.Phone.PdfViewer
{
	/// <summary>
	/// Represents a form field and provides access to all properties.
	/// </summary>
	public class FormField
	{
		internal TextBox innerTextBox;

		/// <summary>
		/// Gets the field name.
		/// </summary>
		public string FieldName
		{
			// The field name is decoded from the "/T" entry of the annotation dictionary stored in
			// the text box Tag.
			get { return PdfEncoding.GetString(annot["/T"] as byte[]); }
		}

		/// <summary>
		/// Gets the field value.
		/// </summary>
		public string Value
		{
			// The value is whatever is currently typed in the text box, not the value stored in
			// the document.
			get { return innerTextBox.Text; }
		}

		internal Dictionary<string, object> annot
		{
			// Yields null when the Tag holds anything other than a string-keyed dictionary.
			get { return innerTextBox.Tag as Dictionary<string, object>; }
		}
	}
}
