/*
 * Provides the design-time action popup for the left or right pane of a status bar, with the side
 * fixed by the flag passed to the constructor. The popup shows only when the item drop-indicator
 * glyph is visible for that same side, the cursor is over it, and the status bar is among the
 * selected components. Attach resolves the LeftPaneItems or RightPaneItems property descriptor
 * once. Every add entry then creates an item, initializes it and appends it to the matching pane
 * collection inside a transaction, which a refused change notification cancels. The control host
 * entry lets the user choose a type in a dialog and builds the item from that type's constructor.
 */
#region Using

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using C1.Framework;
using C1.Util.Design.Floaties;
using C1.Util.Localization;
#endregion

namespace C1.Win.C1Ribbon.Design
{
	internal class StatusBarPaneActionList : RibbonActionsFloatie
	{
		internal StatusBarPaneActionList(C1StatusBar ribbonStatusBar, bool isRight)
		{
			this.m_component = ribbonStatusBar;
			this.m_isRight = isRight;
		}
		
		/// <summary>
		/// The element that is returned follows m_isRight, so the same class serves both panes.
		/// </summary>
		internal override ViewElement TargetElement
		{
			get
			{
				StatusBarPaneSet panes = this.m_component.GetPanes();
				if (this.m_isRight)
				{
					return panes.GetRightPane();
				}
				else
				{
					return panes.GetLeftPane();
				}
			}
		}

		/// <summary>
		/// Copy, paste and delete are all disabled, so the popup only adds items.
		/// </summary>
		protected override bool CanCopy()
		{
			return false;
		}

		protected override bool CanPaste()
		{
			return false;
		}

		protected override bool CanDelete()
		{
			return false;
		}

		/// <summary>
		/// The selection is scanned only after the glyph checks pass, and the scan stops at the
		/// first reference match. The method returns false if any glyph check fails, if the status
		/// bar is disposed, or if the status bar is not selected.
		/// </summary>
		internal override bool CanShow()
		{
			bool isSelected = false;
			DropIndicatorGlyph glyph = designer.GetItemGlyph();
			if (glyph != null && !this.m_component.IsDisposed && glyph.IsVisible() && glyph.IsRightPane() == this.m_isRight && designer.IsCursorOverGlyph(glyph))
			{
				foreach (IComponent component in designer.GetSelectionService().GetSelectedComponents())
				{
					if (ReferenceEquals(component, this.m_component))
					{
						isSelected = true;
						break;
					}
				}
			}
			return isSelected;
		}

		internal override Point GetPopupLocation()
		{
			// The popup opens at the bottom-left corner of the pane glyph, converted to screen
			// coordinates.
			Rectangle screenBounds = designer.GetStatusBarGlyphBounds(this.m_isRight, false);
			return ((Control)designer.GetRootControl()).PointToScreen(new Point(screenBounds.X, screenBounds.Y + screenBounds.Height));
		}

		/// <summary>
		/// Every entry goes into the drop-down menu in the order shown. The last entry opens a type
		/// dialog instead of creating a fixed item type.
		/// </summary>
		internal override void CreatePopup()
		{
			this.popup = new PopupFloatie(this);
			this.popup.HelpVisibleChanged += OnHelpVisibleChanged;
			this.CreateDropDownButton();
			ToolStripMenuItem addButtonBtn = new ToolStripMenuItem();
			addButtonBtn.Image = RibbonCursors.AddButton;
			addButtonBtn.Click += new EventHandler(OnClickButton);
			addButtonBtn.Text = LocalizedStrings.GetString("Add Button");
			this.dropDownButton.DropDown.Items.Add(addButtonBtn);

			ToolStripMenuItem colorPickerBtn = new ToolStripMenuItem();
			colorPickerBtn.Image = RibbonCursors.AddColorPick;
			colorPickerBtn.Click += OnClickColor;
			colorPickerBtn.Text = LocalizedStrings.GetString("Add ColorPicker");
			this.dropDownButton.DropDown.Items.Add(colorPickerBtn);

			ToolStripMenuItem comboBoxBtn = new ToolStripMenuItem();
			comboBoxBtn.Image = RibbonCursors.AddComboBox;
			comboBoxBtn.Click += OnClickComboBox;
			comboBoxBtn.Text = LocalizedStrings.GetString("Add ComboBox");
			this.dropDownButton.DropDown.Items.Add(comboBoxBtn);
			
			ToolStripMenuItem dateBoxBtn = new ToolStripMenuItem();
			dateBoxBtn.Image = RibbonCursors.AddDatePicker;
			dateBoxBtn.Click += OnClickDateBox;
			dateBoxBtn.Text = LocalizedStrings.GetString("Add DatePicker");
			this.dropDownButton.DropDown.Items.Add(dateBoxBtn);

			// The font combo box entry reuses the combo box image.
			ToolStripMenuItem fontBoxBtn = new ToolStripMenuItem();
			fontBoxBtn.Image = RibbonCursors.AddComboBox;
			fontBoxBtn.Click += OnClickFont;
			fontBoxBtn.Text = LocalizedStrings.GetString("Add Font ComboBox");
			this.dropDownButton.DropDown.Items.Add(fontBoxBtn);

			ToolStripMenuItem galleryBtn = new ToolStripMenuItem();
			galleryBtn.Image = RibbonCursors.AddGallery;
			galleryBtn.Click += OnClickGallery;
			galleryBtn.Text = LocalizedStrings.GetString("Add Gallery");
			this.dropDownButton.DropDown.Items.Add(galleryBtn);

			ToolStripMenuItem labelBtn = new ToolStripMenuItem();
			labelBtn.Image = RibbonCursors.AddLabel;
			labelBtn.Click += OnClickLabel;
			labelBtn.Text = LocalizedStrings.GetString("Add Label");
			this.dropDownButton.DropDown.Items.Add(labelBtn);

			ToolStripMenuItem menuBtn = new ToolStripMenuItem();
			menuBtn.Image = RibbonCursors.AddMenu;
			menuBtn.Click += OnClickMenu;
			menuBtn.Text = LocalizedStrings.GetString("Add Menu");
			this.dropDownButton.DropDown.Items.Add(menuBtn);
						
			ToolStripMenuItem numberBoxBtn = new ToolStripMenuItem();
			numberBoxBtn.Image = RibbonCursors.AddNumberBox;
			numberBoxBtn.Click += OnClickNumberBox;
			numberBoxBtn.Text = LocalizedStrings.GetString("Add NumericBox");
			this.dropDownButton.DropDown.Items.Add(numberBoxBtn);

			ToolStripMenuItem progressBarBtn = new ToolStripMenuItem();
			progressBarBtn.Image = RibbonCursors.AddProgressBar;
			progressBarBtn.Click += OnClickProgressBar;
			progressBarBtn.Text = LocalizedStrings.GetString("Add ProgressBar");
			this.dropDownButton.DropDown.Items.Add(progressBarBtn);

			ToolStripMenuItem separatorBtn = new ToolStripMenuItem();
			separatorBtn.Image = RibbonCursors.AddSeparator;
			separatorBtn.Click += OnClickSeparator;
			separatorBtn.Text = LocalizedStrings.GetString("Add Separator");
			this.dropDownButton.DropDown.Items.Add(separatorBtn);

			ToolStripMenuItem splitBtn = new ToolStripMenuItem();
			splitBtn.Image = RibbonCursors.AddSplit;
			splitBtn.Click += OnClickSplitButton;
			splitBtn.Text = LocalizedStrings.GetString("Add SplitButton");
			this.dropDownButton.DropDown.Items.Add(splitBtn);

			ToolStripMenuItem textBoxBtn = new ToolStripMenuItem();
			textBoxBtn.Image = RibbonCursors.AddTextBox;
			textBoxBtn.Click += OnClickTextBox;
			textBoxBtn.Text = LocalizedStrings.GetString("Add TextBox");
			this.dropDownButton.DropDown.Items.Add(textBoxBtn);

			ToolStripMenuItem timeBoxBtn = new ToolStripMenuItem();
			timeBoxBtn.Image = RibbonCursors.AddTimeBox;
			timeBoxBtn.Click += OnClickTimeBox;
			timeBoxBtn.Text = LocalizedStrings.GetString("Add TimePicker");
			this.dropDownButton.DropDown.Items.Add(timeBoxBtn);

			ToolStripMenuItem toggleBtn = new ToolStripMenuItem();
			toggleBtn.Image = RibbonCursors.AddToggle;
			toggleBtn.Click += OnClickToggleButton;
			toggleBtn.Text = LocalizedStrings.GetString("Add ToggleButton");
			this.dropDownButton.DropDown.Items.Add(toggleBtn);

			ToolStripMenuItem trackbarBtn = new ToolStripMenuItem();
			trackbarBtn.Image = RibbonCursors.AddTrackbar;
			trackbarBtn.Click += OnClickTrackBar;
			trackbarBtn.Text = LocalizedStrings.GetString("Add TrackBar");
			this.dropDownButton.DropDown.Items.Add(trackbarBtn);

			ToolStripMenuItem chosenBtn = new ToolStripMenuItem();
			chosenBtn.Image = RibbonCursors.PaneChosen;
			chosenBtn.Click += OnClickChosen;
			chosenBtn.Text = LocalizedStrings.GetString("Add ControlHost");
			this.dropDownButton.DropDown.Items.Add(chosenBtn);
		}

		/// <summary>
		/// The descriptor is looked up once here and reused by every add. AddQatItem depends on it,
		/// so Attach has to have run before any add entry is clicked. For m_isRight false, the name
		/// looked up is "LeftPaneItems".
		/// </summary>
		internal override void Attach(RibbonDesignContext context)
		{
			base.Attach(context);
			this.m_itemsProperty = designer.GetProperty(this.m_component, !this.m_isRight ? "LeftPaneItems" : "RightPaneItems");
		}

		/// <summary>
		/// The pane collection is chosen by the same flag as the descriptor, so the notification
		/// and the add target the same property. Init runs before the change check. If the check is
		/// refused, the item is disposed and the transaction cancelled without adding anything.
		/// </summary>
		private void AddQatItem(RibbonItem item)
		{
			DesignerTransaction transaction = designer.GetDesignerHost().CreateTransaction();
			RibbonItemCollection items = !this.m_isRight ? this.m_component.LeftPaneItems : this.m_component.RightPaneItems;
			item.Init();
			if (!designer.NotifyComponentChanging(this.m_component, this.m_itemsProperty))
			{
				item.Dispose();
				transaction.Cancel();
				return;
			}
			((RibbonItemCollectionBase)items).Add(item);
			designer.NotifyComponentChanged(this.m_component, this.m_itemsProperty);
			transaction.Commit();
			designer.ResetGroup();
		}

		private void OnClickButton(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonButton());
		}

		private void OnClickColor(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonColorPicker());
		}

		private void OnClickComboBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonComboBox());
		}

		private void OnClickDateBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonDatePicker());
		}

		private void OnClickFont(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonFontComboBox());
		}

		private void OnClickGallery(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonGallery());
		}

		private void OnClickLabel(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonLabel());
		}

		private void OnClickMenu(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonMenu());
		}

		private void OnClickNumberBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonNumericBox());
		}

		private void OnClickProgressBar(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonProgressBar());
		}
		
		private void OnClickSeparator(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonSeparator());
		}

		private void OnClickSplitButton(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonSplitButton());
		}

		private void OnClickTextBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonTextBox());
		}

		private void OnClickTimeBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonTimePicker());
		}

		private void OnClickToggleButton(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonToggleButton());
		}

		private void OnClickTrackBar(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonTrackBar());
		}

		/// <summary>
		/// The dialog's selected constructor is invoked with no arguments, and only when the dialog
		/// returns OK. The dialog is disposed before any item is added. A null result, from any
		/// other dialog outcome, adds nothing.
		/// </summary>
		private void OnClickChosen(object sender, EventArgs e)
		{
			ControlHostTypeDialog cmdForm = new ControlHostTypeDialog(designer.GetDesignerHost(), true);
			RibbonItem result = null;
			
			if (cmdForm.ShowDialog() == DialogResult.OK)
			{
				result = (RibbonItem)cmdForm.GetSelectedConstructor().Invoke(new object[0]);
			}
			cmdForm.Dispose();			
			if (result != null)
			{
				AddQatItem(result);
			}
		}

		/// <summary>
		/// The status bar whose pane this popup edits.
		/// </summary>
		private C1StatusBar m_component;
		/// <summary>
		/// The pane items property descriptor resolved in Attach. It is null until then.
		/// </summary>
		private PropertyDescriptor m_itemsProperty;
		/// <summary>
		/// True for the right pane and false for the left pane. It selects the element, the glyph,
		/// the property and the collection.
		/// </summary>
		private bool m_isRight;
	}
}
