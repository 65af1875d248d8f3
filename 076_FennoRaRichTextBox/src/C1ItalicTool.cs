using System.Linq;
using FennoRa.RichTextBox.Documents;
using System.Windows;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a control that allows you to add italics to Text.
	/// </summary>
	public class C1ItalicTool : C1ToggleButtonTool<FontStyle?>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1ItalicTool"/> class.
		/// </summary>
		public C1ItalicTool()
			: base()
		{
			DefaultStyleKey = typeof(C1ItalicTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Font_Italic);
		}

		/// <summary>
		/// When overridden sets the attribute value to the specified text.
		/// </summary>
		/// <param name="range">The range to set attribute to.</param>
		/// <param name="value">The value of attribute.</param>
		protected override void SetValue(C1TextRange range, FontStyle? value)
		{
			// Toggling off writes Normal rather than clearing the style.
			range.FontStyle = value;
		}

		/// <summary>
		/// When overridden gets the value of attribute associated with specified text.
		/// </summary>
		/// <param name="range">The range which to take attribute from.</param>
		/// <returns>Value of attribute.</returns>
		protected override FontStyle? GetValue(C1TextRange range)
		{
			return range.FontStyle;
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying checked state of this control.
		/// </summary>
		protected override FontStyle? CheckedValue
		{
			// The button reads as checked only when the range's style equals Italic.
			get { return FontStyles.Italic; }
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying unchecked state of this control.
		/// </summary>
		protected override FontStyle? UnCheckedValue
		{
			get { return FontStyles.Normal; }
		}
	}
}
