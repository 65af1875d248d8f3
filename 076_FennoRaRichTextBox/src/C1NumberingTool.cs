using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a tool that allows a numbered list.
	/// </summary>
	public class C1NumberingTool : C1ListTool
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1NumberingTool"/> class.
		/// </summary>
		public C1NumberingTool()
		{
			DefaultStyleKey = typeof(C1NumberingTool);
			// Same list behavior as the base, with decimal markers.
			MarkerStyle = TextMarkerStyle.Decimal;
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Paragraph_Numbering);
		}
	}
}
