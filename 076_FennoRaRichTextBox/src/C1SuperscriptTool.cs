using System.Linq;
using FennoRa.RichTextBox.Documents;
using System.Windows;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a control that allows you to add superscript text.
	/// </summary>
	public class C1SuperscriptTool : C1ToggleButtonTool<C1VerticalAlignment?>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1SuperscriptTool"/> class.
		/// </summary>
		public C1SuperscriptTool()
			: base()
		{
			DefaultStyleKey = typeof(C1SuperscriptTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Font_Superscript);
		}

		/// <summary>
		/// When overridden sets the attribute value to the specified text.
		/// </summary>
		/// <param name="range">The range to set attribute to.</param>
		/// <param name="value">The value of attribute.</param>
		protected override void SetValue(C1TextRange range, C1VerticalAlignment? value)
		{
			// Shares InlineAlignment with subscript, so setting superscript replaces subscript.
			range.InlineAlignment = value;
		}

		/// <summary>
		/// When overridden gets the value of attribute associated with specified text.
		/// </summary>
		/// <param name="range">The range which to take attribute from.</param>
		/// <returns>Value of attribute.</returns>
		protected override C1VerticalAlignment? GetValue(C1TextRange range)
		{
			return range.InlineAlignment;
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying checked state of this control.
		/// </summary>
		protected override C1VerticalAlignment? CheckedValue
		{
			// Checked only when the range alignment is Superscript.
			get { return C1VerticalAlignment.Superscript; }
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying unchecked state of this control.
		/// </summary>
		protected override C1VerticalAlignment? UnCheckedValue
		{
			// Unchecking returns the text to Baseline.
			get { return C1VerticalAlignment.Baseline; }
		}
	}
}
