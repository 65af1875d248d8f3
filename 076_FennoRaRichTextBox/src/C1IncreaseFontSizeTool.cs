using System.Collections.Generic;
using System.Linq;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using System.Windows.Controls;
using System;

namespace FennoRa.RichTextBox
{
	/// <summary>
	/// Represents a tool that allows you to increase font size.
	/// </summary>
	public class C1IncreaseFontSizeTool : C1ButtonTool
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1IncreaseFontSizeTool"/> class.
		/// </summary>
		public C1IncreaseFontSizeTool()
		{
			DefaultStyleKey = typeof(C1IncreaseFontSizeTool);
			ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Font_GrowFont);
		}

		/// <summary>
		/// When overridden in a derived class, performs an operation with a notion of current selection.
		/// </summary>
		/// <param name="range">Current selection.</param>
		protected override void Do(C1TextRange range)
		{
			// Trims the range's runs before they are counted and changed, and an empty selection
			// leaves the document untouched.
			range.TrimRuns();
			if (!range.Runs.Any())
				return;

			var listItemsToUpdate = new List<C1ListItem>();
			foreach (C1Run run in range.Runs)
			{
				// Each run grows by 2 pixels, not by a step from the size list.
				run.FontSize += 2;

				var item = run.GetParents().Where(e => e is C1ListItem).FirstOrDefault() as C1ListItem;
				// A list item is bumped only once, and only when the selection reaches the end of
				// its content or leaves no runs after itself in it, so item markers follow the
				// text of items selected to the end.
				if (item != null && !listItemsToUpdate.Contains(item) && 
					(range.Contains(item.ContentEnd) || !new C1TextRange(range.End, item.ContentEnd).Runs.Any()))
				{
					listItemsToUpdate.Add(item);
				}
			}

			if (listItemsToUpdate.Count == 0)
				return;

			foreach (var item in listItemsToUpdate)
			{
				if (item.Children.Count > 0)
				{
					foreach (C1TextElement child in item.Children)
					{
						// Writes each child's current size back as its own value before the item's
						// size changes, so the +2 on the item does not flow down and add a second
						// time to its children.
						child.FontSize = child.FontSize;
					}
				}

				item.FontSize += 2;
			}

			// Renumbers and redraws the list so its markers pick up the new sizes.
			range.RefreshList();
		}
	}
}
