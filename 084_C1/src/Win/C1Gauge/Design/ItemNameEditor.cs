/*
 * Edits a string property by picking from a drop-down list of names that a subclass gathers for
 * the object being edited. EditValue clears and refills one owner-drawn list box, which is created
 * per editor instance and reused on each call, preselects the current name, sizes the list and
 * shows it through the editor service. A click on an item closes the drop-down through the service
 * kept only while EditValue runs; Escape sets a cancel flag so the old value is kept.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using C1.Win.C1Gauge.Design;


namespace C1.Win.C1Gauge.Design
{
    public abstract class ItemNameEditor : UITypeEditor
    {
        /// <summary>
        /// Only non-null while EditValue runs; the click handler uses it to close the drop-down.
        /// </summary>
        private IWindowsFormsEditorService srv;
        private DropDownListBox sel;
        /// <summary>
        /// Set by the list box when Escape is pressed, and reset just before each drop-down is
        /// shown.
        /// </summary>
        private bool cancel;

        /// <summary>
        /// Shared by all instances; it centers item text vertically within each row.
        /// </summary>
        private static StringFormat sf;

        /// <summary>
        /// Subclasses add the names offered for the given instance, and may add none.
        /// </summary>
        internal abstract void FillItemNames(object instance, IList list);

        static ItemNameEditor()
        {
            sf = (StringFormat)StringFormat.GenericDefault.Clone();
            sf.LineAlignment = StringAlignment.Center;
        }

        /// <summary>
        /// A ListBox that reports Escape back to its owning editor so that closing with Escape
        /// keeps the old value.
        /// </summary>
        internal class DropDownListBox : ListBox
        {
            private ItemNameEditor _itemNameEditor;

            internal DropDownListBox(ItemNameEditor itemNameEditor)
            {
                _itemNameEditor = itemNameEditor;
            }

            protected override bool IsInputKey(Keys keyData)
            {
                if (keyData == Keys.Escape)
                {
                    _itemNameEditor.MarkCancelled();
                }

                // The base result is still returned, so Escape's normal key handling is unchanged.
                return base.IsInputKey(keyData);
            }
        }

        internal void MarkCancelled()
        {
            this.cancel = true;
        }

        public ItemNameEditor()
        {
            this.sel = new DropDownListBox(this);
            this.sel.BorderStyle = BorderStyle.None;
            this.sel.IntegralHeight = false;
            // The row height of 18 matches the constant used to size the list in EditValue;
            // OwnerDrawFixed routes every row through ListBox_DrawItem.
            this.sel.ItemHeight = 18;
            this.sel.DrawMode = DrawMode.OwnerDrawFixed;
            this.sel.DrawItem += new DrawItemEventHandler(this.ListBox_DrawItem);
            this.sel.MouseClick += new MouseEventHandler(this.ListBox_MouseClick);
        }

        private void ListBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();

            ListBox.ObjectCollection items = this.sel.Items;
            // DrawItem can arrive with an index outside the items, such as -1, so only the
            // background is painted then.
            if (e.Index >= 0 && e.Index < items.Count)
            {
                Brush foreBrush = SystemBrushes.WindowText;
                if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
                {
                    // Selected rows are painted with the window color so the text stays readable
                    // on the highlight.
                    foreBrush = SystemBrushes.Window;
                }

                e.Graphics.DrawString((string)items[e.Index], e.Font, foreBrush, e.Bounds, sf);
            }
        }

        private void ListBox_MouseClick(object sender, MouseEventArgs e)
        {
            ListBox sender_lb = (ListBox)sender;
            // IndexFromPoint gives -1 for empty space below the last item, so only clicks on an
            // actual name close the list.
            if (sender_lb.IndexFromPoint(e.X, e.Y) >= 0)
            {
                this.srv.CloseDropDown();
            }
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext ctx)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            this.srv = null;
            // Both context and provider are needed; without the editor service the value is
            // returned unchanged.
            if ((context != null) && (provider != null))
            {
                this.srv = (IWindowsFormsEditorService)
                    provider.GetService(typeof(IWindowsFormsEditorService));
            }
            if (this.srv != null)
            {
                IList items = this.sel.Items;
                // Names left from an earlier call are cleared before the list is refilled.
                items.Clear();
                FillItemNames(context.Instance, items);
                int count = items.Count;

                this.sel.SelectedIndex = -1;
                string str = (string)value;
                // An empty current value leaves nothing selected; otherwise the first name equal
                // to it is preselected.
                if (str.Length > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        if (str.Equals(items[i]))
                        {
                            this.sel.SelectedIndex = i;
                            break;
                        }
                    }
                }

                // At most 16 rows are shown and the rest scroll: 5 names give 5*18+7 = 97 pixels,
                // and 30 names give 16*18+7 = 295.
                if (count > 16)
                {
                    count = 16;
                }
                this.sel.Height = count * 18 + 7;
                this.cancel = false; // focus will be changed by closing dropdown list
                // DropDownControl returns only once the list closes, so the selection and cancel
                // flag are read afterwards.
                this.srv.DropDownControl(this.sel);
                int sel_idx = this.sel.SelectedIndex;
                // Escape, or closing with nothing selected, keeps the original value.
                if (!this.cancel && (sel_idx >= 0))
                {
                    value = items[sel_idx];
                }
                this.srv = null;
            }
            return value;
        }
    }
}
