namespace C1.Win.C1Ribbon.Design
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Xml;

	using C1.Framework;
	using C1.Util.Design.Floaties;
	using C1.Util.Localization;

	/// <summary>
	/// Base designer for C1Ribbon Group
	/// </summary>
	internal abstract class RibbonGroupDesigner2 : RibbonActionsFloatie {
		#region Members
		/// <summary>
		/// The relative group.
		/// </summary>
		internal RibbonGroup OwnerGroup = null;

		/// <summary>
		/// The property descriptor of items of owner.
		/// </summary>
		internal PropertyDescriptor ItemsDescriptor = null;

		/// <summary>
		/// The button for switching launcher button state.
		/// </summary>
		private ToolStripButton showLauncherButton = null;

		/// <summary>
		/// The button for switching launcher button state.
		/// </summary>
		private ToolStripButton hideLauncherButton = null;

		/// <summary>
		/// The button for switching QAT state.
		/// </summary>
		private ToolStripButton addToQatButton = null;

		/// <summary>
		/// The button for switching QAT state.
		/// </summary>
		private ToolStripButton removeFromQatButton = null;

		/// <summary>
		/// The button for switching QAT state.
		/// </summary>
		private ToolStripButton addToQatMenuButton = null;

		/// <summary>
		/// The button for switching QAT state.
		/// </summary>
		private ToolStripButton removeFromQatMenuButton = null;
		#endregion

		/// <summary>
		/// Add item to current group
		/// </summary>
		/// <param name="insertingItem">Inserting item</param>
		/// <returns>bool</returns>
		internal abstract bool TryInsertItem(RibbonItem insertingItem);

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="group">RibbonGroup</param>
		internal RibbonGroupDesigner2(RibbonGroup group) : base() {
			this.OwnerGroup = group;
		}
		#endregion

		#region Override methods
		/// <summary>
		/// Get Owner
		/// </summary>
		internal override ViewElement TargetElement {
			get { 
				// The floatie is tied to the group's own element, which its designer matches owners by.
				return this.OwnerGroup.GetViewElement();
			}
		}

		/// <summary>
		/// Initialize.
		/// </summary>
		protected override void RefreshSelection() {
			// The base refresh runs first, and only then are the paired buttons reset, so each
			// pair shows exactly one button that matches the group's current state.
			base.RefreshSelection();
			this.InitializeLauncherButtonButtons();
			this.InitializeQatButtons();
			this.InitializeQatMenuButtons();
		}

		/// <summary>
		/// Initialize launcher button buttons.
		/// </summary>
		private void InitializeLauncherButtonButtons() {
			// Exactly one button of the pair is visible at a time. This method assumes CreatePopup
			// has already created both buttons, so calling it earlier would dereference null
			// fields.
			if (this.OwnerGroup.HasLauncherButton) {
				this.showLauncherButton.Visible = false;
				this.hideLauncherButton.Visible = true;
			} else {
				this.hideLauncherButton.Visible = false;
				this.showLauncherButton.Visible = true;
			}
		}

		/// <summary>
		/// Initialize qat buttons.
		/// </summary>
		private void InitializeQatButtons() {
			// The membership check is made on the group object itself. A group shown in the quick
			// access toolbar therefore swaps the add button for the remove button.
			if (((C1Ribbon)(object)designer.GetRootControl()).Qat.Items.Contains(this.OwnerGroup)) {
				this.addToQatButton.Visible = false;
				this.removeFromQatButton.Visible = true;
			} else {
				this.removeFromQatButton.Visible = false;
				this.addToQatButton.Visible = true;
			}
		}

		/// <summary>
		/// Initialize qat menu buttons.
		/// </summary>
		private void InitializeQatMenuButtons() {
			// This mirrors the toolbar check, but it tests the hot item list (Qat.MenuItems)
			// instead of Qat.Items.
			if (((C1Ribbon)(object)designer.GetRootControl()).Qat.MenuItems.Contains(this.OwnerGroup)) {
				this.addToQatMenuButton.Visible = false;
				this.removeFromQatMenuButton.Visible = true;
			} else {
				this.removeFromQatMenuButton.Visible = false;
				this.addToQatMenuButton.Visible = true;
			}
		}

		#region For Serializing
		/// <summary>
		/// Serialize self element Xml element
		/// </summary>
		/// <param name="writer">XmlTextWriter</param>
		protected override void WriteItemXml(XmlTextWriter writer) {
			// The element name is "Group", so a paste can tell a group apart from tabs and items
			// when it reads the fragment back.
			XmlAttributeReader.WriteAttribute(writer, "element", "Group", string.Empty);
			this.OwnerGroup.Save(writer);
		}

		/// <summary>
		/// Deserialize and then add tab to ribbon
		/// </summary>
		/// <param name="childNode">XmlNode of tab</param>
		/// <returns>RibbonTab object</returns>
		protected override RibbonTab CreateTab(XmlNode childNode) {
			// new transaction
			DesignerTransaction transaction = designer.GetDesignerHost().CreateTransaction();

			// load node to tab.
			RibbonTab newTab = base.CreateTab(childNode);

			// add to ribbon
			C1Ribbon r = (C1Ribbon)(object)designer.GetRootControl();
			RibbonTabCollection c = r.Tabs;

			// A pasted tab goes in front of the tab that owns this group. If the group has no tab,
			// the new tab is appended at the end, so position equals Count.
			int position = this.OwnerGroup.GetTab() != null ? c.IndexOf(this.OwnerGroup.GetTab()) : c.Count;
			// If the designer refuses the change to Tabs, the loaded tab is disposed and the
			// transaction is cancelled, so nothing stays in the collection or the undo history.
			if (!designer.IsPropertyNullOrChanged("Tabs")) {
				// RESET
				newTab.Dispose();
				transaction.Cancel();
				return null;
			}
			// The tab is inserted and the change is announced before Load runs, so the child
			// content is loaded into a tab that is already sited inside the transaction.
			c.Insert(position, newTab);
			designer.NotifyPropertyChanged("Tabs");

			// Load child node
			newTab.Load(childNode);

			// change selection & commit transaction
			transaction.Commit();

			// The new tab is selected only after the commit, so the selection change is not
			// recorded as part of the paste.
			r.SelectedTab = newTab;
			designer.ResetGroup();

			return newTab;
		}

		/// <summary>
		/// Deserialize and then add group to tab
		/// </summary>
		/// <param name="childNode">XmlNode of group</param>
		/// <returns>RibbonGroup object</returns>
		protected override RibbonGroup CreateGroup(XmlNode childNode) {
			// A group that is not on any tab has no collection to receive a sibling, so the paste
			// is skipped and null is returned.
			RibbonTab parent = this.OwnerGroup.GetTab();
			if (parent == null) {
				return null;
			}

			// create transaction
			DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();

			// load group
			RibbonGroup newGroup = base.CreateGroup(childNode);

			// add to tab
			RibbonGroupCollection c = parent.Groups;
			PropertyDescriptor pd = TypeDescriptor.GetProperties(parent).Find("Groups", false);
			// If the change is refused, the group is disposed and the transaction cancelled,
			// leaving the tab's Groups untouched.
			if (!designer.NotifyComponentChanging(parent, pd)) {
				// RESET
				newGroup.Dispose();
				dtransaction.Cancel();
				return null;
			}

			// The pasted group is placed just before this group, taking its index and pushing this
			// group one place to the right.
			c.Insert(c.IndexOf(this.OwnerGroup), newGroup);
			designer.NotifyComponentChanged(parent, pd);

			// Load child node
			newGroup.Load(childNode);

			// commit transaction
			dtransaction.Commit();

			designer.ResetGroup();
			return newGroup;
		}

		/// <summary>
		/// Deserialize and then add item to this group
		/// </summary>
		/// <param name="childNode">XmlNode of item</param>
		/// <returns>RibbonItem object</returns>
		protected override RibbonItem CreateItem(XmlNode childNode) {

			// property for notifying
			PropertyDescriptor pd = TypeDescriptor.GetProperties(this.OwnerGroup).Find("Items", false);

			// create transaction
			DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();

			// load item
			RibbonItem newItem = base.CreateItem(childNode);

			// add to group
			if (!designer.NotifyComponentChanging(this.OwnerGroup, pd)) {
				// RESET
				newItem.Dispose();
				dtransaction.Cancel();
				return null;
			}
			// A pasted item is always appended at the end of the group, wherever the cursor is.
			this.OwnerGroup.Items.Add(newItem);
			designer.NotifyComponentChanged(this.OwnerGroup, pd);

			// load child node
			newItem.Load(childNode);

			// commit transaction
			dtransaction.Commit();

			designer.ResetGroup();

			return newItem;
		}
		#endregion

		/// <summary>
		/// Called when this group should be removed.
		/// </summary>
		protected override void DeleteItems() {
			// The selection is cleared first so that no selected component points at the group
			// after it is disposed.
			designer.GetSelectionService().SetSelectedComponents(new IComponent[] {}, SelectionTypes.Replace);

			RibbonTab ownerTab = this.OwnerGroup.GetTab();
			// When the group is on no tab there is no collection to update or notify, so it is
			// just disposed without a transaction.
			if (ownerTab == null) {
				this.OwnerGroup.Dispose();
				return;
			}

			PropertyDescriptor ownerProperty =TypeDescriptor.GetProperties(ownerTab).Find("Groups", false);
			DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();
			// If the designer refuses the change to the tab's Groups, the group is kept and
			// nothing is recorded.
			if (!designer.NotifyComponentChanging(ownerTab, ownerProperty)) {
				dtransaction.Cancel();
				return;
			}

			try {
				ownerTab.Groups.Remove(this.OwnerGroup);
				designer.NotifyComponentChanged(ownerTab, ownerProperty);

				// The removal is reported only after the tab's Groups change has been announced,
				// and the group is disposed before the commit. If any step throws, the whole
				// transaction is cancelled.
				designer.ClearGroup(this.OwnerGroup);
				this.OwnerGroup.Dispose();
				dtransaction.Commit();
			} catch {
				dtransaction.Cancel();
			}
			designer.ResetGroup();
		}
		#endregion

		#region Initialize
		/// <summary>
		/// Initialize.
		/// </summary>
		internal override void CreatePopup() {
			// initialize floatie
			this.popup = new PopupFloatie(this);
			// The dropdown gets its standard entries first, then a separator, then one entry for
			// each control type that can be added.
			this.popup.HelpVisibleChanged += new EventHandler(this.OnHelpVisibleChanged);

			base.BuildMenuItems(false);

			// add ToolStripSeparator before the button
			this.dropDownButton.DropDown.Items.Add(new ToolStripSeparator());

			// Add Button
			ToolStripMenuItem buttonItem = new ToolStripMenuItem();
			buttonItem.Image = RibbonCursors.ButtonP();
			buttonItem.Click += new EventHandler(this.OnInsertButtonClick);
			buttonItem.Text = LocalizedStrings.GetString("Add Button");
			this.dropDownButton.DropDown.Items.Add(buttonItem);

			// Add CheckBox
			ToolStripMenuItem checkBoxItem = new ToolStripMenuItem();
			checkBoxItem.Image = RibbonCursors.CheckboxP();
			checkBoxItem.Click += new EventHandler(this.OnInsertCheckBoxClick);
			checkBoxItem.Text = LocalizedStrings.GetString("Add CheckBox");
			this.dropDownButton.DropDown.Items.Add(checkBoxItem);

			// Add ColorPicker
			ToolStripMenuItem colorPickerItem = new ToolStripMenuItem();
			colorPickerItem.Image = RibbonCursors.ColorpickP();
			colorPickerItem.Click += new EventHandler(this.OnInsertColorPickerClick);
			colorPickerItem.Text = LocalizedStrings.GetString("Add ColorPicker");
			this.dropDownButton.DropDown.Items.Add(colorPickerItem);

			// Add ComboBox
			ToolStripMenuItem comboBoxItem = new ToolStripMenuItem();
			comboBoxItem.Image = RibbonCursors.ComboboxP();
			comboBoxItem.Click += new EventHandler(this.OnInsertComboBoxClick);
			comboBoxItem.Text = LocalizedStrings.GetString("Add ComboBox");
			this.dropDownButton.DropDown.Items.Add(comboBoxItem);

			// Add DatePicker
			ToolStripMenuItem datePickerItem = new ToolStripMenuItem();
			datePickerItem.Image = RibbonCursors.DatepickP();
			datePickerItem.Click += new EventHandler(this.OnInsertDatePickerClick);
			datePickerItem.Text = LocalizedStrings.GetString("Add DatePicker");
			this.dropDownButton.DropDown.Items.Add(datePickerItem);

			// Add FontSelector
			ToolStripMenuItem fontSelectorItem = new ToolStripMenuItem();
			fontSelectorItem.Image = RibbonCursors.ComboboxP();
			fontSelectorItem.Click += new EventHandler(this.OnInsertFontSelectorClick);
			fontSelectorItem.Text = LocalizedStrings.GetString("Add Font ComboBox");
			this.dropDownButton.DropDown.Items.Add(fontSelectorItem);

			// Add Gallery
			ToolStripMenuItem galleryItem = new ToolStripMenuItem();
			galleryItem.Image = RibbonCursors.GalleryP();
			galleryItem.Click += new EventHandler(this.OnInsertGalleryClick);
			galleryItem.Text = LocalizedStrings.GetString("Add Gallery");
			this.dropDownButton.DropDown.Items.Add(galleryItem);

			// Add Label
			ToolStripMenuItem labelItem = new ToolStripMenuItem();
			labelItem.Image = RibbonCursors.LabelP();
			labelItem.Click += new EventHandler(this.OnInsertLabelClick);
			labelItem.Text = LocalizedStrings.GetString("Add Label");
			this.dropDownButton.DropDown.Items.Add(labelItem);

			// Add Menu
			ToolStripMenuItem menuItem = new ToolStripMenuItem();
			menuItem.Image = RibbonCursors.MenuP();
			menuItem.Click += new EventHandler(this.OnInsertMenuClick);
			menuItem.Text = LocalizedStrings.GetString("Add Menu");
			this.dropDownButton.DropDown.Items.Add(menuItem);

			// Add NumericBox
			ToolStripMenuItem numericBoxItem = new ToolStripMenuItem();
			numericBoxItem.Image = RibbonCursors.NumericboxP();
			numericBoxItem.Click += new EventHandler(this.OnInsertNumericBoxClick);
			numericBoxItem.Text = LocalizedStrings.GetString("Add NumericBox");
			this.dropDownButton.DropDown.Items.Add(numericBoxItem);

			// Add ProgressBar
			ToolStripMenuItem progressBarItem = new ToolStripMenuItem();
			progressBarItem.Image = RibbonCursors.ProgressbarP();
			progressBarItem.Click += new EventHandler(this.OnInsertProgressBarClick);
			progressBarItem.Text = LocalizedStrings.GetString("Add ProgressBar");
			this.dropDownButton.DropDown.Items.Add(progressBarItem);

			// Add Separator
			ToolStripMenuItem separatorItem = new ToolStripMenuItem();
			separatorItem.Image = RibbonCursors.SeparatorP();
			separatorItem.Click += new EventHandler(this.OnInsertSeparatorItem);
			separatorItem.Text = LocalizedStrings.GetString("Add Separator");
			this.dropDownButton.DropDown.Items.Add(separatorItem);

			// Add SplitButton
			ToolStripMenuItem splitButtonItem = new ToolStripMenuItem();
			splitButtonItem.Image = RibbonCursors.SplitbuttonP();
			splitButtonItem.Click += new EventHandler(this.OnInsertSplitButtonClick);
			splitButtonItem.Text = LocalizedStrings.GetString("Add SplitButton");
			this.dropDownButton.DropDown.Items.Add(splitButtonItem);

			// Add TextBox
			ToolStripMenuItem textBoxItem= new ToolStripMenuItem();
			textBoxItem.Image = RibbonCursors.TextboxP();
			textBoxItem.Click += new EventHandler(this.OnInsertTextBoxClick);
			textBoxItem.Text = LocalizedStrings.GetString("Add TextBox");
			this.dropDownButton.DropDown.Items.Add(textBoxItem);

			// Add TimePicker
			ToolStripMenuItem timePickerItem = new ToolStripMenuItem();
			timePickerItem.Image = RibbonCursors.TimepickP();
			timePickerItem.Click += new EventHandler(this.OnInsertTimePickerClick);
			timePickerItem.Text = LocalizedStrings.GetString("Add TimePicker");
			this.dropDownButton.DropDown.Items.Add(timePickerItem);

			// Add ToggleButton
			ToolStripMenuItem toggleButtonItem= new ToolStripMenuItem();
			toggleButtonItem.Image = RibbonCursors.TogglebuttonP();
			toggleButtonItem.Click += new EventHandler(this.OnInsertToggleButtonClick);
			toggleButtonItem.Text = LocalizedStrings.GetString("Add ToggleButton");
			this.dropDownButton.DropDown.Items.Add(toggleButtonItem);

			// Add ToolBar
			ToolStripMenuItem toolBarItem= new ToolStripMenuItem();
			toolBarItem.Image = RibbonCursors.ToolbarP();
			toolBarItem.Click += new EventHandler(this.OnInsertToolBarClick);
			toolBarItem.Text = LocalizedStrings.GetString("Add ToolBar");
			this.dropDownButton.DropDown.Items.Add(toolBarItem);

			// Add TrackBar
			ToolStripMenuItem trackBarItem = new ToolStripMenuItem();
			trackBarItem.Image = RibbonCursors.TrackbarP();
			trackBarItem.Click += new EventHandler(this.OnInsertTrackBarClick);
			trackBarItem.Text = LocalizedStrings.GetString("Add TrackBar");
			this.dropDownButton.DropDown.Items.Add(trackBarItem);

			// Add ControlHost
			ToolStripMenuItem controlHostItem = new ToolStripMenuItem();
			controlHostItem.Image = RibbonCursors.ControlhostP();
			controlHostItem.Click += new EventHandler(this.OnInsertControlHostClick);
			controlHostItem.Text = LocalizedStrings.GetString("Add ControlHost");
			this.dropDownButton.DropDown.Items.Add(controlHostItem);

			// add this
			ToolStripButton pictureButton = new ToolStripButton();
			pictureButton.Image = RibbonCursors.Picture();
			pictureButton.Click += new EventHandler(this.OnChangeImageClick);
			pictureButton.ToolTipText = LocalizedStrings.GetString("Change Image");
			this.popup.Items.Add(pictureButton);

			ToolStripButton fontButton = new ToolStripButton();
			fontButton.Image = RibbonCursors.Font();
			fontButton.Click += new EventHandler(this.OnChangeFontClick);
			fontButton.ToolTipText = LocalizedStrings.GetString("Text Settings");
			this.popup.Items.Add(fontButton);

			ToolStripButton miscButton = new ToolStripButton();
			miscButton.Image = RibbonCursors.Misc();
			miscButton.Click += new EventHandler(this.OnSettingMiscClick);
			miscButton.ToolTipText = LocalizedStrings.GetString("Miscellaneous Settings");
			this.popup.Items.Add(miscButton);

			// Add Launch Button
			this.showLauncherButton = new ToolStripButton();
			this.showLauncherButton.Image = RibbonCursors.AddLauncherP();
			this.showLauncherButton.Click += new EventHandler(this.OnAddLauncherButtonClick);
			this.showLauncherButton.ToolTipText = LocalizedStrings.GetString("Add Launcher Button");
			this.popup.Items.Add(this.showLauncherButton);

			this.hideLauncherButton = new ToolStripButton();
			this.hideLauncherButton.Image = RibbonCursors.RemoveLauncherP();
			this.hideLauncherButton.Click += new EventHandler(this.OnRemoveLauncherButtonClick);
			this.hideLauncherButton.ToolTipText = LocalizedStrings.GetString("Remove Launcher Button");
			this.popup.Items.Add(this.hideLauncherButton);

			// Add QAT Buttons
			this.addToQatButton = new ToolStripButton();
			this.addToQatButton.Image = RibbonCursors.AddQatP();
			this.addToQatButton.Click += new EventHandler(this.OnAddQatClick);
			this.addToQatButton.ToolTipText = LocalizedStrings.GetString("Add to Quick Access Toolbar");
			this.popup.Items.Add(this.addToQatButton);

			this.removeFromQatButton = new ToolStripButton();
			this.removeFromQatButton.Image = RibbonCursors.RemoveQatP();
			this.removeFromQatButton.Click += new EventHandler(this.OnRemoveQatClick);
			this.removeFromQatButton.ToolTipText = LocalizedStrings.GetString("Remove from Quick Access Toolbar");
			this.popup.Items.Add(this.removeFromQatButton);

			// Add QAT Menu Buttons
			this.addToQatMenuButton = new ToolStripButton();
			this.addToQatMenuButton.Image = RibbonCursors.AddQatMenuP();
			this.addToQatMenuButton.Click += new EventHandler(this.OnAddQatMenuClick);
			this.addToQatMenuButton.ToolTipText = LocalizedStrings.GetString("Add to Hot Item List");
			this.popup.Items.Add(this.addToQatMenuButton);

			this.removeFromQatMenuButton = new ToolStripButton();
			this.removeFromQatMenuButton.Image = RibbonCursors.RemoveQatMenuP();
			this.removeFromQatMenuButton.Click += new EventHandler(this.OnRemoveQatMenuClick);
			this.removeFromQatMenuButton.ToolTipText = LocalizedStrings.GetString("Remove from Hot Item List");
			this.popup.Items.Add(this.removeFromQatMenuButton);
		}

		/// <summary>
		/// Attach to the design context.
		/// </summary>
		/// <param name="context">Design context</param>
		internal override void Attach(RibbonDesignContext context) {
			base.Attach(context);
			// The Items descriptor is cached once the design context is attached, because
			// TryInsertItem in the subclasses uses it when notifying the designer of changes.
			this.ItemsDescriptor = designer.GetProperty(this.OwnerGroup, "Items");
		}
		#endregion

		#region Events for inserting
		/// <summary>
		/// Add item to current group inside a transaction.
		/// </summary>
		/// <param name="insertingItem">Inserting item</param>
		private void AddItem(RibbonItem insertingItem) {
			// The transaction is committed only when the subclass actually inserted the item.
			// Otherwise the new, unsited item is disposed and the transaction cancelled.
			DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();
			if (this.TryInsertItem(insertingItem)) {
				dtransaction.Commit();
				designer.ResetGroup();
				return;
			}
			insertingItem.Dispose();
			dtransaction.Cancel();
		}
		private void OnInsertButtonClick(object sender, EventArgs e) {
			this.AddItem(new RibbonButton());
		}
		private void OnInsertCheckBoxClick(object sender, EventArgs e) {
			this.AddItem(new RibbonCheckBox());
		}
		private void OnInsertColorPickerClick(object sender, EventArgs e) {
			this.AddItem(new RibbonColorPicker());
		}
		private void OnInsertComboBoxClick(object sender, EventArgs e) {
			this.AddItem(new RibbonComboBox());
		}
		private void OnInsertDatePickerClick(object sender, EventArgs e) {
			this.AddItem(new RibbonDatePicker());
		}
		private void OnInsertFontSelectorClick(object sender, EventArgs e) {
			this.AddItem(new RibbonFontComboBox());
		}
		private void OnInsertGalleryClick(object sender, EventArgs e) {
			this.AddItem(new RibbonGallery());
		}
		private void OnInsertLabelClick(object sender, EventArgs e) {
			this.AddItem(new RibbonLabel());
		}
		private void OnInsertMenuClick(object sender, EventArgs e) {
			this.AddItem(new RibbonMenu());
		}
		private void OnInsertNumericBoxClick(object sender, EventArgs e) {
			this.AddItem(new RibbonNumericBox());
		}
		private void OnInsertProgressBarClick(object sender, EventArgs e) {
			this.AddItem(new RibbonProgressBar());
		}
		private void OnInsertSeparatorItem(object sender, EventArgs e) {
			this.AddItem(new RibbonSeparator());
		}
		private void OnInsertSplitButtonClick(object sender, EventArgs e) {
			this.AddItem(new RibbonSplitButton());
		}
		private void OnInsertTextBoxClick(object sender, EventArgs e) {
			this.AddItem(new RibbonTextBox());
		}
		private void OnInsertTimePickerClick(object sender, EventArgs e) {
			this.AddItem(new RibbonTimePicker());
		}
		private void OnInsertToggleButtonClick(object sender, EventArgs e) {
			this.AddItem(new RibbonToggleButton());
		}
		private void OnInsertToolBarClick(object sender, EventArgs e) {
			// The toolbar is inserted first. A button is then created inside it so that a freshly
			// added toolbar is never empty.
			DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();
			RibbonToolBar toolbar = new RibbonToolBar();
			if (!this.TryInsertItem(toolbar)) {
				toolbar.Dispose();
				dtransaction.Cancel();
				return;
			}

			RibbonButton embedded = new RibbonButton();
			embedded.Init();

			// property for notifying
			PropertyDescriptor pd = designer.GetProperty(toolbar, "Items");

			// add embedded item
			designer.NotifyComponentChanging(toolbar, pd);
			toolbar.Items.Add(embedded);
			designer.NotifyComponentChanged(toolbar, pd);

			// Because both insertions share one transaction, undoing once removes the toolbar
			// together with its button.
			dtransaction.Commit();
		}
		private void OnInsertTrackBarClick(object sender, EventArgs e) {
			this.AddItem(new RibbonTrackBar());
		}
		private void OnInsertControlHostClick(object sender, EventArgs e) {
			ControlHostTypeDialog chooser = new ControlHostTypeDialog(designer.GetDesignerHost(), true);
			RibbonItem newItem = null;
			// An item is constructed only when the dialog is confirmed. The chosen type's
			// constructor is called with no arguments, so the type must have a parameterless
			// constructor.
			if (chooser.ShowDialog() == DialogResult.OK) {
				newItem = (RibbonItem)chooser.GetSelectedConstructor().Invoke(new object[0]);
			}
			chooser.Dispose();

			if (newItem != null) {
				this.AddItem(newItem);
			}
		}
		#endregion

		#region Events for appearance
		private void OnSettingMiscClick(object sender, EventArgs e) {
			designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ComponentFloatieTarget(this.OwnerGroup));
		}
		private void OnChangeFontClick(object sender, EventArgs e) {
			designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new TabGroupTextFloatieForm(this.OwnerGroup));
		}
		private void OnChangeImageClick(object sender, EventArgs e) {
			designer.GetDesignHost().AttachFloatie(this.popup, sender as ToolStripItem, new ImageFloatie(this.OwnerGroup));
		}

		/// <summary>
		/// Click event handler for "Add LaunchButton" button.
		/// </summary>
		/// <param name="sender">Object that fires the event.</param>
		/// <param name="e">Empty arguments.</param>
		private void OnAddLauncherButtonClick(object sender, EventArgs e) {
			PropertyDescriptor pdProperty = designer.GetProperty(this.OwnerGroup, "HasLauncherButton");
			// The value is set through the property descriptor so that the designer records the
			// change and it can be undone.
			pdProperty.SetValue(this.OwnerGroup, true);
			this.InitializeLauncherButtonButtons();
		}

		/// <summary>
		/// Click event handler for "Remove LaunchButton" button.
		/// </summary>
		/// <param name="sender">Object that fires the event.</param>
		/// <param name="e">Empty arguments.</param>
		private void OnRemoveLauncherButtonClick(object sender, EventArgs e) {
			PropertyDescriptor pdProperty = designer.GetProperty(this.OwnerGroup, "HasLauncherButton");
			pdProperty.SetValue(this.OwnerGroup, false);
			this.InitializeLauncherButtonButtons();
		}

		/// <summary>
		/// Click event handler for "Add QAT" button.
		/// </summary>
		/// <param name="sender">Object that fires the event.</param>
		/// <param name="e">Empty arguments.</param>
		private void OnAddQatClick(object sender, EventArgs e) {
			DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();
			((C1Ribbon)(object)designer.GetRootControl()).Qat.Items.Add(this.OwnerGroup);
			dtransaction.Commit();
			this.InitializeQatButtons();
		}

		/// <summary>
		/// Click event handler for "Remove QAT" button.
		/// </summary>
		/// <param name="sender">Object that fires the event.</param>
		/// <param name="e">Empty arguments.</param>
		private void OnRemoveQatClick(object sender, EventArgs e) {
			RibbonQatItemCollection qatItems = ((C1Ribbon)(object)designer.GetRootControl()).Qat.Items;
			int index = qatItems.IndexOf(this.OwnerGroup);
			// The button states are refreshed even when the group was not found, so the bar
			// matches the list either way.
			if (index >= 0) {
				DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();
				RibbonItem qatItem = qatItems[index];
				// The toolbar entry stored at that index is released by itself. This group remains
				// part of its tab.
				qatItem.DetachFromQat();
				qatItems.RemoveAt(index);
				qatItem.Dispose();
				dtransaction.Commit();					
			}
			this.InitializeQatButtons();
		}

		/// <summary>
		/// Click event handler for "Add QAT Menu" button.
		/// </summary>
		/// <param name="sender">Object that fires the event.</param>
		/// <param name="e">Empty arguments.</param>
		private void OnAddQatMenuClick(object sender, EventArgs e) {
			DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();
			((C1Ribbon)(object)designer.GetRootControl()).Qat.MenuItems.Add(this.OwnerGroup);
			dtransaction.Commit();
			this.InitializeQatMenuButtons();
		}

		/// <summary>
		/// Click event handler for "Remove QAT Menu" button.
		/// </summary>
		/// <param name="sender">Object that fires the event.</param>
		/// <param name="e">Empty arguments.</param>
		private void OnRemoveQatMenuClick(object sender, EventArgs e) {
			RibbonQatItemCollection qatItems = ((C1Ribbon)(object)designer.GetRootControl()).Qat.MenuItems;
			int index = qatItems.IndexOf(this.OwnerGroup);
			if (index >= 0) {
				DesignerTransaction dtransaction = designer.GetDesignerHost().CreateTransaction();
				RibbonItem qatItem = qatItems[index];
				qatItem.DetachFromQat();
				qatItems.RemoveAt(index);
				qatItem.Dispose();
				dtransaction.Commit();					
			}
			this.InitializeQatMenuButtons();
		}
		#endregion
	}
}
