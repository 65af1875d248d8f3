/*
 * Extends the standard WinForms collection editor dialog for the gauge designers. After the base
 * form is built, its layout is searched by control name to add a duplicate button, set tooltips
 * and swap the property grid's context menu. Duplication works through shared state: the click
 * handler stores the selected item's value in cloneSource, invokes the form's non-public
 * CreateAndAddInstance through reflection, and CreateInstance returns a clone while that field is
 * set. The replacement menu resets the selected property through IComponentChangeService, switches
 * sort order and toggles the description pane, and it is disposed when the form is hidden.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using System.Windows.Forms;

namespace C1.Win.C1Gauge.Design
{
    /// <summary>
    /// Base collection editor for the gauge collections. It adds a duplicate button next to the up/down buttons
    /// and replaces the property grid's context menu by one offering reset, sort order and description pane items.
    /// </summary>
    public class BaseCollectionEditor : System.ComponentModel.Design.CollectionEditor
    {
        /// <summary>
        /// Create a new instance of the @@BaseCollectionEditor@@ type.
        /// </summary>
        /// <param name="type">Required parameter. This can either be the @@C1GaugeBase@@ type or one of it's collection types.
        ///                    The conversions is being done internally.</param>
        public BaseCollectionEditor(Type type): base(type)
        {
        }

        /// <summary>
        /// Creates a @@System.ComponentModel.Design.CollectionEditor.CollectionForm@@.
        /// </summary>
        /// <returns>An instance of a @@System.ComponentModel.Design.CollectionEditor.CollectionForm@@.</returns>
        protected override System.ComponentModel.Design.CollectionEditor.CollectionForm CreateCollectionForm()
        {
            // The form is kept in the cf field because insertCollectionItemDuplication and the
            // duplicate click handler both read it, so it must be assigned before the next calls.
            cf = base.CreateCollectionForm();
            // Fixed starting size of 554 by 388 pixels for the dialog.
            cf.Size = new System.Drawing.Size(554, 388);

            // VisibleChanged handles resource deallocation
            cf.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DialogFont.Name, cf.Font.Size, cf.Font.Style);
            // Must run after cf is set: it walks cf.Controls to find the base form's buttons, list
            // and grid by name.
            this.insertCollectionItemDuplication();
            // Virtual, so derived editors can put a fixed caption in place of the type and
            // property based one.
            this.UpdateFormCaption(cf);
            // Hiding the form is the point where the context menu built for this form is released.
            cf.VisibleChanged += new EventHandler(OnCollectionFormVisibleChanged);
            return cf;
        }

        /// <summary>
        /// Whichever menu was built for this form is disposed and its field cleared once the form
        /// becomes invisible; a visible form is left untouched.
        /// </summary>
        private void OnCollectionFormVisibleChanged(object sender, EventArgs e)
        {
            // Cast with as, so the handler only works when the event is raised by a Form.
            Form frm = sender as Form;
            if (!frm.Visible)
            {
                if (myAboveCoreVistaContextMenuStrip != null)
                {
                    myAboveCoreVistaContextMenuStrip.Dispose();
                    myAboveCoreVistaContextMenuStrip = null;
                }

                if (myUnderCoreVistaContextMenu != null)
                {
                    myUnderCoreVistaContextMenu.Dispose();
                    myUnderCoreVistaContextMenu = null;
                }
            }
        }

        /// <summary>
        /// Builds the duplicate button, then looks up the base form's controls by their Name values
        /// in the outer TableLayoutPanel. Any control not found stays null, and only the steps that
        /// depend on it are skipped.
        /// </summary>
        private void insertCollectionItemDuplication()
        {
            Button newBtn = new Button();
            this.duplicateButton = newBtn;
            newBtn.Image = duplicateImage;
            // Starts disabled because nothing is selected yet; OnSelectedIndexChanged enables it
            // later.
            newBtn.Enabled = false;
            newBtn.Size = new System.Drawing.Size(24, 23);
            newBtn.Margin = new System.Windows.Forms.Padding(3, 6, 0, 0);
            newBtn.Name = "duplicateButton";
            newBtn.TabIndex = 5;
            newBtn.Click += new System.EventHandler(this.OnDuplicateButtonClick);
            Button upButton = null;
            Button downButton = null;
            TableLayoutPanel addRemovePanel = null;
            // Cleared so that the lookups below fill these fields only with controls from the
            // current form.
            this.propertyBrowser = null;
            this.list = null;

            foreach (Control topControl in cf.Controls)
            {
                TableLayoutPanel overArchingPanel = topControl as TableLayoutPanel;

                // Only the outer table named overArchingTableLayoutPanel is searched; its direct
                // children hold the up and down buttons, the grid, the list and the add/remove
                // panel.
                if (overArchingPanel != null && overArchingPanel.Name == "overArchingTableLayoutPanel")
                {
                    foreach (Control overArchingChild in overArchingPanel.Controls)
                    {
                        if (overArchingChild.Name == "upButton")
                        {
                            upButton = (Button)overArchingChild;
                        }
                        else if (overArchingChild.Name == "downButton")
                        {
                            downButton = (Button)overArchingChild;
                        }
                        else if (overArchingChild.Name == "propertyBrowser")
                        {
                            propertyBrowser = (PropertyGrid)overArchingChild;
                        }
                        else if (overArchingChild.Name == "listbox")
                        {
                            list = (ListBox)overArchingChild;
                        }
                        else if (overArchingChild.Name == "addRemoveTableLayoutPanel")
                        {
                            addRemovePanel = (TableLayoutPanel)overArchingChild;
                        }
                    }
                    // Places the button in column 1, row 3 of the outer table, which is the
                    // TableLayoutPanel.Add(control, column, row) overload.
                    overArchingPanel.Controls.Add(newBtn, 1, 3);
                }
            }

            ToolTip toolTip = null;
            if (propertyBrowser != null)
            {
                // On a major OS version below 6, for example 5.1, the ContextMenuStrip is
                // attached; on 6 or higher the legacy ContextMenu is used. Only the matching set
                // of item fields is created, so EnableDisableMenu must be called with the matching
                // flag.
                if (System.Environment.OSVersion.Version.Major < 6)
                {
                    myAboveCoreVistaContextMenuStrip = this.customizePropertyBrowser_CVContextMenuStrip();
                    this.propertyBrowser.ContextMenuStrip = myAboveCoreVistaContextMenuStrip;
                }
                else
                {
                    myUnderCoreVistaContextMenu = this.customizePropertyBrowserLegacyContextmenu();
                    this.propertyBrowser.ContextMenu = myUnderCoreVistaContextMenu;
                }

                // With the toolbar hidden, the context menu is the place where the sort order and
                // the description pane can be changed.
                this.propertyBrowser.PropertySort = PropertySort.CategorizedAlphabetical;
                this.propertyBrowser.HelpVisible = true;
                this.propertyBrowser.ToolbarVisible = false;

                // get the tooltip as defined by the CollectionForm
                // so that we can use it to describe added items as well
                FieldInfo topFieldInfo = typeof(System.Windows.Forms.PropertyGrid).GetField("toolStrip", BindingFlags.NonPublic | BindingFlags.Instance);
                // Reads the grid's private toolStrip field and then the strip's non-public ToolTip
                // property. If either lookup fails, toolTip stays null and no tooltips are set.
                if (topFieldInfo != null)
                {
                    ToolStrip pgToolStrip = (ToolStrip)topFieldInfo.GetValue(this.propertyBrowser);

                    if (pgToolStrip != null)
                    {
                        PropertyInfo tsPropertyInfo = pgToolStrip.GetType().GetProperty("ToolTip", BindingFlags.NonPublic | BindingFlags.Instance);

                        if (tsPropertyInfo != null)
                        {
                            toolTip = (ToolTip)tsPropertyInfo.GetValue(pgToolStrip, null);
                        }
                    }
                }

            }
            
            if (addRemovePanel != null)
            {
                // The duplicate button's spacing is taken from the add/remove panel's top margin.
                // For example, Top = 3 gives Margin (3, 6, 0, 0), and with a panel 29 pixels high
                // the height becomes 29 - 3 - 3 = 23, with the width copied from the up button.
                int overArchivingTableLayotPanelMargin = addRemovePanel.Margin.Top;
                this.duplicateButton.Margin = new System.Windows.Forms.Padding(overArchivingTableLayotPanelMargin, overArchivingTableLayotPanelMargin + overArchivingTableLayotPanelMargin, 0, 0);
                if (upButton != null)
                {
                    this.duplicateButton.Size = new System.Drawing.Size(upButton.Width, addRemovePanel.Height - overArchivingTableLayotPanelMargin - overArchivingTableLayotPanelMargin);
                }
            }

            if (toolTip != null)
            {
                if (upButton != null)
                {
                    // Texts are passed through the localizer before they are shown.
                    toolTip.SetToolTip(upButton, C1.Util.Localization.ControlLocalizer.GetText("Move the selected item up"));
                }

                if (downButton != null)
                {
                    toolTip.SetToolTip(downButton, C1.Util.Localization.ControlLocalizer.GetText("Move the selected item down"));
                }

                toolTip.SetToolTip(this.duplicateButton, C1.Util.Localization.ControlLocalizer.GetText("Duplicate the selected item"));
            }

            if (list != null)
            {
                // Keeps the duplicate button's enabled state in step with the list selection.
                list.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs args)
        {
            // SelectedIndex is -1 when nothing is selected, which disables the button.
            duplicateButton.Enabled = list.SelectedIndex >= 0;
        }

        private void OnDuplicateButtonClick(object sender, System.EventArgs e)
        {
            // A missing list is treated like no selection, so nothing happens.
            int index = this.list != null ? this.list.SelectedIndex : -1;

            if (index >= 0 && !this.cf.IsDisposed)
            {
                // List entries are wrapper objects; the collection item itself is read from their
                // Value property through reflection.
                object item = this.list.Items[index];
                PropertyInfo valuePropertyInfo = item.GetType().GetProperty("Value");

                if (valuePropertyInfo != null)
                {
                    object val = valuePropertyInfo.GetValue(item, null);

                    System.Reflection.MethodInfo createAndAddInstanceMethodInfo = this.cf.GetType().GetMethod("CreateAndAddInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

                    // Duplication needs two things: the item must implement ICloneable, and the
                    // form must expose CreateAndAddInstance. Otherwise the click does nothing.
                    if ((val is ICloneable) && createAndAddInstanceMethodInfo != null)
                    {
                        // cloneSource is set only for the length of the Invoke call.
                        // CreateInstance clones it instead of making a new object, so the
                        // typeof(string) argument is not used for the type. Clearing it afterwards
                        // lets a normal Add create a fresh instance again.
                        cloneSource = (ICloneable)val;
                        createAndAddInstanceMethodInfo.Invoke(this.cf, new object[] { typeof(string) });
                        cloneSource = null;
                    }
                }
            }
        }

        /// <summary>
        /// Cloning support (for duplicate button) happens here
        /// </summary>
        /// <param name="itemType"></param>
        /// <returns></returns>
        protected override object CreateInstance(Type itemType)
        {
            // While a duplicate is in progress, the item type is ignored and a clone of the stored
            // source is returned. Derived editors that override CreateInstance check cloneSource
            // in the same way.
            if (cloneSource != null)
            {
                return cloneSource.Clone();
            }

            return base.CreateInstance(itemType);
        }

        //******** C_O_D_E_B_E_L_O_W_I_S_R_E_S_P_O_N_S_I_B_L_E_F_O_R_A_P_P_L_Y_I_N_G_O_W_N_P_R_O_P_E_R_T_Y_G_R_I_D_C_U_S_T_O_M_I_N_G

        private ContextMenuStrip customizePropertyBrowser_CVContextMenuStrip()
        {
            // Builds the strip menu: reset item, separator, the two sort items, separator, then
            // the description toggle.
            var cs = new ContextMenuStrip();

            this.aboveCVCopy = new ToolStripMenuItem();
            this.aboveCVOrderByCategory = new ToolStripMenuItem();
            this.aboveCVOrderByAlphabetical = new ToolStripMenuItem();
            this.aboveCVShowDescription = new ToolStripMenuItem();
            cs.Items.AddRange(new ToolStripItem[] { this.aboveCVCopy,
                                                    new ToolStripSeparator(),
                                                    this.aboveCVOrderByCategory,
                                                    this.aboveCVOrderByAlphabetical,
                                                    new ToolStripSeparator(),
                                                    this.aboveCVShowDescription});
            // The first item carries the reset text; its click handler calls ResetProperty.
            aboveCVCopy.Text        /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.ResetText;
            aboveCVOrderByCategory.Text                /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.CategorizedText;
            aboveCVOrderByAlphabetical.Text           /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.AlphabeticText;
            aboveCVShowDescription.Text  /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.DescriptionText;

            // register events
            cs.Opening += new System.ComponentModel.CancelEventHandler(Above_CoreVista_ContextMenuStrip_Opening);
            this.aboveCVCopy.Click += new System.EventHandler(this.Above_CoreVista_CopyStripMenuItem_Click);
            this.aboveCVOrderByCategory.Click += new System.EventHandler(this.Above_CoreVista_OrderByCategoryMenuStripMenuItem_Click);
            this.aboveCVOrderByAlphabetical.Click += new System.EventHandler(this.Above_CoreVista_OrderByAlphabeticalMenuStripMenuItem_Click);
            this.aboveCVShowDescription.Click += new System.EventHandler(this.Above_CoreVista_ShowDescriptionMenuStripMenuItem_Click);
            return cs;
        }

        private ContextMenu customizePropertyBrowserLegacyContextmenu()
        {
            var cs = new ContextMenu();

            // A MenuItem whose text is "-" is drawn as a separator line in a legacy ContextMenu.
            MenuItem topSpacer = new MenuItem(); topSpacer.Text /*loc-exempt*/ = "-";
            MenuItem bottomSpacer = new MenuItem(); bottomSpacer.Text /*loc-exempt*/ = "-";
            this.underCVCopy = new MenuItem();
            this.underCVShowDescription = new MenuItem();
            this.underCVOrderByAlphabetical = new MenuItem();
            this.underCVOrderByCategory = new MenuItem();
            // Same order as the strip version: reset, separator, categorized, alphabetical,
            // separator, description.
            cs.MenuItems.AddRange(new MenuItem[] { this.underCVCopy,
                                                          topSpacer,
                                                          this.underCVOrderByCategory,
                                                          this.underCVOrderByAlphabetical,
                                                          bottomSpacer,
                                                          this.underCVShowDescription});
            underCVCopy.Text        /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.ResetText;
            underCVOrderByCategory.Text                /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.CategorizedText;
            underCVOrderByAlphabetical.Text           /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.AlphabeticText;
            underCVShowDescription.Text  /*loc*/ = C1.Shared.Design.C1Gauge.GaugeDesignStrings.DescriptionText;

            // register events
            cs.Popup += new EventHandler(OnLegContextMenuPopup);
            this.underCVCopy.Click += new System.EventHandler(this.Under_CoreVista_CopyStripMenuItem_Click);
            this.underCVOrderByCategory.Click += new System.EventHandler(this.Under_CoreVista_OrderByCategoryMenuStripMenuItem_Click);
            this.underCVOrderByAlphabetical.Click += new System.EventHandler(this.Under_CoreVista_OrderByAlphabeticalMenuStripMenuItem_Click);
            this.underCVShowDescription.Click += new System.EventHandler(this.Under_CoreVista_ShowDescriptionMenuStripMenuItem_Click);
            return cs;
        }

        /// <summary>
        /// Run each time the menu opens. Reset is enabled only for a property row whose descriptor
        /// reports CanResetValue. A top-level row, whose parent is the root or a category, is
        /// checked against the grid's selected object; a nested row is checked against its parent
        /// row's value. Sort items are checked from the current PropertySort and the description
        /// item from HelpVisible.
        /// </summary>
        private void EnableDisableMenu(bool isLegacy)
        {
            bool enableReset = false;

            GridItem gi = propertyBrowser.SelectedGridItem;

            if (gi != null && gi.GridItemType == GridItemType.Property)
            {
                GridItem parentItem = gi.Parent;
                PropertyDescriptor pd = gi.PropertyDescriptor;

                if (parentItem.GridItemType == GridItemType.Root || parentItem.GridItemType == GridItemType.Category)
                {
                    enableReset = pd.CanResetValue(propertyBrowser.SelectedObject);
                }
                else if (parentItem.GridItemType == GridItemType.Property)
                {
                    enableReset = pd.CanResetValue(parentItem.Value);
                }
            }
            // isLegacy selects which set of item fields to update; only the set created in
            // insertCollectionItemDuplication is non-null.
            if (!isLegacy)
            {
                aboveCVCopy.Enabled = enableReset;
                aboveCVOrderByCategory.Checked = propertyBrowser.PropertySort == PropertySort.CategorizedAlphabetical;
                aboveCVOrderByAlphabetical.Checked = propertyBrowser.PropertySort == PropertySort.Alphabetical;
                aboveCVShowDescription.Checked = propertyBrowser.HelpVisible;
            }
            else
            {
                underCVCopy.Enabled = enableReset;
                underCVOrderByCategory.Checked = propertyBrowser.PropertySort == PropertySort.CategorizedAlphabetical;
                underCVOrderByAlphabetical.Checked = propertyBrowser.PropertySort == PropertySort.Alphabetical;
                underCVShowDescription.Checked = propertyBrowser.HelpVisible;
            }
        }

        /// <summary>
        /// Refreshes the strip items' enabled and checked states just before the strip is shown.
        /// </summary>
        private void Above_CoreVista_ContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            this.EnableDisableMenu(false);
        }

        /// <summary>
        /// The legacy menu's Popup event does the same refresh for the ContextMenu items.
        /// </summary>
        private void OnLegContextMenuPopup(object sender, EventArgs e)
        {
            this.EnableDisableMenu(true);
        }

        private void Under_CoreVista_CopyStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ResetProperty();
        }

        private void Under_CoreVista_OrderByCategoryMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyBrowser.PropertySort = PropertySort.CategorizedAlphabetical;
        }

        private void Under_CoreVista_OrderByAlphabeticalMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyBrowser.PropertySort = PropertySort.Alphabetical;
        }

        private void Under_CoreVista_ShowDescriptionMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            // Flips the description pane on each click; the checked mark is updated the next time
            // the menu opens.
            this.propertyBrowser.HelpVisible = !this.propertyBrowser.HelpVisible;
        }

        void Above_CoreVista_OrderByAlphabeticalMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyBrowser.PropertySort = PropertySort.Alphabetical;
        }

        void Above_CoreVista_ShowDescriptionMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyBrowser.HelpVisible = !this.propertyBrowser.HelpVisible;
        }

        void Above_CoreVista_OrderByCategoryMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            this.propertyBrowser.PropertySort = PropertySort.CategorizedAlphabetical;
        }

        void Above_CoreVista_CopyStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ResetProperty();
        }

        /// <summary>
        /// Resets the selected property row to its default. The owner object is found the same way
        /// as in EnableDisableMenu: the selected object for a top-level row, or the parent row's
        /// value for a nested one.
        /// </summary>
        private void ResetProperty()
        {
            GridItem gi = propertyBrowser.SelectedGridItem;
            if (gi != null && gi.GridItemType == GridItemType.Property)
            {
                GridItem parentItem = gi.Parent;
                PropertyDescriptor pd = gi.PropertyDescriptor;
                object selectedObject = propertyBrowser.SelectedObject;
                PropertyDescriptor selectedOwnerItemPropertyDescriptor = null;
                object ownerOfResetPropertyObject = null;
                if (parentItem.GridItemType == GridItemType.Root || parentItem.GridItemType == GridItemType.Category)
                {
                    ownerOfResetPropertyObject = selectedObject;
                }
                else if (parentItem.GridItemType == GridItemType.Property)
                {
                    selectedOwnerItemPropertyDescriptor = parentItem.PropertyDescriptor;
                    ownerOfResetPropertyObject = parentItem.Value;
                }

                // When no owner is found (the parent is of another type, or its value is null),
                // nothing is reset, but the grid is still refreshed.
                if (ownerOfResetPropertyObject != null)
                {
                    // glue for vertical grid
                    IComponentChangeService CCH = GetService(typeof(IComponentChangeService))
                                                    as IComponentChangeService;
                    // The reset happens only inside this branch, so without an
                    // IComponentChangeService the value is left unchanged.
                    if (CCH != null)
                    {
                        // For a nested property the change is reported on the selected object
                        // under the parent property's descriptor, with null old and new values, so
                        // the designer sees the owning property as changed.
                        if (selectedOwnerItemPropertyDescriptor != null)
                        {
                            CCH.OnComponentChanging(selectedObject, selectedOwnerItemPropertyDescriptor);
                            pd.ResetValue(ownerOfResetPropertyObject);
                            CCH.OnComponentChanged(selectedObject, selectedOwnerItemPropertyDescriptor, null, null);
                        }
                        else
                        {
                            // For a top-level property the value is read before and after the
                            // reset, so the change notification carries the real old and new
                            // values.
                            CCH.OnComponentChanging(ownerOfResetPropertyObject, pd);
                            object oldVal = pd.GetValue(ownerOfResetPropertyObject);
                            pd.ResetValue(ownerOfResetPropertyObject);
                            CCH.OnComponentChanged(ownerOfResetPropertyObject, pd, oldVal, pd.GetValue(ownerOfResetPropertyObject));
                        }
                    }
                }
                // Redraws the grid so that the reset value is shown.
                propertyBrowser.Refresh();
            }
        }

        #region Single Element Copy Strip Area

        /// <summary>
        /// Define if you can edit multiple instances of this property editor.
        /// </summary>
        /// <returns></returns>
        protected override bool CanSelectMultipleInstances()
        {
            // A single-selection list means SelectedIndex names exactly one item, which is what
            // the duplicate button copies.
            return false;
        }

        /// <summary>
        /// Updates the collection editors caption.
        /// </summary>
        protected virtual void UpdateFormCaption(System.Windows.Forms.Form cf)
        {
            // give the collection form some meaningful title
            if (this.Context != null)
            {
                // The caption is set only when the editor has a context with both an instance and
                // a property descriptor; otherwise the base form's caption stays.
                object o = this.Context.Instance;
                PropertyDescriptor pd = this.Context.PropertyDescriptor;

                if (o != null && pd != null)
                {
                    string typeName = o.GetType().ToString();
                    // Keeps the text after the last dot of the full type name. With no dot,
                    // LastIndexOf gives -1 and the whole name is kept.
                    typeName = typeName.Substring(typeName.LastIndexOf('.') + 1);
                    // The format string goes through the localizer, then gets the short type name
                    // and the property name, for example "Gauge.Pointers Collection Editor".
                    cf.Text = String.Format(C1.Util.Localization.ControlLocalizer.GetText("{0}.{1} Collection Editor"),
                                                typeName, pd.Name);
                }
            }
        }

        /// <summary>
        /// Overridden to generate meaningfull item representation within collection editor. Used format is
        /// type [name], if name is empty or null, only the type is displayed.
        /// </summary>
        protected override string GetDisplayText(object value)
        {
            if (value != null)
            {
                // calculate the object's type name
                string name = value.GetType().ToString();
                // Skips the last dot and the seven characters after it. For a full name ending in
                // ".C1GaugeEllipse", the start index lands after "C1Gauge" and leaves "Ellipse".
                // The simple type name must be at least seven characters long for Substring to
                // succeed.
                name = name.Substring(name.LastIndexOf('.') + 8);

                // try to retrieve the object's name
                PropertyDescriptor pd = TypeDescriptor.GetProperties(value).Find("Name", false);
                if (pd != null)
                {
                    string objectName = (string)pd.GetValue(value);
                    if (!string.IsNullOrEmpty(objectName))
                    {
                        // A non-empty name produces text such as "Ellipse [outer]".
                        name = String.Format("{0} [{1}]", name, objectName);
                    }
                }
                return name;
            }

            return base.GetDisplayText(value);
        }
        #endregion Single Element Copy Strip Area

        /// <summary>
        /// The dialog built by CreateCollectionForm; the duplicate logic reads its controls and
        /// calls into it through reflection.
        /// </summary>
        private System.ComponentModel.Design.CollectionEditor.CollectionForm cf;

        // above core vista context strip
        private ToolStripMenuItem aboveCVCopy;
        private ToolStripMenuItem aboveCVOrderByCategory;
        private ToolStripMenuItem aboveCVOrderByAlphabetical;
        private ToolStripMenuItem aboveCVShowDescription;
        /// <summary>
        /// Set only when the strip menu is chosen for the current form, and disposed and cleared
        /// when the form is hidden.
        /// </summary>
        private ContextMenuStrip myAboveCoreVistaContextMenuStrip;
        // under core vista context menu
        private MenuItem underCVCopy;
        private MenuItem underCVShowDescription;
        private MenuItem underCVOrderByAlphabetical;
        private MenuItem underCVOrderByCategory;
        /// <summary>
        /// Set only when the legacy menu is chosen for the current form, and disposed and cleared
        /// when the form is hidden.
        /// </summary>
        private ContextMenu myUnderCoreVistaContextMenu;

        /// <summary>
        /// Static, so the button image is loaded once and shared by every editor instance.
        /// </summary>
        private static System.Drawing.Image duplicateImage;
        private PropertyGrid propertyBrowser;
        private ListBox list;
        private Button duplicateButton;

        /// <summary>
        /// Non-null only while OnDuplicateButtonClick is invoking CreateAndAddInstance;
        /// CreateInstance reads it to return a clone.
        /// </summary>
        internal System.ICloneable cloneSource = null;

        /// <summary>
        /// Searches this assembly's embedded resources for the first name ending in
        /// ".DuplicateButtonImage.png" and loads it as a bitmap. If none matches, duplicateImage
        /// stays null and the button has no image.
        /// </summary>
        static BaseCollectionEditor()
        {
            System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();

            foreach (string s in a.GetManifestResourceNames())
            {
                if (s.EndsWith(".DuplicateButtonImage.png"))
                {
                    System.IO.Stream stream = a.GetManifestResourceStream(s);
                    duplicateImage = new System.Drawing.Bitmap(stream);
                    break;
                }
            }
        }
    }
}
