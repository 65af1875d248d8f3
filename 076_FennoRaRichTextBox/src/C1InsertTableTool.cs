/*
 * Drop-down for inserting a table whose Content is a Proxy holding the drop-down and the attached
 * rich text box. Update rebuilds the proxy only when the box reference changes, so the same Proxy
 * is kept while the box stays the same.
 */
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.RichTextBox
{
    public class C1InsertTableTool : C1ToolbarDropDown, IUpdateableTool
    {
        public class Proxy
        {
            public C1DropDown DropDown { get; set; }
            public C1RichTextBox RichTextBox { get; set; }
        }
        /// <summary>
        /// The box the current Proxy was made for. It starts as null, so the first Update with a
        /// non-null box creates a Proxy.
        /// </summary>
        private C1RichTextBox _oldRichTextBox;

        // Setup the tool.
        public C1InsertTableTool()
        {
            this.DefaultStyleKey = typeof(C1InsertTableTool);
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_InsertTable);
        }

        /// <summary>
        /// Conveys RichTextBox property information to proxy.
        /// </summary>
        public void Update()
        {
            if (_oldRichTextBox != this.RichTextBox)
            {
                this.Content = new Proxy() { DropDown = this, RichTextBox = this.RichTextBox };
                _oldRichTextBox = this.RichTextBox;
            }
        }

        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }

        /// <summary>
        /// Registered through the same helper that the constructor passes to Initialize.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1InsertTableTool));
    }
}
