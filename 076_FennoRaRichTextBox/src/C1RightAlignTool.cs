using System.Linq;
using FennoRa.RichTextBox.Documents;
using System.Windows;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a control that allows you to align text to the right.
	/// </summary>
	public class C1RightAlignTool : C1ToggleButtonTool<C1TextAlignment?>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1RightAlignTool"/> class.
		/// </summary>
		public C1RightAlignTool()
			: base()
		{
			DefaultStyleKey = typeof(C1RightAlignTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_AlignTextRight);
		}

		/// <summary>
		/// When overridden sets the attribute value to the specified text.
		/// </summary>
		/// <param name="range">The range to set attribute to.</param>
		/// <param name="value">The value of attribute.</param>
		protected override void SetValue(C1TextRange range, C1TextAlignment? value)
		{
			range.TextAlignment = value;
		}

		/// <summary>
		/// When overridden gets the value of attribute associated with specified text.
		/// </summary>
		/// <param name="range">The range which to take attribute from.</param>
		/// <returns>Value of attribute.</returns>
		protected override C1TextAlignment? GetValue(C1TextRange range)
		{
			return range.TextAlignment;
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying checked state of this control.
		/// </summary>
		protected override C1TextAlignment? CheckedValue
		{
			// Checked when the range alignment is Right.
			get { return C1TextAlignment.Right; }
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying unchecked state of this control.
		/// </summary>
		protected override C1TextAlignment? UnCheckedValue
		{
			// Unchecking a right-aligned range sets it to Left.
			get { return C1TextAlignment.Left; }
		}
	}
}
