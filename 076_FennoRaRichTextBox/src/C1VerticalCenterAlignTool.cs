/*
 * A toggle tool for the vertical alignment of the selection: checking sets Center, unchecking sets
 * Top, and the checked state is read from range.VerticalAlignment.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	public class C1VerticalCenterAlignTool : C1ToggleButtonTool<C1VerticalAlignment?>
	{
		public C1VerticalCenterAlignTool()
		{
			this.DefaultStyleKey = typeof(C1VerticalCenterAlignTool);

			ToolTipService.SetToolTip(this, FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_VerticalCenterAlign);
		}

		/// <summary>
		/// After the base refresh, the tool is enabled only when some edit range contains cells and
		/// the box is enabled and not read-only; with no box attached it stays disabled.
		/// </summary>
		public override void Update()
		{
			base.Update();

			this.IsEnabled = this.RichTextBox != null &&
				this.RichTextBox.EditRanges.Any(r => r.Cells.Any()) &&
				this.RichTextBox.IsEnabled && !this.RichTextBox.IsReadOnly;
		}

		#region C1ToggleButtonTool<C1VerticalAlignment?> Members

		protected override void SetValue(C1TextRange range, C1VerticalAlignment? value)
		{
			range.VerticalAlignment = value;
		}

		protected override C1VerticalAlignment? GetValue(C1TextRange range)
		{
			return range.VerticalAlignment;
		}

		protected override C1VerticalAlignment? CheckedValue { get { return C1VerticalAlignment.Center; } }

		protected override C1VerticalAlignment? UnCheckedValue { get { return C1VerticalAlignment.Top; } }

		#endregion

	}
}
