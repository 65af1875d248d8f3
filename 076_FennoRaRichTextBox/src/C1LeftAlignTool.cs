using System.Linq;
using FennoRa.RichTextBox.Documents;
using System.Windows;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a control that allows you to align text to the left.
	/// </summary>
	public class C1LeftAlignTool : C1ToggleButtonTool<C1TextAlignment?>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1LeftAlignTool"/> class.
		/// </summary>
		public C1LeftAlignTool()
			: base()
		{
			DefaultStyleKey = typeof(C1LeftAlignTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_AlignTextLeft);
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
			// Checked when the range alignment is Left.
			get { return C1TextAlignment.Left; }
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying unchecked state of this control.
		/// </summary>
		protected override C1TextAlignment? UnCheckedValue
		{
			// Unchecking a left-aligned range clears the alignment, reverting it to the default.
			get { return null; }
		}
	}
}
