/*
 * A toggle tool that shows or hides gridlines by adding or removing one painter instance in the
 * box's Painters. The checked state is read back from whether that instance is present, so the
 * selection plays no part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
	public class C1ShowGridlinesTool : C1ToggleButtonTool<bool>
	{
		public C1ShowGridlinesTool()
		{
			this.DefaultStyleKey = typeof(C1ShowGridlinesTool);

			ToolTipService.SetToolTip(this, FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_ShowGridlines);
		}

		private C1GridlinesPainter _painter = new C1GridlinesPainter();

		#region C1ToggleButtonTool<bool> Members

		protected override bool CheckedValue { get { return true; } }

		protected override bool UnCheckedValue { get { return false; } }

		/// <summary>
		/// The Contains check keeps the painter from being added twice. The range argument is
		/// ignored because the painter list belongs to the box, not to the selection.
		/// </summary>
		protected override void SetValue(C1TextRange range, bool value)
		{
			if (value && !this.RichTextBox.Painters.Contains(_painter))
				this.RichTextBox.Painters.Add(_painter);
			else if (!value)
				this.RichTextBox.Painters.Remove(_painter);
		}

		protected override bool GetValue(C1TextRange range)
		{
			return this.RichTextBox.Painters.Contains(_painter);
		}

		#endregion

	}
}
