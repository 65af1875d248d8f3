/*
 * Supplies the design-time floating action popups for the ribbon's quick access toolbar and for
 * items shown in it. QatActionList attaches to the toolbar itself and appears only while the
 * cursor is over that toolbar's glyph. Each entry in its drop-down creates one item type,
 * initializes it and appends it to the toolbar inside a designer transaction, then resets the
 * designer group. QatGroupButtonActionList works on the group behind a toolbar group button: it
 * adds that group to, or removes it from, the toolbar's Items and MenuItems lists and shows only
 * the add or remove button that applies. QatSeparatorActionList gives a separator the standard
 * menu plus the two toolbar buttons, anchored a little above the element's bottom edge.
 */
#region Using

using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using C1.Framework;
using C1.Util.Design.Floaties;
using C1.Util.Localization;
#endregion

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Action popup for the toolbar as a whole. Copy, paste and delete are switched off, so it only
	/// adds new items or opens the settings form.
	/// </summary>
	internal class QatActionList : RibbonActionsFloatie
	{
		internal QatActionList(RibbonQat qat)
		{
			this.m_qat = qat;
			// Appearance is turned off on the toolbar's view element when the list is constructed,
			// before any popup exists.
			this.m_qat.GetViewElement().SetAppearanceEnabled(false);
		}

		internal override ViewElement TargetElement
		{
			get
			{
				return this.m_qat.GetViewElement();
			}
		}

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
		/// Every condition must hold, and they are checked left to right, so the null test on the
		/// glyph guards the calls after it. The glyph's current toolbar is compared by reference,
		/// so a different toolbar instance never matches, and design-time clones are rejected.
		/// </summary>
		internal override bool CanShow()
		{
			QatGlyph glyph = designer.GetOverlayC();
			return glyph != null && !this.m_qat.IsDesignTimeClone && ReferenceEquals(glyph.GetCurrentQat(), this.m_qat) && designer.ContainsGroup(this.m_qat) && designer.IsCursorOverGlyph(glyph);
		}
		
		internal override Point GetPopupLocation()
		{
			// The popup opens at the bottom-left corner of the label glyph, converted to screen
			// coordinates. For bounds (10, 5, 40, 20), the client point is (10, 25).
			Rectangle bounds = designer.GetLabelGlyphBounds(this.m_qat, false);
			return ((Control)designer.GetRootControl()).PointToScreen(new Point(bounds.X, bounds.Y + bounds.Height));
		}

		/// <summary>
		/// The add entries go into the drop-down button's menu in the order shown. The settings
		/// button is placed on the popup strip itself.
		/// </summary>
		internal override void CreatePopup()
		{
			this.popup = new PopupFloatie(this);
			this.popup.HelpVisibleChanged += OnHelpVisibleChanged;
			// The drop-down button is used by every add entry below, so this call has to come
			// before those entries are built.
			this.CreateDropDownButton();

			ToolStripMenuItem addButtonBtn = new ToolStripMenuItem();
			addButtonBtn.Image = RibbonCursors.AddButton;
			addButtonBtn.Click += OnClickButton;
			addButtonBtn.Text = LocalizedStrings.GetString("Add Button");
			this.dropDownButton.DropDown.Items.Add(addButtonBtn);

			ToolStripMenuItem checkBoxBtn = new ToolStripMenuItem();
			checkBoxBtn.Image = RibbonCursors.AddCheckBox;
			checkBoxBtn.Click += OnClickCheckBox;
			checkBoxBtn.Text = LocalizedStrings.GetString("Add CheckBox");
			this.dropDownButton.DropDown.Items.Add(checkBoxBtn);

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
			fontBoxBtn.Click += OnClickFontBox;
			fontBoxBtn.Text = LocalizedStrings.GetString("Add Font ComboBox");
			this.dropDownButton.DropDown.Items.Add(fontBoxBtn);

			ToolStripMenuItem galleryBtn = new ToolStripMenuItem();
			galleryBtn.Image = RibbonCursors.AddGallery;
			galleryBtn.Click += OnClickGallery;
			galleryBtn.Text = LocalizedStrings.GetString("Add Gallery");
			this.dropDownButton.DropDown.Items.Add(galleryBtn);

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

			ToolStripMenuItem toggleBtn = new ToolStripMenuItem();
			toggleBtn.Image = RibbonCursors.AddToggle;
			toggleBtn.Click += OnClickToggleButton;
			toggleBtn.Text = LocalizedStrings.GetString("Add ToggleButton");
			this.dropDownButton.DropDown.Items.Add(toggleBtn);

			// The settings button goes straight onto the popup rather than into the drop-down, so
			// it stays visible without opening the menu.
			ToolStripButton settingsButton = new ToolStripButton();
			settingsButton.Image = RibbonCursors.MiscSettings;
			settingsButton.Click += OnSettings;
			settingsButton.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
			this.popup.Items.Add(settingsButton);
		}

		internal override void Attach(RibbonDesignContext context)
		{
			base.Attach(context);
		}

		/// <summary>
		/// The transaction is opened before Init and Add, so both steps become one designer unit.
		/// Nothing here cancels it, and it commits once the item is in the toolbar's collection.
		/// ResetGroup runs only after the commit.
		/// </summary>
		private void AddQatItem(RibbonItem item)
		{
			DesignerTransaction transaction = designer.GetDesignerHost().CreateTransaction();
			// Init runs before the item joins the collection, so the item enters the toolbar
			// already initialized.
			item.Init();
			((RibbonItemCollectionBase)this.m_qat.Items).Add(item);
			transaction.Commit();
			designer.ResetGroup();
		}

		/// <summary>
		/// Each click handler creates a fresh item of one type and passes it through AddQatItem. A
		/// new instance is made on every click.
		/// </summary>
		private void OnClickButton(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonButton());
		}

		private void OnClickCheckBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonCheckBox());
		}

		private void OnClickColor(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonColorPicker());
		}

		private void OnClickComboBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonComboBox());
		}

		private void OnClickFontBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonFontComboBox());
		}

		private void OnClickDateBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonDatePicker());
		}

		private void OnClickGallery(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonGallery());
		}

		private void OnClickMenu(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonMenu());
		}

		private void OnClickNumberBox(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonNumericBox());
		}

		private void OnClickSeparator(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonSeparator());
		}

		private void OnClickSplitButton(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonSplitButton());
		}

		private void OnClickToggleButton(object sender, EventArgs e)
		{
			this.AddQatItem(new RibbonToggleButton());
		}

		/// <summary>
		/// The settings form is attached to this popup and anchored at the clicked item. Because of
		/// the `as` cast, a sender that is not a ToolStripItem arrives as null.
		/// </summary>
		private void OnSettings(object sender, EventArgs e)
		{
			designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new QatFloatieForm(this.m_qat));
		}

		/// <summary>
		/// The toolbar this list acts on. It is set once in the constructor and read by every
		/// member.
		/// </summary>
		private RibbonQat m_qat;
	}

	/// <summary>
	/// Behavior for a group button in the toolbar. Its add and remove actions apply to the inner
	/// group captured at construction, not to the button item.
	/// </summary>
	internal class QatGroupButtonActionList : RibbonItemBehavior
	{
		internal QatGroupButtonActionList(RibbonQatGroupButton button)
			: base(button) 
		{
			this.m_group = button.InnerGroup;
		}

		/// <summary>
		/// This hides the base handler, and CreatePopup below wires this version. It adds the group
		/// itself to the root ribbon's toolbar and then refreshes which button is visible.
		/// </summary>
		protected new void AddToQatClick(object sender, EventArgs e)
		{
			((C1Ribbon)(object)designer.GetRootControl()).Qat.Items.Add(this.m_group);
			this.UpdateQatButtons();
		}

		/// <summary>
		/// The group is located by IndexOf. When found, it is restored in the designer, detached
		/// from the toolbar, removed at that index and disposed last, after it has left the
		/// collection.
		/// </summary>
		protected new void RemoveFromQatClick(object sender, EventArgs e)
		{
			RibbonQatItemCollection items = ((C1Ribbon)(object)designer.GetRootControl()).Qat.Items;
			int testIndex = items.IndexOf(this.m_group);
			RibbonItem groupInQat = null;
			if (testIndex >= 0)
			{
				groupInQat = items[testIndex];
				designer.RestoreItem(groupInQat);
				groupInQat.DetachFromQat();
				items.RemoveAt(testIndex);
				groupInQat.Dispose();
			}
			// When nothing was found, groupInQat stays null, so the buttons are refreshed whenever
			// item is set. The refresh is skipped only when the removed entry is this behavior's
			// own item.
			if (!ReferenceEquals(groupInQat, this.item))
			{
				this.UpdateQatButtons();
			}
		}

		/// <summary>
		/// Hot items are the toolbar's MenuItems list, and the group is appended there directly.
		/// </summary>
		private void AddToHotItemsClick(object sender, EventArgs e)
		{
			((C1Ribbon)(object)designer.GetRootControl()).Qat.MenuItems.Add(this.m_group);
			this.UpdateMenuButtons();
		}

		/// <summary>
		/// This mirrors the toolbar removal but without the designer restore step. The button
		/// refresh always runs, whether or not the group was found.
		/// </summary>
		private void RemoveFromHotItemsClick(object sender, EventArgs e)
		{
			RibbonQatItemCollection items = ((C1Ribbon)(object)designer.GetRootControl()).Qat.MenuItems;
			int testIndex = items.IndexOf(this.m_group);
			if (testIndex >= 0)
			{
				RibbonItem groupInMenu = items[testIndex];
				groupInMenu.DetachFromQat();
				items.RemoveAt(testIndex);
				groupInMenu.Dispose();
			}
			this.UpdateMenuButtons();
		}

		/// <summary>
		/// Exactly one of the two buttons ends up visible: the remove button when the group is
		/// already in the toolbar, otherwise the add button.
		/// </summary>
		internal override void UpdateQatButtons()
		{
			if (((C1Ribbon)(object)designer.GetRootControl()).Qat.Items.Contains(this.m_group))
			{
				this.addToQatButton.Visible = false;
				this.removeFromQatButton.Visible = true;
			}
			else
			{
				this.removeFromQatButton.Visible = false;
				this.addToQatButton.Visible = true;
			}
		}

		/// <summary>
		/// This applies the same one-of-two visibility rule to the hot item buttons, based on
		/// MenuItems.
		/// </summary>
		internal override void UpdateMenuButtons()
		{
			if (((C1Ribbon)(object)designer.GetRootControl()).Qat.MenuItems.Contains(this.m_group))
			{
				this.addToHotItemsButton.Visible = false;
				this.removeFromHotItemsButton.Visible = true;
			}
			else
			{
				this.removeFromHotItemsButton.Visible = false;
				this.addToHotItemsButton.Visible = true;
			}
		}

		/// <summary>
		/// All four buttons are added to the popup strip. Which pair is visible is decided
		/// afterwards by the two update methods.
		/// </summary>
		internal override void CreatePopup()
		{
			this.popup = new PopupFloatie(this);
			this.popup.HelpVisibleChanged += OnHelpVisibleChanged;
						
			this.addToQatButton = new ToolStripButton();
			this.addToQatButton.Image = RibbonCursors.AddToQAT;
			this.addToQatButton.Click += AddToQatClick;
			this.addToQatButton.ToolTipText = LocalizedStrings.GetString("Add to Quick Access Toolbar");
			this.popup.Items.Add(this.addToQatButton);

			this.removeFromQatButton = new ToolStripButton();
			this.removeFromQatButton.Image = RibbonCursors.RemoveFromQAT;
			this.removeFromQatButton.Click += RemoveFromQatClick;
			this.removeFromQatButton.ToolTipText = LocalizedStrings.GetString("Remove from Quick Access Toolbar");
			this.popup.Items.Add(this.removeFromQatButton);

			this.addToHotItemsButton = new ToolStripButton();
			this.addToHotItemsButton.Image = RibbonCursors.AddToMenu;
			this.addToHotItemsButton.Click += AddToHotItemsClick;
			this.addToHotItemsButton.ToolTipText = LocalizedStrings.GetString("Add to Hot Item List");
			this.popup.Items.Add(this.addToHotItemsButton);

			this.removeFromHotItemsButton = new ToolStripButton();
			this.removeFromHotItemsButton.Image = RibbonCursors.RemoveFromMenu;
			this.removeFromHotItemsButton.Click += RemoveFromHotItemsClick;
			this.removeFromHotItemsButton.ToolTipText = LocalizedStrings.GetString("Remove from Hot Item List");
			this.popup.Items.Add(this.removeFromHotItemsButton);
		}

		/// <summary>
		/// The group taken from the button at construction. Every add, remove and contains check
		/// uses it.
		/// </summary>
		private RibbonGroup m_group;
	}

	/// <summary>
	/// Behavior for a separator that adds the toolbar add and remove buttons after the standard
	/// item menu.
	/// </summary>
	internal class QatSeparatorActionList : RibbonItemBehavior
	{

		internal QatSeparatorActionList(RibbonSeparator separator)
			: base(separator)
		{
		}

		internal override Point GetPopupLocation()
		{
			Rectangle bounds = designer.GetRootControl().GetElementBounds(this.item.GetViewElement());
			// The popup is anchored 7 pixels above the element's bottom edge. For bounds Y=4 and
			// Height=22, the client Y is 4 + 22 - 7 = 19.
			return ((Control)designer.GetRootControl()).PointToScreen(new Point(bounds.X, bounds.Y + bounds.Height - 7));
		}

		internal override void CreatePopup()
		{
			this.popup = new PopupFloatie(this);
			this.popup.HelpVisibleChanged += OnHelpVisibleChanged;

			// The base menu is built first, so the two toolbar buttons are appended after its
			// entries. Their handlers are the inherited ones, since this class does not hide them.
			this.BuildMenuItems(false);
			
			this.addToQatButton = new ToolStripButton();
			this.addToQatButton.Image = RibbonCursors.AddToQAT;
			this.addToQatButton.Click += AddToQatClick;
			this.addToQatButton.ToolTipText = LocalizedStrings.GetString("Add to Quick Access Toolbar");
			this.popup.Items.Add(this.addToQatButton);

			this.removeFromQatButton = new ToolStripButton();
			this.removeFromQatButton.Image = RibbonCursors.RemoveFromQAT;
			this.removeFromQatButton.Click += RemoveFromQatClick;
			this.removeFromQatButton.ToolTipText = LocalizedStrings.GetString("Remove from Quick Access Toolbar");
			this.popup.Items.Add(this.removeFromQatButton);
		}
	}
}
