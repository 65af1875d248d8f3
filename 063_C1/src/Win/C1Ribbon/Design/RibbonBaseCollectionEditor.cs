/*
 * Customizes the collection editor for ribbon item collections. SetItems removes from the QAT
 * every referenced item the user dropped from the list, and wraps the base update between
 * SetUpdating(true) and SetUpdating(false). DestroyInstance clears an item's design-surface
 * collections before the base destroys it. CreateCollectionForm resizes the dialog, switches it to
 * the system dialog font, and finds the PropertyGrid inside nested TableLayoutPanels. The grid's
 * toolbar is hidden and replaced by a context menu with Reset, Categorized and Alphabetic sort,
 * and Description commands. The menu's Opening handler syncs the check marks and Reset's enabled
 * state before each display.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.Framework;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonBaseCollectionEditor : CollectionEditor
	{
        private static readonly string CategorizedMenuItemText = LocalizedStrings.GetString("&Categorized");
        private static readonly string AlphabeticMenuItemText = LocalizedStrings.GetString("&Alphabetic");
        private static readonly string ResetValueMenuItemText = LocalizedStrings.GetString("&Reset");
        private static readonly string DescriptionMenuItemText = LocalizedStrings.GetString("&Description");

        /// <summary>
        /// Set by CreateMenuStrip and UpdateControls when the collection form is built; the menu
        /// handlers rely on _pg being non-null by then.
        /// </summary>
        internal ToolStripMenuItem _resetMenuItem;
        internal ToolStripMenuItem _categorizedMenuItem;
        internal ToolStripMenuItem _alphabeticMenuItem;
        internal ToolStripMenuItem _descriptionMenuItem;
        internal PropertyGrid _pg;
        
		public RibbonBaseCollectionEditor(Type type)
			: base(type)
		{
		}

        /// <summary>
        /// Skipped while a template is loading. Otherwise each item from GetReferences that is
        /// missing from the new array is removed from the QAT. Example: references {A, B} and value
        /// {A} removes B only.
        /// </summary>
        protected override object SetItems(object editValue, object[] value) {
            RibbonItemCollectionBase ric = editValue as RibbonItemCollectionBase;
            if (ric != null && !ric.CalledFromTemplateLoading) {
                foreach (RibbonItem item in ric.GetReferences()) {
                    bool found = false;
                    for (int i = 0; i < value.Length; i++) {
                        if (ReferenceEquals(value[i], item)) {
                            found = true;
                            break;
                        }
                    }
                    if(!found) ric.RemoveItemFromQat(item);
                }
                ric.SetUpdating(true);
                object retValue = base.SetItems(editValue, value);
                ric.SetUpdating(false);
                return retValue;
			}
            return base.SetItems(editValue, value);
        }

        /// <summary>
        /// Without an owner or owner designer, the item is destroyed by the base without clearing
        /// design-surface collections.
        /// </summary>
        protected override void DestroyInstance(object instance) {
            RibbonItem ri = instance as RibbonItem;
            if (ri != null && ri.Owner != null) {
                IDesignerContext sh = ri.Owner.GetDesigner();
                if (sh != null) {
                    ri.ClearCollectionsOnDesignSurface(sh);
                }
            }
			base.DestroyInstance(instance);
		}

        protected override CollectionEditor.CollectionForm CreateCollectionForm() {
            CollectionForm cf = base.CreateCollectionForm();
            cf.Size = new Size(534, 382);
            // Keeps the current size and style and changes only the font family.
            cf.Font = new Font(SystemFonts.DialogFont.Name, cf.Font.Size, cf.Font.Style);
            UpdateControls(cf.Controls);
            return cf;
        }

        /// <summary>
        /// Searches TableLayoutPanels recursively and ignores other containers. If several
        /// PropertyGrids were found, the last one would end up in _pg.
        /// </summary>
        private void UpdateControls(Control.ControlCollection controlCollection) {
            foreach(Control c in controlCollection) {
                if(c is TableLayoutPanel) {
                    UpdateControls(((TableLayoutPanel)c).Controls);
                } else if(c is PropertyGrid) {
                    _pg = (PropertyGrid)c;
                    _pg.PropertySort = PropertySort.CategorizedAlphabetical;
                    _pg.HelpVisible = true;
                    _pg.ToolbarVisible = false;
                    _pg.ContextMenuStrip = CreateMenuStrip();
                }
            }
        }

        private ContextMenuStrip CreateMenuStrip() {
            ContextMenuStrip cm = new ContextMenuStrip();

            ToolStripSeparator ts1 = new ToolStripSeparator();
            ToolStripSeparator ts2 = new ToolStripSeparator();
            _resetMenuItem = new ToolStripMenuItem();
            _descriptionMenuItem = new ToolStripMenuItem();
            _categorizedMenuItem = new ToolStripMenuItem();
            _alphabeticMenuItem = new ToolStripMenuItem();
            cm.Items.AddRange(new ToolStripItem[] { _resetMenuItem, ts1, _categorizedMenuItem, _alphabeticMenuItem, ts2, _descriptionMenuItem });

            _resetMenuItem.Text = ResetValueMenuItemText;
            _categorizedMenuItem.Text = CategorizedMenuItemText;
            _alphabeticMenuItem.Text = AlphabeticMenuItemText;
            _descriptionMenuItem.Text = DescriptionMenuItemText;

            cm.Opening += new CancelEventHandler(contextMenu_Opening);
            _resetMenuItem.Click += new EventHandler(resetMenuItem_Click);
            _categorizedMenuItem.Click += new EventHandler(categorizedMenuItem_Click);
            _alphabeticMenuItem.Click += new EventHandler(alphabeticMenuItem_Click);
            _descriptionMenuItem.Click += new EventHandler(descriptionMenuItem_Click);

            return cm;
        }

        /// <summary>
        /// Reset is enabled only for a property row. A row under the root or a category is checked
        /// against the selected object. A nested row under an expanded property is checked against
        /// that parent's value. Other parent kinds leave Reset disabled.
        /// </summary>
        private void contextMenu_Opening(object sender, CancelEventArgs e) {
            bool canResetValue = false;
            GridItem gi = _pg.SelectedGridItem;

            if (gi != null && gi.GridItemType == GridItemType.Property) {
                GridItem parent = gi.Parent;
                PropertyDescriptor pd = gi.PropertyDescriptor;
                if (parent.GridItemType == GridItemType.Root || parent.GridItemType == GridItemType.Category) {
                    canResetValue = pd.CanResetValue(_pg.SelectedObject);
                }
                else if (parent.GridItemType == GridItemType.Property) {
                    canResetValue = pd.CanResetValue(parent.Value);
                }
            }

            _resetMenuItem.Enabled = canResetValue;
            _descriptionMenuItem.Checked = _pg.HelpVisible;
            _categorizedMenuItem.Checked = _pg.PropertySort == PropertySort.CategorizedAlphabetical;
            _alphabeticMenuItem.Checked = _pg.PropertySort == PropertySort.Alphabetical;
        }

        /// <summary>
        /// Resolves the target the same way as the Opening handler, and wraps ResetValue in change
        /// notifications so the designer can undo it. Without a target or change service nothing is
        /// reset, but the grid still refreshes.
        /// </summary>
        private void resetMenuItem_Click(object sender, EventArgs e) {
            GridItem gi = _pg.SelectedGridItem;

            if (gi != null && gi.GridItemType == GridItemType.Property) {
                GridItem parent = gi.Parent;
                PropertyDescriptor pd = gi.PropertyDescriptor;

                object target = null;
                if (parent.GridItemType == GridItemType.Root || parent.GridItemType == GridItemType.Category) {
                    target = _pg.SelectedObject;
                }
                else if (parent.GridItemType == GridItemType.Property) {
                    target = parent.Value;
                }

                if (target != null) {
                    IComponentChangeService ccs = GetService(typeof(IComponentChangeService)) as IComponentChangeService;
                    if (ccs != null) {
                        ccs.OnComponentChanging(target, pd);
                        object oldValue = pd.GetValue(target);
                        pd.ResetValue(target);
                        ccs.OnComponentChanged(target, pd, oldValue, pd.GetValue(target));
                    }
                }

                _pg.Refresh();
            }
        }

        private void descriptionMenuItem_Click(object sender, EventArgs e) {
            _pg.HelpVisible = !_pg.HelpVisible;
        }
       
        private void categorizedMenuItem_Click(object sender, EventArgs e) {
            _pg.PropertySort = PropertySort.CategorizedAlphabetical;
        }

        private void alphabeticMenuItem_Click(object sender, EventArgs e) {
            _pg.PropertySort = PropertySort.Alphabetical;
        }

		/// <summary>
		/// Restricts the editor's list to single selection.
		/// </summary>
		protected override bool CanSelectMultipleInstances() {
			return false;
		}	
	}
}
