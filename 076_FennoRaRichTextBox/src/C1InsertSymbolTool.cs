/*
 * Drop-down that offers a fixed set of characters and inserts the picked one over the current
 * selection. Once its template is applied, it sets a Proxy as its Content. The Proxy exposes the
 * character list and a Selection property whose change callback passes any non-zero character to
 * the tool and then resets Selection to '\0'. Because of that reset, picking the same character
 * again still counts as a change.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1InsertSymbolTool : C1ToolbarDropDown
    {
        public class Proxy : DependencyObject
        {
            private C1InsertSymbolTool _tool;

            internal Proxy(C1InsertSymbolTool tool)
            {
                _tool = tool;
                // The character array that the template can show as the list of items.
                this.SetValue(ItemsProperty, "«»&·•†‡¶$€¢£§¥¦¤®©™≠≈±≤≥÷×∞αβΔµΩ∑Ø∠½¼¾²³‰ƒ".ToCharArray());
            }

            private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs a)
            {
                var proxy = d as Proxy;
                // '\0' is the idle value; the reset below runs this callback again with it, and
                // that call is ignored here.
                if (proxy != null && a.NewValue as char? != null && (char)a.NewValue != '\0')
                {
                    proxy._tool.OnSelectionChanged((char)a.NewValue);
                    proxy.SetValue(SelectionProperty, '\0');
                }
            }

            private static readonly DependencyProperty ItemsProperty = DependencyProperty.Register("Items", typeof(char[]), typeof(Proxy), new PropertyMetadata(null));
            private static readonly DependencyProperty SelectionProperty = DependencyProperty.Register("Selection", typeof(char), typeof(Proxy), new PropertyMetadata('\0', new PropertyChangedCallback(OnSelectionChanged)));
        }

        // Setup the tool.
        public C1InsertSymbolTool()
        {
            this.DefaultStyleKey = typeof(C1InsertSymbolTool);
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Insert_InsertSymbol);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A new Proxy is created each time the template is applied.
            this.Content = new Proxy(this);
        }

        internal void OnSelectionChanged(char c)
        {
            if (this.RichTextBox != null)
            {
                // Replacing the selection text is one undo step, and the box is refocused so
                // typing continues there.
                using (new DocumentHistoryGroup(this.RichTextBox.DocumentHistory))
                {
                    this.RichTextBox.Selection.Text = c.ToString();
                    this.RichTextBox.Focus();
                }
            }
            // The drop-down closes even when no box is attached.
            this.IsDropDownOpen = false;
        }

        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1InsertSymbolTool));
    }
}
