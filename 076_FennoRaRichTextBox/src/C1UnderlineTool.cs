using System;
using System.Collections.Generic;
using System.Linq;
using FennoRa.RichTextBox.Documents;
using System.Windows;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a control that allows you to add an attribute to the underline Text.
	/// </summary>
	public class C1UnderlineTool : C1ToggleButtonTool<C1TextDecorationCollection>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1UnderlineTool"/> class.
		/// </summary>
		public C1UnderlineTool()
			: base()
		{
			DefaultStyleKey = typeof(C1UnderlineTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Font_Underline);
		}

		/// <summary>
		/// When overridden sets the attribute value to the specified text.
		/// </summary>
		/// <param name="range">The range to set attribute to.</param>
		/// <param name="value">The value of attribute.</param>
		protected override void SetValue(C1TextRange range, C1TextDecorationCollection value)
		{
			// Changes each run's decorations one by one, so other decorations such as
			// strikethrough stay in place.
			C1TextDecorationCollection decorations;
			foreach (C1Run run in range.Runs)
			{
				decorations = new C1TextDecorationCollection();
				if (value == null)
				{
					if (run.TextDecorations != null)
						foreach (var dc in run.TextDecorations)
							decorations.Add(dc);
					// A null value means unchecked: the run keeps everything except the underline.
					decorations.Remove(C1TextDecorations.Underline[0]);
					// Deny to set empty collection as it is interpreted as "non-set" rather than as "None"
					if (decorations.Count == 0)
						decorations = null;
				}
				else
					if (run.TextDecorations == null)
					{
						// The first element of the checked value is the underline decoration added
						// to the run.
						decorations.Add(value[0]);
					}
					else
						if (run.TextDecorations.Contains(value[0]))
						{
							// A run that is already underlined keeps its collection as is.
							continue;
						}
						else
						{
							foreach (var dc in run.TextDecorations)
								decorations.Add(dc);
							decorations.Add(value[0]);
						}
				//workaround
				run.TextDecorations = null;
				// The setting to null comes first so the new collection is applied even when it is
				// equal to the old one.
				run.TextDecorations = decorations;
			}
		}

		/// <summary>
		/// When overridden gets the value of attribute associated with specified text.
		/// </summary>
		/// <param name="range">The range which to take attribute from.</param>
		/// <returns>Value of attribute.</returns>
		protected override C1TextDecorationCollection GetValue(C1TextRange range)
		{
			return range.TextDecorations;
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying checked state of this control.
		/// </summary>
		protected override C1TextDecorationCollection CheckedValue
		{
			get { return C1TextDecorations.Underline; }
		}

		/// <summary>
		/// When overridden in a derived class, gets value signifying unchecked state of this control.
		/// </summary>
		protected override C1TextDecorationCollection UnCheckedValue
		{
			get { return null; }
		}

		public override void Update()
		{
			if (RichTextBox != null)
			{
				// Checked only when every run is underlined, and an empty selection counts as
				// checked.
				IsChecked = RichTextBox.Selection.Runs.All(
					r => (r.TextDecorations != null) && (r.TextDecorations.Contains(CheckedValue[0])) );
			}
		}

	}
}
