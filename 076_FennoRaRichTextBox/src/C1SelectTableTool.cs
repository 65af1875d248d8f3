/*
 * A drop-down toolbar tool whose menu moves the rich text box's selection to the current cell,
 * column, row or whole table. Each menu item holds a function that maps a range to a new one; a
 * click replaces Selection with its result and returns focus to the box. Update enables the tool
 * only where the selection allows deleting cells and the box is enabled and not read-only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FennoRa;
using FennoRa.RichTextBox.Documents;
using System.Windows.Media.Animation;
using FennoRa.Toolbar;

namespace FennoRa.RichTextBox
{
	public class C1SelectTableTool : C1ToolbarDropDown, IUpdateableTool
	{
		public C1SelectTableTool()
		{
			this.DefaultStyleKey = typeof(C1SelectTableTool);

			C1RichTextTool.Initialize(this, RichTextBoxProperty);

			ToolTipService.SetToolTip(this, FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_SelectTable);

			var list = new C1MenuList();
			list.Items.Add(this.MenuItem(FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_SelectTable_SelectCell,
				r => r.CellRange()));
			list.Items.Add(this.MenuItem(FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_SelectTable_SelectColumn,
				r => r.ColumnRange()));
			list.Items.Add(this.MenuItem(FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_SelectTable_SelectRow,
				r => r.RowRange()));
			list.Items.Add(this.MenuItem(FennoRa.RichTextBox.Resources.FennoRa_RichTextBox_Toolbar.Tools_SelectTable_SelectTable,
				r => r.TableRange()));

			this.Content = list;
		}

		/// <summary>
		/// The handler reads RichTextBox at click time, so items built in the constructor work with
		/// whatever box is attached later; with none attached, a click does nothing.
		/// </summary>
		private C1MenuItem MenuItem(string header, Func<C1TextRange, C1TextRange> action)
		{
			var item = new C1MenuItem
			{
				Header = header,
			};
			item.Click += (s, e) =>
				{
					if (this.RichTextBox != null)
					{
						this.RichTextBox.Selection = action(this.RichTextBox.Selection);
						this.RichTextBox.Focus();
					}
				};
			return item;
		}


		#region C1RichTextTool

		public C1RichTextBox RichTextBox
		{
			get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
			set { SetValue(RichTextBoxProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="RichTextBox"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RichTextBoxProperty =
			C1RichTextTool.RegisterProperty(typeof(C1SelectTableTool));

		/// <summary>
		/// Unlike the click handler, this dereferences RichTextBox without a null check, so a box
		/// must be attached.
		/// </summary>
		public void Update()
		{
			this.IsEnabled =
				this.RichTextBox.Selection.CanDeleteCells() && this.RichTextBox.IsEnabled && !this.RichTextBox.IsReadOnly;
		}

		#endregion
	}
}
