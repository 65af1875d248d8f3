/*
 * Shows a collection value as a single line of text in a drop-down-only editor control. The
 * drop-down style is kept at DropDownList, and the text is built from the collection's items.
 */
namespace C1.Util.Design
{
	/// <summary>
	/// A picker displaying a collection editor.
	/// </summary>
	[SmartAssembly.Attributes.g]
	internal class CollectionEditorControl : ExternalEditorWrapper
	{
		#region Fields/constructors

		public CollectionEditorControl()
			: base()
		{
		}

		#endregion

		#region Properties

		[System.ComponentModel.Browsable(false)]
		public new System.Windows.Forms.ComboBoxStyle DropDownStyle
		{
			get
			{
				return System.Windows.Forms.ComboBoxStyle.DropDownList;
			}
			set
			{
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Joins the items with ", " and trims the trailing separator, so items A and B give "A,
		/// B". A value that is null or not an ICollection gives an empty string.
		/// </summary>
		protected override string GetValueAsString()
		{
			var collection = Value as System.Collections.ICollection;
			if (collection == null)
			{
				return string.Empty;
			}

			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			foreach (object item in collection)
			{
				builder.AppendFormat("{0}, ", item);
			}
			// An empty collection leaves the builder at length zero, so nothing is trimmed and the
			// result is "".
			if (builder.Length > 2)
			{
				builder.Remove(builder.Length - 2, 2);
			}

			return builder.ToString();
		}

		#endregion
	}
}
