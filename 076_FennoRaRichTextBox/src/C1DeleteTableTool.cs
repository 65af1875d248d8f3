/*
 * Drop-down offering four table deletions on the rich text box's selection: cells, columns, rows
 * or the whole table. MenuItem wraps each deletion in a menu entry. Clicking an entry runs the
 * deletion on the current selection inside one document history group and then refocuses the box.
 * Update enables the tool only when the selection allows deleting cells and the box is both
 * enabled and not read-only.
 */
using System.Windows;
using System.Windows.Controls;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;

namespace FennoRa.RichTextBox
{
    public class C1DeleteTableTool : FennoRa.Toolbar.C1ToolbarDropDown, IUpdateableTool
    {
        public C1DeleteTableTool()
        {
            DefaultStyleKey = typeof(C1DeleteTableTool);
            C1RichTextTool.Initialize(this, RichTextBoxProperty);

            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_DeleteTable);

            var list = new FennoRa.C1MenuList();

            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_DeleteTable_DeleteCells, r => r.DeleteCells()));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_DeleteTable_DeleteColumns, r => r.DeleteColumns()));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_DeleteTable_DeleteRows, r => r.DeleteRows()));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_DeleteTable_DeleteTable, r => r.DeleteTable()));

            Content = list;
        }
        /// <summary>
        /// The selection is read when the item is clicked, not when it is built, and a click does
        /// nothing until a box is attached.
        /// </summary>
        private FennoRa.C1MenuItem MenuItem(string header, System.Action<C1TextRange> action)
        {
            var item = new FennoRa.C1MenuItem()
            {
                Header = header
            };
            item.Click += (s,e) =>
            {
                if (RichTextBox != null)
                {
                    using (new DocumentHistoryGroup(RichTextBox.DocumentHistory))
                    {
                        action(RichTextBox.Selection);
                        RichTextBox.Focus();
                    }
                }
            };
            return item;
        }
        public C1RichTextBox RichTextBox
        {
            get
            {
                return (C1RichTextBox)GetValue(RichTextBoxProperty);
            }
            set
            {
                SetValue(RichTextBoxProperty, value);
            }
        }
        /// <summary>
        /// Unlike the click handler, this dereferences RichTextBox and its Selection without a null
        /// check, so a box must be attached before the tool is updated.
        /// </summary>
        public void Update()
        {
            IsEnabled = RichTextBox.Selection.CanDeleteCells() && RichTextBox.IsEnabled && !RichTextBox.IsReadOnly;
            
        }

        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1DeleteTableTool));
		
	}
}
