using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;
using System.Windows.Media;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a dropdown control that displays a color picker and allows
	/// you to add the selection of various highlighter pen colors to Text.
	/// </summary>
	public class C1TextHighlightTool : C1ColorTool
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1TextHighlightTool"/> class.
		/// </summary>
		public C1TextHighlightTool()
			: base()
		{
			DefaultStyleKey = typeof(C1TextHighlightTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Font_TextHighlightColor);
		}

		/// <summary>
		/// When overridden sets the attribute value to the specified text.
		/// </summary>
		/// <param name="range">The range to set attribute to.</param>
		/// <param name="brush">The value of attribute.</param>
		protected override void SetValue(C1TextRange range, Brush brush)
		{
			// Sets the inline background of the selected text, not the paragraph background.
			range.InlineBackground = brush;
		}
	}
}
